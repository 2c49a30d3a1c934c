// Stand-in for the AWSSDK.Polly package, which is not served here; only what the apps call.
// GeneratePresignedUrl builds the GET URL of Polly's /v1/speech from the request, on the regional host or
// on the base URL that the setting AWS_ENDPOINT_URL_POLLY names; it is not signed, as the speech
// stand-in (stubs/PollySpeechServer) checks no signature.
using System;
using System.Collections.Generic;
using System.Linq;

using Amazon.Polly.Model;
using Amazon.Runtime;

namespace Amazon.Polly
{
    /// <summary>
    /// Only four codes exist here and the constructor is private; the SDK's LanguageCode has a
    /// constant for each language Polly supports and a public constructor for other codes.
    /// </summary>
    public class LanguageCode : ConstantClass
    {
        public static readonly LanguageCode FrFR = new LanguageCode("fr-FR");
        public static readonly LanguageCode DeDE = new LanguageCode("de-DE");
        public static readonly LanguageCode EsUS = new LanguageCode("es-US");
        public static readonly LanguageCode EnUS = new LanguageCode("en-US");

        private LanguageCode(string value) : base(value) { }
    }

    public class VoiceId : ConstantClass
    {
        public static readonly VoiceId Mathieu = new VoiceId("Mathieu");
        public static readonly VoiceId Matthew = new VoiceId("Matthew");
        public static readonly VoiceId Hans = new VoiceId("Hans");
        public static readonly VoiceId Miguel = new VoiceId("Miguel");
        public static readonly VoiceId Joey = new VoiceId("Joey");

        private VoiceId(string value) : base(value) { }
    }

    public class TextType : ConstantClass
    {
        public static readonly TextType Text = new TextType("text");

        private TextType(string value) : base(value) { }
    }

    public class OutputFormat : ConstantClass
    {
        public static readonly OutputFormat Mp3 = new OutputFormat("mp3");

        private OutputFormat(string value) : base(value) { }
    }

    public static class SynthesizeSpeechUtil
    {
        public static string GeneratePresignedUrl(AWSCredentials credentials, RegionEndpoint region, SynthesizeSpeechRequest request)
        {
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_POLLY")
                ?? "https://polly." + region.SystemName + "." + region.PartitionDnsSuffix;
            var query = new Dictionary<string, string>
            {
                ["Text"] = request.Text,
                ["VoiceId"] = request.VoiceId?.Value,
                ["LanguageCode"] = request.LanguageCode?.Value,
                ["OutputFormat"] = request.OutputFormat?.Value,
                ["TextType"] = request.TextType?.Value
            };
            return endpoint.TrimEnd('/') + "/v1/speech?"
                + string.Join("&", query.Where(p => p.Value != null).Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}

namespace Amazon.Polly.Model
{
    public class SynthesizeSpeechRequest
    {
        public OutputFormat OutputFormat { get; set; }
        public LanguageCode LanguageCode { get; set; }
        public VoiceId VoiceId { get; set; }
        public string Text { get; set; }
        public TextType TextType { get; set; }
    }
}
