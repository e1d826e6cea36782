// Talks to the document server with this project's own protocol (see stubs/Server/Server.cs):
// Basic auth, GET {org}/targets, GET {org}/dialogs, POST {org}/targets/{id}/documents (multipart).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GenericConnector.SelectDialog.Model;
using GenericConnector.StoreDialogInfo.Model;
using GenericConnector.TargetList.Model;
using GenericConnector.Upload.Model;
using RalviVik.Services.Http.Client;

namespace GenericConnector
{
    /// <summary>
    /// The app's client of the document server. Server error statuses become HttpClientRequestException,
    /// failures to reach it WebException, and requests cut short by CancelRequests TaskCanceledException.
    /// </summary>
    public class WebManager
    {
        /// <summary>
        /// Web defaults match JSON property names without regard to case, so a reply property such
        /// as id fills Id.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        /// <summary>
        /// One client serves all requests. ConnectTimeout limits only connecting, while Timeout
        /// limits a whole request, body upload included. When Timeout runs out the client throws
        /// TaskCanceledException, which SendAsync reports as a timeout.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) })
        {
            Timeout = TimeSpan.FromMinutes(10) // uploads of large files take long
        };
        /// <summary>
        /// Guards reading and replacing cancellation, which request callers and CancelRequests may
        /// do on different threads.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Every new request takes its token from the current source. CancelRequests swaps in a
        /// fresh source.
        /// </summary>
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>The file cabinets and trays the connection's user may store to, each a new Target (new UUID).</summary>
        public async Task<List<Target>> GetConnectionTargetsAsync(Connection connection)
        {
            var targets = await SendAsync<List<TargetReply>>(connection, HttpMethod.Get, "targets", null);
            // Only a Type of exactly FileCabinet makes a file cabinet; any other value counts as a
            // tray. Targets are built new, so each one gets a fresh UUID.
            return targets.Select(t => new Target
            {
                Id = t.Id, Name = t.Name, IsFileCabinet = t.Type == "FileCabinet", IsDefault = t.IsDefault
            }).ToList();
        }

        /// <summary>The store dialogs of all file cabinets of the connection's user.</summary>
        public async Task<List<StoreDialog>> GetStoreDialogsAsync(Connection connection)
        {
            var dialogs = await SendAsync<List<DialogReply>>(connection, HttpMethod.Get, "dialogs", null);
            // A dialog without Fields gets an empty list, and fields of unknown types are dropped.
            return dialogs.Select(d => new StoreDialog
            {
                Id = d.Id, Name = d.Name, FileCabinetId = d.FileCabinetId,
                Fields = (d.Fields ?? new List<FieldReply>()).Select(CreateField).Where(f => f != null).ToList()
            }).ToList();
        }

        /// <summary>Cancels every request under way; their callers get a TaskCanceledException.</summary>
        public void CancelRequests()
        {
            CancellationTokenSource old;
            // The swap happens under the lock, so any request starting afterwards gets a token
            // that is not cancelled. The old source is cancelled outside the lock, which reaches
            // every request that read its token earlier.
            lock (gate)
            {
                old = cancellation;
                cancellation = new CancellationTokenSource();
            }
            old.Cancel();
            old.Dispose();
        }

        /// <summary>
        /// Stores the file in the target with the values of the target's store dialog; progress goes
        /// from 0 to 1 as the file is read.
        /// </summary>
        public async Task UploadAsync(Connection connection, Target target, IFileInfoWrapper file, IProgress<double> progress)
        {
            Stream opened = file.CreateStream();
            // The file stream is wrapped for progress counting unless it already is such a stream.
            var stream = opened as ProgressFileStream ?? new ProgressFileStream(opened, file.Length);
            long total;
            // Streams that cannot report a length fall back to the length the file reports.
            try { total = stream.Length; } catch (NotSupportedException) { total = file.Length; }
            // Example: 250 bytes read of 1000 gives 0.25. Math.Min keeps the value at most 1, and
            // an unknown or zero total reports 0.
            stream.ProgressChanged += (s, e) => progress?.Report(total > 0 ? Math.Min(1.0, (double)stream.BytesRead / total) : 0);

            var index = new Dictionary<string, List<string>>();
            // Collects the preset values per database column. Fields without values are left out,
            // and a later field with the same column name replaces an earlier one.
            foreach (var field in target.StoreDialog?.Fields ?? new List<StoreDialogField>())
            {
                var values = field.HasValues() ? field.GetSelectListValues() : null;
                if (values != null && values.Count > 0) index[field.DatabaseColumnName] = values;
            }

            var content = new MultipartFormDataContent();
            var fileContent = new StreamContent(stream);
            // A null or unparseable content type is sent as application/octet-stream.
            fileContent.Headers.ContentType = MediaTypeHeaderValue.TryParse(file.ContentType, out var type)
                ? type : new MediaTypeHeaderValue("application/octet-stream");
            content.Add(fileContent, "file", file.Name);
            content.Add(new StringContent(file.Name ?? ""), "fileName");
            // The round-trip format gives an ISO 8601 time that does not depend on the phone's
            // culture.
            content.Add(new StringContent(file.LastWriteTimeUtc.ToString("o", CultureInfo.InvariantCulture)), "lastWriteTimeUtc");
            // dialogId is sent only when the target has a store dialog with an id.
            if (target.StoreDialog?.Id != null) content.Add(new StringContent(target.StoreDialog.Id), "dialogId");
            // The index values go as one JSON object, column name to list of strings, for example
            // {"NAME":["a","b"]}.
            content.Add(new StringContent(JsonSerializer.Serialize(index)), "index");

            progress?.Report(0);
            // The reply is read as a JSON value and not used. Progress reaches 1 only when the
            // upload succeeds.
            await SendAsync<JsonElement>(connection, HttpMethod.Post, "targets/" + Uri.EscapeDataString(target.Id ?? "") + "/documents", content);
            progress?.Report(1);
        }

