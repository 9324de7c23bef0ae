// Stand-in for the gift-card catalogue API (WoohooURL, /woohoo): answers the category asked for in q,
// for a caller that sends a bearer token and the time at the client.
using System;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class GiftCards
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/woohoo/rest/v3/catalog/categories", (HttpRequest request) =>
            {
                string auth = request.Headers["Authorization"].ToString();
                if (!auth.StartsWith("Bearer ") || !DateTime.TryParse(request.Headers["dateAtClient"].ToString(), out DateTime atClient))
                    return Results.Json(new JsonObject { ["code"] = 401, ["message"] = "Unauthorized" }, statusCode: 401);
                if (!int.TryParse(request.Query["q"], out int id))
                    return Results.Json(new JsonObject { ["code"] = 400, ["message"] = "Invalid category" }, statusCode: 400);
                return Results.Json(new JsonObject
                {
                    ["id"] = id,
                    ["name"] = "Category " + id,
                    ["url"] = "category-" + id,
                    ["subcategoriesCount"] = 0,
                    ["asOf"] = atClient.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                });
            });
        }
    }
}
