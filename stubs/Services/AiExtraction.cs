// Stand-in for the AI document extraction the site calls: the PDF reader (ReadPDFURL,
// /readpdf/api/Proposal/ReadPDF), which gives the text shown by a PDF's uncompressed page content
// (its Tj strings, a line each), and the AI model behind the utility API's CheckDeepseek
// (/utility/api/CommonFunctions/CheckDeepseek), which answers in the chat-completion shape with the
// "Label: value" lines of the content as JSON (the tax lines of a challan under its tax_breakup).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class AiExtraction
    {
        private static readonly string[] TaxLines = { "tax", "surcharge", "cess", "interest", "penalty", "fee_under_section_234e", "total_amount", "total_in_words" };

        public static void Map(WebApplication app)
        {
            app.MapPost("/readpdf/api/Proposal/ReadPDF", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                byte[] file;
                try { file = Convert.FromBase64String((string)input?["base64string"] ?? ""); }
                catch (FormatException) { file = new byte[0]; }
                string pdf = Encoding.Latin1.GetString(file);
                if (!pdf.StartsWith("%PDF-")) return Results.Json(new JsonObject { ["Errorcode"] = 1, ["Resp"] = "Not a PDF file" });
                // Only literal strings shown with Tj in uncompressed page content are found, so
                // text in compressed streams or in TJ arrays, which a real PDF reader extracts,
                // ends in the Errorcode 2 answer.
                var lines = Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Select(m => Regex.Unescape(m.Groups[1].Value)).ToList();
                if (lines.Count == 0) return Results.Json(new JsonObject { ["Errorcode"] = 2, ["Resp"] = "No text found in the PDF" });
                return Results.Json(new JsonObject { ["Errorcode"] = 0, ["Resp"] = string.Join("\n", lines) });
            });

            app.MapPost("/utility/api/CommonFunctions/CheckDeepseek", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                // Any non-empty dkey passes, because the key is not checked against any account as
                // the real service would check it.
                if (string.IsNullOrEmpty((string)input?["dkey"])) return Results.Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Authentication Fails (no key)" } }, statusCode: 401);
                string content = string.Join("\n", (input["Content"] as JsonArray ?? new JsonArray()).Select(c => (string)c?["Value"]));
                var fields = new JsonObject();
                var tax = new JsonObject();
                foreach (Match m in Regex.Matches(content, @"^\s*([A-Za-z][A-Za-z0-9 ./()-]*?)\s*:\s*(.+?)\s*$", RegexOptions.Multiline))
                {
                    string key = Regex.Replace(m.Groups[1].Value.ToLowerInvariant(), "[^a-z0-9]+", "_").Trim('_');
                    (TaxLines.Contains(key) ? tax : fields)[key] = m.Groups[2].Value;
                }
                if (tax.Count > 0) fields["tax_breakup"] = tax;
                var answer = (string)input["Source"] == "CHALLAN" ? new JsonObject { ["challan_details"] = fields } : fields;
                return Results.Json(new JsonObject
                {
                    ["id"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(content))).Substring(0, 24).ToLowerInvariant(),
                    ["object"] = "chat.completion", ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["model"] = "deepseek-chat",
                    ["choices"] = new JsonArray(new JsonObject
                    {
                        ["index"] = 0, ["finish_reason"] = "stop",
                        ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = "```json\n" + answer.ToJsonString() + "\n```" },
                    }),
                });
            });
        }
    }
}
