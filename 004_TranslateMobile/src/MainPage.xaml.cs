/*
 * Builds a translation page. A dictionary maps French language names, shown in two pickers, to
 * service language codes, and one translation client is built from shared credentials and region.
 * The destination picker holds the target languages of a named terminology fetched at startup, or
 * every language except automatic detection when that name is empty. Once both pickers have a
 * selection the button is enabled, and clicking it translates the source text with the terminology
 * applied and shows the result. It then builds a presigned speech-synthesis URL for an MP3 of the
 * translation and hands it to a platform text-to-speech service. Service errors are shown in an
 * alert and end the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Amazon;
using Amazon.Polly;
using Amazon.Polly.Model;
using Amazon.Runtime;
using Amazon.Translate;
using Amazon.Translate.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TextType = Amazon.Polly.TextType;


namespace TranslateMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Each platform implements this interface, and it is resolved through DependencyService
        /// when a translation is read aloud; Lire receives the presigned audio URL.
        /// </summary>
        public interface ITextToSpeech
        {
            void Lire(string strURL);
        }

        /// <summary>
        /// The translation client and the speech URL both use this region and these credentials.
        /// </summary>
        private static RegionEndpoint regAWS = RegionEndpoint.EUWest1;
        private static BasicAWSCredentials AWSCred = new BasicAWSCredentials("YOUR_ACCESS_KEY_ID", "YOUR_SECRET_ACCESS_KEY");

        /// <summary>
        /// Keys are the display names shown in the pickers and values are the service language
        /// codes; the code looks names up here to turn a selection back into a code.
        /// </summary>
        Dictionary<string, string> langues;
        AmazonTranslateClient translateClient;
        List<string> terminologie;
        string NomTerminologie = "nomspropres";
        TerminologyDataFormat FormatTerminologie = TerminologyDataFormat.CSV;

        public MainPage()
        {
            InitializeComponent();
            
            langues = new Dictionary<string, string>();
            langues.Add("Automatique", "auto");
            langues.Add("Allemand", "de");
            langues.Add("Anglais", "en");
            langues.Add("Arabe", "ar");
            langues.Add("Chinois (simplifié)", "zh");
            langues.Add("Chinois (traditionnel)", "zh-TW");
            langues.Add("Coréen", "ko");
            langues.Add("Danois", "da"); 
            langues.Add("Espagnol", "es");
            langues.Add("Finnois", "fi");
            langues.Add("Français", "fr");
            langues.Add("Hébreux", "he");
            langues.Add("Indonésien", "id");
            langues.Add("Italien", "it");
            langues.Add("Japonais", "ja");
            langues.Add("Néerlandais", "nl");
            langues.Add("Polonais", "pl");
            langues.Add("Portugais", "pt");
            langues.Add("Russe", "ru");
            langues.Add("Suédois", "sv");
            langues.Add("Tchèque", "cs");
            langues.Add("Turc", "tr");

            // This single-name list is sent with every translation request so the terminology is
            // applied.
            terminologie = new List<string>();
            terminologie.Add(NomTerminologie);

            translateClient = new AmazonTranslateClient(AWSCred, regAWS);

            foreach (KeyValuePair<string, string> lang in langues)
            {
                pkrSource.Items.Add(lang.Key);
            }

            // With a terminology name, the destination picker offers only that terminology's
            // target languages, since they are loaded asynchronously.
            if (NomTerminologie != "")
            {
                this.ListTerm();                
            }
            else // terminologie absente, toutes les langues possibles en choix
            {
                foreach (KeyValuePair<string, string> lang in langues)
                {
                    // The code "auto" is left out because automatic detection is only meaningful
                    // for the source language.
                    if (lang.Value != "auto") pkrDest.Items.Add(lang.Key);
                }
            }

            btnTrad.Clicked += OnButtonClicked;
            this.pkrDest.SelectedIndexChanged += ListDestSelected;
            this.pkrSource.SelectedIndexChanged += ListSourceSelected;
        }

        async private void ListTerm()
        {
            var termRequest = new GetTerminologyRequest
            {
                Name = NomTerminologie,
                TerminologyDataFormat = FormatTerminologie
            };
            GetTerminologyResponse termResponse;
            try
            {
                termResponse = await translateClient.GetTerminologyAsync(termRequest);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erreur", ex.Message, "OK");
                return;
            }

            foreach (String lang in termResponse.TerminologyProperties.TargetLanguageCodes)
            {
                // FirstOrDefault returns a default pair with a null Value when no dictionary entry
                // has this code. The equality test then skips codes the dictionary lacks: "ja"
                // adds "Japonais", while an unlisted code adds nothing.
                KeyValuePair<string, string> langDest = langues.FirstOrDefault(code => code.Value == lang);

                if (langDest.Value == lang)
                {
                    pkrDest.Items.Add(langDest.Key);
                }
            }
        }

        /// <summary>
        /// Each selection handler checks the other picker, so the button is enabled only once both
        /// pickers have a selection.
        /// </summary>
        private void ListDestSelected(Object sender, EventArgs e)
        {
            if (this.pkrSource.SelectedItem != null)
            {
                this.btnTrad.IsEnabled = true;
            }
        }

        private void ListSourceSelected(Object sender, EventArgs e)
        {
            if(this.pkrDest.SelectedItem != null)
            {
                this.btnTrad.IsEnabled = true;
            }
        }

        private void OnButtonClicked(Object sender, EventArgs e)
        {
            Traduire();
        }

        async private void Traduire()
        {
            // The selected display names are mapped back to codes, so "Français" becomes "fr".
            KeyValuePair<string, string> langSource = langues.First(code => code.Key == this.pkrSource.SelectedItem.ToString());
            KeyValuePair<string, string> langDest = langues.First(code => code.Key == this.pkrDest.SelectedItem.ToString());

            TranslateTextRequest translateRequest = new TranslateTextRequest
            {
                SourceLanguageCode = langSource.Value,
                TargetLanguageCode = langDest.Value,
                Text = txtSource.Text,
                TerminologyNames = terminologie
            };

            TranslateTextResponse textResponse;
            try
            {
                textResponse = await translateClient.TranslateTextAsync(translateRequest);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erreur", ex.Message, "OK");
                return;
            }

            txtDest.Text = textResponse.TranslatedText;

            // traduction lecture voix

            LanguageCode languageCode;
            VoiceId voiceId;

            // Each target code picks a speech language and voice. Any code other than fr, en, de
            // or es falls to the English default, so a Japanese translation is read by an English
            // voice.
            switch (langDest.Value)            
            {
                case "fr":
                    languageCode = LanguageCode.FrFR;
                    voiceId = VoiceId.Mathieu;
                    break;
                case "en":
                    languageCode = LanguageCode.EnUS;
                    voiceId = VoiceId.Matthew;
                    break;
                case "de":
                    languageCode = LanguageCode.DeDE;
                    voiceId = VoiceId.Hans;
                    break;
                case "es":
                    languageCode = LanguageCode.EsUS;
                    voiceId = VoiceId.Miguel;
                    break;
                default:
                    languageCode = LanguageCode.EnUS;
                    voiceId = VoiceId.Joey;
                    break;
            }

            var speechRequest = new SynthesizeSpeechRequest
            {
                OutputFormat = OutputFormat.Mp3,
                LanguageCode = languageCode,
                VoiceId = voiceId,
                Text = textResponse.TranslatedText,
                TextType = TextType.Text
            };

            // The speech request is not sent from here; it is turned into a signed URL with the
            // same credentials and region, and the platform player fetches the MP3 from it.
            var strURL = SynthesizeSpeechUtil.GeneratePresignedUrl(AWSCred, regAWS, speechRequest);

            var tts = DependencyService.Get<ITextToSpeech>();
            tts.Lire(strURL);
        }
    }
}
