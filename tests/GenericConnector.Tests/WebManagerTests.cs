/*
 * Exercises WebManager directly against a document server that each test starts on a free loopback
 * port, with an uploads folder that is deleted on dispose. The round trip reads targets and store
 * dialogs, fills the invoice dialog, and uploads an in-memory file while recording progress. The
 * other tests check which exception each failure raises: a wrong password, no server, a cancelled
 * request and an index value the server refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GenericConnector;
using GenericConnector.TargetList.Model;
using GenericConnector.Upload.Model;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalviVik.Services.Http.Client;
using Xunit;

namespace GenericConnector.Tests
{
    /// <summary>WebManager against the document server replacement, started in this process.</summary>
    public class WebManagerTests : IAsyncLifetime
    {
        private readonly string uploads = Path.Combine(Path.GetTempPath(), "uploads-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own port, folder and
        /// WebManager.
        /// </summary>
        private readonly int port = FreePort();
        private readonly WebManager web = new WebManager();
        private WebApplication server;

        public async Task InitializeAsync() => server = await DocumentServer.Server.StartAsync(port, uploads);

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
            Directory.Delete(uploads, true);
        }

        /// <summary>
        /// Port 0 makes the system pick a free port, which is read back and released so the server
        /// can bind to it.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>
        /// at points the connection at a different port, used to reach no server or a silent
        /// listener.
        /// </summary>
        private Connection Anna(string password = "secret1", int? at = null) =>
            new Connection("127.0.0.1:" + (at ?? port), "Demo", "anna", "Work") { Password = password };

        private class MemoryFile : IFileInfoWrapper
        {
            /// <summary>
            /// The buffer is large enough for the upload to report progress between 0 and 1, which
            /// the round trip checks. The round trip fills it with random bytes.
            /// </summary>
            public byte[] Bytes = new byte[400_000];
            public Stream CreateStream() => new ProgressFileStream(new MemoryStream(Bytes));
            public string ContentType { get; set; } = "application/pdf";
            public string Extension => ".pdf";
            public string Name => "scan.pdf";
            public long Length => Bytes.Length;
            public DateTime LastWriteTimeUtc => new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Keeps every reported value in order, so the test can check both the last value and the
        /// ones in between.
        /// </summary>
        private class Recorder : IProgress<double>
        {
            public List<double> Values = new List<double>();
            public void Report(double value) => Values.Add(value);
        }

        [Fact]
        public async Task TargetsDialogsAndUploadRoundTrip()
        {
            var targets = await web.GetConnectionTargetsAsync(Anna());
            Assert.Equal(new[] { "Invoices", "Contracts", "Anna's tray", "Scan tray" }, targets.Select(t => t.Name));
            Assert.Equal(new[] { true, true, false, false }, targets.Select(t => t.IsFileCabinet));
            Assert.Equal("tray-anna", Assert.Single(targets, t => t.IsDefault).Id);
            // All four targets have different UUIDs.
            Assert.Equal(4, targets.Select(t => t.UUID).Distinct().Count());

            var dialogs = await web.GetStoreDialogsAsync(Anna());
            Assert.Equal(new[] { "dlg-invoice", "dlg-invoice-quick", "dlg-contract" }, dialogs.Select(d => d.Id));
            var invoices = targets[0];
            // The dialog is chosen by id and also by IsForFileCabinet, so it must belong to that
            // cabinet.
            invoices.StoreDialog = dialogs.Single(d => d.Id == "dlg-invoice" && d.IsForFileCabinet(invoices));
            var fields = invoices.StoreDialog.Fields.ToDictionary(f => f.DatabaseColumnName);
            // Five fields in dialog order, listed by runtime type.
            Assert.Equal(new[] { "StoreDialogTextField", "StoreDialogNumericField", "StoreDialogDateField", "StoreDialogKeywordEntryField", "StoreDialogTextField" },
                invoices.StoreDialog.Fields.Select(f => f.GetType().Name));
            Assert.True(fields["COMPANY"].IsMandatory);
            Assert.True(fields["STATUS"].IsReadOnly);
            Assert.Equal(40, fields["COMPANY"].Length);
            Assert.Equal("Company", fields["COMPANY"].Placeholder);
            // Values are given as text. The month-first date comes back unchanged in the record,
            // and each SetValue on KEYWORDS adds one keyword, so paid and 2024 are sent as a list.
            fields["COMPANY"].SetValue("ACME Ltd");
            fields["AMOUNT"].SetValue("12.5");
            fields["INVOICE_DATE"].SetValue("03/05/2024 00:00:00");
            fields["KEYWORDS"].SetValue("paid");
            fields["KEYWORDS"].SetValue("2024");

            var file = new MemoryFile();
            // The fixed seed makes the bytes identical on every run.
            new Random(1).NextBytes(file.Bytes);
            var progress = new Recorder();
            await web.UploadAsync(Anna(), invoices, file, progress);

            Assert.Equal(1.0, progress.Values.Last());
            Assert.Contains(progress.Values, v => v > 0 && v < 1);
            // DateParseHandling.None keeps dates as strings, so the date index value and the last
            // write time are compared as sent rather than turned into DateTime.
            var record = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(Assert.Single(Directory.GetFiles(uploads, "*.json"))),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            Assert.Equal("fc-invoices", (string)record["targetId"]);
            Assert.Equal("scan.pdf", (string)record["fileName"]);
            Assert.Equal("application/pdf", (string)record["contentType"]);
            Assert.StartsWith("2024-03-05T10:00:00", (string)record["lastWriteTimeUtc"]);
            Assert.Equal(new[] { "paid", "2024" }, record["index"]["KEYWORDS"].Values<string>());
            Assert.Equal("03/05/2024 00:00:00", (string)record["index"]["INVOICE_DATE"][0]);
            Assert.Equal(file.Bytes, File.ReadAllBytes(Path.Combine(uploads, (string)record["storedFile"])));
        }

        [Fact]
        public async Task WrongPasswordIsUnauthorized()
        {
            // The server answers 401, and the client raises HttpClientRequestException carrying
            // the status and a non-empty error message.
            var e = await Assert.ThrowsAsync<HttpClientRequestException>(() => web.GetConnectionTargetsAsync(Anna("wrong")));
            Assert.Equal(HttpStatusCode.Unauthorized, e.StatusCode);
            Assert.False(string.IsNullOrEmpty(e.Error.Message));
        }

        [Fact]
        public async Task ServerNotRunningIsConnectFailure()
        {
            // A port that was just released has no listener, so the connect fails as a
            // WebException with ConnectFailure.
            var e = await Assert.ThrowsAsync<WebException>(() => web.GetStoreDialogsAsync(Anna(at: FreePort())));
            Assert.Equal(WebExceptionStatus.ConnectFailure, e.Status);
        }

        [Fact]
        public async Task CancelledRequestIsTaskCanceled()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0); // takes the connection, never answers
            silent.Start();
            try
            {
                var request = web.GetConnectionTargetsAsync(Anna(at: ((IPEndPoint)silent.LocalEndpoint).Port));
                // The delay lets the request connect and wait. CancelRequests then ends it, and
                // the awaited task throws TaskCanceledException.
                await Task.Delay(300);
                web.CancelRequests();
                await Assert.ThrowsAsync<TaskCanceledException>(() => request);
            }
            finally
            {
                // Stopping the listener in finally frees it even when the assert fails.
                silent.Stop();
            }
        }

        [Fact]
        public async Task InvalidIndexValueIsRefused()
        {
            var target = (await web.GetConnectionTargetsAsync(Anna())).Single(t => t.Id == "fc-invoices");
            target.StoreDialog = (await web.GetStoreDialogsAsync(Anna())).Single(d => d.Id == "dlg-invoice");
            target.StoreDialog.Fields[0].SetValue("ACME Ltd");
            // The second field is the amount, and text for it makes the server answer 400 with a
            // message naming Amount. Nothing is written to the uploads folder.
            target.StoreDialog.Fields[1].SetValue("twelve");
            var e = await Assert.ThrowsAsync<HttpClientRequestException>(() => web.UploadAsync(Anna(), target, new MemoryFile(), null));
            Assert.Equal(HttpStatusCode.BadRequest, e.StatusCode);
            Assert.Contains("Amount", e.Error.Message);
            Assert.Empty(Directory.GetFiles(uploads));
        }
    }
}
