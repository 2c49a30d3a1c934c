/*
 * Starts the Xamarin.Forms application by loading its XAML resources and showing the translation
 * page; the lifecycle hooks are empty.
 */
using Xamarin.Forms;

namespace TranslateMobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
