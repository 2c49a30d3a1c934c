using Amazon;
using Amazon.Lex;
using Amazon.Lex.Model;
using Amazon.Polly;
using Amazon.Polly.Model;
using Amazon.Runtime;
using Amazon.Translate;
using Amazon.Translate.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.System;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// Pour en savoir plus sur le modèle d’élément Page vierge, consultez la page https://go.microsoft.com/fwlink/?LinkId=234238

namespace ChatbotLex
{
    /// <summary>
    /// Une page vide peut être utilisée seule ou constituer une page de destination au sein d'un frame.
    /// </summary>
    public sealed partial class MainPage : Page
    {
        // Variables pour l'envoi des messages a l'API Lex
        private static RegionEndpoint AWSreg = RegionEndpoint.EUWest1;
        private static BasicAWSCredentials AWSCred = new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY_ID", "YOUR_AWS_SECRET_ACCESS_KEY");

        private static AmazonLexClient lexClient = new AmazonLexClient(AWSCred, AWSreg);
        private PostTextResponse lexResponse;

        private static AmazonTranslateClient translateClient = new AmazonTranslateClient(AWSCred, AWSreg);
        private static AmazonPollyClient pollyClient = new AmazonPollyClient(AWSCred, AWSreg);

        private int prochaineLigne = 0;
        /// <summary>
        /// A fixed user ID keeps every send in one Lex session, so slot values gathered in earlier
        /// messages carry over to later ones.
        /// </summary>
        private string lexUserID = "demoLex";
        private string texteTraduit = "";
        /// <summary>
        /// Every translation request names these terminologies, so each one listed must exist in
        /// the same region or the request fails.
        /// </summary>
        private List<string> termino = new List<string>();

        /// <summary>
        /// Light blue marks the user's messages and coral marks the bot's replies.
        /// </summary>
        private Color lightblue = Colors.LightBlue;
        private Color coral = Colors.Coral;
        public MainPage()
        {
            this.InitializeComponent();
            termino.Add("dentiste");
        }

        // Réponse au click sur btnMessage
        // Envoyer le message à l'API de Lex
        private async void btnMessage_Click(object sender, RoutedEventArgs e)
        {
            AjoutDeuxLignes(lightblue, txtMessage.Text, false);
            // Translation is awaited first because the bot receives only the English text.
            try
            {
                texteTraduit = await TraduireTextMessage(txtMessage.Text, "fr", "en");
            }
            catch (Exception ex)
            {
                MessageDialog messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
                return;
            }
            // This call is not awaited, so the input box is cleared and refocused before the bot's
            // reply arrives.
            GetLexResponse(texteTraduit + " ");

            
            // Effacement des éléments de saisie
            txtMessage.Text = "";
            txtMessage.Focus(FocusState.Keyboard);
        }
   
        // Méthode qui sera appelée pour traduire les messages envoyés et reçus
        private async Task<string> TraduireTextMessage(string texteATraduire, string langueSource, string langueDestination)
        {
            TranslateTextRequest translateRequest;
            TranslateTextResponse translateResponse;

            // Traduire les textes qui doivent l'être
            translateRequest = new TranslateTextRequest
            {
                SourceLanguageCode = langueSource,
                TargetLanguageCode = langueDestination,
                Text = texteATraduire, 
                TerminologyNames = termino
            };
            translateResponse = await translateClient.TranslateTextAsync(translateRequest);
            return translateResponse.TranslatedText;
        }

