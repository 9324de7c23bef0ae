// Stand-in for the WhatsApp Cloud API (FacebookGraphURL, /graph): takes a text message for a
// number from a caller with a bearer token and answers the contact and a message id.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class WhatsApp
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/graph/{version}/{phoneNumberId}/messages", async (HttpRequest request, string phoneNumberId) =>
            {
                string auth = request.Headers["Authorization"].ToString();
                // Any non-empty bearer token passes here, where the Graph API rejects an invalid
                // or expired token with this code 190 error.
                if (!auth.StartsWith("Bearer ") || auth.Length <= 7)
                    return Results.Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Invalid OAuth access token", ["code"] = 190 } }, statusCode: 401);
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string to = (string)input?["to"] ?? "";
                string digits = new string(to.Where(char.IsDigit).ToArray());
                string text = (string)input?["text"]?["body"];
                if ((string)input?["messaging_product"] != "whatsapp" || digits.Length < 10 || string.IsNullOrEmpty(text))
                    return Results.Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Invalid parameter", ["code"] = 100 } }, statusCode: 400);
                string id = "wamid." + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(phoneNumberId + digits + text + DateTime.UtcNow.Ticks)));
                Program.Log("whatsapp: from " + phoneNumberId + " to " + digits + ": " + text);
                return Results.Json(new JsonObject
                {
                    ["messaging_product"] = "whatsapp",
                    ["contacts"] = new JsonArray(new JsonObject { ["input"] = to, ["wa_id"] = digits }),
                    ["messages"] = new JsonArray(new JsonObject { ["id"] = id }),
                });
            });
        }
    }
}
