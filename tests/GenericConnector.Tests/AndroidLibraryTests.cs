using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Accounts;
using Android.Content;
using Android.OS;
using GenericConnector.Droid.Library;
using SQLite;
using Xunit;

namespace GenericConnector.Tests
{
    public class AndroidLibraryTests : PhoneTest
    {
        [Fact]
        public void AuthenticatorIsBoundOnlyForItsAction()
        {
            var binder = new AccountAuthenticatorService().OnBind(new Intent(AccountManager.ActionAuthenticatorIntent));

            // A second bind with the authenticator action returns the very same binder, so every
            // caller talks to one authenticator; other actions get null.
            Assert.Same(binder, new AccountAuthenticatorService().OnBind(new Intent(AccountManager.ActionAuthenticatorIntent)));
            Assert.Null(new AccountAuthenticatorService().OnBind(new Intent(Intent.ActionMain)));
            // The binder hands out the authenticator itself as its local interface, which lets the
            // test call it without going through the account manager.
            var authenticator = (AbstractAccountAuthenticator)((Android.OS.Binder)binder).QueryLocalInterface(null);
            // AddAccount answers with an empty bundle and EditProperties throws
            // NotSupportedException.
            Assert.Empty(authenticator.AddAccount(null, "com.ralvivik.genericconnector", null, null, null).KeySet());
            Assert.Throws<NotSupportedException>(() => authenticator.EditProperties(null, "com.ralvivik.genericconnector"));
        }

        [Fact]
        public async Task ConnectionsAreStoredUnderTheAccountTypeOfTheAuthenticator()
        {
            var xml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "xml", "authenticator.xml"));
            // The account type is read from the authenticator resource, so this test follows any
            // change to that file.
            var accountType = xml.Root.Attributes().Single(a => a.Name.LocalName == "accountType").Value;

            await StoreAsync(Anna("Office"));

            var account = AccountManager.Get(Android.App.Application.Context).GetAccountsByType(accountType).Single();
            // The account name joins address, "Demo" and user name with '|', which keeps one
            // account per user and server.
            Assert.Equal(Address + "|Demo|anna", account.Name);
        }

        [Theory]
        [InlineData("error_add_account")]
        [InlineData("error_no_connection")]
        [InlineData("error_remove_account")]
        [InlineData("error_update_account")]
        public void LibraryStringsComeFromItsEmbeddedResources(string name)
        {
            var strings = typeof(DatabaseManager).Assembly.GetType("GenericConnector.Droid.Localization.StringResources");
            // The texts are non-public static properties, so both binding flags are needed. A
            // missing name makes GetProperty return null and the test fails.
            var text = strings.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as string;
            Assert.False(string.IsNullOrEmpty(text));
        }

        public class Note
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Text { get; set; }
        }

        [Fact]
        public void WhatOneSQLiteConnectionWritesTheNextReads()
        {
            var text = Guid.NewGuid().ToString();
            using (var connection = new SQLiteConnector().GetConnection())
            {
                connection.CreateTable<Note>();
                connection.Insert(new Note { Text = text });
            }
            // A second connection reads the row, so the value must have reached the database file.
            using (var connection = new SQLiteConnector().GetConnection())
            {
                Assert.Equal(1, connection.Table<Note>().Count(n => n.Text == text));
                connection.DropTable<Note>();
            }
            // The database lives in the Personal folder under this file name.
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GenericConnectorSQLite.db3")));
        }
    }
}
