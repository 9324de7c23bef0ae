/*
 * Checks PostDynamic views that take no real input: price list, firewall IPs, comparison format
 * and directors workbook. Each call goes through Post with a token for a freshly made staff user.
 * The price list and firewall checks seed or read the database directly. The two workbook checks
 * compare against files on disk under Site.Root.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's data views that answer from fixed sources: the firewall's allowed IPs, the price list,
    // the comparison format workbook and the directors workbook made from the directors' table's columns.
    public class PostDynamicViewsTests
    {
        /// <summary>
        /// Sends a single field whose ID defaults to "0" and whose value defaults to empty, which
        /// is what the views here are given.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, string field = "0", string value = "") =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = new[] { new { FieldID = field, FieldName = "", FieldValue = value } } }, token)).Body;

        [Fact]
        public async Task FixedViewsAnswerFromTheirTablesAndFiles()
        {
            string userid = Db.NewStaff("Pw-views-1"), token = await Site.Token(userid, "Pw-views-1");
            // A random eight-character code keeps this product row apart from rows earlier runs
            // left in the same table.
            string code = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO SoftwareProducts (ProductCode, Module, Productname, Price) VALUES (@c, 'Accounts', 'Ledger pack', 1499.50)", ("@c", code));

            var body = await Post(userid, token, "369", "3700");
            Assert.Equal(3672, (int)body["FieldID"]);
            Assert.Equal(1499.50m, (decimal)body["Table"].Single(r => (string)r["ProductCode"] == code)["Price"]);

            // The address falls in 10.9.0-254.1-254, drawn at random so a rerun is unlikely to hit
            // an address already stored.
            string ip = "10.9." + new Random().Next(0, 255) + "." + new Random().Next(1, 255);
            await Post(userid, token, "351", "2352", "2351", ip);
            Assert.Equal(userid, Db.Scalar("CommonDB_For_UI", "SELECT UserID FROM FirewallIPs WHERE IPAddress = @i", ("@i", ip)));

            body = await Post(userid, token, "363", "3364");
            Assert.Equal("comparformat.xlsx", (string)body["Filename"]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Site.Root, "files", "Hosting", "AdminPanel", "Formats", "comparformat.xlsx")), Convert.FromBase64String((string)body["Base64string"]));

            body = await Post(userid, token, "1", "3337");
            Assert.Equal("3338", (string)body["fields"][0]["FieldID"]);
            // An xlsx file is a zip archive whose cell text sits in xl/sharedStrings.xml, so
            // finding the DIN heading there shows that column reached the sheet.
            using (var zip = ZipFile.OpenRead(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES", "directors.xlsx")))
            using (var strings = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()))
                Assert.Contains(">DIN<", strings.ReadToEnd());
        }
    }
}
