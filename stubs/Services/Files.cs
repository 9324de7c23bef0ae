// Stand-in for the file server that keeps uploaded documents (/files, the MailReadFilesURL and
// FileServerURL settings): api/proposal/UploadFilesOnDropbox and UploadFilesOnDropboxNEW take
// {Base64string, FileName, FilePath} and keep the file in memory under its FilePath;
// api/proposal/GetFile?FilePath= gives it back (404 for a path never uploaded). Mail.cs serves the
// same store by path (GET, PUT /files/<path> and DownloadFilesfromDropbox).
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Files
    {
        public static readonly ConcurrentDictionary<string, byte[]> Stored = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static void Map(WebApplication app)
        {
            app.MapPost("/files/api/proposal/{upload:regex(^UploadFilesOnDropbox(NEW)?$)}", async (HttpRequest request) =>
            {
                using JsonDocument body = await JsonDocument.ParseAsync(request.Body);
                string path = body.RootElement.TryGetProperty("FilePath", out JsonElement p) ? p.GetString() : null;
                string base64 = body.RootElement.TryGetProperty("Base64string", out JsonElement b) ? b.GetString() : null;
                if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(base64)) return Results.BadRequest("FilePath and Base64string are required");
                byte[] bytes = Convert.FromBase64String(base64);
                Stored[path] = bytes;
                Program.Log("files: stored " + path + " (" + bytes.Length + " bytes)");
                return Results.Ok(new { Status = "Success", FilePath = path, Length = bytes.Length });
            });
            app.MapGet("/files/api/proposal/GetFile", (string FilePath) =>
                FilePath != null && Stored.TryGetValue(FilePath, out byte[] bytes)
                    ? Results.File(bytes, "application/octet-stream", FilePath.Substring(FilePath.LastIndexOf('/') + 1))
                    : Results.NotFound());
        }
    }
}
