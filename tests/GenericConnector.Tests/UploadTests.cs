/*
 * Covers sharing a file into the app and uploading it. Helpers build a stored connection whose one
 * target comes from the local server, and write the shared file into a fresh temp folder.
 * Program.IntentOf turns that path into the intent the app starts with. Results are checked by
 * reading the JSON record and the stored file that the server writes into the uploads folder.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using GenericConnector.Droid.ContentResolvers;
using GenericConnector.Localization;
using GenericConnector.TargetList.Model;
using GenericConnector.Upload.AddFile;
using Newtonsoft.Json.Linq;
using RalviVik.Launcher;
using Xunit;

namespace GenericConnector.Tests
{
    public class UploadTests : PhoneTest
    {
        /// <summary>Anna's connection with one stored target, its store dialog's first field preset.</summary>
        private async Task<Connection> AnnaWithAsync(string targetName, string dialogId = null, string value = null)
        {
            var anna = Anna();
            var web = new WebManager();
            var target = (await web.GetConnectionTargetsAsync(anna)).Single(t => t.Name == targetName);
            if (dialogId != null)
            {
                target.StoreDialog = (await web.GetStoreDialogsAsync(anna)).Single(d => d.Id == dialogId);
                target.StoreDialog.Fields[0].SetValue(value);
            }
            anna.Targets.Add(target);
            return anna;
        }

        /// <summary>
        /// The default text is 13 characters long, which is the 13 B that the share page shows for
        /// it.
        /// </summary>
        private static string SharedFile(string name, string text = "%PDF-1.4 test")
        {
            var path = Path.Combine(TempFolder("share"), name);
            File.WriteAllText(path, text);
            return path;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SharedFileIsUploadedWithTheTargetsIndexValues(bool openedWithViewAction)
        {
            await StoreAsync(await AnnaWithAsync("Invoices", "dlg-invoice-quick", "ACME Ltd"));
            string path = SharedFile("invoice #7.pdf");

            Start(Program.IntentOf(path, openedWithViewAction));
            var screen = Tap("Invoices");

            // Tapping the target uploads at once, and the alert names both the file and the
            // target. After ok, no uploading text stays on screen.
            Assert.Contains("alert: Upload: invoice #7.pdf was stored in Invoices.", screen);
            Assert.DoesNotContain(StringResources.uploading, Run("ok"));
            // Each upload leaves one JSON record. index maps a column to a list of values, so [0]
            // is the single value preset on the first field.
            var record = JObject.Parse(File.ReadAllText(Assert.Single(Directory.GetFiles(Uploads, "*.json"))));
            Assert.Equal("fc-invoices", (string)record["targetId"]);
            Assert.Equal("dlg-invoice-quick", (string)record["dialogId"]);
            Assert.Equal("ACME Ltd", (string)record["index"]["COMPANY"][0]);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(Path.Combine(Uploads, (string)record["storedFile"])));
        }

        [Theory]
        [InlineData("scan.2015.pdf", ".pdf")]
        [InlineData("notes", "")]
        public void ContentUriGivesNameSizeExtensionAndStream(string name, string extension)
        {
            var uri = "content://files" + SharedFile(name, "12345");

            var file = new ContentUriWrapperFactory(uri, Android.Net.Uri.Parse(uri), new ContentResolver()).createFileInfoWrapper();

            Assert.Equal((name, 5L, extension), (file.Name, file.Length, file.Extension));
            Assert.Equal("12345", new StreamReader(file.CreateStream()).ReadToEnd());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task EscapedSpaceInTheSharedUriIsShownAsASpace(bool asContentUri)
        {
            await StoreAsync(await AnnaWithAsync("Anna's tray"));
            string path = SharedFile("my doc.pdf");
            // The content case writes the space as %20. The assert shows that both forms carry %20
            // in the stream extra, yet the page and the record show a plain space.
            var intent = Program.IntentOf(asContentUri ? "content://files" + path.Replace(" ", "%20") : path);
            Assert.Contains("%20", intent.Extras.GetParcelable(Intent.ExtraStream).ToString());

            var screen = Start(intent);

            Assert.Contains("- my doc.pdf (13 B)", screen);
            Tap("Anna's tray");
            Assert.Equal("my doc.pdf", (string)JObject.Parse(File.ReadAllText(Directory.GetFiles(Uploads, "*.json").Single()))["fileName"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ShareWithNoTargetShowsTheErrorText(bool connectionStored)
        {
            // Without a stored connection, the missing-connection text shows. With a stored
            // connection that has no targets, the no-targets text shows.
            if (connectionStored)
            {
                await StoreAsync(Anna());
            }

            var screen = Start(Program.IntentOf(SharedFile("a.pdf")));

            Assert.IsType<UploadPage>(Phone.CurrentPage);
            Assert.Contains(connectionStored ? StringResources.error_no_targets_defined : StringResources.error_missing_connection, screen);
        }

        [Fact]
        public async Task UnreadableShareShowsThePageWithoutFile()
        {
            await StoreAsync(await AnnaWithAsync("Anna's tray"));

            // The path points into a new empty folder, so the file does not exist, and ok
            // dismisses the alert shown for it.
            Start(Program.IntentOf(Path.Combine(TempFolder("share"), "gone.pdf")));
            var screen = Run("ok");

            Assert.Contains("- " + StringResources.no_file, screen);
            Tap("Anna's tray");
            // A tap with no file sends nothing, so the uploads folder stays empty.
            Assert.Empty(Directory.GetFiles(Uploads));
        }
    }
}
