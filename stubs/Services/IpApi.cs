// Stand-in for ip-api.com's JSON lookup (IpApiURL, /ipapi): json/<address> answers as that service does for
// the addresses that reach the site here, status "fail" with "private range" (10/8, 172.16/12, 192.168/16,
// fc00::/7), "reserved range" (loopback, link-local, this-network, shared, documentation, benchmark, multicast
// and the rest of IANA's special ranges) or "invalid query" (no address), and the query; json/ alone looks up
// the caller's address. A public address is not looked up here (no geolocation data): status "fail" as well.
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class IpApi
    {
        private static readonly string[] Private = { "10.0.0.0/8", "172.16.0.0/12", "192.168.0.0/16", "fc00::/7" };
        private static readonly string[] Reserved = { "0.0.0.0/8", "100.64.0.0/10", "127.0.0.0/8", "169.254.0.0/16", "192.0.0.0/24", "192.0.2.0/24",
            "198.18.0.0/15", "198.51.100.0/24", "203.0.113.0/24", "224.0.0.0/3", "::/127", "fe80::/10", "ff00::/8", "2001:db8::/32" };

        public static void Map(WebApplication app)
        {
            app.MapGet("/ipapi/json/{query?}", (HttpContext context, string query) =>
            {
                query = string.IsNullOrEmpty(query) ? context.Connection.RemoteIpAddress?.ToString() : query;
                string message = "invalid query";
                if (IPAddress.TryParse(query, out IPAddress address))
                {
                    if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
                    message = Private.Any(r => IPNetwork.Parse(r).Contains(address)) ? "private range"
                        : Reserved.Any(r => IPNetwork.Parse(r).Contains(address)) ? "reserved range" : "public address not looked up here";
                }
                return Results.Json(new { status = "fail", message, query });
            });
        }
    }
}
