/*
 * Stores connections as Android accounts of one fixed type, so the AccountManager keeps them. Each
 * account is named "url|organization|username". The password is the account password. The display
 * name, the targets-available flag and the targets (as JSON) go in user data. GetConnectionsAsync
 * rebuilds Connection objects by splitting that name and reading the user data back. Add, update
 * and remove work out the same name from a Connection, and update and remove find the existing
 * account with getAccount. Update either edits the account in place or, when the name would
 * change, removes it and adds a new one.
 */
using System.Collections.Generic;
using GenericConnector.TargetList.Model;
using Android.Accounts;
using Android.App;
using Android.Content;
using SQLite.Net;
using Newtonsoft.Json;
using Android.OS;
using System.Threading.Tasks;
using System;
using GenericConnector.Database;


namespace GenericConnector.Droid.Library
{
    public class DatabaseManager : ICredentialsStorage
    {
        private static DatabaseManager singleton = null;

        /// <summary>
        /// Set from Application.Context, so it is the application context and not an activity. It
        /// is used both for AccountManager.Get and for looking up error strings.
        /// </summary>
        private Context context;

        private static readonly string KEY_TARGETS = "targets_v2";

        private static readonly string CONNECTION_NAME = "name";
        private static readonly string CONNECTION_TARGETS_FULL = "targets_full";

        /// <summary>
        /// Account type that every account here is created with and filtered by. Accounts of any
        /// other type are never seen.
        /// </summary>
        private string type;
        private Queue<Connection> queueConn;

        private DatabaseManager()
        {
            context = Application.Context;
            queueConn = new Queue<Connection>();
            type = "com.ralvivik.genericconnector";
        }

        public static DatabaseManager Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new DatabaseManager();
                }
                return singleton;
            }
        }

        /// <summary>
        /// Matches the full account name, the "url|organization|user" string.
        /// </summary>
        public Account getAccount(string accountName)
        {
            // Linear scan over this type's accounts with exact, case-sensitive string equality;
            // returns null when nothing matches.
            AccountManager accountManager = AccountManager.Get(context);
            foreach (Account account in accountManager.GetAccountsByType(type))
            {
                if (account.Name.Equals(accountName))
                {
                    return account;
                }
            }
            return null;
        }

        public Task<List<Connection>> GetConnectionsAsync()
        {
            var accountManager = AccountManager.Get(context);

            // The account reads run on a thread-pool thread. The AccountManager handle is taken on
            // the calling thread before that.
            return Task.Run(() =>
            {
                var connections = new List<Connection>();

                foreach (Account account in accountManager.GetAccountsByType(type))
                {
                    // A name such as "server|team|user1" splits into url "server", organization
                    // "team" and username "user1". Only the first three pieces are read.
                    string[] accName = account.Name.Split('|');
                    var url = accName[0];
                    var org = accName[1];
                    var username = accName[2];
                    var name = accountManager.GetUserData(account, CONNECTION_NAME);
                    // The flag is stored as bool.ToString(), "True" or "False", which
                    // Convert.ToBoolean parses back. A missing value reads as false.
                    bool areTargetsAvailable = Convert.ToBoolean(accountManager.GetUserData(account, CONNECTION_TARGETS_FULL));

                    var connection = new Connection(url, org, username, name);
                    connection.Password = accountManager.GetPassword(account);
                    connection.AreTargetsAvailable = areTargetsAvailable;
                    var jsonTargets = accountManager.GetUserData(account, KEY_TARGETS);
                    if (jsonTargets != null)
                    {
                        // TypeNameHandling.Auto matches the setting used when writing, so $type
                        // hints let Target subtypes come back as their own types. When no targets
                        // entry exists, the list is left as the Connection constructor made it.
                        connection.Targets.AddRange(JsonConvert.DeserializeObject<List<Target>>(jsonTargets, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));
                    }

                    connections.Add(connection);
                }

                return connections;
            });
        }

        public Task AddConnectionAsync(Connection conn)
        {
            // Checked before Task.Run, so a null argument throws straight to the caller instead of
            // faulting the returned task.
            if (conn == null)
                throw new CredentialsStorageException(context.GetString(Resource.String.error_no_connection));

            var accountManager = AccountManager.Get(context);

            return Task.Run(() =>
            {
                var accName = conn.Url + '|' + conn.Organization + '|' + conn.Username;

                var data = new Bundle();
                data.PutString(CONNECTION_NAME, conn.Name);
                data.PutString(KEY_TARGETS, JsonConvert.SerializeObject(conn.Targets, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));
                data.PutString(CONNECTION_TARGETS_FULL, conn.AreTargetsAvailable.ToString());

                Account account = new Account(accName, type);

                // AddAccountExplicitly returns false when the account cannot be added, for example
                // when one with the same name and type already exists. That case becomes a
                // user-presentable error inside the task.
                if (!accountManager.AddAccountExplicitly(account, conn.Password, data))
                {
                    throw new CredentialsStorageException(context.GetString(Resource.String.error_add_account))
                    {
                        UserPresentable = true
                    };
                }
            });
        }

        public async Task UpdateConnectionAsync(Connection oldCon, Connection newCon)
        {
            var accountManager = AccountManager.Get(context);
            var oldAcc = oldCon.Url + '|' + oldCon.Organization + '|' + oldCon.Username;
            var newAcc = newCon.Url + '|' + newCon.Organization + '|' + newCon.Username;
            // The lookup uses the old key, because the stored account is still named after the old
            // connection.
            var account = getAccount(oldAcc);

            if (account == null)
                throw new CredentialsStorageException(context.GetString(Resource.String.error_update_account));

            // The name is the account's identity, so if url, organization and username are
            // unchanged, the password and user data are updated in place.
            if (oldAcc.Equals(newAcc))
            {
                if (!oldCon.Password.Equals(newCon.Password))
                {
                    accountManager.SetPassword(account, newCon.Password);
                }

                accountManager.SetUserData(account, KEY_TARGETS, JsonConvert.SerializeObject(newCon.Targets, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));
                accountManager.SetUserData(account, CONNECTION_NAME, newCon.Name);
                accountManager.SetUserData(account, CONNECTION_TARGETS_FULL, newCon.AreTargetsAvailable.ToString());
            }
            else
            {
                // Removal is awaited before the add. If the add then fails, the old account stays
                // removed.
                await RemoveConnectionAsync(oldCon);
                await AddConnectionAsync(newCon);
            }
        }

        public Task RemoveConnectionAsync(Connection conn)
        {
            var accountManager = AccountManager.Get(context);

            var accName = conn.Url + '|' + conn.Organization + '|' + conn.Username;
            var account = getAccount(accName);

            if (account == null)
                throw new CredentialsStorageException(context.GetString(Resource.String.error_update_account));

            try
            {
                // Null callback and handler, so the result is only read through the returned
                // future.
                var future = accountManager.RemoveAccount(account, null, null);

                return Task.Run(() =>
                {
                    // Blocks for up to 5000 ms, but on a thread-pool thread, so the caller is not
                    // blocked. A timeout exception here faults the returned task as it is and is
                    // not turned into a CredentialsStorageException.
                    var result = future.GetResult(5000, Java.Util.Concurrent.TimeUnit.Milliseconds);

                    if (!((Java.Lang.Boolean) result).BooleanValue())
                        throw new CredentialsStorageException(context.GetString(Resource.String.error_remove_account));
                });
            }
            catch
            {
                throw new CredentialsStorageException(context.GetString(Resource.String.error_remove_account));
            }
        }
    }
}