        private static StoreDialogField CreateField(FieldReply f)
        {
            // Turns a field reply into a field object by its Type. All five constructors take the
            // same arguments in the same order.
            switch (f.Type)
            {
                case "Text": return new StoreDialogTextField(f.ReadOnly, f.Mandatory, f.Label, f.DbName, f.Length, f.Sample);
                case "Memo": return new StoreDialogMemoField(f.ReadOnly, f.Mandatory, f.Label, f.DbName, f.Length, f.Sample);
                case "Numeric": return new StoreDialogNumericField(f.ReadOnly, f.Mandatory, f.Label, f.DbName, f.Length, f.Sample);
                case "Date": return new StoreDialogDateField(f.ReadOnly, f.Mandatory, f.Label, f.DbName, f.Length, f.Sample);
                case "Keyword": return new StoreDialogKeywordEntryField(f.ReadOnly, f.Mandatory, f.Label, f.DbName, f.Length, f.Sample);
                default: return null; // a field type this app cannot show
            }
        }

        /// <summary>Sends one request to {server}/{organization}/{path} and reads the JSON reply (disposes content).</summary>
        private async Task<T> SendAsync<T>(Connection connection, HttpMethod method, string path, HttpContent content)
        {
            CancellationToken token;
            // The token is read under the lock so it belongs to the source that is current right
            // now.
            lock (gate) token = cancellation.Token;
            try
            {
                string url = (connection.Url ?? "").Trim();
                if (!url.Contains("://")) url = (connection.IsSecure ? "https://" : "http://") + url;
                url = url.TrimEnd('/') + "/" + Uri.EscapeDataString(connection.Organization ?? "") + "/" + path;
                using (var request = new HttpRequestMessage(method, url) { Content = content })
                {
                    string credentials = (connection.Username ?? "") + ":" + (connection.Password ?? "");
                    // Basic credentials are user:password in UTF-8, then Base64. A null username
                    // or password counts as empty.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
                    using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        // The body is read before the status is checked, so an error reply can
                        // supply its message.
                        string body = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                            throw new HttpClientRequestException(response.StatusCode, ServerMessage(body));
                        return JsonSerializer.Deserialize<T>(body, JsonOptions);
                    }
                }
            }
            catch (Exception e) when (token.IsCancellationRequested && !(e is HttpClientRequestException))
            {
                throw new TaskCanceledException("The request was cancelled.", e);
            }
            catch (TaskCanceledException e)
            {
                // Reached only without a cancellation, which here means the client's Timeout ran
                // out.
                throw new WebException("The server did not answer in time.", e, WebExceptionStatus.Timeout, null);
            }
            catch (HttpRequestException e)
            {
                // The request error kind selects the WebExceptionStatus, so the caller can tell,
                // for example, an unknown host from a refused connection.
                throw new WebException(e.Message, e, StatusOf(e.HttpRequestError), null);
            }
            catch (UriFormatException e)
            {
                // A malformed address is reported as a name resolution failure.
                throw new WebException(e.Message, e, WebExceptionStatus.NameResolutionFailure, null);
            }
            catch (JsonException e)
            {
                throw new WebException("The server's answer is not understood.", e, WebExceptionStatus.ServerProtocolViolation, null);
            }
            finally
            {
                // Runs on every outcome, so the multipart content, and the file stream inside it,
                // are released after success, error or cancellation.
                content?.Dispose();
            }
        }

        private static WebExceptionStatus StatusOf(HttpRequestError error)
        {
            switch (error)
            {
                case HttpRequestError.NameResolutionError: return WebExceptionStatus.NameResolutionFailure;
                case HttpRequestError.ConnectionError: return WebExceptionStatus.ConnectFailure;
                case HttpRequestError.SecureConnectionError: return WebExceptionStatus.SecureChannelFailure;
                case HttpRequestError.ResponseEnded: return WebExceptionStatus.ConnectionClosed;
                case HttpRequestError.InvalidResponse: return WebExceptionStatus.ServerProtocolViolation;
                case HttpRequestError.ProxyTunnelError: return WebExceptionStatus.RequestProhibitedByProxy;
                // Request error kinds without their own mapping become UnknownError.
                default: return WebExceptionStatus.UnknownError;
            }
        }

        /// <summary>The message of an error body { "message": ... }, or null.</summary>
        private static string ServerMessage(string body)
        {
            // Example: {"message":"Denied"} gives Denied. An array, a missing message, a
            // non-string message or an empty or non-JSON body gives null.
            try
            {
                using (var doc = JsonDocument.Parse(body))
                    return doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("message", out var m)
                        && m.ValueKind == JsonValueKind.String ? m.GetString() : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reply shapes for the targets and dialogs requests, filled through the case-insensitive
        /// names of JsonOptions.
        /// </summary>
        private class TargetReply
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public bool IsDefault { get; set; }
        }

        private class DialogReply
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string FileCabinetId { get; set; }
            public List<FieldReply> Fields { get; set; }
        }

        private class FieldReply
        {
            public string Type { get; set; }
            public string Label { get; set; }
            public string DbName { get; set; }
            /// <summary>
            /// The field's length as the server sends it, handed unchanged to the field
            /// constructors.
            /// </summary>
            public int Length { get; set; }
            public bool Mandatory { get; set; }
            public bool ReadOnly { get; set; }
            public string Sample { get; set; }
        }
    }
}
