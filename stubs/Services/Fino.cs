// Stand-in for Fino Payments Bank's payout API (/fino; the site takes its URLs from the Fino database's
// Credentials row): a token for a client's user, then requests sealed as OpenSSL's "Salted__" AES-256-CBC
// with the keys the bank gave the client (here "hdr-" and "req-" before the client id): the balance, a
// transaction OTP for the customer's mobile (logged, as sent by SMS) and NEFT payouts, each paid once from
// the client's balance (100000 to start, kept in memory) when its OTP is right and the balance covers it.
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
    public static class Fino
    {
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, decimal> Balances = new ConcurrentDictionary<string, decimal>();
        private static readonly ConcurrentDictionary<string, (string Mobile, string Otp)> Otps = new ConcurrentDictionary<string, (string, string)>();
        private static readonly ConcurrentDictionary<string, string> Paid = new ConcurrentDictionary<string, string>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/fino/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                // Any non-empty client_id, username and password get a token, because no
                // credential is checked.
                if (form["grant_type"] != "password" || new[] { "client_id", "username", "password" }.Any(k => string.IsNullOrEmpty(form[k])))
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
                Tokens[token] = form["client_id"];
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600 });
            });

            app.MapPost("/fino/{action}", async (HttpRequest request, string action) =>
            {
                string client = request.Headers["client_id"];
                string auth = request.Headers["Authorization"].ToString();
                if (!auth.StartsWith("Bearer ") || !Tokens.TryGetValue(auth.Substring(7), out string holder) || holder != client)
                    return Answer(1, "Invalid token", null, client);
                // The Authentication header need only decrypt to JSON under the client's header
                // key, and none of its fields are read.
                try { JsonNode.Parse(Open(request.Headers["Authentication"], "hdr-" + client)); }
                catch (Exception) { return Answer(1, "Invalid Authentication header", null, client); }
                decimal balance = Balances.GetOrAdd(client, 100000m);
                if (action == "fetchbalance")
                    return Answer(0, "Success", new JsonObject { ["AvailableBalance"] = balance }, client);
                JsonNode input;
                try { input = JsonNode.Parse(Open(JsonNode.Parse(await Program.ReadBody(request))?.GetValue<string>(), "req-" + client)); }
                catch (Exception) { return Answer(1, "Request could not be decrypted", null, client); }
                if (action == "transotp")
                {
                    string id = RandomNumberGenerator.GetInt32(10000000, 100000000).ToString();
                    Otps[id] = ((string)input["CustomerMobileNumber"], RandomNumberGenerator.GetInt32(100000, 1000000).ToString());
                    Program.Log("Fino OTP for " + Otps[id].Mobile + ": " + Otps[id].Otp);
                    return Answer(0, "OTP sent", new JsonObject { ["OtpRequestId"] = id }, client);
                }
                if (action != "neft") return Results.NotFound();
                string unique = (string)input["ClientUniqueID"] ?? "";
                decimal amount = (decimal)input["Amount"], charges = 5;
                if (!Otps.TryGetValue((string)input["OtpRefrenceId"] ?? "", out var sent) || sent.Otp != (string)input["OtpPin"] || sent.Mobile != (string)input["CustomerMobileNo"])
                    return Answer(1, "Invalid OTP", null, client);
                if (amount <= 0 || amount + charges > balance)
                    return Answer(1, "Insufficient balance", null, client);
                string txn = "FNO" + RandomNumberGenerator.GetInt32(100000000, 1000000000);
                if (!Paid.TryAdd(client + "|" + unique, txn))
                    return Answer(1, "Duplicate ClientUniqueID", null, client);
                Otps.TryRemove((string)input["OtpRefrenceId"], out _);
                Balances[client] = balance - amount - charges;
                return Answer(0, "Success", new JsonObject
                {
                    ["ActCode"] = "0", ["TxnID"] = txn, ["AmountRequested"] = amount, ["ChargesDeducted"] = charges, ["TotalAmount"] = amount + charges,
                    ["BeneName"] = ((string)input["BeneName"] ?? "").ToUpperInvariant(), ["TransactionDatetime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["TxnDescription"] = "NEFT to " + (string)input["BeneIFSCCode"],
                }, client);
            });
        }

        private static IResult Answer(int code, string message, JsonObject data, string client) => Results.Json(new JsonObject
        {
            ["ResponseCode"] = code, ["MessageString"] = message, ["ResponseData"] = data == null ? null : Seal(data.ToJsonString(), "req-" + client),
        });

        // OpenSSL's enc -aes-256-cbc -md md5: "Salted__", 8 bytes of salt, then the cipher text.
        private static string Seal(string text, string passphrase)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(8);
            using var aes = Key(passphrase, salt);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            return Convert.ToBase64String(Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipher).ToArray());
        }

        private static string Open(string sealedText, string passphrase)
        {
            byte[] all = Convert.FromBase64String(sealedText);
            using var aes = Key(passphrase, all.Skip(8).Take(8).ToArray());
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.Skip(16).ToArray(), aes.IV));
        }

        private static Aes Key(string passphrase, byte[] salt)
        {
            byte[] pass = Encoding.UTF8.GetBytes(passphrase), block = new byte[0], derived = new byte[0];
            while (derived.Length < 48)
            {
                block = MD5.HashData(block.Concat(pass).Concat(salt).ToArray());
                derived = derived.Concat(block).ToArray();
            }
            var aes = Aes.Create();
            aes.Key = derived.Take(32).ToArray();
            aes.IV = derived.Skip(32).Take(16).ToArray();
            return aes;
        }
    }
}
