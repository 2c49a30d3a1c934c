// Stand-in for a Xamarin.Forms platform (Android, iOS, GTK), none of which is served here.
// It lets the app's shared code run on .NET: work runs on the calling thread, nothing is rendered, and
// a page's alerts are printed.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.FormsPlatform
{
    public class FormsStub : IPlatformServices, ISystemResourcesProvider
    {
        /// <summary>Does what a platform's Forms.Init does before the App is created.</summary>
        public static void Init()
        {
            Device.PlatformServices = new FormsStub();
            DependencyService.Register<ISystemResourcesProvider, FormsStub>();
            // A platform shows a page's alerts; this one prints them and answers with the cancel button.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(FormsStub), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsStub), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine(alert.Title + " : " + alert.Message);
                alert.SetResult(false);
            });
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public bool IsInvokeRequired => false;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string RuntimePlatform => "Stub";
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 0;
        public Color GetNamedColor(string name) => Color.Default;

        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }
}
