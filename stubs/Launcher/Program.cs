// Stand-in for Android's part in starting the app: builds the Intent from the arguments, starts MainActivity and runs the phone's console.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;

namespace RalviVik.Launcher
{
    /// <summary>
    /// dotnet run --project stubs/Launcher -- [path | content://AUTHORITY/PATH]
    /// No argument: the launcher intent (MAIN). A path: shared as a file:// URI. A content:// URI: shared as it is.
    /// Then commands are read from standard input (see Android.Runtime.Phone).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Intent intent;
            if (args.Length == 0)
            {
                intent = new Intent(Intent.ActionMain);
            }
            else
            {
                var uri = args[0].StartsWith("content://", StringComparison.OrdinalIgnoreCase)
                    ? args[0]
                    : new Uri(Path.GetFullPath(args[0])).AbsoluteUri;
                intent = new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse(uri));
            }
            Console.Out.Write(Phone.Start(new GenericConnector.Droid.MainActivity(), intent));
            return Phone.RunConsole(Console.In, Console.Out);
        }
    }
}
