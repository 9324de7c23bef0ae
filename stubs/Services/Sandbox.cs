// Stand-in for the compliance sandbox API: its authenticate call (SANDBOXURL, /sandbox) issues an
// access token for any key and secret sent, and its PAN operative-status check (PanStatusURL,
// /pan/status) answers, for a caller holding such a token, the status of the PAN from its form.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    /// <summary>
    /// Keeps every issued token in memory with its issue time, and Holds, which the PAN check here
    /// and the TDS return calls use, only asks whether the whole Authorization header equals one of
    /// those tokens, so a token never lapses while the process runs. The PAN check answers 422 with
    /// status invalid for a PAN not of five letters, four digits and a letter, and operative for
    /// every PAN of that form.
    /// </summary>
    public static class Sandbox
    {
        private static readonly ConcurrentDictionary<string, DateTime> Tokens = new ConcurrentDictionary<string, DateTime>();
        private static readonly Regex PanForm = new Regex("^[A-Z]{5}[0-9]{4}[A-Z]$");

        public static bool IsPan(string pan) => pan != null && PanForm.IsMatch(pan);

        public static bool Holds(HttpRequest request) => Tokens.ContainsKey(request.Headers["Authorization"].ToString());

        public static void Map(WebApplication app)
        {
            app.MapPost("/sandbox", (HttpRequest request) =>
            {
                if (string.IsNullOrEmpty(request.Headers["x-api-key"]) || string.IsNullOrEmpty(request.Headers["x-api-secret"]))
                    return Results.Json(new JsonObject { ["code"] = 401, ["message"] = "Missing API key or secret" }, statusCode: 401);
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                Tokens[token] = DateTime.UtcNow;
                return Results.Json(new JsonObject { ["access_token"] = token, ["code"] = 200 });
            });

            app.MapPost("/pan/status", async (HttpRequest request) =>
            {
                if (!Holds(request))
                    return Results.Json(new JsonObject { ["code"] = 401, ["message"] = "Invalid access token" }, statusCode: 401);
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string pan = (string)input?["pan"] ?? "";
                var answer = new JsonObject
                {
                    ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["transaction_id"] = Guid.NewGuid().ToString(),
                };
                if (!IsPan(pan))
                {
                    answer["code"] = 422;
                    answer["data"] = new JsonObject { ["pan"] = pan, ["pan_status"] = "invalid" };
                    return Results.Json(answer, statusCode: 422);
                }
                DateTime today = DateTime.UtcNow;
                int start = today.Month >= 4 ? today.Year : today.Year - 1;
                // The allotment date is taken from the PAN's serial digits.
                var allotted = new DateTimeOffset(1990, 1, 1, 0, 0, 0, TimeSpan.Zero).AddDays(int.Parse(pan.Substring(5, 4)));
                answer["code"] = 200;
                answer["data"] = new JsonObject
                {
                    ["@entity"] = "in.co.sandbox.tds.compliance.206ab_check.response",
                    ["pan"] = pan,
                    ["pan_status"] = "operative",
                    ["financial_year"] = start + "-" + (start + 1) % 100,
                    ["pan_allotment_date"] = allotted.ToUnixTimeMilliseconds(),
                    ["specified_person_us_206ab_&_206cca"] = "no",
                };
                return Results.Json(answer);
            });
        }
    }
}
