using System;
using System.Collections.Generic;

using Stubs.FormsPlatform;
using Xamarin.Forms;
using Xunit;

namespace TranslateMobile.Tests
{
    public class MainPageTests
    {
        private class LecteurEnregistreur : MainPage.ITextToSpeech
        {
            public List<string> URLs = new List<string>();

            public void Lire(string strURL) => URLs.Add(strURL);
        }

        private readonly LecteurEnregistreur lecteur = new LecteurEnregistreur();
        private readonly MainPage page;

        public MainPageTests()
        {
            FormsStub.Init();
            DependencyService.RegisterSingleton<MainPage.ITextToSpeech>(lecteur);
            page = (MainPage)new App().MainPage;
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
        [InlineData("Anglais", "Je vais de London à Munich", "Matthew")]
        [InlineData("Allemand", "Je vais de London à München", "Hans")]
        [InlineData("Espagnol", "Je vais de Londres à Múnich", "Miguel")]
        [InlineData("Italien", "Je vais de Londra à Monaco di Baviera", "Joey")]
        public void TraduirePutsTheTermsInAndReadsTheTranslationInTheTargetVoice(string destination, string traduction, string voix)
        {
            Controle<Editor>("txtSource").Text = "Je vais de Londres à Munich";
            Controle<Picker>("pkrSource").SelectedItem = "Français";
            Controle<Picker>("pkrDest").SelectedItem = destination;

            Controle<Button>("btnTrad").SendClicked();

            Assert.Equal(traduction, Controle<Editor>("txtDest").Text);
            string url = Assert.Single(lecteur.URLs);
            Assert.Contains("Text=" + Uri.EscapeDataString(traduction), url);
            Assert.Contains("VoiceId=" + voix, url);
        }
    }
}
