// Stand-in for the flight booking API (FlightTravelURL, /flight): a refund check answers, per sector,
// the booking's amount (the fare booked for the enquiry in TRAVELSAPI's BookingDetailsFare, shared among its
// BookingDetailsPax passengers, for the passengers asked for) and the airline's cancellation charge (30% of
// each passenger's fare); an enquiry with no booking has none. A cancellation refunds the amount less that
// charge, once: a cancelled booking is remembered and a second cancellation, or one with no booking, refused.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MySqlConnector;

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
                decimal refund = 0, totalFare = 0;
                long passengers = 0;
                using (var connection = new MySqlConnection("Server=127.0.0.1;Port=13306;User ID=root;Password=;SslMode=None;Database=TRAVELSAPI"))
                using (var command = new MySqlCommand("SELECT (SELECT IFNULL(SUM(f.TotalFare), 0) FROM BookingDetailsFare f WHERE f.EnquiryNo = b.EnquiryNo), " +
                    "(SELECT COUNT(*) FROM BookingDetailsPax p WHERE p.EnquiryNo = b.EnquiryNo) FROM BookingDetails b WHERE b.EnquiryNo = @e", connection))
                {
                    command.Parameters.AddWithValue("@e", enquiry);
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                        if (reader.Read())
                            (totalFare, passengers) = (reader.GetDecimal(0), Math.Max(1, reader.GetInt64(1)));
                }
                foreach (var (sector, paxIds) in sectors)
                {
                    decimal booking = 0, cancel = 0, fare = passengers == 0 ? 0 : Math.Round(totalFare / passengers, 2);
                    for (int pax = 0; pax < Math.Min(paxIds.Count, passengers); pax++)
                    {
                        booking += fare;
                        cancel += Math.Round(fare * 0.3m);
                    }
                    refund += booking - cancel;
                    details.Add(new JsonObject { ["Sector"] = sector, ["BookingAmount"] = booking.ToString(), ["CancelAmount"] = cancel.ToString(), ["TotalAmount"] = (booking - cancel).ToString() });
                }
                if (action == "Refund")
                    return Results.Json(new JsonObject { ["details"] = details });
                if (action != "Cancel") return Results.NotFound();
                string error = passengers == 0 ? "No booking to cancel" : sectors.Count == 0 ? "No sector to cancel" : !Cancelled.TryAdd(enquiry, true) ? "Booking already cancelled" : null;
                if (error != null)
                    return Results.Json(new JsonObject { ["EnquiryNo"] = enquiry, ["RefundAmount"] = "0", ["Error"] = error });
                return Results.Json(new JsonObject { ["EnquiryNo"] = enquiry, ["RefundAmount"] = refund.ToString() });
            });
        }
    }
}
