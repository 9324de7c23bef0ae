// Stand-in for the travel agency's utility API for motor insurance (TravelAgencyUtilityURL, /utility):
// LoginCompany signs in to an insurer's portal and is remembered; GetVehicleinfoIns answers SUCCESS for a
// vehicle number of the registration form once some insurer's portal is signed in (the vehicle's details
// are then read from the enquiry's record), and says what is wrong otherwise.
using System;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class MotorInsurance
    {
        private static readonly ConcurrentDictionary<string, DateTime> SignedIn = new ConcurrentDictionary<string, DateTime>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/CommonFunctions/LoginCompany", (HttpRequest request) =>
            {
                string company = request.Query["Company"];
                if (string.IsNullOrEmpty(company)) return Results.Text("Company Not Found");
                SignedIn[company] = DateTime.UtcNow;
                return Results.Text("Logged in to " + company + " at " + SignedIn[company].ToString("yyyy-MM-dd HH:mm:ss"));
            });

            app.MapPost("/utility/api/CommonFunctions/GetVehicleinfoIns", (HttpRequest request) =>
            {
                if (SignedIn.IsEmpty) return Results.Text("Insurer Login Required");
                string vehicle = ((string)request.Query["Vehicleno"] ?? "").ToUpperInvariant();
                if (!Regex.IsMatch(vehicle, "^[A-Z]{2}[0-9]{1,2}[A-Z]{0,3}[0-9]{4}$")) return Results.Text("Invalid Vehicle Number");
                return Results.Text(string.IsNullOrEmpty(request.Query["Enquiryno"]) ? "Enquiry Number Required" : "SUCCESS");
            });
        }
    }
}
