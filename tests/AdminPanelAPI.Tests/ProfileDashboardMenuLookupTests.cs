/*
 * Drives the profile, dashboard, menu and lookup routes of api/Login end to end, each as the staff
 * member its own token belongs to. Every test first seeds rows straight into several databases
 * through Db.Scalar, with fresh staff from Db.NewStaff and random ids from NewId, so its rows do
 * not meet those of other tests. It then signs in with Site.Token and posts JSON through
 * Site.PostJson. The answers are checked by walking the returned JSON and, where a route also
 * writes, by reading the tables back. Each route is also called with a user id other than the
 * token's to check that it refuses with an error text instead of data.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // My profile, the home dashboard, the navigation menu and the lookup lists (api/Login/...).
    public class ProfileDashboardMenuLookupTests
    {
        /// <summary>
        /// The remainder is taken before Math.Abs, so its magnitude stays below 100000000 and Abs
        /// cannot overflow on int.MinValue; the result lies in 1000..100000999, for example a hash
        /// of -123456789 gives 23456789 + 1000 = 23457789.
        /// </summary>
        private static int NewId() => Math.Abs(Guid.NewGuid().GetHashCode() % 100000000) + 1000;

        /// <summary>
        /// Gives a staff member a StaffProfile row with a fixed city, birth date (1 May 1990), pay
        /// figures and a validity year; superior may be null for someone with no boss, and the date
        /// and amount literals are what the profile tests assert on.
        /// </summary>
        private static void Profile(string userid, string superior, string department, string company)
        {
            Db.Scalar("INSURANCE", "INSERT INTO StaffProfile (userid, SUPERIORID, Department, Company, City, DateofBirth, Basic, HRA, TotalCL, " +
                "ValidFrom, ValidTo) VALUES (@u, @s, @d, @c, 'Pune', '1990-05-01', 1200.50, 300, 8, '2026-01-01', '2026-12-31')",
                ("@u", userid), ("@s", superior), ("@d", department), ("@c", company));
        }

        /// <summary>
        /// The boss gets a known mobile number so the superior's phone can be checked in the
        /// hierarchy box, and the user gets one uploaded file and commission rows for two airlines
        /// plus a hotel.
        /// </summary>
        [Fact]
        public async Task GetUserProfileAnswersTheBoxesFilesAndCommissionSlabs()
        {
            string boss = Db.NewStaff("Pw-prof-b");
            string userid = Db.NewStaff("Pw-prof-1", "EXECUTIVE");
            Db.Scalar("INSURANCE", "UPDATE staff SET Mobile = '9000000001' WHERE userid = @u", ("@u", boss));
            Profile(userid, boss, "Sales", "Acme");
            Db.Scalar("INSURANCE", "INSERT INTO StaffFiles (userid, FileType, FileName, FileLink, CreationDate) VALUES (@u, 'PAN', 'pan.pdf', '/f/pan.pdf', NOW())", ("@u", userid));
            // Airline AI has the same class percentage (2) for economy and business, while 6E has
            // different ones (2 and 3); the hotel row has only a flat basic of 5 and no class
            // values.
            Db.Scalar("PTS_B2B", "INSERT INTO commission (UserID, Product, airlinecode, trip, commissionType, basic, ECONOMY_BASIC, BUSINESS_BASIC) " +
                "VALUES (@u, 'AIRLINE', 'AI', 'DOM', 'NET', 0, 2, 2), (@u, 'AIRLINE', '6E', 'DOM', 'NET', 0, 2, 3), (@u, 'HOTEL', '', '', 'NET', 5, 0, 0)", ("@u", userid));
            string token = await Site.Token(userid, "Pw-prof-1");

            var (status, body) = await Site.PostJson("api/Login/GetUserProfile", new { Userid = userid }, token);
            // A successful call answers 201 Created, not 200, on this and every other route in
            // these tests.
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Asha", (string)body["personalDetails"]["Boxitems"]["Firstname"]);
            Assert.Equal("Pune", (string)body["personalDetails"]["Boxitems"]["City"]);
            // Expected age counts whole years from 1 May 1990: on 10 March 2025 it is 2025 - 1990
            // - 1 = 34, and from 1 May 2025 on it is 35.
            Assert.Equal((DateTime.Today.Year - 1990 - (DateTime.Today < new DateTime(DateTime.Today.Year, 5, 1) ? 1 : 0)).ToString(), (string)body["personalDetails"]["Boxitems"]["Age"]);
            Assert.Equal(boss, (string)body["hierarchy"]["Boxitems"]["SUPERIORID"]);
            Assert.Equal("9000000001", (string)body["hierarchy"]["Boxitems"]["SuperiorPhone"]);
            Assert.Equal(1200.50m, (decimal)body["HRStats"]["Boxitems"]["Basic"]);
            // Validity dates come back formatted as day-month-year with dashes, so the stored
            // 2026-01-01 reads as 01-01-2026.
            Assert.Equal("01-01-2026", (string)body["HRStats"]["Boxitems"]["ValidFrom"]);
            Assert.Equal("31-12-2026", (string)body["HRStats"]["Boxitems"]["ValidTo"]);
            Assert.False((bool)body["IsDisplaySalaryinfo"]);
            Assert.Equal("pan.pdf", (string)body["UserUploadedFiles"][0]["Filename"]);
            Assert.Equal("PAN", (string)body["UserUploadedFiles"][0]["Type"]);
            var airline = body["commissions"].First(c => (string)c["Productname"] == "AIRLINE")["commissionValues"];
            // Both AI classes share 2, so they are merged into one entry whose class list starts
            // with a comma: ",ECONOMY,BUSINESS".
            Assert.Equal(",ECONOMY,BUSINESS", (string)Assert.Single(airline, v => (string)v["ProductCode"] == "AI")["ClsCategory"]);
            // Percentages come back as text with two decimals, so a stored 2 reads as "2.00".
            Assert.Equal("2.00", (string)airline[0]["BasicPer"]);
            // Each distinct class percentage names only its own classes, in both lists.
            foreach (string list in new[] { "commissions", "Products" })
                Assert.Equal("2.00:,ECONOMY|3.00:,BUSINESS", string.Join("|", body[list].First(c => (string)c["Productname"] == "AIRLINE")["commissionValues"]
                    .Where(v => (string)v["ProductCode"] == "6E").Select(v => v["BasicPer"] + ":" + v["ClsCategory"])));
            // A product with no class percentages gets the single class "ALL" and its plain basic
            // figure, here 5 shown as "5.00".
            var hotel = body["Products"].First(c => (string)c["Productname"] == "HOTEL")["commissionValues"][0];
            Assert.Equal("ALL", (string)hotel["ClsCategory"]);
            Assert.Equal("5.00", (string)hotel["BasicPer"]);
        }

        /// <summary>
        /// Builds tabs from ProfileFields: two outer groups, three nested tabs, and the userid
        /// column marked as the main one.
        /// </summary>
        [Fact]
        public async Task GetUserProfile1AnswersTabsFieldsFilesAndFileTypes()
        {
            string userid = Db.NewStaff("Pw-prof-2");
            // Passing null leaves the superior empty for this profile.
            Profile(userid, null, "Ops", "Acme");
            Db.Scalar("INSURANCE", "INSERT INTO StaffFiles (userid, FileType, FileName, FileLink, CreationDate) VALUES (@u, 'AADHAR', 'id.pdf', '/f/id.pdf', NOW())", ("@u", userid));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ProfileFields (Groupname, NestedTab, Colname, FieldName, IsReadonly, IsMaincol) VALUES " +
                "('Personal', 'Basic', 'userid', 'User ID', 1, 1), ('Personal', 'Basic', 'Firstname', 'First name', 0, 0), " +
                "('Personal', 'Address', 'City', 'City', 0, 0), ('Work', 'Team', 'Department', 'Department', 1, 0)");
            // INSERT IGNORE leaves file-type rows that already exist in place instead of failing
            // on them.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO ProfileFileTypes (filetype) VALUES ('AADHAR'), ('PAN')");
            string token = await Site.Token(userid, "Pw-prof-2");

            var (status, body) = await Site.PostJson("api/Login/GetUserProfile1", new { Userid = userid }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("userid", (string)body["MainCol"]);
            var personal = body["Data"].First(t => (string)t["Tabname"] == "Personal")["Fields"];
            // Nested tabs come back in the order their fields were inserted, Basic before Address.
            Assert.Equal(new[] { "Basic", "Address" }, personal.Select(f => (string)f["Nestedtab"]).ToArray());
            var basic = personal[0]["Values"];
            Assert.Equal(userid, (string)basic[0]["FieldValue"]);
            Assert.True((bool)basic[0]["IsReadonly"]);
            Assert.Equal("Asha", (string)basic[1]["FieldValue"]);
            Assert.Equal("Pune", (string)personal[1]["Values"][0]["FieldValue"]);
            Assert.Equal("Ops", (string)body["Data"].First(t => (string)t["Tabname"] == "Work")["Fields"][0]["Values"][0]["FieldValue"]);
            var files = body["UserUploadedFiles"];
            Assert.Equal("id.pdf", (string)files[0]["Filename"]);
            // The list of allowed file types rides on the last element of the uploaded-files
            // array.
            Assert.Equal(new[] { "AADHAR", "PAN" }, files.Last["fileTypes"].Select(t => (string)t["FileTypeName"]).ToArray());
            // The user has no commission rows, so the list is empty rather than missing.
            Assert.Empty(body["commissions"]);

            // The token belongs to the seeded user, so asking for another user's profile on either
            // route gives the error text instead of data.
            var (_, other) = await Site.PostJson("api/Login/GetUserProfile1", new { Userid = "someone@else" }, token);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other["ErrorMsg"]);
            var (_, other0) = await Site.PostJson("api/Login/GetUserProfile", new { Userid = "someone@else" }, token);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other0["ErrorMsg"]);
        }

        /// <summary>
        /// Walks dashboard → category with the given name → its items → all of their boxes
        /// flattened, and picks the first box with the keyword; First throws when nothing matches,
        /// which fails the test.
        /// </summary>
        private static JToken Box(JToken dashboard, string category, string keyword) =>
            dashboard["category"].First(c => (string)c["categoryName"] == category)["categoryITEMS"]
                .SelectMany(i => i["categorybox"]).First(b => (string)b["Keyword"] == keyword);

        /// <summary>
        /// Each dashboard category gets its own products row, and every counted table gets rows
        /// inside and outside what the user should see.
        /// </summary>
        [Fact]
        public async Task GetDashBoardCountsEachBoxFromItsTables()
        {
            string userid = Db.NewStaff("Pw-dash-1", "EXECUTIVE");
            string junior = Db.NewStaff("Pw-dash-j", "EXECUTIVE");
            // The junior reports to the user, so the junior's calls and reminders appear in the
            // user's counts.
            Profile(junior, userid, "Sales", "Acme");
            Db.Scalar("INSURANCE", "INSERT INTO products (ProductName, APIDashBoardCategory, APIDashBoardCategorySeq) VALUES " +
                "('Motor', 'CALLS', 1), ('Tickets', 'RECONCILATION', 2), ('Reports', 'PENDING REPORTS', 3), ('Refunds', 'REFUNDS', 4), " +
                "('POS', 'POS', 5), ('Reminders', 'REMINDER', 6), ('Approvals', 'APPROVALS', 7)");
            // CALLBACK counts 2: the user's and the junior's callbacks due today; the one due
            // three days ago and another user's are left out of that box.
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (caller_id, status, lead_type, REMIND_DATE, LASTUPDATEDATE) VALUES " +
                "(@u, 'CALLBACK', 'motor', CURDATE(), NOW()), (@j, 'CALLBACK', 'motor', CURDATE(), NOW()), " +
                "(@u, 'CALLBACK', 'motor', CURDATE() - INTERVAL 3 DAY, NOW()), ('someone@else', 'CALLBACK', 'motor', CURDATE(), NOW()), " +
                "(@u, 'REJECTED', 'motor', NULL, NOW() + INTERVAL 1 MINUTE)", ("@u", userid), ("@j", junior));
            // A fresh airline name keeps this airline's agent rows apart from any left by other
            // runs.
            string airline = "Air" + NewId();
            Db.Scalar("PTS_B2B", "INSERT INTO T_FLT_ServiceProvider_CRD (airline, userid) VALUES (@a, 'agent7')", ("@a", airline));
            Db.Scalar("PTS_B2B", "INSERT INTO Reconcile_Data (Airline, Login_id, Transaction_date) VALUES (@a, 'agent7', CURDATE() - INTERVAL 5 DAY)", ("@a", airline));
            Db.Scalar("PTS_B2B", "INSERT INTO refunds (status) VALUES ('INPROCESS'), ('REQUESTED'), ('CLOSED')");
            Db.Scalar("FENLELIX", "INSERT INTO Reconcile_Data (Ticket_Type, Transaction_date, STATUS) VALUES ('TKT', CURDATE(), 'PENDING'), ('RFD', CURDATE(), 'PENDING')");
            Db.Scalar("INSURANCE", "INSERT INTO agent (fname, status, reference_by, creationdate) VALUES ('Pos', 'pending', @u, NOW())", ("@u", userid));
            Db.Scalar("INSURANCE", "INSERT INTO reminder_details (entry_by, reminder_date) VALUES (@j, CURDATE()), (@u, CURDATE() + INTERVAL 1 DAY)", ("@u", userid), ("@j", junior));
            Db.Scalar("INSURANCE", "INSERT INTO approvals (person_id, status, due_date) VALUES (@u, 'NA', CURDATE()), ('someone@else', 'NA', CURDATE())", ("@u", userid));
            string token = await Site.Token(userid, "Pw-dash-1");

            var (status, body) = await Site.PostJson("api/Login/GetDashBoard", new { Userid = userid, IpAddress = "10.1.2.3" }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal(2, (int)Box(body, "CALLS", "CALLBACK")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "CALLS", "TOTALCALLBACK")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "CALLS", "REJECTED")["Cnt"]);
            Assert.Equal(4, (int)Box(body, "PENDING REPORTS", "agent7")["Cnt"]);
            Assert.Equal(-1, (int)Box(body, "PENDING REPORTS", "bal_agent7")["Cnt"]);
            // The refunds and reconcile tables are shared across tests, so the expected counts are
            // read from the database instead of being fixed numbers.
            long inprocess = Convert.ToInt64(Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM refunds WHERE status = 'INPROCESS'"));
            Assert.Equal(inprocess, (long)Box(body, "REFUNDS", "REFUND_INPROCESS")["Cnt"]);
            long tickets = Convert.ToInt64(Db.Scalar("FENLELIX", "SELECT COUNT(*) FROM Reconcile_Data WHERE STATUS = 'PENDING' AND Ticket_Type = 'TKT'"));
            Assert.Equal(tickets, (long)Box(body, "RECONCILATION", "TICKETS")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "POS", "POSPENDING")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "POS", "POSREGN")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "REMINDER", "TODAYREMINDER")["Cnt"]);
            Assert.Equal(1, (int)Box(body, "APPROVALS", "NAAPPROVALS")["Cnt"]);
            // The route logs the IpAddress from the request body against the user and the route
            // name.
            Assert.Equal("10.1.2.3", (string)Db.Scalar("CommonDB_For_UI", "SELECT IPAddress FROM IPLogs WHERE Userid = @u AND ApiUsed = 'GetDashBoard'", ("@u", userid)));
        }

        /// <summary>
        /// Seeds one "not interested" call updated a minute from now and no callbacks, so only
        /// TODAYNI is non-zero.
        /// </summary>
        [Fact]
        public async Task GetDashBoardEncSealsTheSameDashboardAndRefusesAnotherUser()
        {
            string userid = Db.NewStaff("Pw-dash-2", "EXECUTIVE");
            Db.Scalar("INSURANCE", "INSERT INTO products (ProductName, APIDashBoardCategory, APIDashBoardCategorySeq) VALUES ('Motor', 'CALLS', 1)");
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (caller_id, status, lead_type, LASTUPDATEDATE) VALUES (@u, 'NOT INTERESTED', 'motor', NOW() + INTERVAL 1 MINUTE)", ("@u", userid));
            string token = await Site.Token(userid, "Pw-dash-2");

            var (status, body) = await Site.PostJson("api/Login/GetDashBoardENC", new { Userid = userid }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // The ENC route answers one JSON string; Envelope.Open turns it back into dashboard
            // JSON, which has the same shape as the plain route's.
            JObject dashboard = JObject.Parse(Envelope.Open((string)body));
            Assert.Equal(1, (int)Box(dashboard, "CALLS", "TODAYNI")["Cnt"]);
            Assert.Equal(0, (int)Box(dashboard, "CALLS", "CALLBACK")["Cnt"]);

            var (_, other) = await Site.PostJson("api/Login/GetDashBoardENC", new { Userid = "someone@else" }, token);
            // Both dashboard routes report a refusal under ErrorMessage, where the profile routes
            // use ErrorMsg.
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other["ErrorMessage"]);
            var (_, other2) = await Site.PostJson("api/Login/GetDashBoard", new { Userid = "someone@else" }, token);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other2["ErrorMessage"]);
        }

        // A panel (project type) of its own: two headers, three submenus of which the user may open two, a header bar.
        private static int Menu(string userid)
        {
            // Every id is p, p + 1 or p + 2, so one random base keeps all of this panel's rows
            // apart from other tests.
            int p = NewId();
            Db.Scalar("CommonDB_For_UI", "INSERT INTO PanelList (PanelID, PanelName) VALUES (@p, 'CRM')", ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MenuHeaders (HeadingID, PanelID, HeaderName, SortOrder, IsBold) VALUES (@p, @p, 'Sales', 1, 1), (@p + 1, @p, 'Admin', 2, 0)", ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MainMenu (MainMenuID, PanelID, HeadingID, MainMenuName, MenuSequenceNo, Moduleid) VALUES (@p, @p, @p, 'Leads', 1, 12), (@p + 1, @p, @p + 1, 'Users', 1, NULL)", ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MenuItems (MenuID, PanelID, MainMenuID, SubmenuName, SubMenuSequenceNo, PathUrl) VALUES (@p, @p, @p, 'New lead', 2, '/leads/new'), (@p + 1, @p, @p, 'My leads', 1, '/leads'), (@p + 2, @p, @p + 1, 'Staff', 1, '/staff')", ("@p", p));
            // The user is granted menus p (New lead) and p + 1 (My leads), both under main menu
            // Leads; Staff (p + 2) under Users is not granted.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UserMenus (UserID, MenuID) VALUES (@u, @p), (@u, @p + 1)", ("@u", userid), ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO PanelHeaderItems (ItemID, PanelID, ItemType, Itemname) VALUES (@p, @p, 'DROPDOWN', 'Language')", ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO PanelHeaderItemValues (ValueID, PanelID, itemid, displayValue, Searchboxbgcolor) VALUES (@p, @p, @p, 'English', '#eeeeee'), (@p + 1, @p, @p, 'Hindi', '#eeeeee')", ("@p", p));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MenuColors (ProjectType, MenuColor, Hovercolor) VALUES (@p, '#112233', '#445566')", ("@p", p));
            return p;
        }

        /// <summary>
        /// Calls the three menu routes on the same panel and compares how each shapes the granted
        /// menu.
        /// </summary>
        [Fact]
        public async Task GetMenuItemsAnswersTheUsersMenuInThreeShapes()
        {
            string userid = Db.NewStaff("Pw-menu-1");
            int p = Menu(userid);
            string token = await Site.Token(userid, "Pw-menu-1");
            // The user id is escaped because it goes into the query string, where characters such
            // as @ must be encoded.
            string query = "?ProjectType=" + p + "&Userid=" + Uri.EscapeDataString(userid) + "&device=0&ipaddress=1.2.3.4";

            // A random address makes this IPInfo row new for the user, so the stored status
            // belongs to this call.
            string ip = "10." + new Random().Next(255) + ".7." + new Random().Next(255);
            var (status, old) = await Site.PostJson("api/Login/GetMenuItems" + query, new { }, token, ip);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("fail", Db.Scalar("CommonDB_For_UI", "SELECT Status FROM IPInfo WHERE UserID = @u AND IPaddress = @i", ("@u", userid), ("@i", ip)));
            // The first shape lists every header of the panel, Admin included, though no menu
            // under Admin is granted.
            Assert.Equal(new[] { "Sales", "Admin" }, old["MenuHeaders"].Select(h => (string)h["MenuHeaderName"]).ToArray());
            var leads = Assert.Single(old["menuitems"]);
            Assert.Equal("Leads", (string)leads["MainMenuName"]);
            // Submenus follow SubMenuSequenceNo, so My leads (1) comes before New lead (2) though
            // inserted after it.
            Assert.Equal(new[] { "My leads", "New lead" }, leads["submenuitems"].Select(s => (string)s["SubmenuName"]).ToArray());
            Assert.Equal(new[] { "English", "Hindi" }, old["headerbar"]["headerbaritems"][0]["headeritemvalues"].Select(v => (string)v["Headervalues"]).ToArray());

            var (_, nested) = await Site.PostJson("api/Login/GetMenuItems1" + query, new { }, token);
            // The nested shape keeps only headers that hold a granted menu, so Admin (p + 1) drops
            // out.
            var header = Assert.Single(nested["MenuHeaders"]);
            Assert.Equal(p, (int)header["MenuHeaderID"]);
            Assert.Equal("/leads", (string)header["menuitems"][0]["submenuitems"][0]["PathUrl"]);

            var (_, styled) = await Site.PostJson("api/Login/GetMenuItems2" + query, new { Userid = userid }, token);
            Assert.Equal(0, (int)styled["Errorcode"]);
            Assert.True((bool)Assert.Single(styled["MenuHeaders"])["IsBold"]);
            Assert.Equal(12, (int)styled["menuitems"][0]["ModuleID"]);
            Assert.Equal(2, styled["menuitems"][0]["submenuitems"].Count());
            Assert.Equal("#eeeeee", (string)styled["Searchboxbgcolor"]);
            Assert.Equal("#112233", (string)styled["Menubgcolor"]);
            Assert.Equal("#445566", (string)styled["Hovercolor"]);
            // Each of the three calls writes one IPLogs row with the panel's remark, giving 3.
            Assert.Equal(3L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM IPLogs WHERE Userid = @u AND Remarks = @r",
                ("@u", userid), ("@r", "Menu API Called For Project Type:" + p))));
        }

        [Fact]
        public async Task GetMenuItems2GivesPanelsMadeThroughTheRoutesTheDefaultColours()
        {
            // Creates panels only through the routes, so neither has a MenuColors row or header
            // values seeded by hand.
            string userid = Db.NewStaff("Pw-menu-4"), token = await Site.Token(userid, "Pw-menu-4"), name = "Panel " + NewId();
            await Site.PostJson("api/Login/Add_UpdatePanelList", new { Userid = userid, PanelID = 0, PanelName = name, IsActive = true }, token);
            await Site.PostJson("api/Login/Update_AddPanelDetails", new { Userid = userid, PanelID = 0, PanelName = name + " 2", IsActive = true, panelheaderlist = new[] {
                new { ItemID = 0, ItemName = "Help", IsItemActive = true, panelheaderitemvalue = new[] { new { ValueID = 0, DisplayValue = "Docs", IsValueActive = true } } } } }, token);
            // One panel comes from Add_UpdatePanelList and the other from Update_AddPanelDetails
            // with PanelID 0; both must come back with the same default colours.
            foreach (string panel in new[] { name, name + " 2" })
            {
                object p = Db.Scalar("CommonDB_For_UI", "SELECT PanelID FROM PanelList WHERE PanelName = @n", ("@n", panel));
                var (status, styled) = await Site.PostJson("api/Login/GetMenuItems2?ProjectType=" + p + "&Userid=" + Uri.EscapeDataString(userid), new { Userid = userid }, token);
                Assert.Equal(HttpStatusCode.Created, status);
                Assert.Equal("#111827|#0F172A|#2563EB", styled["Searchboxbgcolor"] + "|" + styled["Menubgcolor"] + "|" + styled["Hovercolor"]);
            }
        }

        /// <summary>
        /// The caller has no UserMenus rows for the owner's panel, so the menu is empty but not an
        /// error.
        /// </summary>
        [Fact]
        public async Task GetMenuItemsAnswersNothingForAnotherUserAndAnEmptyMenuWithoutRights()
        {
            string owner = Db.NewStaff("Pw-menu-2");
            int p = Menu(owner);
            string userid = Db.NewStaff("Pw-menu-3");
            string token = await Site.Token(userid, "Pw-menu-3");
            string query = "?ProjectType=" + p + "&Userid=" + Uri.EscapeDataString(userid);

            foreach (string route in new[] { "GetMenuItems", "GetMenuItems1", "GetMenuItems2" })
            {
                var (_, body) = await Site.PostJson("api/Login/" + route + query, new { Userid = userid }, token);
                Assert.Equal(0, (int)body["Errorcode"]);
                // The nested route has no top-level menuitems, so the check falls back to its
                // MenuHeaders list.
                Assert.Empty(body["menuitems"] ?? body["MenuHeaders"]);
                // Asking with the owner's id while holding another user's token gives Errorcode 1
                // on all three routes.
                var (_, other) = await Site.PostJson("api/Login/" + route + "?ProjectType=" + p + "&Userid=" + Uri.EscapeDataString(owner), new { Userid = owner }, token);
                Assert.Equal(1, (int)other["Errorcode"]);
                Assert.Equal("Invalid User/Timeout", (string)other["ErrorMsg"]);
            }
        }

        /// <summary>
        /// The manager heads two executives; busy already has an in-process motor lead and free an
        /// in-process health lead.
        /// </summary>
        [Fact]
        public async Task LookupListsAnswerMasterDataTeamCompaniesDepartmentsAndTheAssignedStaff()
        {
            string userid = Db.NewStaff("Pw-look-1", "MANAGER");
            string busy = Db.NewStaff("Pw-look-2", "EXECUTIVE"), free = Db.NewStaff("Pw-look-3", "EXECUTIVE");
            Profile(userid, null, "Ops", "Beta");
            Profile(busy, userid, "Sales", "Acme");
            Profile(free, userid, "Ops", "Acme");
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (caller_id, status, lead_type) VALUES (@b, 'INPROCESS', 'motor'), (@f, 'INPROCESS', 'health')", ("@b", busy), ("@f", free));
            string type = "CITY" + NewId();
            Db.Scalar("INSURANCE", "INSERT INTO MasterData (ReqType, mastertext, mastervalue) VALUES (@t, 'Pune', 'PNQ'), (@t, 'Delhi', 'DEL')", ("@t", type));
            string token = await Site.Token(userid, "Pw-look-1");

            var (status, master) = await Site.PostJson("api/Login/GetMasterData", new { userid, ReqType = type }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // Master data rows come back in insertion order as text/value pairs.
            Assert.Equal(new[] { "Pune|PNQ", "Delhi|DEL" }, master["MasterData"].Select(m => (string)m["mastertext"] + "|" + (string)m["mastervalue"]).ToArray());

            var (_, users) = await Site.PostJson("api/Login/GetUserList", new { Userid = userid }, token);
            var team = users["staffLists"].ToDictionary(s => (string)s["Userid"], s => (string)s["Department"] + "/" + (string)s["Company"]);
            // The team is the manager plus the two juniors, three in all.
            Assert.Equal(3, team.Count);
            Assert.Equal("Sales/Acme", team[busy]);
            Assert.Equal("Ops/Beta", team[userid]);

            var (_, companies) = await Site.PostJson("api/Login/GetCompanyList", new { Userid = userid }, token);
            // Sorted before comparing because only the set of names is checked, not the order the
            // route gives.
            Assert.Equal(new[] { "Acme", "Beta" }, companies["companies"].Select(c => (string)c["CompanyName"]).OrderBy(c => c).ToArray());
            var (_, departments) = await Site.PostJson("api/Login/GetDepartmentList", new { Userid = userid }, token);
            Assert.Equal(new[] { "Ops", "Sales" }, departments["departments"].Select(d => (string)d["DepartmentName"]).OrderBy(d => d).ToArray());

            var (_, assigned) = await Site.PostJson("api/Login/GetAutoAssignedstaff", new { Userid = userid, Product = "motor" }, token);
            // For motor the route picks free, the junior without an in-process motor lead; for
            // health it picks busy for the same reason.
            Assert.Equal(free, (string)assigned["Resp"]);
            var (_, assigned2) = await Site.PostJson("api/Login/GetAutoAssignedstaff", new { Userid = userid, Product = "health" }, token);
            Assert.Equal(busy, (string)assigned2["Resp"]);
        }

        /// <summary>
        /// A user with no team, no master data of the type and no juniors to assign.
        /// </summary>
        [Fact]
        public async Task LookupListsAnswerEmptyListsAndRefuseAnotherUser()
        {
            string userid = Db.NewStaff("Pw-look-4", "EXECUTIVE");
            string token = await Site.Token(userid, "Pw-look-4");

            var (_, master) = await Site.PostJson("api/Login/GetMasterData", new { userid, ReqType = "NOSUCHTYPE" }, token);
            Assert.Empty(master["MasterData"]);
            Assert.Equal("", (string)master["ErrorMessage"]);
            var (_, users) = await Site.PostJson("api/Login/GetUserList", new { Userid = userid }, token);
            // With no juniors, the user list holds only the user.
            Assert.Equal(userid, (string)Assert.Single(users["staffLists"])["Userid"]);
            var (_, assigned) = await Site.PostJson("api/Login/GetAutoAssignedstaff", new { Userid = userid, Product = "motor" }, token);
            // With nobody to assign, the route gives "Try Again" and an empty Resp rather than
            // null.
            Assert.Equal("Try Again", (string)assigned["ErrorMessage"]);
            Assert.Equal("", (string)assigned["Resp"]);

            var (_, otherMaster) = await Site.PostJson("api/Login/GetMasterData", new { userid = "someone@else", ReqType = "CITY" }, token);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)otherMaster["ErrorMessage"]);
            // All four lookup routes give the same refusal text when asked for another user.
            foreach (string route in new[] { "GetUserList", "GetCompanyList", "GetDepartmentList", "GetAutoAssignedstaff" })
            {
                var (_, other) = await Site.PostJson("api/Login/" + route, new { Userid = "someone@else" }, token);
                Assert.Equal("Invalid Userid Please Check the Userid", (string)other["ErrorMessage"]);
            }
        }
    }
}
