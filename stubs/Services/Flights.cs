// Stand-in for the flight booking API (FlightTravelURL, /flight): a refund check answers, per sector,
// the booking's amount (each passenger's fare, made from the enquiry, sector and passenger) and the
// airline's cancellation charge (30% of each passenger's fare); a cancellation refunds the amount less
// that charge, once: a cancelled booking is remembered and a second cancellation refused.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class Flights
    {
        private static readonly ConcurrentDictionary<string, bool> Cancelled = new ConcurrentDictionary<string, bool>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/flight/api/TravelAPI/{action}", async (HttpRequest request, string action) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string enquiry = (string)input?["EnquiryNo"] ?? "";
                var sectors = (input?["Sectors"] as JsonArray ?? new JsonArray()).Select(s => ((string)s["Sector"], (s["PaxIds"] as JsonArray ?? new JsonArray()).Select(p => (string)p).ToList())).ToList();
                var details = new JsonArray();
                decimal refund = 0;
                foreach (var (sector, paxIds) in sectors)
                {
                    decimal booking = 0, cancel = 0;
                    foreach (string pax in paxIds)
                    {
                        var seed = SHA256.HashData(Encoding.UTF8.GetBytes(enquiry + "|" + sector + "|" + pax));
                        decimal fare = 4000 + (seed[0] * 256 + seed[1]) % 9000;
                        booking += fare;
                        cancel += Math.Round(fare * 0.3m);
                    }
                    refund += booking - cancel;
                    details.Add(new JsonObject { ["Sector"] = sector, ["BookingAmount"] = booking.ToString(), ["CancelAmount"] = cancel.ToString(), ["TotalAmount"] = (booking - cancel).ToString() });
                }
                if (action == "Refund")
                    return Results.Json(new JsonObject { ["details"] = details });
                if (action != "Cancel") return Results.NotFound();
                if (sectors.Count == 0 || !Cancelled.TryAdd(enquiry, true))
                    return Results.Json(new JsonObject { ["EnquiryNo"] = enquiry, ["RefundAmount"] = "0", ["Error"] = sectors.Count == 0 ? "No sector to cancel" : "Booking already cancelled" });
                return Results.Json(new JsonObject { ["EnquiryNo"] = enquiry, ["RefundAmount"] = refund.ToString() });
            });
        }
    }
}