        // Méthode qui sera appelée pour envoyer les messages à lex
        private async void GetLexResponse(string txtInputLex)
        {
            try 
            {
                PostTextRequest lexRequest = new PostTextRequest()
                {
                    BotAlias = "$LATEST",
                    BotName = "RdvMedecin",
                    UserId = lexUserID,
                    InputText = txtInputLex
                };
                // The reply is kept in a field and read after this await, so when two sends
                // overlap, the one that finishes last sets what is shown.
                lexResponse = await lexClient.PostTextAsync(lexRequest);

                lexRequest = null;
            }
            catch (Exception ex)
            {
                MessageDialog messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
                return;
            }

            string strlexresponsetoshow = "";
            // A reply with a message shows that message. Only a reply without one is treated as the
            // end of the dialogue. Either way the reply is translated into French before it is
            // shown and read.
            if (lexResponse.Message != null)
            {
                strlexresponsetoshow = lexResponse.Message;
            }
            else
            {

                // On détecte ici le fait que Lex nous dit que le dialogue est fini
                // et on va chercher les slots
                if (lexResponse.DialogState == DialogState.ReadyForFulfillment)
                {
                    // The slot names must match those defined on the bot, for example "Your
                    // appointment for a cleaning is confirmed on 2024-05-02 at 10:00".
                    strlexresponsetoshow =
                        "Your appointment for a " + lexResponse.Slots["AppointmentType"] +
                        " is confirmed on " + lexResponse.Slots["Date"] +
                        " at " + lexResponse.Slots["Time"];
                }
                else
                {
                    // cela ne peut pas arriver
                    strlexresponsetoshow = lexResponse.DialogState.ToString();
                }
            }
            try
            {
                strlexresponsetoshow = await TraduireTextMessage(strlexresponsetoshow, "en", "fr");
            }
            catch (Exception ex)
            {
                MessageDialog messageDlg = new MessageDialog(ex.Message);
                await messageDlg.ShowAsync();
                return;
            }
            AjoutDeuxLignes(coral, strlexresponsetoshow, true);
            lireMessage(strlexresponsetoshow);
        }

        // Méthode qui sera appelée pour lire la réponse de Lex
        private void lireMessage(string strLire)
        {

            // Lire la réponse avec Polly via une URL présignée, lire avec mediaElement
            SynthesizeSpeechRequest speechRequest = new SynthesizeSpeechRequest()
            {
                OutputFormat = OutputFormat.Mp3,
                LanguageCode = Amazon.Polly.LanguageCode.FrFR,
                VoiceId = Amazon.Polly.VoiceId.Celine,
                Text = strLire,
                TextType = TextType.Text
            };

            // A presigned URL lets the MediaElement stream the MP3 straight from Polly without the
            // SDK downloading the audio first.
            mediaElt.Source = new Uri(SynthesizeSpeechUtil.GeneratePresignedUrl(AWSCred, AWSreg, speechRequest));
            mediaElt.AudioCategory = Windows.UI.Xaml.Media.AudioCategory.Speech;
            mediaElt.Play();
        }

        // Permettre d'envoyer le message avec Entrée
        private void TxtMessage_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Enter reuses the click handler, so both ways of sending follow the same
            // translate-then-send path.
            if (e.Key == VirtualKey.Enter)
                btnMessage_Click(sender, e);
        }

        //Réponse à l'envoi d'un message à lex ou d'une réponse de lex
        private void AjoutDeuxLignes(Color couleur, string texte, Boolean booDeLex)
        {
            // On ajout deux RowDefinitions une avec le message et une avec un espace
            RowDefinition rowDefinition = new RowDefinition();
            RowDefinition rowDefinition2 = new RowDefinition();

            this.grdChat.RowDefinitions.Add(rowDefinition);
            this.grdChat.RowDefinitions.Add(rowDefinition2);

            rowDefinition2.Height = new GridLength(10);

            var uielement = new Border { Background = new SolidColorBrush(couleur) };

            var textBlock = new TextBlock
            {
                Text = texte,
                TextWrapping = TextWrapping.WrapWholeWords,
                Margin = new Thickness(10, 1, 10, 1),
            };
            if (booDeLex)
            {
                textBlock.HorizontalTextAlignment = TextAlignment.Right;
            }
            else
            {
                textBlock.HorizontalTextAlignment = TextAlignment.Left;
            }
            uielement.Child = textBlock;

            if (booDeLex)
            {
                Grid.SetColumn(uielement, 1);
            }
            else
            {
                Grid.SetColumn(uielement, 0);
            }
            // Spanning two of the three columns puts the user's bubbles in columns 0–1 and the
            // bot's in 1–2, so they sit offset left and right and overlap in the middle.
            Grid.SetColumnSpan(uielement, 2);

            Grid.SetRow(uielement, prochaineLigne);
            // Each message takes a bubble row and a 10-pixel spacer row, so the first message goes
            // in row 0, the second in row 2, and so on.
            prochaineLigne = prochaineLigne + 2;

            grdChat.Children.Add(uielement);

            // On crée un espace entre les messages
            Border spaceBorder = new Border();
            grdChat.Children.Add(spaceBorder);
        }
    }
}
