// Stand-in for Amazon Polly's speech endpoint, which can't be reached from here: a small server on
// loopback that answers GET /v1/speech. The Text is spoken by Debian's espeak-ng, with the voice taken from
// LanguageCode, and comes back as MP3 through Debian's lame when OutputFormat is mp3 (as WAV otherwise).
// Its port is the setting POLLY_STUB_PORT (8701 by default).
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;

var voices = new Dictionary<string, string>
{
    ["fr-FR"] = "fr-fr", ["de-DE"] = "de", ["es-US"] = "es-419", ["en-US"] = "en-us"
};
string port = Environment.GetEnvironmentVariable("POLLY_STUB_PORT") ?? "8701";
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Polly stand-in on http://127.0.0.1:{port}/v1/speech");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    try
    {
        Answer(context.Request, context.Response);
    }
    catch (Exception ex)
    {
        Send(context.Response, 500, "application/json", Message(ex.Message));
    }
}

void Answer(HttpListenerRequest request, HttpListenerResponse response)
{
    if (request.HttpMethod != "GET" || request.Url.AbsolutePath != "/v1/speech")
    {
        Send(response, 404, "application/json", Message("Not found: " + request.HttpMethod + " " + request.Url.AbsolutePath));
        return;
    }
    string text = request.QueryString["Text"];
    if (string.IsNullOrEmpty(text))
    {
        Send(response, 400, "application/json", Message("1 validation error detected: Value at 'text' failed to satisfy constraint: Member must not be null"));
        return;
    }
    // Polly speaks with the requested VoiceId and requires one; here VoiceId is ignored, the voice
    // follows LanguageCode, and an absent or unlisted code gets US English.
    string voice = voices.GetValueOrDefault(request.QueryString["LanguageCode"] ?? "", "en-us");
    string folder = Directory.CreateTempSubdirectory("polly").FullName;
    try
    {
        string wav = Path.Combine(folder, "speech.wav"), mp3 = Path.Combine(folder, "speech.mp3");
        Run("espeak-ng", text, "-v", voice, "--stdin", "-w", wav);
        if (request.QueryString["OutputFormat"] == "mp3")
        {
            Run("lame", null, "--quiet", wav, mp3);
            Send(response, 200, "audio/mpeg", File.ReadAllBytes(mp3));
        }
        else
        {
            Send(response, 200, "audio/wav", File.ReadAllBytes(wav));
        }
    }
    finally
    {
        Directory.Delete(folder, true);
    }
}

static void Run(string program, string input, params string[] arguments)
{
    var start = new ProcessStartInfo(program, arguments) { RedirectStandardInput = true, RedirectStandardError = true };
    using Process process = Process.Start(start);
    process.StandardInput.Write(input);
    process.StandardInput.Close();
    string errors = process.StandardError.ReadToEnd();
    process.WaitForExit();
    if (process.ExitCode != 0)
    {
        throw new InvalidOperationException(program + " failed: " + errors);
    }
}

static byte[] Message(string message) => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { message }));

static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
{
    response.StatusCode = status;
    response.ContentType = contentType;
    response.OutputStream.Write(body);
    response.Close();
}
