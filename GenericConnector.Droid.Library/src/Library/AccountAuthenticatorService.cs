/*
 * Registers an Android account authenticator service for the app's accounts and hands the system
 * its binder. OnBind answers only the authenticator intent action and builds one shared
 * AccountAuthenticatorImpl, reusing it on later binds. That authenticator does almost nothing:
 * adding an account returns an empty Bundle, and every other operation throws
 * NotSupportedException.
 */
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;

namespace GenericConnector.Droid.Library
{
    [Service]
    [IntentFilter (new[] { "android.accounts.AccountAuthenticator" })]
    [MetaData("android.accounts.AccountAuthenticator", Resource = "@xml/authenticator")]
    public class AccountAuthenticatorService : Service
    {
        // Static, so one authenticator instance is shared by every instance of this service for
        // the life of the process; OnBind creates it on first use.
        private static AccountAuthenticatorImpl accountAuthenticator = null;

        private class AccountAuthenticatorImpl : AbstractAccountAuthenticator
        {
            public AccountAuthenticatorImpl(Context context) : base(context)
            {
            }

            public override Bundle EditProperties(AccountAuthenticatorResponse response, string accountType)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Returns an empty Bundle with no intent or account data in it. The accounts
            /// themselves are created elsewhere through AccountManager.AddAccountExplicitly.
            /// </summary>
            public override Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options)
            {
                return new Bundle();
            }

            public override Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options)
            {
                throw new System.NotSupportedException();
            }

            public override Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
            {
                throw new System.NotSupportedException();
            }

            public override string GetAuthTokenLabel(string authTokenType)
            {
                throw new System.NotSupportedException();
            }

            public override Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options)
            {
                throw new System.NotSupportedException();
            }

            public override Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] requiredFeatures)
            {
                throw new System.NotSupportedException();
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            IBinder binder = null;
            // Binds for any other action return null, which refuses the bind.
            if (intent.Action.Equals(AccountManager.ActionAuthenticatorIntent))
            {
                if (accountAuthenticator == null)
                {
                    accountAuthenticator = new AccountAuthenticatorImpl(this);
                }
                // The binder comes from the base AbstractAccountAuthenticator and is what the
                // system account service calls into.
                binder = accountAuthenticator.IBinder;
            }

            return binder;
        }
    }
}
