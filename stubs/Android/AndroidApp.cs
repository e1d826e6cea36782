// Stand-in for the phone: the Android and Java types of activities, intents, content, accounts and resources that the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Java.Lang
{
    public class Object : IDisposable { public virtual void Dispose() { } }

    public sealed class Boolean : Object
    {
        private readonly bool value;
        public Boolean(bool value) => this.value = value;
        public bool BooleanValue() => value;
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit { Nanoseconds, Microseconds, Milliseconds, Seconds, Minutes, Hours, Days }
}

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class ActionBar : Java.Lang.Object
    {
        public int Icon { get; private set; }
        public void SetIcon(int resId) => Icon = resId;
    }

    public class Application : Context
    {
        /// <summary>The one application context; it reads resources and accounts anew at each use.</summary>
        public static Context Context { get; } = new Application();
    }

    public abstract class Service : Context { public abstract IBinder OnBind(Intent intent); }

    public class DatePickerDialog : Java.Lang.Object
    {
        public interface IOnDateSetListener { void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth); }

        private readonly Context context;
        private readonly IOnDateSetListener listener;
        internal readonly DateTime Date;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) =>
            (this.context, this.listener, Date) = (context, listener, new DateTime(year, month + 1, dayOfMonth));

        public void Show() => Android.Runtime.Phone.dialog = this;
        public void Dismiss() { if (Android.Runtime.Phone.dialog == this) Android.Runtime.Phone.dialog = null; }

        internal void Answer(DateTime value)
        {
            Dismiss();
            listener?.OnDateSet(new Android.Widget.DatePicker(context) { DateTime = value }, value.Year, value.Month - 1, value.Day);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) => Name = name;
        public string Name { get; }
        public string Resource { get; set; }
    }
}

namespace Android.Content
{
    using Android.Database;
    using Android.Provider;

    public class Context : Java.Lang.Object
    {
        public virtual string GetString(int resId) => Android.Runtime.ResourceIdManager.GetString(resId);
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }

    [Flags]
    public enum ActivityFlags { LaunchedFromHistory = 0x100000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionSend = "android.intent.action.SEND",
            ActionView = "android.intent.action.VIEW", ExtraStream = "android.intent.extra.STREAM";

        public Intent(string action) => Action = action;
        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent PutExtra(string name, IParcelable value)
        {
            (Extras ??= new Bundle()).PutParcelable(name, value);
            return this;
        }
    }

    /// <summary>Serves content://AUTHORITY/PATH (and file://PATH) from the file /PATH of this machine, as a file provider would.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var file = FileOf(uri);
            if (!File.Exists(file))
                return null;
            var columns = projection ?? new[] { IOpenableColumns.DisplayName, IOpenableColumns.Size };
            return new RowCursor(columns, columns.Select(c => c == IOpenableColumns.DisplayName ? Path.GetFileName(file)
                : c == IOpenableColumns.Size ? (object)new FileInfo(file).Length : null).ToArray());
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.Exists(FileOf(uri))
            ? new FileStream(FileOf(uri), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
            : throw new FileNotFoundException("No content provider: " + uri);

        private static string FileOf(Android.Net.Uri uri) => uri?.Scheme == "content" || uri?.Scheme == "file" ? uri.Path : null;

        private sealed class RowCursor : Java.Lang.Object, ICursor
        {
            private readonly string[] columns;
            private readonly object[] row;
            private bool onRow;
            public RowCursor(string[] columns, object[] row) => (this.columns, this.row) = (columns, row);
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public bool MoveToFirst() => onRow = true;
            public string GetString(int columnIndex) => At(columnIndex)?.ToString();
            public long GetLong(int columnIndex) => Convert.ToInt64(At(columnIndex) ?? 0L);
            public void Close() => onRow = false;
            private object At(int i) => onRow ? row[i] : throw new InvalidOperationException("The cursor is not on a row.");
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public int ScreenWidthDp { get; set; }
        public int ScreenHeightDp { get; set; }
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Any id gives a drawable here, even one the app never defined; Android throws
        /// Resources.NotFoundException for an unknown id.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable(id);
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder
    {
        private readonly Java.Lang.Object owner;
        public Binder(Java.Lang.Object owner = null) => this.owner = owner;
        /// <summary>The object behind the binder, as a caller in the same process gets it.</summary>
        public Java.Lang.Object QueryLocalInterface(string descriptor) => owner;
    }
    public class Handler : Java.Lang.Object { }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => values.Keys;
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.GetValueOrDefault(key) as string;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public IParcelable GetParcelable(string key) => values.GetValueOrDefault(key) as IParcelable;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string text;
        private Uri(string text) => this.text = text;
        public static Uri Parse(string uriString) => new Uri(uriString);
        private System.Uri Parsed => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u : null;
        public string Scheme => Parsed?.Scheme;
        public string Path => Parsed == null ? null : System.Uri.UnescapeDataString(Parsed.AbsolutePath);
        public string LastPathSegment => Path?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        public override string ToString() => text;
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int GetColumnIndex(string columnName);
        bool MoveToFirst();
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }
}

namespace Android.Provider
{
    public interface IOpenableColumns
    {
        const string DisplayName = "_display_name", Size = "_size";
    }
}

namespace Android.Accounts
{
    using Java.Util.Concurrent;

