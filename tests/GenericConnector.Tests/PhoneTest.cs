using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using GenericConnector.Droid;
using GenericConnector.Droid.Library;
using GenericConnector.TargetList.Model;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GenericConnector.Tests
{
    /// <summary>
    /// Runs the app on the phone stand-in with a phone data folder of its own and a document server
    /// of its own, as the launcher starts it.
    /// </summary>
    public abstract class PhoneTest : IAsyncLifetime
    {
        protected readonly string Uploads = TempFolder("uploads");
        protected readonly int Port = FreePort();
        private WebApplication server;

        protected string Address => "127.0.0.1:" + Port;

        public async Task InitializeAsync()
        {
            Phone.Reset();
            Environment.SetEnvironmentVariable("GENERICCONNECTOR_PHONE_DATA", TempFolder("phone"));
            server = await DocumentServer.Server.StartAsync(Port, Uploads);
        }

        public async Task DisposeAsync()
        {
            Phone.Reset();
            await server.StopAsync();
            await server.DisposeAsync();
        }

        protected static string TempFolder(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts MainActivity with the intent (a launcher intent when none), as Android does.</summary>
        protected static string Start(Intent intent = null)
        {
            return Phone.Start(new MainActivity(), intent ?? new Intent(Intent.ActionMain));
        }

        /// <summary>Runs the commands and gives the screen after the last one.</summary>
        protected static string Run(params string[] commands)
        {
            string screen = Phone.Screen;
            foreach (var command in commands)
            {
                screen = Phone.Execute(command);
            }
            return screen;
        }

        /// <summary>The number of the first touchable line of the screen that holds the text.</summary>
        protected static int Number(string screen, string text)
        {
            var match = Regex.Match(screen, @"\[(\d+)\][^\[\n]*" + Regex.Escape(text));
            Assert.True(match.Success, "'" + text + "' is not on the screen:\n" + screen);
            return int.Parse(match.Groups[1].Value);
        }

        /// <summary>Taps the first touchable line that holds the text.</summary>
        protected static string Tap(string text)
        {
            return Phone.Execute("tap " + Number(Phone.Screen, text));
        }

        protected Connection Anna(string name = "Work", string password = "secret1")
        {
            return new Connection(Address, "Demo", "anna", name) { Password = password };
        }

        /// <summary>Stores a connection as the app would, before the app starts.</summary>
        protected static Task StoreAsync(Connection connection)
        {
            return DatabaseManager.Instance.AddConnectionAsync(connection);
        }
    }
}
