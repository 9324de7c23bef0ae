// Stand-in for the mail services: the mail-sync service (/mailsync, api/proposal/ReadEmails, which
// reads a mailbox into its inbox table; here it counts the syncs asked of each mailbox and answers
// that count) and the mail file store (/files: PUT /files/<path> stores a file, as the mail sync
// does with mail bodies and attachments, GET /files/<path> answers it (DownloadLink; a link joined
// with one slash too many, /files//<path>, names the same file, as a web server takes it); and
// api/proposal/DownloadFilesfromDropbox answers a stored file in base64), over the store of Files.cs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Mail
    {
        private static readonly ConcurrentDictionary<string, int> Syncs = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static void Map(WebApplication app)
        {
            app.MapPost("/mailsync/api/proposal/ReadEmails", async (HttpRequest request) =>
            {
                JsonElement mail = JsonDocument.Parse(await Program.ReadBody(request)).RootElement;
                string user = mail.TryGetProperty("EmailID", out JsonElement id) ? id.GetString() : null;
                if (string.IsNullOrEmpty(user)) return Results.BadRequest(new { Message = "EmailID missing" });
                int count = Syncs.AddOrUpdate(user, 1, (_, n) => n + 1);
                Program.Log("mailsync: " + user + " table " + mail.GetProperty("UserTable").GetString() + " sync " + count);
                return Results.Ok(new { EmailID = user, Syncs = count });
            });
            app.MapPut("/files/{**path}", async (string path, HttpRequest request) =>
            {
                var body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                Files.Stored[path] = body.ToArray();
                return Results.Ok(new { FilePath = path, Size = body.Length });
            });
            app.MapGet("/files/{**path}", (string path) =>
                Files.Stored.TryGetValue(path, out byte[] file) || Files.Stored.TryGetValue(path.TrimStart('/'), out file) ? Results.Bytes(file) : Results.NotFound());
            app.MapPost("/files/api/proposal/DownloadFilesfromDropbox", async (HttpRequest request) =>
            {
                string path = JsonDocument.Parse(await Program.ReadBody(request)).RootElement.GetProperty("Filepath").GetString() ?? "";
                return Files.Stored.TryGetValue(path.TrimStart('/'), out byte[] file)
                    ? Results.Ok(new { base64string = Convert.ToBase64String(file) })
                    : Results.NotFound(new { base64string = (string)null });
            });
        }
    }
}
