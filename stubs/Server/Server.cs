// The document server replacement: an HTTP server on 127.0.0.1 that the app's WebManager talks to.
// Protocol (this project's own): Basic auth with the user's name and password on every request;
//   GET  /{org}/targets                  -> [{ id, name, type: "FileCabinet"|"Tray", isDefault }]
//   GET  /{org}/dialogs                  -> [{ id, name, fileCabinetId, fields: [{ type, label, dbName, length, mandatory, readOnly, sample }] }]
//   POST /{org}/targets/{id}/documents   multipart: file, fileName, lastWriteTimeUtc (ISO 8601), dialogId, index (JSON { column: [values] })
//                                        -> 201 { id }; stores the file and {id}.json beside it in the upload folder.
// Errors: 400 (index value breaks a field's rule), 401 (wrong user or password), 404 (unknown organization, target or dialog),
// each with a JSON body { message }. Dates travel as "MM/dd/yyyy HH:mm:ss" (invariant culture).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DocumentServer
{
    public static class Server
    {
        public const string DateFormat = "MM/dd/yyyy HH:mm:ss";
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        /// <summary>Usage: Server PORT UPLOAD_FOLDER [DATA_FILE]; the data file defaults to data.json beside the program.</summary>
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: Server PORT UPLOAD_FOLDER [DATA_FILE]");
                return 2;
            }
            var app = await StartAsync(port, args[1], args.Length > 2 ? args[2] : null);
            Console.WriteLine($"Document server on http://127.0.0.1:{port}, storing uploads in {Path.GetFullPath(args[1])}");
            await app.WaitForShutdownAsync();
            return 0;
        }

        /// <summary>Starts the server in this process; stop it with StopAsync and DisposeAsync.</summary>
        public static async Task<WebApplication> StartAsync(int port, string uploadFolder, string dataFile = null)
        {
            dataFile ??= Path.Combine(AppContext.BaseDirectory, "data.json");
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), ReadOptions);
            uploadFolder = Path.GetFullPath(uploadFolder);
            Directory.CreateDirectory(uploadFolder);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(o => { o.Listen(IPAddress.Loopback, port); o.Limits.MaxRequestBodySize = null; });
            var app = builder.Build();

            app.MapGet("/{org}/targets", (HttpContext ctx, string org) =>
                Authorize(ctx, data, org, out var o, out var user, out var fail) ? Results.Json(UserTargets(o, user)) : fail);

            app.MapGet("/{org}/dialogs", (HttpContext ctx, string org) =>
            {
                if (!Authorize(ctx, data, org, out var o, out var user, out var fail)) return fail;
                var cabinets = UserTargets(o, user).Select(t => t.Id).ToHashSet();
                return Results.Json(o.Dialogs.Where(d => cabinets.Contains(d.FileCabinetId)));
            });

            app.MapPost("/{org}/targets/{id}/documents", async (HttpContext ctx, string org, string id) =>
            {
                if (!Authorize(ctx, data, org, out var o, out var user, out var fail)) return fail;
                var target = UserTargets(o, user).FirstOrDefault(t => t.Id == id);
                if (target == null) return Error(404, $"The target '{id}' does not exist.");
                if (!ctx.Request.HasFormContentType) return Error(400, "The document must be sent as multipart/form-data.");
                var form = await ctx.Request.ReadFormAsync(ctx.RequestAborted);
                var file = form.Files["file"];
                if (file == null) return Error(400, "The request holds no file.");

                Dictionary<string, List<string>> index;
                try { index = JsonSerializer.Deserialize<Dictionary<string, List<string>>>(form["index"].FirstOrDefault() ?? "{}") ?? new(); }
                catch (JsonException) { return Error(400, "The index values are not valid JSON."); }
                index = new Dictionary<string, List<string>>(index, StringComparer.OrdinalIgnoreCase);

                string dialogId = form["dialogId"].FirstOrDefault();
                Dialog dialog = null;
                if (!string.IsNullOrEmpty(dialogId))
                {
                    dialog = o.Dialogs.FirstOrDefault(d => d.Id == dialogId && d.FileCabinetId == target.Id);
                    if (dialog == null) return Error(404, $"The store dialog '{dialogId}' does not exist for '{target.Name}'.");
                }
                string invalid = target.IsFileCabinet ? Validate(o, target, dialog, index) : null;
                if (invalid != null) return Error(400, invalid);

                DateTime lastWrite = DateTime.UtcNow;
                string lastWriteText = form["lastWriteTimeUtc"].FirstOrDefault();
                if (!string.IsNullOrEmpty(lastWriteText) && !DateTime.TryParse(lastWriteText, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out lastWrite))
                    return Error(400, $"'{lastWriteText}' is not a valid last write time.");

                string fileName = Path.GetFileName(form["fileName"].FirstOrDefault() ?? file.FileName ?? "");
                if (fileName.Length == 0) fileName = "document";
                string docId = Guid.NewGuid().ToString("N");
                string stored = docId + "_" + string.Concat(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                await using (var fs = File.Create(Path.Combine(uploadFolder, stored)))
                    await file.CopyToAsync(fs, ctx.RequestAborted);
                var record = new
                {
                    id = docId, organization = o.Name, user = user.Name, targetId = target.Id, targetName = target.Name,
                    dialogId = dialog?.Id, fileName, contentType = file.ContentType, lastWriteTimeUtc = lastWrite.ToString("o"),
                    size = file.Length, storedFile = stored, index
                };
                await File.WriteAllTextAsync(Path.Combine(uploadFolder, docId + ".json"),
                    JsonSerializer.Serialize(record, new JsonSerializerOptions { WriteIndented = true }));
                return Results.Json(new { id = docId }, statusCode: 201);
            });

            await app.StartAsync();
            return app;
        }

        private static IResult Error(int status, string message) => Results.Json(new { message }, statusCode: status);

        private static IEnumerable<Target> UserTargets(Org o, User user) =>
            o.Targets.Where(t => user.Targets == null || user.Targets.Contains(t.Id));

        /// <summary>Finds the organization (404) and checks the Basic credentials against its users (401).</summary>
        private static bool Authorize(HttpContext ctx, Data data, string orgName, out Org org, out User user, out IResult fail)
        {
            user = null;
            fail = null;
            org = data.Organizations.FirstOrDefault(x => string.Equals(x.Name, orgName, StringComparison.OrdinalIgnoreCase));
            if (org == null)
            {
                fail = Error(404, $"The organization '{orgName}' does not exist.");
                return false;
            }
            string header = ctx.Request.Headers.Authorization.FirstOrDefault() ?? "";
            string name = null, password = null;
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    if (colon >= 0) { name = pair.Substring(0, colon); password = pair.Substring(colon + 1); }
                }
                catch (FormatException) { }
            }
            user = org.Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            if (user == null)
                fail = Error(401, name == null ? "The request carries no user name and password." : "The user name or the password is wrong.");
            return user != null;
        }

        /// <summary>The first rule that an index value breaks, or null.</summary>
        private static string Validate(Org o, Target target, Dialog dialog, Dictionary<string, List<string>> index)
        {
            var fields = dialog?.Fields ?? o.Dialogs.Where(d => d.FileCabinetId == target.Id).SelectMany(d => d.Fields).ToList();
            foreach (var (column, values) in index)
            {
                var field = fields.FirstOrDefault(f => string.Equals(f.DbName, column, StringComparison.OrdinalIgnoreCase));
                if (field == null) return $"'{target.Name}' has no field '{column}'.";
                var given = (values ?? new()).Where(v => !string.IsNullOrEmpty(v)).ToList();
                if (given.Count > 1 && field.Type != "Keyword") return $"The field '{field.Label}' takes one value only.";
                foreach (var v in given)
                {
                    if (field.Length > 0 && v.Length > field.Length)
                        return $"The value of '{field.Label}' is longer than {field.Length} characters.";
                    if (field.Type == "Numeric" && !double.TryParse(v.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        return $"'{v}' is not a number (field '{field.Label}').";
                    if (field.Type == "Date" && !DateTime.TryParseExact(v, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                        return $"'{v}' is not a date of the form {DateFormat} (field '{field.Label}').";
                }
            }
            var missing = dialog?.Fields.FirstOrDefault(f => f.Mandatory &&
                !(index.TryGetValue(f.DbName, out var v) && v != null && v.Any(x => !string.IsNullOrEmpty(x))));
            return missing == null ? null : $"The field '{missing.Label}' is mandatory.";
        }

        internal sealed class Data { public List<Org> Organizations { get; set; } = new(); }
        internal sealed class Org
        {
            public string Name { get; set; }
            public List<User> Users { get; set; } = new();
            public List<Target> Targets { get; set; } = new();
            public List<Dialog> Dialogs { get; set; } = new();
        }
        internal sealed class User
        {
            public string Name { get; set; }
            public string Password { get; set; }
            public List<string> Targets { get; set; }
        }
        internal sealed class Target
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public bool IsDefault { get; set; }
            internal bool IsFileCabinet => Type == "FileCabinet";
        }
        internal sealed class Dialog
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string FileCabinetId { get; set; }
            public List<Field> Fields { get; set; } = new();
        }
        internal sealed class Field
        {
            public string Type { get; set; }
            public string Label { get; set; }
            public string DbName { get; set; }
            public int Length { get; set; }
            public bool Mandatory { get; set; }
            public bool ReadOnly { get; set; }
            public string Sample { get; set; }
        }
    }
}