    public class Account : Java.Lang.Object, IParcelable
    {
        public Account(string name, string type) => (Name, Type) = (name, type);
        public string Name { get; }
        public string Type { get; }
    }

    public class AccountAuthenticatorResponse : Java.Lang.Object { }

    public abstract class AbstractAccountAuthenticator : Java.Lang.Object
    {
        protected AbstractAccountAuthenticator(Context context) => IBinder = new Android.OS.Binder(this);
        public IBinder IBinder { get; }
        public abstract Bundle EditProperties(AccountAuthenticatorResponse response, string accountType);
        public abstract Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options);
        public abstract Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options);
        public abstract Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
        public abstract string GetAuthTokenLabel(string authTokenType);
        public abstract Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
        public abstract Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features);
    }

    public interface IAccountManagerCallback { void Run(IAccountManagerFuture future); }

    public interface IAccountManagerFuture { Java.Lang.Object GetResult(long timeout, TimeUnit unit); }

    /// <summary>
    /// Keeps the accounts (name, type, password, user data) in accounts.json of the phone's data folder:
    /// $GENERICCONNECTOR_PHONE_DATA, read at each use, or ~/.genericconnector-phone.
    /// </summary>
    public class AccountManager : Java.Lang.Object
    {
        public const string ActionAuthenticatorIntent = "android.accounts.AccountAuthenticator";
        private static readonly object gate = new object();

        /// <summary>
        /// Each call makes a new manager and the context is ignored; the instances share one file,
        /// so they see the same accounts, whereas Android returns the system's account service for
        /// the context.
        /// </summary>
        public static AccountManager Get(Context context) => new AccountManager();

        public static string DataFolder => Environment.GetEnvironmentVariable("GENERICCONNECTOR_PHONE_DATA") is string folder && folder != ""
            ? folder : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".genericconnector-phone");

        public Account[] GetAccountsByType(string type) =>
            Use(list => list.Where(a => a.Type == type).Select(a => new Account(a.Name, a.Type)).ToArray(), false);

        public string GetPassword(Account account) => Use(list => Find(list, account)?.Password, false);

        public string GetUserData(Account account, string key) => Use(list => Find(list, account)?.Data.GetValueOrDefault(key), false);

        public bool AddAccountExplicitly(Account account, string password, Bundle userdata) => Use(list =>
        {
            if (Find(list, account) != null)
                return false;
            list.Add(new Stored { Name = account.Name, Type = account.Type, Password = password,
                Data = (userdata?.KeySet() ?? new string[0]).ToDictionary(k => k, userdata.GetString) });
            return true;
        }, true);

        public void SetPassword(Account account, string password) =>
            Use(list => Find(list, account) is Stored a ? a.Password = password : null, true);

        public void SetUserData(Account account, string key, string value) =>
            Use(list => Find(list, account) is Stored a ? a.Data[key] = value : null, true);

        /// <summary>
        /// The removal and the callback both run at once on the calling thread, and the handler is
        /// ignored; Android does the work in the background and posts the callback to the handler,
        /// or to the main thread when the handler is null.
        /// </summary>
        public IAccountManagerFuture RemoveAccount(Account account, IAccountManagerCallback callback, Handler handler)
        {
            var future = new Future(new Java.Lang.Boolean(Use(list => list.RemoveAll(a => a.Name == account.Name && a.Type == account.Type) > 0, true)));
            callback?.Run(future);
            return future;
        }

        private static Stored Find(List<Stored> list, Account account) => list.FirstOrDefault(a => a.Name == account.Name && a.Type == account.Type);

        private static T Use<T>(Func<List<Stored>, T> action, bool write)
        {
            lock (gate)
            {
                var file = System.IO.Path.Combine(DataFolder, "accounts.json");
                var list = File.Exists(file) ? JsonSerializer.Deserialize<List<Stored>>(File.ReadAllText(file)) : new List<Stored>();
                var result = action(list);
                if (write)
                {
                    Directory.CreateDirectory(DataFolder);
                    File.WriteAllText(file, JsonSerializer.Serialize(list, new JsonSerializerOptions
                        { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                }
                return result;
            }
        }

        private sealed class Stored
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public string Password { get; set; }
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        }

        private sealed class Future : Java.Lang.Object, IAccountManagerFuture
        {
            private readonly Java.Lang.Object result;
            public Future(Java.Lang.Object result) => this.result = result;
            /// <summary>
            /// Timeout and unit are ignored because the result is already known; Android's future
            /// blocks until the result arrives or the timeout runs out.
            /// </summary>
            public Java.Lang.Object GetResult(long timeout, TimeUnit unit) => result;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Resource ids: the app's generated Resource class, and the strings of Resources/values/*.xml beside the app.</summary>
    public static class ResourceIdManager
    {
        private static Type appResource;
        private static Dictionary<string, string> strings;

        /// <summary>Calls the static UpdateIdValues() of the app's Resource class, once.</summary>
        public static void UpdateIdValues()
        {
            if (appResource != null)
                return;
            foreach (var type in Types().Where(t => t.Name == "Resource" && !t.IsNested))
                if (type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes) is MethodInfo update)
                {
                    appResource = type;
                    update.Invoke(null, null);
                    return;
                }
        }

        /// <summary>The name of the resource of that kind ("String", "Drawable", ...) with that id, or null.</summary>
        public static string NameOf(string kind, int id)
        {
            UpdateIdValues();
            return new[] { appResource?.GetNestedType(kind) }.Concat(Types().Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource"))
                .Where(t => t != null).SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        /// <summary>
        /// A missing string fails with an InvalidOperationException whose message only names
        /// Resources.NotFoundException, the exception Android throws, so code that catches the
        /// Android type will not catch it here.
        /// </summary>
        internal static string GetString(int id) => NameOf("String", id) is string name && Strings.TryGetValue(name, out var text)
            ? text : throw new InvalidOperationException($"Resources.NotFoundException: String resource ID #0x{id:x}");

        private static Dictionary<string, string> Strings => strings ??= (Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.xml") : new string[0])
            .SelectMany(file => XDocument.Load(file).Root.Elements("string"))
            .GroupBy(e => (string)e.Attribute("name")).ToDictionary(g => g.Key, g => Unescape(g.Last().Value));

        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources", "values");

        private static string Unescape(string value)
        {
            value = value.Trim();
            if (value.Length > 1 && value[0] == '"' && value[^1] == '"')
                value = value[1..^1];
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        private static IEnumerable<Type> Types()
        {
            var skip = new[] { "System", "Microsoft", "mscorlib", "netstandard", "Xamarin", "ZXing", "Newtonsoft", "SQLite", "xunit", "testhost", "Android" };
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !skip.Any(a.GetName().Name.StartsWith)).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            });
        }
    }
}
