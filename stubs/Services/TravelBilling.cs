// Stand-in for the travel agency's utility API's bill fetch (TravelAgencyUtilityURL,
// /utility/api/CommonFunctions/FetchBilling): a booking fetched by its PNR and the passenger's last name is
// filed under the header id "FLT" + PNR, which it answers as plain text; a PNR not of six letters and digits,
// or no last name, gets an empty answer.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class TravelBilling
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/CommonFunctions/FetchBilling", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string pnr = ((string)input?["PNR"] ?? "").ToUpperInvariant(), lastName = (string)input?["LastName"] ?? "";
                return Results.Text(Regex.IsMatch(pnr, "^[A-Z0-9]{6}$") && lastName.Trim().Length > 0 ? "FLT" + pnr : "");
            });
        }
    }
}
