// Stand-in for the sandbox's TDS return API: the TXT report job (tdstxturl, /tds/txt), which takes the
// return workbook at an upload URL it hands out and makes the return's TXT file from it (its challan
// and deductee rows), its status by job_id, and the FVU job (tdsfvugenurl, /tds/fvu), which hands out
// upload URLs for the TXT and CSI files. Uploaded and made files live in memory under /tds/files.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    /// <summary>
    /// Keeps each job in memory under a new GUID, together with its uploaded and made files. A POST
    /// to /tds/txt, /tds/fvu or any other kind name makes a job, and Answer gives its file URLs
    /// under the host the request came to, with every kind but txt answered as an FVU job. A PUT of
    /// workbook.json to a txt job builds return.txt from the challan_sheet and payee_sheet rows at
    /// once, so the job is already succeeded or failed when its status is next read. An FVU job
    /// turns succeeded as soon as both return.txt and challans.csi are uploaded, with no check of
    /// their content. The job routes need a token from Sandbox; the file uploads and downloads need
    /// none.
    /// </summary>
    public static class TdsReturns
    {
        private class Job
        {
            public string Id, Kind, Tan, Form, Quarter, Year, FilingType, Status = "created", Host;
            public long Created, Updated;
            public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        }

        private static readonly ConcurrentDictionary<string, Job> Jobs = new ConcurrentDictionary<string, Job>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/tds/{kind}", async (HttpRequest request, string kind) =>
            {
                if (!Sandbox.Holds(request)) return Results.Json(new JsonObject { ["code"] = 401, ["message"] = "Invalid access token" }, statusCode: 401);
                var input = JsonNode.Parse(await Program.ReadBody(request));
                var job = new Job
                {
                    Id = Guid.NewGuid().ToString(), Kind = kind, Tan = (string)input?["tan"], Form = (string)input?["form"], Quarter = (string)input?["quarter"],
                    Year = (string)input?["financial_year"], FilingType = (string)input?["filing_type"], Host = request.Scheme + "://" + request.Host,
                    Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                };
                Jobs[job.Id] = job;
                return Answer(job);
            });

            app.MapGet("/tds/txt", (HttpRequest request) =>
            {
                if (!Sandbox.Holds(request)) return Results.Json(new JsonObject { ["code"] = 401, ["message"] = "Invalid access token" }, statusCode: 401);
                return Jobs.TryGetValue(request.Query["job_id"].ToString(), out Job job) ? Answer(job) : Results.Json(new JsonObject { ["code"] = 404, ["message"] = "Job not found" }, statusCode: 404);
            });

            app.MapPut("/tds/files/{id}/{name}", async (HttpRequest request, string id, string name) =>
            {
                if (!Jobs.TryGetValue(id, out Job job)) return Results.NotFound();
                job.Files[name] = await Upload(request);
                job.Updated = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                if (job.Kind == "txt" && name == "workbook.json")
                {
                    string txt = ReturnText(job, Encoding.UTF8.GetString(job.Files[name]));
                    job.Status = txt == null ? "failed" : "succeeded";
                    if (txt != null) job.Files["return.txt"] = Encoding.ASCII.GetBytes(txt);
                }
                if (job.Kind == "fvu" && job.Files.ContainsKey("return.txt") && job.Files.ContainsKey("challans.csi")) job.Status = "succeeded";
                return Results.Ok();
            });

            app.MapGet("/tds/files/{id}/{name}", (string id, string name) =>
                Jobs.TryGetValue(id, out Job job) && job.Files.TryGetValue(name, out byte[] file) ? Results.Bytes(file, "application/octet-stream") : Results.NotFound());
        }

        // WebClient.UploadFile sends the file as a multipart form; a plain PUT sends it as the body.
        private static async Task<byte[]> Upload(HttpRequest request)
        {
            var buffer = new MemoryStream();
            if (request.HasFormContentType && (await request.ReadFormAsync()).Files.Count > 0)
                await request.Form.Files[0].CopyToAsync(buffer);
            else
                await request.Body.CopyToAsync(buffer);
            return buffer.ToArray();
        }

        // The TXT of a return from its workbook: a header, then a line per challan and per deductee row.
        private static string ReturnText(Job job, string workbook)
        {
            JsonArray sheets;
            try { sheets = JsonNode.Parse(workbook)?["sheets"] as JsonArray; }
            catch (System.Text.Json.JsonException) { return null; }
            JsonArray Rows(string sheet) => sheets?.FirstOrDefault(s => (string)s?["name"] == sheet)?["blocks"]?[0]?["rows"] as JsonArray ?? new JsonArray();
            var challans = Rows("challan_sheet");
            if (challans.Count == 0) return null;
            string Line(JsonNode row) => string.Join("^", (row as JsonArray ?? new JsonArray()).Select(v => v?.ToString() ?? ""));
            var text = new StringBuilder();
            text.Append("1^FH^NS1^R^" + DateTime.Now.ToString("ddMMyyyy") + "^1^D^" + job.Tan + "\r\n");
            text.Append("2^BH^1^" + challans.Count + "^" + job.Form + "^" + job.Year + "^" + job.Quarter + "^" + job.Tan + "\r\n");
            int n = 3;
            foreach (var row in challans) text.Append(n++ + "^CD^" + Line(row) + "\r\n");
            foreach (var row in Rows("payee_sheet")) text.Append(n++ + "^DD^" + Line(row) + "\r\n");
            return text.ToString();
        }

        private static IResult Answer(Job job)
        {
            var data = new JsonObject
            {
                ["job_id"] = job.Id, ["tan"] = job.Tan, ["form"] = job.Form, ["quarter"] = job.Quarter, ["financial_year"] = job.Year,
                ["status"] = job.Status, ["created_at"] = job.Created, ["updated_at"] = job.Updated,
            };
            string files = job.Host + "/tds/files/" + job.Id + "/";
            if (job.Kind == "txt")
            {
                data["@entity"] = "in.co.sandbox.tds.reports.job";
                data["json_url"] = files + "workbook.json";
                if (job.Status == "succeeded") data["txt_url"] = files + "return.txt";
                if (job.Status == "failed") data["validation_url"] = files + "workbook.json";
            }
            else
            {
                data["@entity"] = "in.co.sandbox.tds.compliance.fvu.job";
                data["filing_type"] = job.FilingType;
                data["txt_file_upload_url"] = files + "return.txt";
                data["csi_file_upload_url"] = files + "challans.csi";
            }
            return Results.Json(new JsonObject { ["code"] = 200, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(), ["data"] = data });
        }
    }
}
