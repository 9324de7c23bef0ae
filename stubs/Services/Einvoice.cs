// Stand-in for the sandbox's GST e-invoice API (GSTEinvoiceURL, /einvoice): the taxpayer's
// authenticate call (a token for the GSTIN, to a caller holding a sandbox token and a GST user name and
// password; otherwise refused with the API's error answer, a code and message with no data) and the invoice
// call, which registers an invoice: its IRN is hashed from the seller's GSTIN, the document type and
// number and the financial year, and an invoice registered before is refused as a duplicate.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Einvoice
    {
        private static readonly ConcurrentDictionary<string, string> Taxpayers = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, long> Registered = new ConcurrentDictionary<string, long>();
        private static long lastAck = DateTime.UtcNow.Ticks / 10000000 % 1000000000 * 1000;

        public static void Map(WebApplication app)
        {
            app.MapPost("/einvoice/{**path}", async (HttpRequest request, string path) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                if (path.EndsWith("tax-payer/authenticate"))
                {
                    if (!Sandbox.Holds(request)) return Refusal(401, "Invalid Token");
                    // Any non-empty user name and password are accepted and the gstin is kept
                    // unchecked, while the real API checks them against the taxpayer's GST
                    // credentials.
                    if (string.IsNullOrEmpty((string)input?["username"]) || string.IsNullOrEmpty((string)input?["password"]))
                        return Refusal(422, "Invalid username or password");
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
                    Taxpayers[token] = (string)input["gstin"];
                    return Answer(new JsonObject { ["Status"] = 1, ["access_token"] = token, ["expiry"] = DateTime.Now.AddHours(6).ToString("yyyy-MM-dd HH:mm:ss") });
                }
                if (!path.EndsWith("tax-payer/invoice")) return Results.NotFound();
                if (!Taxpayers.ContainsKey(request.Headers["Authorization"].ToString())) return Answer(Failure("1005", "Invalid Token"));
                string seller = (string)input?["SellerDtls"]?["Gstin"] ?? "", type = (string)input?["DocDtls"]?["Typ"] ?? "", number = (string)input?["DocDtls"]?["No"] ?? "";
                // A missing or malformed Dt is not refused: the date stays DateTime.MinValue, so
                // the year becomes 0 and the invoice is still registered.
                DateTime.TryParseExact((string)input?["DocDtls"]?["Dt"], "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime date);
                int year = date.Month >= 4 ? date.Year : date.Year - 1;
                string irn = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(seller + year + "-" + (year + 1) % 100 + type + number))).ToLowerInvariant();
                long ack = Interlocked.Increment(ref lastAck);
                if (!Registered.TryAdd(irn, ack)) return Answer(Failure("2150", "Duplicate IRN"));
                string ackDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The signed invoice and QR code have an empty signature part and a standard
                // Base64 payload, unlike real signed JWTs, which are signed and use Base64url.
                string Sealed(JsonObject claims) => "eyJhbGciOiJub25lIn0." + Convert.ToBase64String(Encoding.UTF8.GetBytes(claims.ToJsonString())) + ".";
                return Answer(new JsonObject
                {
                    ["Status"] = 1,
                    ["Data"] = new JsonObject
                    {
                        ["AckNo"] = ack, ["AckDt"] = ackDate, ["Irn"] = irn, ["Status"] = "ACT",
                        ["SignedInvoice"] = Sealed(new JsonObject { ["data"] = input.ToJsonString(), ["Irn"] = irn }),
                        ["SignedQRCode"] = Sealed(new JsonObject { ["SellerGstin"] = seller, ["BuyerGstin"] = (string)input["BuyerDtls"]?["Gstin"], ["DocNo"] = number, ["TotInvVal"] = input["ValDtls"]?["TotInvVal"]?.DeepClone(), ["Irn"] = irn, ["IrnDt"] = ackDate }),
                    },
                });
            });
        }

        private static JsonObject Failure(string code, string message) =>
            new JsonObject { ["Status"] = 0, ["ErrorDetails"] = new JsonArray(new JsonObject { ["ErrorCode"] = code, ["ErrorMessage"] = message }) };

        private static IResult Refusal(int code, string message) => Results.Json(new JsonObject
        {
            ["code"] = code, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(), ["message"] = message,
        }, statusCode: code);

        private static IResult Answer(JsonObject data) => Results.Json(new JsonObject
        {
            ["code"] = 200, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(), ["data"] = data,
        });
    }
}
