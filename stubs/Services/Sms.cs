// Stand-in for the SMS gateway whose address GetSMSData returns (/sms): takes a message posted as
// username, password, sender, to and message, and answers a message id, or an error for a missing
// login, a sender that is not a six-letter header, a number that is not 10 to 12 digits or no text.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Sms
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/sms/{**path}", (HttpRequest request) =>
            {
                var q = request.Query;
                string to = q["to"], sender = q["sender"], message = q["message"];
                string error = null;
                if (string.IsNullOrEmpty(q["username"]) || string.IsNullOrEmpty(q["password"])) error = "Invalid login";
                else if (sender == null || sender.Length != 6 || !sender.All(char.IsLetter)) error = "Invalid sender";
                else if (to == null || to.Length < 10 || to.Length > 12 || !to.All(char.IsDigit)) error = "Invalid number";
                else if (string.IsNullOrEmpty(message)) error = "Empty message";
                if (error != null) return Results.Text("ERROR|" + error, statusCode: 400);
                string id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(to + "|" + message + "|" + DateTime.UtcNow.Ticks))).Substring(0, 16);
                Program.Log("sms: to " + to + " from " + sender + ": " + message);
                return Results.Text("SUCCESS|" + id + "|" + to);
            });
        }
    }
}
