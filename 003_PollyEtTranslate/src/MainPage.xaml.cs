/*
 * A UWP page that chains AWS services: it transcribes a French MP3 held in S3 into text,
 * translates text into English, and reads either text aloud with Polly. Trans starts a Transcribe
 * job, polls it once a second until it completes or fails, reads the JSON result from the bucket,
 * then deletes both the result object and the job. The translate and read handlers take their
 * input from the page's text boxes. The transcript box feeds translation and the first reader, and
 * the translation box feeds the second reader. Every action uses the same static credentials and
 * region, and sets a wait cursor while it works.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;
using Amazon; // Espace de noms global AWS
using Windows.Media.SpeechSynthesis;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Streams;
using Amazon.Polly;
using Amazon.Polly.Model;
using Amazon.TranscribeService;
using Amazon.TranscribeService.Model;
using Amazon.Translate;
using Amazon.Translate.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using Newtonsoft.Json.Linq;
using System.IO;
using Windows.Security.Cryptography.Core;
using Windows.UI.Core;
using Windows.Media;

namespace PollyEtTranslate
{
    /// <summary>
    /// Une page vide peut être utilisée seule ou constituer une page de destination au sein d'un frame.
    /// </summary>
    public sealed partial class MainPage : Page
    {
        #region Attributs - Identification AWS
        /// <summary>
        /// Every client and presigned URL built on this page uses this region, so the Transcribe
        /// job, the bucket and Translate are all reached there.
        /// </summary>
        private static readonly RegionEndpoint regAWS = RegionEndpoint.EUWest1; // Région par défaut
        // Votre clef d'accès (IAM) AWS
        private static readonly string AWSAccessKey = "";
        // Votre clef secrete (IAM) AWS
        private static readonly string AWSSecretKey = "";
        /// <summary>
        /// Built once from the two key fields above and passed to every client and presigned URL on
        /// the page.
        /// </summary>
        private static readonly BasicAWSCredentials AWSCred = new BasicAWSCredentials(AWSAccessKey, AWSSecretKey);
        #endregion

        #region Constructeur
        public MainPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Gestion BP - Transcrire
        private void BtnTranscrire_Click(object sender, RoutedEventArgs e)
        {
            // Trans is async void, so this handler returns at once and Trans reports its own
            // errors in a dialog.
            Trans();
        }

        private async void Trans()
        {
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Wait, 1);
            try
            {
                AmazonTranscribeServiceClient TransClientAWS = new AmazonTranscribeServiceClient(AWSCred, regAWS);
                AmazonS3Client S3ClientAWS = new AmazonS3Client(AWSCred, regAWS);

                // Affichage du message d'attente
                txtTranscrit.Text = "Transcription en cours - Merci de patienter !";
                // The input MP3 sits in the same bucket that later receives the transcription
                // result.
                Media media = new Media();
                media.MediaFileUri = "https://s3-eu-west-1.amazonaws.com/exvoix/Lecture.mp3";

                // Paramétres et lancement de la transcription
                StartTranscriptionJobRequest TransRequest = new StartTranscriptionJobRequest
                {
                    LanguageCode = "Fr-FR",
                    MediaFormat = "Mp3",
                    TranscriptionJobName = "trans", // Nom du travail de transcription
                    Media = media,
                    OutputBucketName = "exvoix" // Nom du bucket de résultat
                };
                // This call returns once the job is queued, not when the text is ready, hence the
                // polling loop below. Transcribe job names must be unique, so every path that gets
                // past the loop deletes the fixed "trans" job to let the next click start it
                // again.
                await TransClientAWS.StartTranscriptionJobAsync(TransRequest);

                // On boucle jusqu'a ce que le résultat soit obtenu   
                GetTranscriptionJobResponse TransGetJobResponse;
                GetTranscriptionJobRequest TransGetJobRequest = new GetTranscriptionJobRequest { TranscriptionJobName = "trans" };
                do
                {
                    // Waiting before each status query spaces requests one second apart; while the
                    // job stays queued or in progress the loop keeps going.
                    await Task.Delay(1000);

                    TransGetJobResponse = await TransClientAWS.GetTranscriptionJobAsync(TransGetJobRequest);
                }
                while (TransGetJobResponse.TranscriptionJob.TranscriptionJobStatus != TranscriptionJobStatus.COMPLETED && TransGetJobResponse.TranscriptionJob.TranscriptionJobStatus != TranscriptionJobStatus.FAILED);
                // A failed job writes no result; it is deleted so that the next click can reuse its
                // name, and its reason is shown as a Transcribe error.
                if (TransGetJobResponse.TranscriptionJob.TranscriptionJobStatus == TranscriptionJobStatus.FAILED)
                {
                    await TransClientAWS.DeleteTranscriptionJobAsync(new DeleteTranscriptionJobRequest { TranscriptionJobName = "trans" });
                    throw new AmazonTranscribeServiceException(TransGetJobResponse.TranscriptionJob.FailureReason);
                }
                
                // Récupération du résultat sur le bucket AWS S3
                var getRequest = new GetObjectRequest
                {
                    BucketName = "exvoix",
                    Key = "trans.json"
                };
                // Transcribe stores its output in the output bucket under the job name plus
                // ".json", which is why the key is "trans.json".
                var getResponse = await S3ClientAWS.GetObjectAsync(getRequest);
                StreamReader sr = new StreamReader(getResponse.ResponseStream);
                // The whole object is read into memory and parsed; the transcript is then taken
                // from results.transcripts[0].transcript, and a missing node throws into the catch
                // below.
                var jsonResult = JObject.Parse(sr.ReadToEnd());
                sr.Dispose();

                // On récupère la transcription
                txtTranscrit.Text = (string)jsonResult["results"]["transcripts"][0]["transcript"];

                // On purge le Bucket AWS S3
                var deleteRequest = new DeleteObjectRequest
                {
                    BucketName = "exvoix",
                    Key = "trans.json"
                };
                // Deleting the result keeps the bucket from holding a stale "trans.json" for the
                // next run.
                await S3ClientAWS.DeleteObjectAsync(deleteRequest);

                // On purge la tache AWS Transcribe
                DeleteTranscriptionJobRequest JobRequest = new DeleteTranscriptionJobRequest
                {
                    TranscriptionJobName = "trans"
                };
                // Freeing the job name here is what lets StartTranscriptionJobAsync succeed on the
                // next click.
                await TransClientAWS.DeleteTranscriptionJobAsync(JobRequest);
            }

            catch (Exception ex)
            {
               // Errors from the clients, the S3 read and the JSON parse all end here. The text
               // box may still show the waiting message, since only success replaces it.
               var messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
            }
            // This runs after the try block finishes and after a handled error, so the cursor
            // returns to an arrow in both cases.
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }
        #endregion

        #region Gestion BP - Lire
        private void BtnLire_Click(object sender, RoutedEventArgs e)
        {
            // Reads whatever the transcript box holds at click time, including the waiting message
            // if a transcription is still running.
            Lire(txtTranscrit.Text);
        }

        private void Lire(string strLire)
        {
            // Polly is not called directly: the request is turned into a signed URL and the media
            // element fetches the MP3 from it when playback starts.
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Wait, 1);

            // Paramétrage du service Amazon Polly
            var request = new SynthesizeSpeechRequest
            {
                OutputFormat = OutputFormat.Mp3,
                LanguageCode = Amazon.Polly.LanguageCode.FrFR,
                VoiceId = VoiceId.Mathieu,
                Text = strLire,
                TextType = TextType.Text
            };

            // Génération du flux audio MP3
            mediaElt.Source = new System.Uri(SynthesizeSpeechUtil.GeneratePresignedUrl(AWSCred, regAWS, request));

            // Paramétrage Media et Lecture flux audio
            mediaElt.AudioCategory = Windows.UI.Xaml.Media.AudioCategory.Speech;
            // Play starts playback and returns without waiting for the audio to end. The arrow is
            // restored right away, so the wait cursor only covers building the URL.
            mediaElt.Play();
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }
        #endregion

        #region Gestion BP - Traduire
        private void BtnTrad_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder stays if translation fails, since Traduire's catch only shows a
            // dialog.
            txtTraduit.Text = "Traduction en cours";
            Traduire(txtTranscrit.Text);
        }

        /// <summary>
        /// The languages are fixed, French to English, unlike TraduireEtLire, which lets the
        /// service detect the source.
        /// </summary>
        private async void Traduire(String txtSource)
        {
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Wait, 1);
            AmazonTranslateClient TradClientAWS = new AmazonTranslateClient(AWSCred, regAWS);
            TranslateTextRequest TradRequest = new TranslateTextRequest
            {
                SourceLanguageCode = "fr",
                TargetLanguageCode = "en",
                Text = txtSource
            };
            // A failure here is shown in a dialog, and the cursor returns to an arrow either way.
            try
            {
                var TradResult = await TradClientAWS.TranslateTextAsync(TradRequest);
                // Only a successful call replaces the placeholder text.
                txtTraduit.Text = TradResult.TranslatedText;
            }
            catch (Exception ex)
            {
                var messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
            }
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }
        #endregion

        #region Gestion BP - Lire Traduction
        private void BtnLireTrad_Click(object sender, RoutedEventArgs e)
        {
            LireTrad(txtTraduit.Text);
        }

        /// <summary>
        /// Same steps as Lire, but with a British English voice, for the translated text.
        /// </summary>
        private void LireTrad(string strLire)
        {
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Wait, 1);

            // Paramétrage du service Amazon Polly
            var request = new SynthesizeSpeechRequest
            {
                OutputFormat = OutputFormat.Mp3,
                LanguageCode = Amazon.Polly.LanguageCode.EnGB,
                VoiceId = VoiceId.Brian,
                Text = strLire,
                TextType = TextType.Text
            };

            // Génération du flux audio MP3
            mediaElt.Source = new System.Uri(SynthesizeSpeechUtil.GeneratePresignedUrl(AWSCred, regAWS, request));

            // Paramétrage Media et Lecture flux audio
            mediaElt.AudioCategory = Windows.UI.Xaml.Media.AudioCategory.Speech;
            mediaElt.Play();
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }
        #endregion

        #region Gestion BP - Traduire et Lire
        private void BtnTradEtLire_Click(object sender, RoutedEventArgs e)
        {
            TraduireEtLire(txtTranscrit.Text, "");
        }

        /// <summary>
        /// Translates and speaks in one step. The English result goes straight to Polly and is
        /// never written to a text box.
        /// </summary>
        private async void TraduireEtLire(String txtSource, String txtDestination)
        {
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Wait, 1);

            // Traduction
            AmazonTranslateClient TradClientAWS = new AmazonTranslateClient(AWSCred, regAWS);
            // "auto" asks Translate to detect the source language, so input in other languages can
            // still be spoken in English.
            TranslateTextRequest TradRequest = new TranslateTextRequest
            {
                SourceLanguageCode = "auto",
                TargetLanguageCode = "en",
                Text = txtSource
            };
            // Declared outside the try so the speech step can use it; the return in the catch
            // ensures it is assigned whenever execution reaches the speech request.
            TranslateTextResponse TradResult;
            try
            {
                TradResult = await TradClientAWS.TranslateTextAsync(TradRequest);
            }
            catch (Exception ex)
            {
                // Nothing is read when the translation fails: the error is shown instead.
                var messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
                // The cursor must be reset before this early return, because the reset at the end
                // of the method is skipped.
                Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
                return;
            }

            // Lecture
            var request = new SynthesizeSpeechRequest
            {
                OutputFormat = OutputFormat.Mp3,
                LanguageCode = Amazon.Polly.LanguageCode.EnGB,
                VoiceId = VoiceId.Amy,
                Text = TradResult.TranslatedText,
                TextType = TextType.Text
            };

            // Uses the Amy voice, so the combined action sounds different from reading the
            // translation box with Brian.
            mediaElt.Source = new System.Uri(SynthesizeSpeechUtil.GeneratePresignedUrl(AWSCred, regAWS, request));
            mediaElt.AudioCategory = Windows.UI.Xaml.Media.AudioCategory.Speech;
            mediaElt.Play();
            // As in Lire, this runs once playback has been started, not when it finishes.
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }
        #endregion
    }
}
