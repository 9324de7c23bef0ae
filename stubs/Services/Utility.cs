// Stand-in for the utility API (UtilityURL and the other utility hosts, /utility): its PAN check
// answers the name sent with the PAN, when the PAN has a PAN's form.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Utility
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/CommonFunctions/CheckPan", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string pan = (string)input?["Pannum"] ?? "";
                var answer = new JsonObject
                {
                    ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["transaction_id"] = Guid.NewGuid().ToString(),
                };
                if (!Sandbox.IsPan(pan))
                {
                    answer["code"] = 422;
                    answer["message"] = "Invalid PAN";
                    return Results.Json(answer);
                }
                string name = string.Join(" ", new[] { (string)input["Fname"], (string)input["Mname"], (string)input["Lname"] }
                    .Where(part => !string.IsNullOrWhiteSpace(part))).ToUpperInvariant();
                answer["code"] = 200;
                answer["data"] = new JsonObject
                {
                    ["@entity"] = "pan",
                    ["pan"] = pan,
                    ["full_name"] = name,
                    ["status"] = "VALID",
                    ["category"] = pan[3] == 'P' ? "individual" : pan[3] == 'C' ? "company" : "other",
                };
                return Results.Json(answer);
            });
        }
    }
}
