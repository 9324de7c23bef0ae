// Stand-in for the travel booking API (/travel, TravelBookingURL): HoldConfirmation holds the booking of a
// posted EnquiryNo and remembers it; Commit confirms a held booking with a PNR made from its enquiry number,
// and fails for a booking that was never held.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Travel
    {
        private static readonly ConcurrentDictionary<string, DateTime> Held = new ConcurrentDictionary<string, DateTime>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/travel/api/TravelAPI/{action}", async (string action, HttpRequest request) =>
            {
                var body = JsonNode.Parse(await Program.ReadBody(request)) ?? new JsonObject();
                string enquiry = (string)body["EnquiryNo"] ?? "";
                if (enquiry.Length == 0) return Results.Json(new { Status = "FAILED", PNR = "", Error = "EnquiryNo missing" });
                if (action == "HoldConfirmation")
                {
                    DateTime until = Held.GetOrAdd(enquiry, DateTime.UtcNow.AddMinutes(15));
                    return Results.Json(new { Status = "HOLD", PNR = "", SessionTime = until.ToString("yyyy-MM-dd HH:mm:ss") });
                }
                if (action == "Commit" && Held.TryRemove(enquiry, out _))
                {
                    string pnr = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(enquiry))).Substring(0, 6);
                    return Results.Json(new { Status = "CONFIRMED", PNR = pnr, SessionTime = "" });
                }
                return Results.Json(new { Status = "FAILED", PNR = "", Error = "Booking " + enquiry + " is not held" });
            });
        }
    }
}
