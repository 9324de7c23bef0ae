// Stand-in for the utility API's checks (UtilityURL, /utility): a GSTIN's public record when it has a
// GSTIN's form, a bank account's holder and bank when the account number and IFSC have their forms, and
// Aadhaar's OTP, which it issues for the number (logged, as sent to the holder's phone) and then checks,
// answering the holder's details and photo made from the number.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn
{
    public static class UtilityChecks
    {
        private static readonly ConcurrentDictionary<string, (string Aadhaar, string Otp)> AadhaarOtps = new ConcurrentDictionary<string, (string, string)>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/utility/api/CommonFunctions/CheckGSTNum", async (HttpRequest request) =>
            {
                string gstin = (string)JsonNode.Parse(await Program.ReadBody(request))?["GstNum"] ?? "";
                // Only the GSTIN's form is checked: its last character is a check character
                // computed from the other fourteen, and this stub accepts any character there that
                // the pattern allows.
                if (!Regex.IsMatch(gstin, "^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$"))
                    return Results.Json(new JsonObject { ["code"] = 422, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["message"] = "Invalid GSTIN pattern" });
                var record = GstPortal.Taxpayer(gstin);
                record["pradr"]["addr"]["stcd"] = "State " + gstin.Substring(0, 2);
                // The state and pincode are made from the GSTIN, not looked up: positions 8 to 11
                // are four digits, so 1234 there gives pincode 111234.
                record["pradr"]["addr"]["pncd"] = (110000 + int.Parse(gstin.Substring(7, 4))).ToString();
                return Results.Json(new JsonObject
                {
                    ["code"] = 200, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["transaction_id"] = Guid.NewGuid().ToString(),
                    ["data"] = new JsonObject { ["sts"] = "Active", ["data"] = record },
                });
            });

            app.MapPost("/utility/api/CommonFunctions/CheckBankAccno", async (HttpRequest request) =>
            {
                var input = JsonNode.Parse(await Program.ReadBody(request));
                string account = (string)input?["Accountno"] ?? "", ifsc = (string)input?["IfscCode"] ?? "";
                if (!Regex.IsMatch(account, "^[0-9]{9,18}$") || !Regex.IsMatch(ifsc, "^[A-Z]{4}0[A-Z0-9]{6}$"))
                    return Results.Json(new JsonObject { ["Status"] = "Invalid account number or IFSC" });
                return Results.Json(new JsonObject
                {
                    ["NameonBank"] = "HOLDER " + account.Substring(account.Length - 4),
                    ["Bankname"] = ifsc.Substring(0, 4) + " BANK, BRANCH " + ifsc.Substring(5),
                    ["Status"] = "VALID",
                });
            });

            app.MapPost("/utility/api/CommonFunctions/GenerateAadharOTP", async (HttpRequest request) =>
            {
                string aadhaar = (string)JsonNode.Parse(await Program.ReadBody(request))?["aadhaar_number"] ?? "";
                // Only the form is checked; a real Aadhaar number's last digit is a Verhoeff check
                // digit, which this stub does not verify.
                if (!Regex.IsMatch(aadhaar, "^[2-9][0-9]{11}$"))
                    return Results.Json(new JsonObject { ["message"] = "Invalid Aadhaar Card" });
                string refId = RandomNumberGenerator.GetInt32(10000000, 100000000).ToString();
                AadhaarOtps[refId] = (aadhaar, RandomNumberGenerator.GetInt32(100000, 1000000).ToString());
                Program.Log("Aadhaar OTP for " + aadhaar + ": " + AadhaarOtps[refId].Otp);
                return Results.Json(new JsonObject { ["ref_id"] = refId, ["message"] = "OTP sent successfully" });
            });

            app.MapPost("/utility/api/CommonFunctions/VerifyOTP", (HttpRequest request) =>
            {
                string aadhaar = request.Query["Aadharnum"], refId = request.Query["RefID"];
                if (!AadhaarOtps.TryGetValue(refId ?? "", out var sent) || sent.Aadhaar != aadhaar || sent.Otp != request.Query["OTPRecd"])
                    return Results.Json(new JsonObject { ["message"] = "Invalid OTP" }, statusCode: 422);
                AadhaarOtps.TryRemove(refId, out _);
                string tail = aadhaar.Substring(8);
                return Results.Json(new JsonObject
                {
                    ["Fname"] = "HOLDER", ["Lname"] = "NO " + tail, ["Add1"] = "House " + tail, ["Add2"] = "Street " + aadhaar.Substring(4, 4),
                    ["city"] = "City " + aadhaar.Substring(0, 2), ["state"] = "State " + aadhaar.Substring(2, 2), ["pincode"] = "11" + tail,
                    ["dob"] = "1990-01-" + (1 + int.Parse(tail) % 28).ToString("00"), ["PhotoBase64string"] = Convert.ToBase64String(Photo(aadhaar)),
                });
            });
        }

        // A 2x2 bitmap whose colours come from the number.
        private static byte[] Photo(string aadhaar)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(aadhaar));
            var bmp = new byte[70];
            Encoding.ASCII.GetBytes("BM").CopyTo(bmp, 0);
            BitConverter.GetBytes(70).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(2).CopyTo(bmp, 18);
            BitConverter.GetBytes(2).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            BitConverter.GetBytes(16).CopyTo(bmp, 34);
            for (int row = 0; row < 2; row++)
                Array.Copy(hash, row * 6, bmp, 54 + row * 8, 6);
            return bmp;
        }
    }
}
