// Stand-in for the Wascript WhatsApp gateway (WascriptURL, /wascript): takes a text or an image
// (Base64) for a phone number, sent with the account's token in the path, and answers a message id.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Wascript
    {
        public static void Map(WebApplication app)
        {
            // Any token in the path is accepted and only reaches the log and the message id, where
            // the gateway answers only for a valid account token.
            app.MapPost("/wascript/api/{kind}/{token}", async (HttpRequest request, string kind, string token) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string phone = new string(((string)input?["phone"] ?? "").Where(char.IsDigit).ToArray()), message = (string)input?["message"] ?? "";
                byte[] image = null;
                try { image = kind == "enviar-imagem" ? Convert.FromBase64String((string)input?["base64"] ?? "") : null; } catch (FormatException) { }
                if (phone.Length < 10 || (kind == "enviar-texto" ? message.Length == 0 : kind != "enviar-imagem" || image == null || image.Length == 0))
                    return Results.Json(new JsonObject { ["success"] = false, ["message"] = "Invalid phone or content" }, statusCode: 400);
                Program.Log("wascript " + kind + " (" + token + ") to " + phone + ": " + message + (image != null ? " [image " + image.Length + " bytes]" : ""));
                string id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(token + phone + message + DateTime.UtcNow.Ticks)));
                return Results.Json(new JsonObject { ["success"] = true, ["messageId"] = id, ["phone"] = phone });
            });
        }
    }
}
