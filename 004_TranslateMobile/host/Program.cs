using System;
using System.IO;
using System.Linq;
using System.Net.Http;

using Stubs.FormsPlatform;
using Xamarin.Forms;

namespace TranslateMobile.Host
{
    /// <summary>
    /// Does the host's part of a phone on this machine: starts the App on the platform stand-in, then
    /// delivers one user's input to the page's controls: TranslateMobile.Host "texte" [langue source] [langue destination].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            FormsStub.Init();
            DependencyService.Register<MainPage.ITextToSpeech, LecteurAudio>();
            var page = (MainPage)new App().MainPage;
            // The platform shows the page; an alert that the page raised before that is shown then.
            page.IsPlatformEnabled = true;

            page.FindByName<Editor>("txtSource").Text = args.ElementAtOrDefault(0);
            // A user chooses a language by its place in the list; a name that the list lacks leaves the picker unchosen.
            Picker pkrSource = page.FindByName<Picker>("pkrSource");
            pkrSource.SelectedIndex = pkrSource.Items.IndexOf(args.ElementAtOrDefault(1));
            Picker pkrDest = page.FindByName<Picker>("pkrDest");
            pkrDest.SelectedIndex = pkrDest.Items.IndexOf(args.ElementAtOrDefault(2));

            Button btnTrad = page.FindByName<Button>("btnTrad");
            if (!btnTrad.IsEnabled)
            {
                Console.WriteLine("Traduire est désactivé : choisissez une langue source et une langue destination.");
                return 1;
            }
            btnTrad.SendClicked();
            Console.WriteLine(page.FindByName<Editor>("txtDest").Text);
            return 0;
        }
    }

    /// <summary>
    /// Plays the presigned URL as a phone's player does: fetches it over HTTP. There is no sound device here,
    /// so the audio goes to a file.
    /// </summary>
    public class LecteurAudio : MainPage.ITextToSpeech
    {
        public void Lire(string strURL)
        {
            using (var client = new HttpClient())
            {
                HttpResponseMessage response;
                try
                {
                    response = client.GetAsync(strURL).GetAwaiter().GetResult();
                }
                catch (HttpRequestException ex)
                {
                    Console.WriteLine("Lecture impossible : " + ex.Message);
                    return;
                }
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("Lecture impossible : " + (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    return;
                }
                string fichier = Path.Combine(Path.GetTempPath(), "traduction.mp3");
                File.WriteAllBytes(fichier, response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                Console.WriteLine("Audio : " + fichier + " (" + new FileInfo(fichier).Length + " octets)");
            }
        }
    }
}
