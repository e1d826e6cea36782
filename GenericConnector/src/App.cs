using System;
using System.Linq;
using System.Threading.Tasks;
using GenericConnector.Localization;
using GenericConnector.TargetList.View;
using GenericConnector.Upload.AddFile;
using GenericConnector.Upload.Model;
using Xamarin.Forms;

namespace GenericConnector
{
    /// <summary>
    /// The shared app: it opens on the target list, or on the upload page when another app shares
    /// a file, and shows the errors that ExceptionHelper sends as alerts.
    /// </summary>
    public class App : Application
    {
        private static App current;

        public App(INativeService service)
        {
            // A new start retires the app before it, so only one view model and one app answer.
            current?.Retire();
            current = this;
            Service = service;
            WebManager = new WebManager();
            ResourceManager = new ResourceManager(this);
            Resources = new ResourceDictionary
            {
                { "EntryHintColor", Color.FromRgb(0x99, 0x99, 0x99) },
                { "EntryTextColor", Color.FromRgb(0x33, 0x33, 0x33) }
            };

            MessagingCenter.Subscribe<Exception, string>(this, "UserError", (e, message) => ShowAlert(message));
            MessagingCenter.Subscribe<Exception, Tuple<string, string>>(this, "ServerError", (e, messages) => ShowAlert(messages.Item1, messages.Item2));
            MessagingCenter.Subscribe<Exception, Tuple<string, string>>(this, "CriticalError", (e, messages) => ShowAlert(messages.Item1, messages.Item2));
        }

        public static INativeService Service { get; private set; }

        public static WebManager WebManager { get; private set; }

        public static ResourceManager ResourceManager { get; private set; }

        public void navigateToTargetList()
        {
            SetRootPage(new TargetListPage());
        }

        public async Task navigateToUploadPageAsync(AbsFileInfoWrapperFactory factory)
        {
            // The wrapper is made here, so a shared stream that can't be read fails before the page shows.
            var file = factory?.createFileInfoWrapper();
            var page = new UploadPage(factory, file);
            SetRootPage(page);
            await page.LoadConnectionsAsync();
        }

        protected override void OnSleep()
        {
            // Removals still waiting for undo are stored when the app is left.
            MessagingCenter.Send(this, "DeleteTarget");
        }

        private void SetRootPage(Page page)
        {
            DropTargetListPage();
            MainPage = new NavigationPage(page);
        }

        private void Retire()
        {
            DropTargetListPage();
            MessagingCenter.Unsubscribe<Exception, string>(this, "UserError");
            MessagingCenter.Unsubscribe<Exception, Tuple<string, string>>(this, "ServerError");
            MessagingCenter.Unsubscribe<Exception, Tuple<string, string>>(this, "CriticalError");
        }

        private void DropTargetListPage()
        {
            ((MainPage as NavigationPage)?.RootPage as TargetListPage)?.Drop();
        }

        private void ShowAlert(string message, string developerMessage = null)
        {
            if (developerMessage != null)
            {
                Console.Error.WriteLine(developerMessage);
            }
            var page = (MainPage as NavigationPage)?.CurrentPage ?? MainPage;
            page?.DisplayAlert(StringResources.error_title, message, StringResources.ok);
        }
    }
}
