// Stand-in for the sandbox's GST portal API (GSTBaseURL, /gst): the OTP that links a GSTIN (an OTP it
// issues for the GSTIN and user, then checks, giving a portal token for that GSTIN), the returns of
// a taxpayer (GSTR-1 sections and summary, GSTR-2A, GSTR-3B) built from the GSTIN and period asked
// for (a period after the current month has no return), and the public GSTIN search.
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
    /// <summary>
    /// Serves GST portal paths from in-memory state and hashing instead of real filings. A POST to
    /// otp stores a six-digit OTP in Otps, keyed by GSTIN and username. A later POST under otp with
    /// the matching otp query removes that OTP and maps a fresh token to the GSTIN in PortalTokens.
    /// Return paths then require that token as the whole Authorization header. Return data is drawn
    /// from the SHA-256 of GSTIN, period, form and section, so a repeated request always gets the
    /// same invoices and amounts. The real portal instead reports what the taxpayer actually filed.
    /// </summary>
    public static class GstPortal
    {
        private static readonly ConcurrentDictionary<string, string> Otps = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> PortalTokens = new ConcurrentDictionary<string, string>();

        public static void Map(WebApplication app)
        {
            app.MapMethods("/gst/{**path}", new[] { "GET", "POST" }, async (HttpRequest request, string path) =>
            {
                string[] parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (request.Method == "POST" && parts.Length >= 1 && parts[0] == "otp")
                {
                    if (!Sandbox.Holds(request)) return Error(401, "Invalid access token");
                    var input = JsonNode.Parse(await Program.ReadBody(request));
                    string key = (string)input?["gstin"] + "|" + (string)input?["username"];
                    if (parts.Length == 1)
                    {
                        Otps[key] = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                        // The OTP is only written to this log and sent nowhere, although the
                        // answer says it went to the registered mobile, as the real portal's does.
                        // A caller finishing the link has to read the OTP from here.
                        Program.Log("GST OTP for " + key + ": " + Otps[key]);
                        return Answer(new JsonObject { ["status_cd"] = "1", ["message"] = "OTP sent to the registered mobile" });
                    }
                    if (!Otps.TryGetValue(key, out string otp) || otp != request.Query["otp"].ToString())
                        return Error(422, "Invalid OTP");
                    Otps.TryRemove(key, out _);
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
                    PortalTokens[token] = (string)input["gstin"];
                    return Answer(new JsonObject { ["access_token"] = token, ["status_cd"] = "1", ["expiry"] = 360, ["session_expiry"] = 21600 });
                }
                if (parts.Length == 4 && parts[0] == "gst" && parts[2] == "public")
                    return Answer(Taxpayer(parts[3]));
                if (!PortalTokens.TryGetValue(request.Headers["Authorization"].ToString(), out string gstin))
                    return Answer(new JsonObject { ["data"] = new JsonObject { ["error"] = new JsonObject { ["message"] = "API Authorization Failed", ["error_cd"] = "AUTH4037" } } });
                if (parts.Length >= 4 && parts[0] != "gstrs") { gstin = parts[0]; parts = parts.Skip(1).ToArray(); }
                if (parts.Length < 4 || parts[0] != "gstrs") return Error(404, "Unknown path");
                string form = parts[1], section = parts.Length == 5 ? parts[2] : "";
                string year = parts[parts.Length - 2], month = parts[parts.Length - 1].PadLeft(2, '0');
                string period = month + year;
                bool filed = int.TryParse(year, out int y) && int.TryParse(month, out int m) && m >= 1 && m <= 12
                    && new DateTime(y, m, 1) <= DateTime.Today;
                var seed = SHA256.HashData(Encoding.UTF8.GetBytes(gstin + period + form + section));
                if (form == "gstr-3b") return Answer(new JsonObject { ["data"] = filed ? Gstr3b(gstin, period, seed) : new JsonObject(), ["status_cd"] = "1" });
                if (form == "gstr-2a") return Answer(new JsonObject { ["data"] = filed ? Gstr2a(gstin, period, seed) : new JsonObject { ["gstin"] = gstin, ["fp"] = period } });
                if (form == "gstr-1" && section.Length == 0) return Answer(filed ? Gstr1Summary(gstin, period, seed) : null);
                if (form == "gstr-1") return Answer(new JsonObject { ["data"] = filed ? Gstr1Section(section, period, seed) : new JsonObject(), ["status_cd"] = "1" });
                return Error(404, "Unknown return");
            });
        }

        private static IResult Answer(JsonNode data) => Results.Json(new JsonObject
        {
            ["code"] = 200, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(), ["data"] = data,
        });

        private static IResult Error(int code, string message) => Results.Json(new JsonObject
        {
            ["code"] = code, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(), ["message"] = message,
        }, statusCode: code);

        // A counterparty GSTIN made from the taxpayer's state code and the seed.
        private static string Party(byte[] seed, int i) => "27" + new string(Enumerable.Range(0, 5).Select(k => (char)('A' + seed[i + k] % 26)).ToArray())
            + (1000 + seed[i] * 31 % 9000) + "K1Z" + (seed[i + 1] % 10);

        private static double Amount(byte[] seed, int i) => 1000 + (seed[i] * 256 + seed[i + 1]) % 90000;

        private static string Day(string period, byte[] seed, int i) => (1 + seed[i] % 28).ToString("00") + "-" + period.Substring(0, 2) + "-" + period.Substring(2);

        private static JsonObject Item(double value) => new JsonObject
        {
            ["num"] = 1, ["itm_det"] = new JsonObject { ["rt"] = 18, ["txval"] = value, ["iamt"] = Math.Round(value * 0.18, 2), ["camt"] = 0, ["samt"] = 0, ["csamt"] = 0 },
        };

        private static JsonObject Invoice(string period, byte[] seed, int i, string prefix)
        {
            double value = Amount(seed, i);
            return new JsonObject
            {
                ["inum"] = prefix + period + "-" + seed[i + 2], ["idt"] = Day(period, seed, i + 3), ["val"] = value + Math.Round(value * 0.18, 2),
                ["pos"] = "27", ["rchrg"] = "N", ["inv_typ"] = "R", ["chksum"] = Convert.ToHexString(seed, i, 8).ToLowerInvariant(), ["itms"] = new JsonArray(Item(value)),
            };
        }

        private static JsonObject Gstr1Section(string section, string period, byte[] seed)
        {
            var party = new JsonObject { ["ctin"] = Party(seed, 0), ["cfs"] = "Y" };
            if (section == "cdnr")
            {
                var note = Invoice(period, seed, 6, "CN");
                party["nt"] = new JsonArray(new JsonObject
                {
                    ["nt_num"] = note["inum"].ToString(), ["nt_dt"] = note["idt"].ToString(), ["ntty"] = "C", ["val"] = (double)note["val"], ["pos"] = "27",
                    ["rchrg"] = "N", ["inv_typ"] = "R", ["chksum"] = note["chksum"].ToString(), ["itms"] = note["itms"].DeepClone(),
                });
            }
            else
            {
                var inv = Invoice(period, seed, 6, section == "b2ba" ? "RA" : "IN");
                if (section == "b2ba") { inv["oinum"] = "IN" + period + "-" + seed[9]; inv["oidt"] = Day(period, seed, 10); }
                party["inv"] = new JsonArray(inv);
            }
            return new JsonObject { [section] = new JsonArray(party) };
        }

        private static JsonObject Gstr1Summary(string gstin, string period, byte[] seed)
        {
            double value = Amount(seed, 0), tax = Math.Round(value * 0.18, 2);
            return new JsonObject
            {
                ["gstin"] = gstin, ["ret_period"] = period, ["chksum"] = Convert.ToHexString(seed, 0, 8).ToLowerInvariant(),
                ["sec_sum"] = new JsonArray(new JsonObject
                {
                    ["sec_nm"] = "B2B", ["chksum"] = Convert.ToHexString(seed, 8, 8).ToLowerInvariant(), ["ttl_rec"] = 1, ["ttl_val"] = value + tax, ["ttl_tax"] = value,
                    ["ttl_igst"] = tax, ["ttl_cgst"] = 0, ["ttl_sgst"] = 0, ["ttl_cess"] = 0,
                    ["cpty_sum"] = new JsonArray(new JsonObject
                    {
                        ["ctin"] = Party(seed, 2), ["chksum"] = Convert.ToHexString(seed, 16, 8).ToLowerInvariant(), ["ttl_rec"] = 1, ["ttl_val"] = value + tax,
                        ["ttl_tax"] = value, ["ttl_igst"] = tax, ["ttl_cgst"] = 0, ["ttl_sgst"] = 0, ["ttl_cess"] = 0,
                    }),
                }),
            };
        }

        private static JsonObject Gstr2a(string gstin, string period, byte[] seed)
        {
            var party = new JsonObject { ["ctin"] = Party(seed, 0), ["cfs"] = "Y", ["cfs3b"] = "Y", ["fldtr1"] = Day(period, seed, 4), ["flprdr1"] = period, ["dtcancel"] = "" };
            party["inv"] = new JsonArray(Invoice(period, seed, 6, "PI"));
            return new JsonObject { ["gstin"] = gstin, ["fp"] = period, ["b2b"] = new JsonArray(party) };
        }

        private static JsonObject Tax(double value) => new JsonObject { ["txval"] = value, ["iamt"] = Math.Round(value * 0.18, 2), ["camt"] = 0, ["samt"] = 0, ["csamt"] = 0 };

        private static JsonObject Gstr3b(string gstin, string period, byte[] seed)
        {
            double sales = Amount(seed, 0), purchases = Amount(seed, 2), igst = Math.Round(sales * 0.18, 2), itc = Math.Round(purchases * 0.18, 2);
            JsonObject Itc(string ty, double iamt) => new JsonObject { ["ty"] = ty, ["iamt"] = iamt, ["camt"] = 0, ["samt"] = 0, ["csamt"] = 0 };
            return new JsonObject
            {
                ["gstin"] = gstin, ["ret_period"] = period,
                ["sup_details"] = new JsonObject { ["osup_det"] = Tax(sales), ["osup_zero"] = Tax(0), ["osup_nil_exmp"] = Tax(0), ["isup_rev"] = Tax(0), ["osup_nongst"] = Tax(0) },
                ["itc_elg"] = new JsonObject
                {
                    ["itc_avl"] = new JsonArray(Itc("OTH", itc)), ["itc_rev"] = new JsonArray(Itc("RUL", 0)), ["itc_inelg"] = new JsonArray(Itc("OTH", 0)),
                    ["itc_net"] = new JsonObject { ["iamt"] = itc, ["camt"] = 0, ["samt"] = 0, ["csamt"] = 0 },
                },
                ["intr_ltfee"] = new JsonObject { ["ltfee_details"] = new JsonObject { ["iamt"] = 0, ["camt"] = 0, ["samt"] = 0, ["csamt"] = 0 } },
                ["tx_pmt"] = new JsonObject
                {
                    ["tx_py"] = new JsonArray(new JsonObject { ["liab_ldg_id"] = 1, ["trans_typ"] = 30002, ["tran_desc"] = "Output Liability" }),
                    ["pdcash"] = new JsonArray(new JsonObject { ["liab_ldg_id"] = 1, ["trans_typ"] = 30002, ["ipd"] = Math.Max(0, Math.Round(igst - itc, 2)) }),
                    ["pditc"] = new JsonObject { ["liab_ldg_id"] = 1, ["trans_typ"] = 30002, ["i_pdi"] = Math.Min(igst, itc) },
                },
            };
        }

        // The public record of a GSTIN: names and address made from its PAN part and state code.
        internal static JsonObject Taxpayer(string gstin) => new JsonObject
        {
            ["gstin"] = gstin, ["lgnm"] = "PARTY " + (gstin.Length >= 12 ? gstin.Substring(2, 10) : gstin), ["tradeNam"] = "TRADER " + gstin,
            ["pradr"] = new JsonObject { ["ntr"] = "Service Provision", ["addr"] = new JsonObject { ["bno"] = "Block " + gstin.Substring(0, Math.Min(2, gstin.Length)), ["loc"] = "Locality " + gstin.Substring(0, Math.Min(2, gstin.Length)), ["dst"] = "District " + gstin.Substring(0, Math.Min(2, gstin.Length)) } },
        };
    }
}
