// Stand-in for Android's part in starting the app: builds the Intent from the arguments, starts MainActivity and runs the phone's console.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;

namespace RalviVik.Launcher
{
    /// <summary>
    /// dotnet run --project stubs/Launcher -- [--view] [path | content://AUTHORITY/PATH]
    /// No argument: the launcher intent (MAIN). A path: shared as a file:// URI. A content:// URI: shared as it is.
    /// With --view the item is opened with the view action, which carries it as the intent's data.
    /// Then commands are read from standard input (see Android.Runtime.Phone).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool view = args.Length == 2 && args[0] == "--view";
            Console.Out.Write(Phone.Start(new GenericConnector.Droid.MainActivity(), IntentOf(args.Length == 0 ? null : args[args.Length - 1], view)));
            return Phone.RunConsole(Console.In, Console.Out);
        }

        /// <summary>The Intent that Android gives MainActivity for the argument.</summary>
        public static Intent IntentOf(string arg, bool view = false)
        {
            if (arg == null)
            {
                return new Intent(Intent.ActionMain);
            }
            var uri = arg.StartsWith("content://", StringComparison.OrdinalIgnoreCase) ? arg : new Uri(Path.GetFullPath(arg)).AbsoluteUri;
            return view ? new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(uri) }
                : new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse(uri));
        }
    }
}
