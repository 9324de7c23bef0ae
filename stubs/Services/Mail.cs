// Stand-in for the mail services: the mail-sync service (/mailsync, api/proposal/ReadEmails, which
// reads a mailbox into its tables: it signs in to this machine's IMAP server (dovecot, 127.0.0.1:10143)
// as EmailID with EmailPass and stores each mail of INBOX into UserTable and each of the Sent folder
// into UserTable_Sent that neither sits there (MSGNUM and FolderPath) nor was stored before, tables of
// EmailHtml written straight to MariaDB (127.0.0.1:13306) in the site's forms: MSGNUM the mail's index
// in its folder (the number CheckAttachMent opens), FolderPath the folder's name, MAILDATE the time the
// server received it (the lists' RecieveDate), the HTML body (or the text one) in HTMLBODY_BIN through
// the SQL stand-in's COMPRESS, each attachment in the file store under mailfiles/<table>/ with its row
// in <table>_files) and the mail file store (/files: PUT /files/<path> stores a file, as the mail sync
// does with mail bodies and attachments, GET /files/<path> answers it (DownloadLink; a link joined with
// one slash too many, /files//<path>, names the same file, as a web server takes it); and
// api/proposal/DownloadFilesfromDropbox answers a stored file in base64), over the store of Files.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MimeKit;
using MySqlConnector;

namespace ServicesStandIn
{
    public static class Mail
    {
        private const string EmailHtml = "Server=127.0.0.1;Port=13306;User ID=root;Password=;SslMode=None;Database=EmailHtml";

        // The last UID stored of each mailbox's folder in each table, so that a mail that the site moved
        // to another folder of the table (DelMail, ShiftEmail) is not stored again.
        private static readonly ConcurrentDictionary<string, uint> Synced = new ConcurrentDictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        // One sync at a time, so that two syncs of one table don't store a mail twice.
        private static readonly SemaphoreSlim OneSync = new SemaphoreSlim(1);

        public static void Map(WebApplication app)
        {
            app.MapPost("/mailsync/api/proposal/ReadEmails", async (HttpRequest request) =>
            {
                JsonElement mail = JsonDocument.Parse(await Program.ReadBody(request)).RootElement;
                string user = mail.TryGetProperty("EmailID", out JsonElement id) ? id.GetString() : null;
                if (string.IsNullOrEmpty(user)) return Results.BadRequest(new { Message = "EmailID missing" });
                await OneSync.WaitAsync();
                try
                {
                    using var client = new ImapClient();
                    await client.ConnectAsync("127.0.0.1", 10143, SecureSocketOptions.None);
                    await client.AuthenticateAsync(user, mail.GetProperty("EmailPass").GetString());
                    int inbox = await Sync(client.Inbox, user, mail.GetProperty("UserTable").GetString());
                    IMailFolder sentFolder = client.GetFolder(SpecialFolder.Sent);
                    int sent = sentFolder == null ? 0 : await Sync(sentFolder, user, mail.GetProperty("UserTable_Sent").GetString());
                    await client.DisconnectAsync(true);
                    Program.Log("mailsync: " + user + " stored " + inbox + " into " + mail.GetProperty("UserTable").GetString() + ", " + sent + " sent");
                    return Results.Ok(new { EmailID = user, Inbox = inbox, Sent = sent });
                }
                catch (AuthenticationException e)
                {
                    Program.Log("mailsync: " + user + " " + e.Message);
                    return Results.Json(new { Message = e.Message }, statusCode: 401);
                }
                finally
                {
                    OneSync.Release();
                }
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
    

        // Stores the folder's mails not yet stored into the table; answers how many.
        private static async Task<int> Sync(IMailFolder folder, string user, string table)
        {
            await folder.OpenAsync(FolderAccess.ReadOnly);
            string key = user + "/" + table + "/" + folder.FullName;
            uint last = Synced.TryGetValue(key, out uint u) ? u : 0;
            using var db = new MySqlConnection(EmailHtml);
            await db.OpenAsync();
            var stored = new HashSet<int>();
            using (var query = new MySqlCommand("SELECT MSGNUM FROM " + Quote(table) + " WHERE FolderPath = @f", db))
            {
                query.Parameters.AddWithValue("@f", folder.FullName);
                using var rows = await query.ExecuteReaderAsync();
                while (await rows.ReadAsync()) stored.Add(rows.GetInt32(0));
            }
            int count = 0;
            IList<IMessageSummary> items = await folder.FetchAsync(0, -1, MessageSummaryItems.UniqueId | MessageSummaryItems.InternalDate);
            foreach (IMessageSummary item in items)
            {
                if (item.UniqueId.Id <= last || stored.Contains(item.Index)) continue;
                MimeMessage message = await folder.GetMessageAsync(item.UniqueId);
                await Execute(db, "INSERT INTO " + Quote(table) + " (MSGNUM, FolderPath, SUBJECT, FROMMAIL, TOMAIL, CC, BCC, MAILDATE, IsAttachment, TEXTBODY, HTMLBODY_BIN, createdon) " +
                    "VALUES (@n, @f, @s, @from, @to, @cc, @bcc, @d, @a, @t, sqlserver.gzip_compress(CAST(CONVERT(@html USING utf16le) AS BINARY)), NOW())",
                    ("@n", item.Index), ("@f", folder.FullName), ("@s", message.Subject ?? ""), ("@from", message.From.ToString()),
                    ("@to", Addresses(message.To)), ("@cc", Addresses(message.Cc)), ("@bcc", Addresses(message.Bcc)), ("@d", item.InternalDate.Value.LocalDateTime),
                    ("@a", message.Attachments.Any()), ("@t", message.TextBody ?? ""),
                    ("@html", message.HtmlBody ?? "<pre>" + WebUtility.HtmlEncode(message.TextBody ?? "") + "</pre>"));
                foreach (MimeEntity attachment in message.Attachments)
                {
                    var file = new MemoryStream();
                    if (attachment is MimePart part) part.Content.DecodeTo(file);
                    else ((MessagePart)attachment).Message.WriteTo(file);
                    string name = attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name ?? "attachment";
                    string path = "mailfiles/" + table + "/" + Guid.NewGuid().ToString("N") + "/" + name;
                    Files.Stored[path] = file.ToArray();
                    await Execute(db, "INSERT INTO " + Quote(table + "_files") + " (MSGNUM, FolderPath, filename, FILEPATH, FileSize) VALUES (@n, @f, @name, @p, @size)",
                        ("@n", item.Index), ("@f", folder.FullName), ("@name", name), ("@p", path), ("@size", file.Length.ToString()));
                }
                count++;
            }
            if (items.Count > 0) Synced[key] = items[items.Count - 1].UniqueId.Id;
            return count;
        }

        private static string Quote(string table) => "`" + table.Replace("`", "``") + "`";

        private static string Addresses(InternetAddressList list) => string.Join(",", list.Mailboxes.Select(m => m.Address));

        private static async Task Execute(MySqlConnection db, string sql, params (string Name, object Value)[] args)
        {
            using var command = new MySqlCommand(sql, db);
            foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
            await command.ExecuteNonQueryAsync();
        }
    }
}
