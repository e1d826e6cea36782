using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Runtime;
using GenericConnector.Droid.Library;
using GenericConnector.EditConnection.View;
using GenericConnector.Localization;
using GenericConnector.TargetList.Model;
using Xunit;

namespace GenericConnector.Tests
{
    public class ConnectionTests : PhoneTest
    {
        [Fact]
        public async Task AddedConnectionListsAndStoresItsDefaultTargets()
        {
            Start();
            var screen = Add("Work", "anna", "secret1");

            Assert.Contains("Work | anna@" + Address, screen);
            Assert.Contains("] Anna's tray", screen);
            // Stored() gives "name | user:target,target" per connection, with connections joined
            // by ';'.
            Assert.Equal("Work | anna:Anna's tray", await Stored());
        }

        [Theory]
        [InlineData("ben", "wrong", "The user name or the password is wrong.")]
        [InlineData("anna", "secret1", "The connection could not be stored: it may exist already.")]
        public async Task FailedAddShowsAnAlertAndStoresNothing(string user, string password, string alert)
        {
            await StoreAsync(Anna());
            Start();
            var screen = Add("New", user, password);

            // A failed save leaves the edit page open and adds nothing, so only the connection
            // stored beforehand remains.
            Assert.Contains("alert: Error: " + alert, screen);
            Assert.IsType<EditConnectionPage>(Phone.CurrentPage);
            Assert.Equal("Work | anna:", await Stored());
        }

        [Theory]
        [InlineData("type 2 Home", "Home | anna:Scan tray")]
        [InlineData("type 6 secret1", "Work | anna:Anna's tray")]
        [InlineData("type 5 ben;type 6 secret2", "Work | ben:")]
        public async Task EditFetchesTargetsAgainOnlyWhenCredentialsChange(string edits, string stored)
        {
            // The stored password is out of date: an edit that fetches targets with it fails.
            var work = Anna("Work", "old");
            work.Targets.Add(Scan());
            await StoreAsync(work);
            Start();
            Tap("Work |");
            // Each case types its edits into the open edit page and then saves with "tap 1". A
            // name change keeps the stored Scan tray. A password change fetches targets again and
            // replaces it with Anna's tray. Ben's credentials fetch an empty list.
            var screen = Run(edits.Split(';').Append("tap 1").ToArray());

            // Only the connection name, up to '@', is compared with the list line.
            Assert.Contains(stored.Split(':')[0] + "@", screen);
            Assert.Equal(stored.Contains("Scan"), screen.Contains("Scan tray"));
            Assert.Equal(stored, await Stored());
        }

        [Theory]
        [InlineData("Anna's tray", "undo", "Work | anna:Anna's tray,Scan tray;Ben | ben:Scan tray")]
        [InlineData("Work |", "undo", "Work | anna:Anna's tray,Scan tray;Ben | ben:Scan tray")]
        [InlineData("Anna's tray", "quit", "Work | anna:Scan tray;Ben | ben:Scan tray")]
        [InlineData("Work |", "tap 1", "Ben | ben:Scan tray")]
        public async Task RemovalIsUndoneInPlaceOrStoredWhenThePageIsLeft(string row, string end, string stored)
        {
            await StoreTwo();
            var before = Start();
            // The touchable numbered just after the row removes it, as the next assertion checks.
            var screen = Run("tap " + (Number(before, row) + 1));
            Assert.DoesNotContain(row, screen);

            if (end == "undo")
            {
                // Undo must bring back the exact screen from before the removal. The page is then
                // left with quit, so nothing may be stored as removed.
                Assert.Equal(before, Tap("Undo"));
                end = "quit";
            }
            Run(end);
            Assert.Equal(stored, await Stored());
        }

        [Theory]
        [InlineData("Scan tray", false)]
        [InlineData("Work |", true)]
        public async Task AtMostOneTargetIsTheGlobalDefault(string removed, bool leaveBetween)
        {
            await StoreTwo(globalDefault: true);
            var screen = Start();
            screen = Run("tap " + (Number(screen, removed) + 1));
            if (leaveBetween)
            {
                // Leaving the page and coming back stores the removal before the new default is
                // chosen.
                screen = Run("tap 1", "back");
            }
            // The fourth touchable after Ben's row makes Ben's Scan tray the global default, and
            // no alert may appear.
            Assert.DoesNotContain("alert", Run("tap " + (Number(screen, "Ben |") + 4)));
            Run("quit");

            // A fresh start reads everything back from the database, so the single default must
            // also hold in storage.
            Phone.Reset();
            screen = Start();
            Assert.Single(Regex.Matches(screen, @"\| \(global default\)"));
            Assert.Contains("Scan tray | (global default)", screen.Substring(screen.IndexOf("Ben |")));
            Assert.Single((await DatabaseManager.Instance.GetConnectionsAsync()).SelectMany(c => c.Targets), t => t.GlobalDefault);
        }

        private string Add(string name, string user, string password)
        {
            Tap(StringResources.add_connection);
            // Entries 2 to 6 take name, address, "Demo", user and password, and touchable 1 saves.
            return Run("type 2 " + name, "type 3 " + Address, "type 4 Demo", "type 5 " + user, "type 6 " + password, "tap 1");
        }

        private static Target Scan() => new Target { Id = "tray-scan", Name = "Scan tray" };

        private async Task StoreTwo(bool globalDefault = false)
        {
            var work = Anna();
            work.Targets.Add(new Target { Id = "tray-anna", Name = "Anna's tray", IsDefault = true, GlobalDefault = globalDefault });
            work.Targets.Add(Scan());
            await StoreAsync(work);
            // Ben's only target is a Scan tray, so tray removals elsewhere must leave his row
            // alone.
            await StoreAsync(new Connection(Address, "Demo", "ben", "Ben") { Password = "secret2", Targets = { Scan() } });
        }

        private static async Task<string> Stored()
        {
            var connections = await DatabaseManager.Instance.GetConnectionsAsync();
            return string.Join(";", connections.Select(c => c.Name + " | " + c.Username + ":" + string.Join(",", c.Targets.Select(t => t.Name))));
        }
    }
}
