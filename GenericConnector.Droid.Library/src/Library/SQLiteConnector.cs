/*
 * Supplies SQLite connections to a database file with a fixed name in the app's Personal folder.
 * Each call opens a new SQLiteConnection, and the caller owns it and must dispose of it.
 */
using System;
using GenericConnector.Database;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;

namespace GenericConnector.Droid.Library
{
    public class SQLiteConnector : ISQLite
    {
        public SQLiteConnector()
        {
        }

        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "GenericConnectorSQLite.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Documents folder
            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            // The Android platform object lets the portable SQLite.Net library use the native
            // SQLite on the device.
            return new SQLiteConnection(new SQLitePlatformAndroid(), path);
        }
    }
}
