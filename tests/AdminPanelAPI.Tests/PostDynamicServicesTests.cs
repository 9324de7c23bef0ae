/*
 * Tests PostDynamic buttons that reach outside services, each seeded through the database and then
 * checked through the answer's fields, the service log lines, mail folders and files under the
 * site root. SignIn makes one staff user and returns a press function that posts a module, button
 * and fields and asserts 201 Created every time. Value and Mails read the answer and the delivered
 * mail. Several flows are multi-step and depend on call order: a refund is checked before it is
 * cancelled, an OTP is requested before it is sent back, and a login comes before the vehicle
 * fetch.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's buttons that call outside services: travel refunds, utility bills, PAN, GST, bank
    // and Aadhaar checks, motor insurance, Fino payments, WhatsApp and mail links, newsletters.
    public class PostDynamicServicesTests
    {
        /// <summary>
        /// The returned function reuses one user and token for all its calls, sends each field's id
        /// as its FieldName too, and fails the test on any status other than Created.
        /// </summary>
        private static async Task<Func<string, string, (string Field, string Value)[], Task<JObject>>> SignIn()
        {
            string userid = Db.NewStaff("Pw-pds-1");
            string token = await Site.Token(userid, "Pw-pds-1");
            return async (module, button, fields) =>
            {
                var (status, body) = await Site.PostJson("api/Login/PostDynamic", new
                {
                    Userid = userid, ModuleID = module, ButtonID = button,
                    PostedJson = fields.Select(f => new { FieldID = f.Field, FieldName = f.Field, FieldValue = f.Value }),
                }, token);
                Assert.Equal(HttpStatusCode.Created, status);
                return (JObject)body;
            };
        }

        /// <summary>
        /// Eight upper-case hex digits from a new GUID, used to make enquiry numbers, billers and
        /// addresses unique to the run.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        /// <summary>
        /// Single throws if the field is missing or repeated, while a field that is present with a
        /// null value returns null.
        /// </summary>
        private static string Value(JObject answer, string field) => (string)answer["fields"].Single(f => (string)f["FieldID"] == field)["Value"];

        /// <summary>
        /// Delivered mail lands as one file per message in the recipient's "new" folder; with no
        /// folder yet, the result is an empty array.
        /// </summary>
        private static string[] Mails(string to)
        {
            string box = Path.Combine(Site.Root, ".run", "mail", to, "new");
            return Directory.Exists(box) ? Directory.GetFiles(box).Select(File.ReadAllText).ToArray() : new string[0];
        }

        [Fact]
        public async Task ARefundIsCheckedThenTheTicketCancelledOnce()
        {
            var press = await SignIn();
            string enquiry = "EQ" + Tag();
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FlightEnquiryPaxDetail (EnquiryNo, PassengerKey) VALUES (@e, @p)", ("@e", enquiry), ("@p", "PAX-" + enquiry));
            // Booked for two passengers at 12000 in all: one passenger's fare is 6000, of which 30% is charged.
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetails (EnquiryNo, BookingDate) VALUES (@e, NOW())", ("@e", enquiry));
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetailsFare (EnquiryNo, TotalFare) VALUES (@e, 12000)", ("@e", enquiry));
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetailsPax (EnquiryNo, PaxName) VALUES (@e, 'Ravi'), (@e, 'Uma')", ("@e", enquiry));
            // Field 768 carries the enquiry and 737 the sector; the refund check needs both.
            var booking = new[] { ("768", enquiry), ("737", "DEL-BOM") };

            var check = await press("298", "853", booking);
            Assert.Equal("1800", Value(check, "852"));
            Assert.Equal("Rs.1800 Cancellation To be Charge", (string)check["remarks"]);
            // The refund request sent to the service must list the passenger keys stored for the
            // enquiry.
            Assert.Contains("\"PaxIds\":[\"PAX-" + enquiry + "\"]", await Services.LogLine("/flight/api/TravelAPI/Refund {\"EnquiryNo\":\"" + enquiry));
            var cancel = await press("298", "881", booking);
            Assert.Equal("Success", (string)cancel["Message"]);
            // Each passenger's fare is 12000 / 2 = 6000, and after the 1800 charge, 6000 - 1800 =
            // 4200 is refunded.
            Assert.Equal("Ticket Cancelled You Will Get Rs.4200.00 Back", (string)cancel["remarks"]);
            // A second cancel of the same booking is refused.
            Assert.Equal("Booking already cancelled", (string)(await press("298", "881", booking))["Message"]);
            // Leaving out the sector field 737 makes the request invalid.
            Assert.Equal("Invalid Request", (string)(await press("298", "853", new[] { ("768", enquiry) }))["Message"]);

            // An enquiry that was never booked is charged nothing and can't be cancelled.
            var unbooked = new[] { ("768", "EQ" + Tag()), ("737", "DEL-BOM") };
            Assert.Equal("Rs.0 Cancellation To be Charge", (string)(await press("298", "853", unbooked))["remarks"]);
            Assert.Equal("No booking to cancel", (string)(await press("298", "881", unbooked))["Message"]);
        }

        [Fact]
        public async Task AUtilityBillIsFetchedFromTheVendorsBiller()
        {
            var press = await SignIn();
            string vendor = "Power " + Tag(), biller = "BILLER" + Tag();
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UtilityBillers (Vendor, BillerID, Paramname) VALUES (@v, @b, 'Consumer Number')", ("@v", vendor), ("@b", biller));
            var (field, amount) = ("1746", "");
            // The consumer number is "90" plus six random digits, so each run fetches a fresh
            // bill.
            var bill = await press("326", "1", new[] { ("CAnumber", "90" + new Random().Next(100000, 999999)), ("UtilityVendor", vendor), ("CustomerName", "Ravi"), ("CustomerNumber", "9876543210") });
            amount = Value(bill, field);
            Assert.True(decimal.Parse(amount) > 0);
            Assert.Equal("Bill Fetch For Rs." + amount, (string)bill["Message"]);
            Assert.Contains("\"ParameterName\":\"Consumer Number\"", await Services.LogLine("FetchBillPlan {\"BillerID\":\"" + biller));
            // A number the biller cannot match still answers, but with an amount of 0.
            var none = await press("326", "1", new[] { ("CAnumber", "NOT-A-NUMBER"), ("UtilityVendor", vendor), ("CustomerName", "Ravi"), ("CustomerNumber", "9876543210") });
            Assert.Equal("Bill Fetch For Rs.0", (string)none["Message"]);
        }

        [Fact]
        public async Task AFlightBillIsFetchedByPnrAndFillsTheFormFromTheBooking()
        {
            var press = await SignIn();
            string pnr = Tag().Substring(0, 6), header = "FLT" + pnr;
            Db.Scalar("PTS_B2B", "INSERT INTO T_FLT_Header (FLT_HeaderID, BookingRefno, PaxLastName) VALUES (@h, @p, 'Rao')", ("@h", header), ("@p", pnr));
            Db.Scalar("PTS_B2B", "INSERT INTO T_FLT_FlightInfo (FLT_HeaderID, AirlineCode, FlightNo, Sector) VALUES (@h, '6E', '6E-201', 'DEL-BOM'), (@h, '6E', '6E-202', 'BOM-DEL')", ("@h", header));
            // INSERT IGNORE keeps field definitions already present, so reruns do not fail on
            // duplicates.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Tabname, Colname, FieldName, IsAddMore) VALUES " +
                    "(2921, 292, 'T_FLT_Header', 'BookingRefno', 'PNR', 0), (2922, 292, 'T_FLT_FlightInfo', 'FlightNo', 'Flight', 1), (2923, 292, 'T_FLT_FareInfo', 'TotalFare', 'Fare', 0)");

            // The PNR is posted in lower case; the booking is still found and the form shows the
            // PNR as stored.
            var bill = await press("292", "1", new[] { ("441", pnr.ToLower()), ("480", "Rao") });
            Assert.Equal("Success|Bill Fetched Successfully", bill["Message"] + "|" + bill["remarks"]);
            Assert.Equal(pnr, Value(bill, "2921"));
            var flights = bill["fields"].Single(f => (string)f["FieldID"] == "2922");
            // A field marked IsAddMore gets one value per flight row, numbered from 1, grouped
            // under its table name.
            Assert.Equal("T_FLT_FlightInfo|1 6E-201|2 6E-202", flights["AddMoreGroup"] + "|" + string.Join("|", flights["addmorevalues"].Select(a => a["ValIndex"] + " " + a["FieldValue"])));
            // No fare row is seeded, so the fare field comes back as an empty string.
            Assert.Equal("", Value(bill, "2923"));
            var unknown = await press("292", "1", new[] { ("441", "AB1"), ("480", "Rao") });
            Assert.Equal("Fail|Bill Details Not Fetched", unknown["Message"] + "|" + unknown["remarks"]);
        }

        [Fact]
        public async Task PanGstAndBankChecksFillTheFormOrSayWhatIsWrong()
        {
            var press = await SignIn();
            string pan = Services.NewPan();
            var person = await press("354", "1781", new[] { ("1780", pan), ("1623", "Ravi"), ("1670", "Kumar Shah") });
            // The names come back upper-cased, field 2714 joins first and last name, and 2715
            // carries the status.
            Assert.Equal("RAVI|KUMAR SHAH|RAVI KUMAR SHAH|operative", string.Join("|", new[] { "1623", "1670", "2714", "2715" }.Select(f => Value(person, f))));
            // The request sent to the verifier is also written to a file named after the PAN.
            Assert.Contains(pan, File.ReadAllText(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "SandBox", "PANVERIFYReq_" + pan + ".txt")));
            Assert.Empty((await press("354", "1781", new[] { ("1780", "BAD" + pan) }))["fields"] ?? new JArray());
            var vendor = await press("309", "2678", new[] { ("2671", pan) });
            Assert.Equal("VALID|individual", vendor["Message"] + "|" + Value(vendor, "2673"));

            // The GSTIN is built as state code 27, then the PAN, then "1Z" and one random digit.
            string gstin = "27" + pan + "1Z" + new Random().Next(10);
            var supplier = await press("309", "2679", new[] { ("2674", gstin) });
            Assert.Equal("Active|PARTY " + pan + "|TRADER " + gstin, supplier["Message"] + "|" + Value(supplier, "2675") + "|" + Value(supplier, "2676"));
            var party = await press("354", "1631", new[] { ("1684", gstin) });
            Assert.Equal("TRADER " + gstin + "|PARTY " + pan, Value(party, "1683") + "|" + Value(party, "2708"));
            // The address field mentions the state taken from the GSTIN's first two digits.
            Assert.Contains("State 27", Value(party, "2718"));
            var badGst = await press("354", "1631", new[] { ("1684", "27" + pan) });
            Assert.Contains("NullReferenceException", (string)badGst["Message"]);
            Assert.Empty(badGst["fields"]);

            var bank = await press("309", "2677", new[] { ("2664", "50100123456789"), ("2665", "HDFC0001234") });
            // The holder name ends in the account's last four digits, and the branch is taken from
            // the IFSC's last six characters.
            Assert.Equal("VALID|HOLDER 6789|HDFC BANK, BRANCH 001234", bank["Message"] + "|" + Value(bank, "2666") + "|" + Value(bank, "2667"));
            var badBank = await press("354", "2713", new[] { ("2709", "12AB"), ("2710", "HDFC0001234") });
            Assert.Equal("Invalid account number or IFSC", (string)badBank["Message"]);
            // On a rejected account the holder field is still present but has a null value.
            Assert.Null(Value(badBank, "2711"));
        }

        [Fact]
        public async Task AadhaarIsCheckedByTheOtpSentToTheHolder()
        {
            var press = await SignIn();
            // A 12-digit number: "9", then five digits, then six digits.
            string aadhaar = "9" + new Random().Next(10000, 99999) + new Random().Next(100000, 999999);
            string files = Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES");
            var sent = await press("354", "1782", new[] { ("1685", aadhaar) });
            // Posting only the number sends the OTP and returns just field 1783 for the user to
            // fill.
            Assert.Equal("OTP sent successfully|1783", sent["Message"] + "|" + sent["fields"].Single()["FieldID"]);
            Assert.True(File.Exists(Path.Combine(files, aadhaar + ".txt")));
            string line = await Services.LogLine("Aadhaar OTP for " + aadhaar);
            // The OTP is the last six characters of the logged line.
            string otp = line.Substring(line.Length - 6);

            // The wrong OTP is picked so it always differs from the real one.
            var wrong = await press("354", "1782", new[] { ("1685", aadhaar), ("1783", otp == "111111" ? "222222" : "111111") });
            Assert.Null(Value(wrong, "1623"));
            Assert.False(File.Exists(Path.Combine(files, aadhaar + ".jpg")));
            var holder = await press("354", "1782", new[] { ("1685", aadhaar), ("1783", otp) });
            // Two digits of the number appear in the answer: the name field ends with its last
            // four digits and the city with its first two.
            Assert.Equal("HOLDER|NO " + aadhaar.Substring(8) + "|City " + aadhaar.Substring(0, 2), Value(holder, "1623") + "|" + Value(holder, "1670") + "|" + Value(holder, "1644"));
            Assert.EndsWith("/FILES/" + aadhaar + ".jpg", Value(holder, "1784"));
            Assert.Equal((byte)'B', File.ReadAllBytes(Path.Combine(files, aadhaar + ".jpg"))[0]);
        }

        [Fact]
        public async Task LinksAndNewslettersGoOutByWhatsAppAndMail()
        {
            var press = await SignIn();
            string tag = Tag(), customer = "c" + tag.ToLower() + "@example.com";
            Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, userid, Customername, EmailID, Phone, Product, currencywant, TotalAmount, encrenq) " +
                "VALUES (@e, 'agent', 'Meena Iyer', @m, '9812345678', 'Forex Card', 'USD', 50500, @k)", ("@e", "FX" + tag), ("@m", customer), ("@k", "K" + tag));
            Assert.Equal("Success", (string)(await press("340", "2395", new[] { ("2028", "FX" + tag) }))["Message"]);
            // The amount is shown with two decimals, so 50500 becomes 50500.00.
            Assert.Contains("Please Make Payment of Rs.50500.00 For Product: Forex Card", await Services.LogLine("wascript enviar-texto (YOUR_WASCRIPT_TOKEN) to 9812345678: Dear Meena Iyer"));
            Assert.Equal("Success", (string)(await press("340", "2402", new[] { ("2028", "FX" + tag) }))["Message"]);
            Assert.NotNull(await Services.LogLine("to 919812345678: Dear Meena Iyer Please Verify KYC For Product: Forex Card by click on Below Link https://kyc.example/2/kyc_page.html?Enq=K" + tag));
            // Each of the two links also sends one mail to the customer.
            var mails = Mails(customer);
            Assert.Equal(2, mails.Length);
            Assert.Contains(mails, m => m.Contains("Subject: Payment Link For Forex Card"));
            Assert.Contains(mails, m => m.Contains("Subject: KYC Link For Forex Card"));

            string product = "Letter " + tag;
            // The first address is subscribed twice, so it appears three times over two distinct
            // addresses.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO SubscribeList (emailid, Product) VALUES (@a, @p), (@b, @p), (@a, @p)", ("@a", "a" + customer), ("@b", "b" + customer), ("@p", product));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MailCredentials (Type, EmailTemplate, EmailTemplate2, Subject, sender, pass, smtpserver, smtpport, isssl) " +
                "VALUES (@p, @t, '', @s, 'letters@example.com', 'pw', '127.0.0.1', '10025', 0)", ("@p", product), ("@t", "<p>Rates " + tag + "</p>"), ("@s", "News " + tag));
            var shown = await press("355", "2410", new[] { ("2408", product) });
            Assert.Equal("<p>Rates " + tag + "</p>", Value(shown, "2412"));
            // The duplicate subscription collapses, leaving two rows.
            Assert.Equal(2, shown["Table"].Count());
            Assert.Equal("Success", (string)(await press("355", "2411", new[] { ("2408", product) }))["Message"]);
            // Single confirms that the doubly subscribed address still gets exactly one
            // newsletter.
            Assert.Contains("Subject: News " + tag, Mails("a" + customer).Single());
            Assert.Contains("Rates " + tag, Mails("b" + customer).Single());

            long record = Convert.ToInt64(Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1) VALUES (@n, '9900112233'); SELECT LAST_INSERT_ID()", ("@n", "Kiran " + tag)));
            // Each of the three message types is sent to the same call record and must succeed.
            foreach (var type in new[] { "FREEFLOW", "FOREX PROFILE", "FOREX Details" })
                Assert.Equal("Success", (string)(await press("67", "2419", new[] { ("112", record.ToString()), ("2420", "Hello " + tag), ("2421", type) }))["Message"]);
            Assert.NotNull(await Services.LogLine("to 919900112233: Hello " + tag));
            Assert.NotNull(await Services.LogLine("to 919900112233: Dear Kiran " + tag + " Thanks For Showing Interest"));
            // One of the types sends an image message instead of text.
            Assert.NotNull(await Services.LogLine("enviar-imagem (wascript-token) to 919900112233: VELTAZA CAPITAL SERVICES PVT LTD [image"));
        }
        [Fact]
        public async Task FinoPaysOutByNeftAfterTheCustomersOtp()
        {
            var press = await SignIn();
            string client = new Random().Next(1000, 9999).ToString(), url = "http://127.0.0.1:18090/fino/";
            // Wraps a SQL expression so the credential value is stored encrypted, as the payment
            // code reads it.
            string Seal(string name) => "sqlserver.encrypt_by_passphrase('YOUR_SQL_PASSPHRASE', " + name + ")";
            Db.Scalar("Fino", "INSERT INTO Credentials (type, TransOTPURL, NeftURL, FetchbalURL, TokenURL, clientid, password, username, AuthClientID, AuthKey, ReqEncKey, HeaderEncKey) " +
                "VALUES ('UAT', CONCAT(@u, 'transotp'), CONCAT(@u, 'neft'), CONCAT(@u, 'fetchbalance'), CONCAT(@u, 'token'), " + string.Join(", ", new[] { "@c", "'pw'", "'agent'", "@c", "'auth-key'", "@r", "@h" }.Select(Seal)) + ")",
                ("@u", url), ("@c", client), ("@r", "req-" + client), ("@h", "hdr-" + client));
            // With no fields, module 338 returns the balance in field 2006, which starts at
            // 100000.
            Assert.Equal("100000", Value(await press("338", "1", new (string, string)[0]), "2006"));

            string transfer = "TR" + Tag();
            (string, string)[] Payment(string amount, params (string, string)[] more) => new[] { ("2019", "NEFT"), ("2008", transfer + amount), ("2009", "9811122233"), ("2010", "Sunil"),
                ("2011", "HDFC0001234"), ("2012", "501001234"), ("2013", "Ajay Rao"), ("2014", amount), ("2017", "9800000000"), ("2018", "rent") }.Concat(more).ToArray();
            // Requests an OTP for the payment and returns the reference from field 2015 with the
            // OTP taken from the last six characters of the log line.
            async Task<(string Ref, string Otp)> Otp(string amount)
            {
                var asked = await press("339", "1", Payment(amount));
                Assert.Equal("OTP Generated", (string)asked["Message"]);
                string line = await Services.LogLine("Fino OTP for 9811122233");
                return (Value(asked, "2015"), line.Substring(line.Length - 6));
            }
            var (reference, otp) = await Otp("2500");
            // The reference shown to the user must match the one stored encrypted with the
            // transaction.
            Assert.Equal(reference, Db.Scalar("Fino", "SELECT CONVERT(sqlserver.decrypt_by_passphrase('YOUR_SQL_PASSPHRASE', OtpRefrenceId) USING utf16le) FROM Transactions WHERE ClientUniqueID = @t", ("@t", transfer + "2500")));
            var refused = await press("339", "1", Payment("2500", ("2015", reference), ("2016", otp == "111111" ? "222222" : "111111")));
            Assert.Contains("Invalid OTP", (string)refused["Message"]);
            var paid = await press("339", "1", Payment("2500", ("2015", reference), ("2016", otp)));
            Assert.StartsWith("Neft Successful Transaction IDFNO", (string)paid["Message"]);
            // A charge of 5 is added, so the total is 2500 + 5 = 2505, and ActCode 0 marks the
            // payment as done.
            Assert.Equal("0|2505|5", Db.Scalar("Fino", "SELECT CONCAT_WS('|', ActCode, TotalAmount, Charges) FROM Transactions WHERE ClientUniqueID = @t", ("@t", transfer + "2500")));
            // 100000 - 2505 = 97495 remains.
            Assert.Equal("97495", Value(await press("338", "1", new (string, string)[0]), "2006"));

            (reference, otp) = await Otp("200000");
            // 200000 is more than the 97495 left, so the payout is refused after the OTP.
            Assert.Contains("Insufficient balance", (string)(await press("339", "1", Payment("200000", ("2015", reference), ("2016", otp))))["Message"]);
        }

        [Fact]
        public async Task MotorInsuranceFetchesTheVehicleAfterTheInsurersLogin()
        {
            var press = await SignIn();
            string enquiry = "MI" + Tag();
            Assert.StartsWith("Logged in to Future at ", (string)(await press("357", "2620", new (string, string)[0]))["Message"]);
            Db.Scalar("InsurancePortal", "INSERT INTO VehicleInfo (Enquiryno, Vehicleno, Make, Model) VALUES (@e, 'MH12AB1234', 'Maruti', @m)", ("@e", enquiry), ("@m", "Swift " + enquiry));
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Colname, FieldName, NestedTab) VALUES (2521, 357, 'Make', 'Make', 'Vehicle'), (2522, 357, 'Model', 'Model', 'Vehicle'), (2523, 357, 'Vehicleno', 'Owner', 'Owner')");
            // Button fields are added only when none exist yet, so reruns do not duplicate them.
            if (Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM ButtonFields b WHERE b.ModuleID = 357 AND b.buttonID = 2535")) == 0)
                Db.Scalar("CommonDB_For_UI", "INSERT INTO ButtonFields (ModuleID, buttonID, FieldID) VALUES (357, 2535, 2521), (357, 2535, 2522), (357, 2535, 2523)");

            var vehicle = await press("357", "2535", new[] { ("2520", "MH12AB1234"), ("2515", enquiry) });
            Assert.Equal("SUCCESS", (string)vehicle["Message"]);
            Assert.Equal("2521 Maruti|2522 Swift " + enquiry, string.Join("|", vehicle["fields"].Select(f => f["FieldID"] + " " + f["Value"])));
            var wrong = await press("357", "2535", new[] { ("2520", "12-XY"), ("2515", enquiry) });
            Assert.Equal("Invalid Vehicle Number", (string)wrong["Message"]);
            // For an invalid number, fields is a JSON null rather than an empty array.
            Assert.Equal(JTokenType.Null, wrong["fields"].Type);
        }
    }
}
