// Stand-in for the utility API's bill fetch (UtilityURL, /utility/api/UtilityAPI/FetchBillPlan): the
// biller's unpaid bills for the connection number sent, made from the biller and number, with no bills
// for a number that is not all digits.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class UtilityBills
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/UtilityAPI/FetchBillPlan", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string biller = (string)input?["BillerID"] ?? "";
                string number = (string)input?["parametersLists"]?[0]?["ConnectionNumber"] ?? "";
                var bills = new JsonArray();
                var seed = SHA256.HashData(Encoding.UTF8.GetBytes(biller + "|" + number));
                for (int i = 0; number.Length > 0 && number.All(char.IsDigit) && i < 1 + seed[0] % 2; i++)
                {
                    int amount = 200 + (seed[1 + i * 2] * 256 + seed[2 + i * 2]) % 4800;
                    bills.Add(new JsonObject
                    {
                        ["billid"] = biller + "-" + number + "-" + (i + 1), ["billstatus"] = "UNPAID", ["billnumber"] = number + (i + 1),
                        ["customer_name"] = (string)input["firstname"], ["billamount"] = amount.ToString(), ["ConvFees"] = "0", ["net_billamount"] = amount.ToString(),
                    });
                }
                return Results.Json(new JsonObject { ["billerid"] = biller, ["validation_date"] = DateTime.Today.ToString("yyyy-MM-dd"), ["billlist"] = bills });
            });
        }
    }
}
