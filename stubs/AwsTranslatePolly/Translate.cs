// Stand-in for the AWSSDK.Translate package, which is not served here; only what the apps call.
// Terminologies are the CSV files that the service imports, <Name>.csv, read from the folder that the
// setting TRANSLATE_TERMINOLOGY_DIR names (by default terminologies/ beside this assembly).
// TranslateTextAsync puts each terminology's terms in; the rest of the text passes through unchanged,
// since no served package does general machine translation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Amazon.Runtime;
using Amazon.Translate.Model;

namespace Amazon.Translate
{
    public class TerminologyDataFormat : ConstantClass
    {
        public static readonly TerminologyDataFormat CSV = new TerminologyDataFormat("CSV");

        private TerminologyDataFormat(string value) : base(value) { }
    }

    public class AmazonTranslateClient
    {
        /// <summary>
        /// Credentials and region are dropped here; the SDK's client uses them to sign and address
        /// each call.
        /// </summary>
        public AmazonTranslateClient(AWSCredentials credentials, RegionEndpoint region) { }

        public Task<GetTerminologyResponse> GetTerminologyAsync(GetTerminologyRequest request)
        {
            Terminology terminology = Terminology.Read(request.Name);
            // Only TargetLanguageCodes is set; in the SDK the properties also carry the name,
            // source language and term count, which stay null here.
            return Task.FromResult(new GetTerminologyResponse
            {
                TerminologyProperties = new TerminologyProperties { TargetLanguageCodes = terminology.Languages.Skip(1).ToList() }
            });
        }

        public Task<TranslateTextResponse> TranslateTextAsync(TranslateTextRequest request)
        {
            List<Terminology> terminologies = request.TerminologyNames.Select(Terminology.Read).ToList();
            string text = request.Text;
            foreach (Terminology terminology in terminologies)
            {
                text = terminology.Apply(text, request.SourceLanguageCode, request.TargetLanguageCode);
            }
            return Task.FromResult(new TranslateTextResponse { TranslatedText = text });
        }
    }

    internal class Terminology
    {
        /// <summary>The header row: the source language, then the targets.</summary>
        public string[] Languages;
        public List<string[]> Terms;

        public static Terminology Read(string name)
        {
            string folder = Environment.GetEnvironmentVariable("TRANSLATE_TERMINOLOGY_DIR")
                ?? Path.Combine(Path.GetDirectoryName(typeof(Terminology).Assembly.Location), "terminologies");
            string path = Path.Combine(folder, name + ".csv");
            if (!File.Exists(path))
            {
                // The SDK raises its typed ResourceNotFoundException here; this stub throws the
                // base AmazonServiceException with that error code, so only a catch of the base
                // type or a check of ErrorCode sees it.
                throw new AmazonServiceException("The requested terminology " + name + " does not exist.",
                    ErrorType.Sender, "ResourceNotFoundException", null, HttpStatusCode.BadRequest);
            }
            List<string[]> rows = File.ReadAllLines(path)
                .Where(line => line.Trim() != "")
                .Select(line => line.Split(',').Select(cell => cell.Trim()).ToArray())
                .ToList();
            return new Terminology { Languages = rows[0], Terms = rows.Skip(1).ToList() };
        }

        public string Apply(string text, string source, string target)
        {
            int column = Array.IndexOf(Languages, target);
            if ((source != Languages[0] && source != "auto") || column < 1 || Terms.Count == 0)
            {
                return text;
            }
            Dictionary<string, string> terms = Terms.ToDictionary(term => term[0], term => term[column]);
            string pattern = @"(?<!\w)(" + string.Join("|", terms.Keys.OrderByDescending(term => term.Length).Select(Regex.Escape)) + @")(?!\w)";
            return Regex.Replace(text, pattern, match => terms[match.Value]);
        }
    }
}

namespace Amazon.Translate.Model
{
    public class TranslateTextRequest
    {
        public string SourceLanguageCode { get; set; }
        public string TargetLanguageCode { get; set; }
        public string Text { get; set; }
        public List<string> TerminologyNames { get; set; } = new List<string>();
    }

    public class TranslateTextResponse
    {
        public string TranslatedText { get; set; }
    }

    public class GetTerminologyRequest
    {
        public string Name { get; set; }
        public TerminologyDataFormat TerminologyDataFormat { get; set; }
    }

    public class GetTerminologyResponse
    {
        public TerminologyProperties TerminologyProperties { get; set; }
    }

    public class TerminologyProperties
    {
        public List<string> TargetLanguageCodes { get; set; }
    }
}
