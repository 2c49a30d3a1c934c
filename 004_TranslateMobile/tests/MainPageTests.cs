using System;
using System.Collections.Generic;
using System.IO;

using Stubs.FormsPlatform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace TranslateMobile.Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// Keeps each URL passed to Lire, in call order, instead of fetching it, so a test can
        /// count the readings and inspect their query.
        /// </summary>
        private class LecteurEnregistreur : MainPage.ITextToSpeech
        {
            public List<string> URLs = new List<string>();

            public void Lire(string strURL) => URLs.Add(strURL);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets an empty recorder and a
        /// fresh page.
        /// </summary>
        private readonly LecteurEnregistreur lecteur = new LecteurEnregistreur();
        private readonly MainPage page;

        public MainPageTests()
        {
            FormsStub.Init();
            // RegisterSingleton makes the page receive this very recorder, whose list the asserts
            // then read.
            DependencyService.RegisterSingleton<MainPage.ITextToSpeech>(lecteur);
            page = (MainPage)new App().MainPage;
            page.IsPlatformEnabled = true;
        }

        private T Controle<T>(string nom) where T : Element => page.FindByName<T>(nom);

        [Fact]
        public void StartUpOffersEveryLanguageAsSourceAndTheTerminologyTargetsAsDestination()
        {
            Assert.Equal(22, Controle<Picker>("pkrSource").Items.Count);
            // nomspropres also targets hi, which the app's list lacks.
            Assert.Equal(new[] { "Anglais", "Allemand", "Espagnol", "Italien" }, Controle<Picker>("pkrDest").Items);
        }

        [Theory]
        [InlineData("pkrSource", "pkrDest")]
        [InlineData("pkrDest", "pkrSource")]
        public void TraduireStaysDisabledUntilBothLanguagesAreChosen(string premier, string second)
        {
            Controle<Picker>(premier).SelectedIndex = 0;
            Assert.False(Controle<Button>("btnTrad").IsEnabled);

            Controle<Picker>(second).SelectedIndex = 0;
            Assert.True(Controle<Button>("btnTrad").IsEnabled);
        }

        [Theory]
        [InlineData("Anglais", "Je vais de London à Munich", "Matthew", "en-US")]
        [InlineData("Allemand", "Je vais de London à München", "Hans", "de-DE")]
        [InlineData("Espagnol", "Je vais de Londres à Múnich", "Miguel", "es-US")]
        [InlineData("Italien", "Je vais de Londra à Monaco di Baviera", "Joey", "en-US")]
        public void TraduirePutsTheTermsInAndReadsTheTranslationInTheTargetVoice(string destination, string traduction, string voix, string langueVoix)
        {
            Controle<Editor>("txtSource").Text = "Je vais de Londres à Munich";
            Controle<Picker>("pkrSource").SelectedItem = "Français";
            Controle<Picker>("pkrDest").SelectedItem = destination;

            Controle<Button>("btnTrad").SendClicked();

            // Example with Allemand: the terms turn Londres into London and Munich into München,
            // while the rest of the sentence passes through unchanged.
            Assert.Equal(traduction, Controle<Editor>("txtDest").Text);
            string url = Assert.Single(lecteur.URLs);
            // The URL's Text value is escaped, spaces as %20 and à as %C3%A0, so the expectation
            // is escaped the same way before searching.
            Assert.Contains("Text=" + Uri.EscapeDataString(traduction), url);
            Assert.Contains("VoiceId=" + voix, url);
            // Polly refuses a language code that the voice doesn't speak.
            Assert.Contains("LanguageCode=" + langueVoix, url);
        }

        [Fact]
        public void ATranslateErrorIsShownInAnAlertWhenThePageOpensAndOnTraduire()
        {
            var alertes = new List<string>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, alerte) => alertes.Add(alerte.Message));
            // Translate fails on every call once the terminology is gone.
            Environment.SetEnvironmentVariable("TRANSLATE_TERMINOLOGY_DIR", Directory.CreateTempSubdirectory().FullName);
            try
            {
                Controle<Picker>("pkrSource").SelectedItem = "Français";
                Controle<Picker>("pkrDest").SelectedItem = "Anglais";
                Controle<Button>("btnTrad").SendClicked();

                // A second App is built while the folder is empty, so its page fails on opening;
                // enabling its platform shows that held alert.
                new App().MainPage.IsPlatformEnabled = true;
            }
            finally
            {
                Environment.SetEnvironmentVariable("TRANSLATE_TERMINOLOGY_DIR", null);
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            }

            // One alert comes from Traduire on the constructor's page, built before the folder
            // changed, and one from the second page opening.
            Assert.Equal(2, alertes.Count);
            Assert.All(alertes, message => Assert.Contains("nomspropres does not exist", message));
            Assert.Empty(lecteur.URLs);
        }
    }
}
