/*
 * Integration tests that build company ledgers directly in SQL, post requests to the api/Login
 * routes and check the JSON that comes back. Ledgers sets up the data. NewCompany creates a master
 * database and one database per financial year, and links the company to a fresh signed-in user.
 * Voucher and Sql then add rows. List is called last, after the accounts are in. Each test works
 * on its own uniquely named company, account, menu or table, so the asserts can use Single. Plain
 * routes are compared with their ENC twins, whose answers PostSealed opens and parses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Companies and their Aldevex ledgers (db/Aldevex.sql): a master database named by the company's
    // AldevexName and one database per financial year (April to March) named by it and the year.
    public static class Ledgers
    {
        /// <summary>
        /// January to March belong to the year that began the previous April. For example, 15 Feb
        /// 2025 gives 2024 and 1 Apr 2025 gives 2025.
        /// </summary>
        public static int FinancialYear(DateTime day) => day.Month < 4 ? day.Year - 1 : day.Year;

        /// <summary>
        /// Recomputed from today's date on every read rather than cached.
        /// </summary>
        public static int ThisYear => FinancialYear(DateTime.Today);

        /// <summary>
        /// The first day the current year's database covers. Vouchers dated here sit at the very
        /// start of the year.
        /// </summary>
        public static DateTime YearStart => new DateTime(ThisYear, 4, 1);

        // A company the user sees, with its ledger databases for the given years; Companies lists it
        // only once List is called, after its accounts are in.
        public static (string Company, string Aldevex) NewCompany(string userid, params int[] years)
        {
            // The first 10 of the 32 hex digits of a new Guid make the database, company and
            // account names distinct per test. Tests later strip the "ald" prefix with
            // Substring(3) to reuse this id.
            string id = Guid.NewGuid().ToString("N").Substring(0, 10);
            string aldevex = "ald" + id;
            // The master database holds the PARTY and VENDOR tables, copied from the Aldevex
            // templates.
            Sql("CREATE DATABASE " + aldevex);
            Sql($"CREATE TABLE {aldevex}.PARTY LIKE Aldevex.PARTY");
            Sql($"CREATE TABLE {aldevex}.VENDOR LIKE Aldevex.VENDOR");
            // Each year gives the master tables an opening-balance column and gets a database of
            // its own. For fy 2025, PARTY gains CS_OB_2025 and database ald<id>2025 is created.
            foreach (int year in years)
            {
                // NOT NULL DEFAULT 0 means a party or vendor inserted without this year's opening
                // starts at zero.
                Sql($"ALTER TABLE {aldevex}.PARTY ADD CS_OB_{year} DECIMAL(18,2) NOT NULL DEFAULT 0");
                Sql($"ALTER TABLE {aldevex}.VENDOR ADD VN_OB_{year} DECIMAL(18,2) NOT NULL DEFAULT 0");
                Sql($"CREATE DATABASE {aldevex}{year}");
                foreach (string table in new[] { "GLMST", "Voucher", "PARTY" })
                    Sql($"CREATE TABLE {aldevex}{year}.{table} LIKE Aldevex.{table}");
            }
            // Only CompanyStaff is filled here, so the user is linked to the company without it
            // yet appearing in Companies.
            string company = "Co " + id;
            Sql("INSERT INTO CompanyStaff (Company, Userid) VALUES (@c, @u)", ("@c", company), ("@u", userid));
            return (company, aldevex);
        }

        /// <summary>
        /// Adds the Companies row tying the company name to its ledger database. The year-wise test
        /// passes 2 here and expects two years back; the others keep 1.
        /// </summary>
        public static void List(string company, string aldevex, int prevYearDataView = 1)
        {
            Sql("INSERT INTO Companies (Company, AldevexName, PrevYearDataView) VALUES (@c, @a, @p)", ("@c", company), ("@a", aldevex), ("@p", prevYearDataView));
        }

        public static void Voucher(string db, string type, string no, DateTime date, string code, string subLed, decimal amount)
        {
            Sql($"INSERT INTO {db}.Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_SUB_LED, VC_DESCRIP, VC_AMOUNT) VALUES (@t, @n, @d, @c, @s, @n, @a)",
                ("@t", type), ("@n", no), ("@d", date), ("@c", code), ("@s", subLed), ("@a", amount));
        }

        /// <summary>
        /// Values travel as named parameters. Database and table names are spliced into the text
        /// because SQL cannot bind identifiers. The statement goes to Db.Scalar under the name
        /// INSURANCE and its result is discarded.
        /// </summary>
        public static void Sql(string sql, params (string Name, object Value)[] args) => Db.Scalar("INSURANCE", sql, args);

        /// <summary>
        /// Every call through here must be answered 201 Created, including calls whose body is an
        /// error message such as "Invalid User/Token Expired". Tests expecting 400 or 403 call
        /// Site.PostJson directly instead.
        /// </summary>
        public static async Task<JToken> Post(string route, object body, string token)
        {
            // The route is appended to "api/Login/", so callers pass only the action name.
            var (status, answer) = await Site.PostJson("api/Login/" + route, body, token);
            Assert.Equal(HttpStatusCode.Created, status);
            return answer;
        }

        // An ENC route: the same answer sealed with PrivateKey.
        public static async Task<JToken> PostSealed(string route, object body, string token)
        {
            // The answer body is a JSON string. Envelope.Open turns it into text that is parsed
            // again as JSON, which is why it is cast to string first.
            return JToken.Parse(Envelope.Open((string)await Post(route, body, token)));
        }

        /// <summary>
        /// Invariant culture makes "1300.00" parse with '.' as the decimal point whatever the test
        /// machine's culture is.
        /// </summary>
        public static decimal Amount(JToken value) => decimal.Parse((string)value, CultureInfo.InvariantCulture);

        public static async Task<(string Userid, string Token)> SignIn()
        {
            // Each test gets a brand new staff user with a fixed password, so data seen through
            // one token belongs only to that test.
            string userid = Db.NewStaff("Pw-ledger-1");
            return (userid, await Site.Token(userid, "Pw-ledger-1"));
        }
    }

    /// <summary>
    /// Balances, transactions and financial stats, checked against ledger rows whose totals are
    /// worked out by hand below.
    /// </summary>
    public class FinanceTests
    {
        /// <summary>
        /// The bank account's GL code 120010 opens at 1000 and has +500 on YearStart, -200 today
        /// and -9000 tomorrow. The card's vendor V1 opens at 300 and has a -150 voucher. The
        /// expected balances are derived from these rows.
        /// </summary>
        [Fact]
        public async Task CompanyBalancesShowEachAccountsLedgerBalanceLimitAndTransactions()
        {
            var (userid, token) = await Ledgers.SignIn();
            int fy = Ledgers.ThisYear;
            var (company, ald) = Ledgers.NewCompany(userid, fy);
            // Account numbers reuse the company's 10-character id behind a C or B prefix, keeping
            // them unique across runs.
            string card = "C" + ald.Substring(3), bank = "B" + ald.Substring(3);
            Ledgers.Sql($"INSERT INTO {ald}{fy}.GLMST (GL_MAIN, GL_SUBHEAD, GL_MINOR, GL_DESCRIP, GL_OB_BAL) VALUES ('1', '20', '010', 'Bank', 1000)");
            Ledgers.Sql($"INSERT INTO {ald}.VENDOR (VN_VEN_COD, VN_COMPANY, VN_OB_{fy}) VALUES ('V1', 'Card issuer', 300)");
            Ledgers.Voucher(ald + fy, "RCT", "R1", Ledgers.YearStart, "120010", "", 500);
            Ledgers.Voucher(ald + fy, "PMT", "P1", DateTime.Today, "120010", "", -200);
            Ledgers.Voucher(ald + fy, "PMT", "P2", DateTime.Today.AddDays(1), "120010", "", -9000);
            Ledgers.Voucher(ald + fy, "CCB", "C1", DateTime.Today, "250010", "V1", -150);
            // Both ends of the approval period are YearStart in dd-MM-yyyy form, e.g.
            // "01-04-2025:01-04-2025".
            string apPeriod = Ledgers.YearStart.ToString("dd-MM-yyyy") + ":" + Ledgers.YearStart.ToString("dd-MM-yyyy");
            // The card points at vendor code V1 and the bank at GL code 120010. CardLimit 50000
            // differs from the AvailLimits value inserted next, so the asserts show which one the
            // Limit field reports.
            Ledgers.Sql("INSERT INTO BankAccounts (AccountNumber, Company, InputType, Bank, Holder, CardLimit, AldevexName, AldevexCode, ApAmount, ApPeriod, StatementAmount, StatementPeriod, APPID) VALUES " +
                "(@card, @co, 'CC', 'HDFC', 'Asha', 50000, @ald, 'V1', 120, @ap, 0, '', 'A1'), (@bank, @co, 'BANK', 'SBI', 'Co', NULL, @ald, '120010', 80, @ap, 1250, 'This month', 'A2')",
                ("@card", card), ("@bank", bank), ("@co", company), ("@ald", ald), ("@ap", apPeriod));
            // Goes through Db.Scalar under the name EmailHtml. The card's Limit is expected to be
            // this 43000, not the CardLimit of 50000.
            Db.Scalar("EmailHtml", "INSERT INTO AvailLimits (AccountNumber, AvailLimit) VALUES (@card, 43000)", ("@card", card));
            // One statement line per account lets GetTransactions show it picks rows by the
            // requested account only.
            Ledgers.Sql("INSERT INTO BankTransactions (AccountNumber, TransDate, Description, DrCr, Amount) VALUES (@bank, @d, 'Receipt', 'CR', 500), (@card, @d, 'Fuel', 'DR', 150)",
                ("@bank", bank), ("@card", card), ("@d", DateTime.Today));
            // Listed only now, after every ledger and account row is in place.
            Ledgers.List(company, ald);

            // Asked by company with InputType BANK, the route returns the bank account and not the
            // card.
            var numbers = await Ledgers.Post("GetBank_CCNumbers", new { Userid = userid, InputType = "BANK", Value = company }, token);
            Assert.Equal(bank, (string)numbers["List"].Single()["AccountNumber"]);

            var balances = await Ledgers.Post("GetBalances", new { Userid = userid }, token);
            var types = balances["companiesLists"].Single(c => (string)c["Companyname"] == company)["assetTypes"];
            var cardValue = types.Single(t => (string)t["Assetname"] == "CREDIT CARD")["assetValues"].Single();
            var bankValue = types.Single(t => (string)t["Assetname"] == "BANK")["assetValues"].Single();
            // 150 = vendor opening 300 plus the CCB voucher of -150.
            Assert.Equal(150m, Ledgers.Amount(cardValue["CurrentAldevexBalance"]));
            Assert.Equal(43000m, Ledgers.Amount(cardValue["Limit"]));
            // 1300 = opening 1000 + 500 - 200. The -9000 voucher is dated tomorrow and stays out
            // of the current balance.
            Assert.Equal(1300m, Ledgers.Amount(bankValue["CurrentAldevexBalance"]));
            // ApprovalBalance matches the account's ApAmount of 80, and the bank's Limit matches
            // its StatementAmount of 1250.
            Assert.Equal(80m, Ledgers.Amount(bankValue["ApprovalBalance"]));
            Assert.Equal(1250m, Ledgers.Amount(bankValue["Limit"]));

            // The sealed answer also gives the balance at the end of the approval period.
            var sealedTypes = (await Ledgers.PostSealed("GetBalancesENC", new { Userid = userid }, token))["companiesLists"].Single()["assetTypes"];
            // Only the new user's company comes back from the ENC route, so Single needs no name
            // filter.
            var sealedBank = sealedTypes.Single(t => (string)t["Assetname"] == "BANK")["assetValues"].Single();
            // The approval period ends on YearStart, so only the opening and the +500 count: 1500.
            // When today is YearStart, the -200 voucher shares that date and the figure drops to
            // 1300.
            Assert.Equal(DateTime.Today == Ledgers.YearStart ? 1300m : 1500m, Ledgers.Amount(sealedBank["AldevexBalance"]));
            Assert.Equal(1300m, Ledgers.Amount(sealedBank["CurrentAldevexBalance"]));
            // AppID comes from the bank row's APPID, A2.
            Assert.Equal("A2", (string)sealedBank["AppID"]);

            // Asked by account number, the BANK route gives the one Receipt line and not the
            // card's Fuel line.
            var lines = await Ledgers.Post("GetTransactions", new { Userid = userid, InputType = "BANK", Value = bank }, token);
            Assert.Equal("Receipt", (string)lines["Transactions"].Single()["Description"]);
            var sealedLines = await Ledgers.PostSealed("GetTransactionsENC", new { Userid = userid, InputType = "CC", Value = card }, token);
            Assert.Equal(150m, (decimal)sealedLines["Transactions"].Single()["Amount"]);
            // Naming a different userid with this token gives an error text, still with status
            // 201.
            Assert.Equal("Invalid User/Token Expired", (string)await Ledgers.Post("GetBalancesENC", new { Userid = "someone@else" }, token));
        }

        /// <summary>
        /// Calendar events and payee notifications are resolved to the approvals behind them. Dates
        /// in 2031 keep these rows apart from the ones dated around today.
        /// </summary>
        [Fact]
        public async Task ACalendarEventAndANotificationDrillDownToTheApprovalsTheyStandFor()
        {
            var (userid, token) = await Ledgers.SignIn();
            // Names for the group and the payee come from Approvals.Key.
            string group = Approvals.Key("Group"), payee = Approvals.Key("Payee");
            // Two approvals for the same group on consecutive days. Only the one on the event's
            // date is expected.
            Ledgers.Sql("INSERT INTO approvals (payment_type, amount, due_date, company, account_of) VALUES ('Govt. Tax', 640, '2031-04-07', 'TDS', @g), " +
                "('Govt. Tax', 99, '2031-04-08', 'TDS', @g)", ("@g", group));
            // RETURNING sno gives the new event's number, which is the Value the CALENDER request
            // sends.
            object sno = Db.Scalar("CommonDB_For_UI", "INSERT INTO CalenderEvents (CalenderType, Type, Company_name, EventDate, dateflag) " +
                "VALUES ('COMPLIANCE', 'TDS', @g, '2031-04-07', '2031-04-07') RETURNING sno", ("@g", group));
            // 640 is on 2031-04-07, the event's date. The 99 falls on the next day and is left
            // out.
            var day = await Ledgers.Post("GetTransactions", new { Userid = userid, InputType = "CALENDER", Value = sno.ToString() }, token);
            Assert.Equal(640m, (decimal)day["Transactions"].Single()["Amount"]);

            // An event without a company stands for the companies flagged for its column.
            string flagged = Approvals.Key("Flagged"), unflagged = Approvals.Key("Unflagged");
            // flagged has TDS = 1, while unflagged has only EPF set. This decides which companies
            // an event on the TDS column stands for.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO CalenderCompanies (Company_name, TDS, EPF) VALUES (@f, 1, 0), (@u, 0, 1)", ("@f", flagged), ("@u", unflagged));
            Ledgers.Sql("INSERT INTO approvals (payment_type, amount, due_date, company, account_of) VALUES ('Govt. Tax', 71, '2031-05-07', 'TDS', @f), " +
                "('Govt. Tax', 72, '2031-05-07', 'TDS', @u), ('Govt. Tax', 73, '2031-05-08', 'TDS', @f)", ("@f", flagged), ("@u", unflagged));
            // This event has a Colname but no Company_name.
            object all = Db.Scalar("CommonDB_For_UI", "INSERT INTO CalenderEvents (CalenderType, Type, Colname, EventDate, dateflag) " +
                "VALUES ('COMPLIANCE', 'TDS', 'TDS', '2031-05-07', '2031-05-07') RETURNING sno");
            var sealedDay = await Ledgers.PostSealed("GetTransactionsENC", new { Userid = userid, InputType = "CALENDER", Value = all.ToString() }, token);
            // The Where keeps only this block's amounts, 71 to 73, ignoring other approvals on
            // that date. 72 belongs to the unflagged company and 73 is on the next day, so only 71
            // remains.
            Assert.Equal(new[] { 71m }, sealedDay["Transactions"].Select(t => (decimal)t["Amount"]).Where(a => a > 70 && a < 74));

            // One approval is due yesterday and one in five days. Only the 310 due yesterday is
            // expected in the notification.
            Approvals.New(payee, group, DateTime.Today.AddDays(-1), 310);
            Approvals.New(payee, group, DateTime.Today.AddDays(5), 20);
            var due = await Ledgers.PostSealed("GetTransactionsENC", new { Userid = userid, InputType = "NOTIFICATION", Value = payee }, token);
            Assert.Equal(310m, (decimal)due["Transactions"].Single()["Amount"]);
        }

        /// <summary>
        /// The accounts are Bank under head 1 with 1000 and Vendors under head 2 with -300, plus
        /// Sales under 3 and Rent under 4. Two balanced vouchers move 500 from sales into the bank
        /// and 200 from the bank to rent.
        /// </summary>
        [Fact]
        public async Task FinancialStatsSumEachHeadFromItsOpeningsAndVouchers()
        {
            var (userid, token) = await Ledgers.SignIn();
            int fy = Ledgers.ThisYear;
            var (company, ald) = Ledgers.NewCompany(userid, fy);
            // INSERT IGNORE lets these shared rows already exist from earlier runs. They map heads
            // 1 to 4 to Assets, Liabilities, Income and Expenses.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO DropdownItemsValue (SearchType, Col1, Col2) VALUES ('BL', 'Assets', '1'), ('BL', 'Liabilities', '2'), ('BL', 'Income', '3'), ('BL', 'Expenses', '4')");
            // Gives RCT vouchers module 41, which the ENC transaction details report back for the
            // receipt.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO VoucherTypeModules (VC_TYPE, ModuleID) VALUES ('RCT', 41)");
            // The first row has an empty GL_MINOR and no balance. It stands as the sub-head 'Bank
            // accounts' above the Bank account.
            Ledgers.Sql($"INSERT INTO {ald}{fy}.GLMST (GL_MAIN, GL_SUBHEAD, GL_MINOR, GL_DESCRIP, GL_OB_BAL) VALUES ('1', '20', '', 'Bank accounts', 0), " +
                "('1', '20', '010', 'Bank', 1000), ('2', '50', '010', 'Vendors', -300), ('3', '10', '010', 'Sales', 0), ('4', '10', '010', 'Rent', 0)");
            // The receipt's sub-ledger P1 gets a name in the year database's PARTY table, shown
            // later as PartyName.
            Ledgers.Sql($"INSERT INTO {ald}{fy}.PARTY (CODE, NAME) VALUES ('P1', 'Party One')");
            Ledgers.Voucher(ald + fy, "RCT", "R1", DateTime.Today, "120010", "P1", 500);
            Ledgers.Voucher(ald + fy, "RCT", "R1", DateTime.Today, "310010", "P1", -500);
            Ledgers.Voucher(ald + fy, "PMT", "P1", DateTime.Today, "410010", "", 200);
            Ledgers.Voucher(ald + fy, "PMT", "P1", DateTime.Today, "120010", "", -200);
            Ledgers.List(company, ald);

            // Assets 1000 + 500 - 200; Liabilities 300 + income 500 - expenses 200.
            var stats = (await Ledgers.Post("GetStats", new { Userid = userid }, token))["Years"].First(y => (string)y["YearName"] == fy.ToString())["companiesNames"]
                .Single(c => (string)c["Companyname"] == company)["stats"];
            // The four figures come in head order 1 to 4.
            Assert.Equal(new[] { 1300m, 600m, 500m, 200m }, stats.Select(s => Ledgers.Amount(s["Amount"])));
            // The ENC route drops the Years level and answers for the one company. Its stats must
            // match the plain ones exactly as text.
            var sealedStats = (await Ledgers.PostSealed("GetStatsENC", new { Userid = userid }, token))["companiesNames"].Single()["stats"];
            Assert.Equal(stats.ToString(), sealedStats.ToString());
            // Two years come back. The first equals the current year's stats. The company has a
            // database only for fy, and every amount in the second year is expected to be 0.
            var years = (await Ledgers.PostSealed("GetStatsENC1", new { Userid = userid }, token))["Years"];
            Assert.Equal(stats.ToString(), years[0]["companiesNames"].Single()["stats"].ToString());
            Assert.All(years[1]["companiesNames"].Single()["stats"], s => Assert.Equal(0m, Ledgers.Amount(s["Amount"])));

            // RecordID "1" asks for the Assets head. Its one sub-head reports 300, while the Bank
            // account under it reports 1300.
            var details = (await Ledgers.Post("GetStatsDetails", new { Userid = userid, Company = company, RecordID = "1" }, token))["subHeadDetails"].Single();
            Assert.Equal(300m, Ledgers.Amount(details["SubheadAmount"]));
            Assert.Equal(1300m, Ledgers.Amount(details["headDetails"].Single()["Amount"]));
            var sealedDetails = await Ledgers.PostSealed("GetStatsDetailsENC", new { Userid = userid, Company = company, RecordID = "1" }, token);
            Assert.Equal("Bank", (string)sealedDetails["subHeadDetails"].Single()["headDetails"].Single()["Headname"]);

            // RecordID is the full code 120010. Its voucher lines come back as the -200 payment,
            // then the 500 receipt.
            var vouchers = (await Ledgers.Post("GetStatsTransDetails", new { Userid = userid, Company = company, RecordID = "120010" }, token))["Transactions"];
            Assert.Equal(new[] { -200m, 500m }, vouchers.Select(v => (decimal)v["VC_AMOUNT"]));
            var sealedVouchers = (await Ledgers.PostSealed("GetStatsTransDetailsENC", new { Userid = userid, Company = company, RecordID = "120010" }, token))["Transactions"];
            // The receipt carries P1's name from PARTY and module 41 from VoucherTypeModules.
            var receipt = sealedVouchers.Single(v => (string)v["Type"] == "RCT");
            Assert.Equal("Party One", (string)receipt["PartyName"]);
            Assert.Equal(41, (int)receipt["ModuleID"]);
        }
    }

    /// <summary>
    /// Party and vendor ledgers by group, by year and by voucher, with ageing into fifteen-day
    /// buckets.
    /// </summary>
    public class LedgerTests
    {
        /// <summary>
        /// P1 opens at 400 in group NORTH, with a sale of 700 and a receipt of -100 today. V1 opens
        /// at -300 with no group and a purchase of -50. The company has databases for fy and fy -
        /// 1.
        /// </summary>
        [Fact]
        public async Task PartyVendorLedgersShowBalancesGroupsYearsAndVouchers()
        {
            var (userid, token) = await Ledgers.SignIn();
            int fy = Ledgers.ThisYear;
            var (company, ald) = Ledgers.NewCompany(userid, fy, fy - 1);
            Ledgers.Sql($"INSERT INTO {ald}{fy}.GLMST (GL_MAIN, GL_SUBHEAD, GL_MINOR, GL_DESCRIP, GL_OB_BAL) VALUES ('1', '62', '010', 'Parties', 400), ('2', '50', '010', 'Vendors', -300)");
            Ledgers.Sql($"INSERT INTO {ald}.PARTY (CODE, NAME, CS_TERITOR, CS_OB_{fy}) VALUES ('P1', 'Party One', 'NORTH', 400)");
            // An empty VN_GRP_CD puts V1 under the group name NOGROUP.
            Ledgers.Sql($"INSERT INTO {ald}.VENDOR (VN_VEN_COD, VN_COMPANY, VN_GRP_CD, VN_OB_{fy}) VALUES ('V1', 'Vendor One', '', -300)");
            Ledgers.Voucher(ald + fy, "SAL", "S1", DateTime.Today, "162010", "P1", 700);
            Ledgers.Voucher(ald + fy, "RCT", "R1", DateTime.Today, "162010", "P1", -100);
            Ledgers.Voucher(ald + fy, "PUR", "U1", DateTime.Today, "250010", "V1", -50);
            Ledgers.List(company, ald);

            var assets = (await Ledgers.Post("GetPartyVendorDetails", new { Userid = userid, Value = "ALL" }, token))["companies"].Single(c => (string)c["CompanyName"] == company)["AssetList"];
            // Party total 1000 = 400 + 700 - 100. The vendor total on the next check is -350 =
            // -300 - 50.
            Assert.Equal(1000m, Ledgers.Amount(assets[0]["Balance"]));
            Assert.Equal("NORTH", (string)assets[0]["assetGroups"].Single()["GroupName"]);
            Assert.Equal(-350m, Ledgers.Amount(assets[1]["Balance"]));
            Assert.Equal("NOGROUP", (string)assets[1]["assetGroups"].Single()["GroupName"]);
            var sealedAssets = (await Ledgers.PostSealed("GetPartyVendorDetailsENC", new { Userid = userid, Value = "ALL" }, token))["companies"].Single()["AssetList"];
            // The ENC list must equal the plain one exactly as text.
            Assert.Equal(assets.ToString(), sealedAssets.ToString());

            var group = new { Userid = userid, Company = company, AssetName = "PARTY", GroupName = "NORTH", Value = "NOTZERO" };
            var account = (await Ledgers.Post("GetPartyVendorDetailsGroupWise", group, token))["accountNames"].Single();
            // Opening 400, plus the 600 net from today's two vouchers, gives Closing 1000. Both
            // vouchers are dated today, so the 600 lands in Last15days.
            Assert.Equal(new[] { 400m, 600m, 1000m }, new[] { "Opening", "Last15days", "Closing" }.Select(k => Ledgers.Amount(account[k])));
            var sealedAccount = (await Ledgers.PostSealed("GetPartyVendorDetailsGroupWiseENC", group, token))["accountNames"].Single();
            Assert.Equal(1000m, Ledgers.Amount(sealedAccount["Closing"]));
            // P1 has no opening for fy - 1 and no vouchers in that year's database. LastClosing is
            // expected to be 0.
            Assert.Equal(0m, Ledgers.Amount(sealedAccount["LastClosing"]));

            var request = new { Userid = userid, Company = company, Type = "PARTY", Code = "P1", Year = fy.ToString(), TransactionType = "ALL" };
            var year = (await Ledgers.Post("GetPartyVendorYearWise", request, token))["years"].Single();
            Assert.Equal(1000m, Ledgers.Amount(year["Closing"]));
            // One entry per voucher type, then ALL. The ALL entry nets to 600 = 700 - 100.
            Assert.Equal(new[] { "RCT", "SAL", "ALL" }, year["TransactionType"].Select(t => (string)t["TransactionType"]));
            Assert.Equal(600m, Ledgers.Amount(year["TransactionType"][2]["Amount"]));
            Assert.Equal(year.ToString(), (await Ledgers.PostSealed("GetPartyVendorYearWiseENC", request, token))["years"].Single().ToString());

            var lines = (await Ledgers.Post("GetPartyVendorTransactions", request, token))["Transactions"];
            // Both sides are sorted, so only the set of voucher numbers matters, not their order.
            Assert.Equal(new[] { "S1", "R1" }.OrderBy(n => n), lines.Select(l => (string)l["VC_VOUCHNO"]).OrderBy(n => n));
            // TransactionType SAL narrows the lines to the sale of 700.
            var sales = (await Ledgers.PostSealed("GetPartyVendorTransactionsENC", new { Userid = userid, Company = company, Type = "PARTY", Code = "P1", Year = fy.ToString(), TransactionType = "SAL" }, token))["Transactions"];
            Assert.Equal(700m, (decimal)sales.Single()["VC_AMOUNT"]);
        }

        /// <summary>
        /// Vendor V1 gets one purchase per age in days. Its buckets are compared with sums computed
        /// from the same arrays.
        /// </summary>
        [Fact]
        public async Task AgeingPutsEachVoucherInTheFifteenDayBucketOfItsDateAndFiltersByClosing()
        {
            var (userid, token) = await Ledgers.SignIn();
            int fy = Ledgers.ThisYear;
            var (company, ald) = Ledgers.NewCompany(userid, fy, fy - 1);
            Ledgers.Sql($"INSERT INTO {ald}.VENDOR (VN_VEN_COD, VN_COMPANY, VN_GRP_CD, VN_OB_{fy}) VALUES ('V1', 'Aged', 'AIR', 0), ('V2', 'Settled', 'AIR', 0)");
            // Ages sit on both sides of each bucket edge (15/16, 30/31, 60). The amounts are
            // distinct powers of two, so any bucket total shows exactly which vouchers fell into
            // it.
            int[] ages = { 0, 15, 16, 30, 31, 46, 60, 76 };
            decimal[] amounts = { 1, 2, 4, 8, 16, 32, 64, 128 };
            // A voucher older than YearStart would belong to last year's database, so it is
            // skipped. The age-0 voucher is always written, which keeps V1's balance non-zero.
            for (int i = 0; i < ages.Length; i++)
                if (DateTime.Today.AddDays(-ages[i]) >= Ledgers.YearStart)
                    Ledgers.Voucher(ald + fy, "PUR", "U" + i, DateTime.Today.AddDays(-ages[i]), "250010", "V1", amounts[i]);
            // V2's purchase and payment cancel out, so V2 closes at zero.
            Ledgers.Voucher(ald + fy, "PUR", "U9", DateTime.Today, "250010", "V2", 5);
            Ledgers.Voucher(ald + fy, "PMT", "U9", DateTime.Today, "250010", "V2", -5);
            Ledgers.List(company, ald);

            // Sums the amounts whose age falls in [from, to] and that were written. Early in the
            // year some buckets shrink. Otherwise Bucket(0,15) = 1 + 2 = 3, (16,30) = 12, (31,45)
            // = 16, (46,60) = 96 and (76,400) = 128.
            decimal Bucket(int from, int to) => Enumerable.Range(0, ages.Length)
                .Where(i => ages[i] >= from && ages[i] <= to && DateTime.Today.AddDays(-ages[i]) >= Ledgers.YearStart).Sum(i => amounts[i]);
            var group = new { Userid = userid, Company = company, AssetName = "VENDOR", GroupName = "AIR", Value = "NOTZERO" };
            var aged = (await Ledgers.Post("GetPartyVendorDetailsGroupWise", group, token))["accountNames"].Single();
            Assert.Equal("V1", (string)aged["Code"]);
            // No voucher has an age between 61 and 75, so starting the last bucket at 76 covers
            // the same vouchers as starting at 61.
            Assert.Equal(new[] { Bucket(0, 15), Bucket(16, 30), Bucket(31, 45), Bucket(46, 60), Bucket(76, 400) },
                new[] { "Last15days", "Last16_30days", "Last31_45days", "Last46_60days", "Above60days" }.Select(k => Ledgers.Amount(aged[k])));
            // ZERO returns only the settled V2, while NOTZERO above returned only V1.
            var zero = (await Ledgers.Post("GetPartyVendorDetailsGroupWise", new { Userid = userid, Company = company, AssetName = "VENDOR", GroupName = "AIR", Value = "ZERO" }, token))["accountNames"];
            Assert.Equal("V2", (string)zero.Single()["Code"]);
            var sealedAged = (await Ledgers.PostSealed("GetPartyVendorDetailsGroupWiseENC", group, token))["accountNames"].Single();
            Assert.Equal(Bucket(0, 15), Ledgers.Amount(sealedAged["Last15days"]));
            // A company name not linked to this user gives a null accountNames, still with status
            // 201.
            var notMine = await Ledgers.Post("GetPartyVendorDetailsGroupWise", new { Userid = userid, Company = "Not mine", AssetName = "VENDOR", GroupName = "AIR", Value = "ALL" }, token);
            Assert.Equal(JTokenType.Null, notMine["accountNames"].Type);
        }

        /// <summary>
        /// P1's openings are 100 for fy - 1 and 350 for fy. A sale of 250 is dated 31 March in last
        /// year's database. A sale of 40 and a PNT voucher of 7 are dated YearStart in this year's
        /// database.
        /// </summary>
        [Fact]
        public async Task YearWiseViewSplitsAnAccountAtTheFinancialYearBoundary()
        {
            var (userid, token) = await Ledgers.SignIn();
            int fy = Ledgers.ThisYear;
            var (company, ald) = Ledgers.NewCompany(userid, fy, fy - 1);
            Ledgers.Sql($"INSERT INTO {ald}.PARTY (CODE, NAME, CS_TERITOR, CS_OB_{fy - 1}, CS_OB_{fy}) VALUES ('P1', 'Party One', '', 100, 350)");
            Ledgers.Voucher(ald + (fy - 1), "SAL", "S1", Ledgers.YearStart.AddDays(-1), "162010", "P1", 250);
            Ledgers.Voucher(ald + fy, "SAL", "S2", Ledgers.YearStart, "162010", "P1", 40);
            Ledgers.Voucher(ald + fy, "PNT", "S3", Ledgers.YearStart, "162010", "P1", 7);
            // List is passed 2, and the request below expects both years back.
            Ledgers.List(company, ald, 2);

            var request = new { Userid = userid, Company = company, Type = "PARTY", Code = "P1" };
            var years = (await Ledgers.Post("GetPartyVendorYearWise", request, token))["years"];
            // The newest year comes first.
            Assert.Equal(new[] { fy.ToString(), (fy - 1).ToString() }, years.Select(y => (string)y["Year"]));
            // This year closes at 397 = 350 + 40 + 7. Last year closes at 350 = 100 + 250, which
            // matches this year's opening.
            Assert.Equal(new[] { 350m, 397m }, new[] { "Opening", "Closing" }.Select(k => Ledgers.Amount(years[0][k])));
            Assert.Equal(new[] { 100m, 350m }, new[] { "Opening", "Closing" }.Select(k => Ledgers.Amount(years[1][k])));
            // The sealed view leaves out PNT vouchers.
            var sealedYears = (await Ledgers.PostSealed("GetPartyVendorYearWiseENC", request, token))["years"];
            // 390 = 350 + 40, without the PNT voucher of 7. Last year has no PNT voucher, so it is
            // identical in both views.
            Assert.Equal(390m, Ledgers.Amount(sealedYears[0]["Closing"]));
            Assert.Equal(years[1].ToString(), sealedYears[1].ToString());
        }
    }

    // Dynamic reports over a table the test fills (INSURANCE.BankTransactions), each under a menu of its own.
    public class DynamicReportTests
    {
        /// <summary>
        /// One shared generator for menu numbers. Each draw is taken under a lock because a Random
        /// instance is not safe for concurrent use.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// One column entry for Add_UpdateReport, always on INSURANCE.BankTransactions as a TEXT
        /// input. IsChecked, IsMaincol and MarkasFilter are what the tests vary.
        /// </summary>
        private static object Column(string name, int seqNo, bool isChecked = true, bool isMaincol = false, bool markasFilter = false)
        {
            return new { ServerName = "", dbName = "INSURANCE", tableName = "BankTransactions", columnName = name, Inputtype = "TEXT", IsChecked = isChecked, seqNo, IsMaincol = isMaincol, MarkasFilter = markasFilter };
        }

        /// <summary>
        /// reportid 0 saves a new report, and an existing id resaves it. The main menu is menu and
        /// the sub-menu is menu + 1, which is the ModuleID seen later in results.
        /// </summary>
        private static object Report(string userid, int reportid, int menu, params object[] columns)
        {
            return new
            {
                Userid = userid, reportid, reportName = "Statement " + menu, headings = "Bank statement", IsActive = true, MainMenuID = menu, MainMenuName = "Finance", MenuID = menu + 1, MenuName = "Reports",
                columnsArray = columns, dbnameLists = new[] { new { Dbname = "INSURANCE", tablenameLists = new[] { new { Tablename = "BankTransactions" } } } }
            };
        }

        /// <summary>
        /// The GetReportData body: the columns to read, the one source table and any filters.
        /// </summary>
        private static object Run(string userid, int reportid, object[] columns, params object[] conditions)
        {
            return new { Userid = userid, ReportID = reportid, reportsColumns = columns, selected_DB_Tables = new[] { new { SelectedDb = "INSURANCE", SelectedTab = "BankTransactions" } }, conditionalColsLists = conditions };
        }

        /// <summary>
        /// Each value is wrapped as a ConditionValue. BETWEEN passes two values, EQUAL and LIKE one
        /// each.
        /// </summary>
        private static object Filter(string column, string type, params string[] values)
        {
            return new { ConditionDbname = "INSURANCE", ConditionTabname = "BankTransactions", ConditionColumn = column, ConditionTypeApply = type, conditionValues = values.Select(v => new { ConditionValue = v }).ToArray() };
        }

        /// <summary>
        /// agg stays null for a plain column, or names an aggregate such as "sum" or "distinct".
        /// </summary>
        private static object Read(string colname, string agg = null) => new { Dbname = "INSURANCE", Tabname = "BankTransactions", Colname = colname, AggFuncApplied = agg };

        /// <summary>
        /// Menu numbers are even, from 200000 to 1999998, so a menu + 1 is odd and never equals
        /// another statement's main menu. The account gets three rows. A fourth row under account +
        /// "X" must stay out of EQUAL filters and be the only LIKE match.
        /// </summary>
        private static (int Menu, string Account) NewStatement()
        {
            int menu;
            lock (Random) menu = Random.Next(100000, 1000000) * 2;
            string account = "R" + menu;
            Ledgers.Sql("INSERT INTO BankTransactions (AccountNumber, TransDate, Description, DrCr, Amount) VALUES (@a, '2026-05-01', 'Rent', 'DR', 1200), (@a, '2026-05-02', 'Fees', 'CR', 300), (@a, '2026-05-03', 'Rent', 'DR', 50), (@b, '2026-05-02', 'Other', 'CR', 999)",
                ("@a", account), ("@b", account + "X"));
            return (menu, account);
        }

        /// <summary>
        /// A report with a main column, a filter column and an unchecked DrCr is saved, found by
        /// its menus, loaded back and run.
        /// </summary>
        [Fact]
        public async Task AReportIsSavedListedLoadedAndRunWithItsFilterAndAHiddenColumn()
        {
            var (userid, token) = await Ledgers.SignIn();
            var (menu, account) = NewStatement();
            var columns = new[] { Column("Recno", 1, isMaincol: true), Column("AccountNumber", 2, markasFilter: true), Column("Description", 3), Column("DrCr", 4, isChecked: false), Column("Amount", 5) };
            // reportid 0 creates the report. Its id is read back from the listing by menu, which
            // is unique to this test.
            Assert.Equal("Success", (string)await Ledgers.Post("Add_UpdateReport", Report(userid, 0, menu, columns), token));

            var list = (await Ledgers.Post("GetDynamicReports", new { Userid = userid, MainMenuID = menu.ToString(), MenuID = (menu + 1).ToString() }, token))["reportLists"].Single();
            int reportid = (int)list["ReportID"];
            var detail = await Ledgers.Post("GetDynamicReportDetail", new { Userid = userid, ReportID = reportid }, token);
            Assert.Equal("Bank statement", (string)detail["headings"]);
            Assert.Equal(new[] { "Recno", "AccountNumber", "Description", "DrCr", "Amount" }, detail["columnsArray"].Select(c => (string)c["columnName"]));
            // DrCr was saved with IsChecked false and is the only unchecked column.
            Assert.Equal(new[] { "DrCr" }, detail["columnsArray"].Where(c => !(bool)c["IsChecked"]).Select(c => (string)c["columnName"]));
            Assert.True((bool)detail["columnsArray"][1]["MarkasFilter"]);
            Assert.Equal("BankTransactions", (string)detail["dbnameLists"].Single()["tablenameLists"].Single()["Tablename"]);

            // The shown columns, for the filtered account only, with the report's module and main column.
            var shown = new[] { Read("Description"), Read("Amount") };
            // EQUAL on the account keeps its three rows and leaves out the "X" account's 999.
            var report = await Ledgers.Post("GetReportData", Run(userid, reportid, shown, Filter("AccountNumber", "EQUAL", account)), token);
            Assert.Equal(new[] { "Rent|1200.00", "Fees|300.00", "Rent|50.00" }, report["Report"].Select(r => (string)r["Description"] + "|" + (string)r["Amount"]));
            // Only the requested columns come back, plus ModuleID and Maincol. DrCr and the other
            // saved columns are absent.
            Assert.Equal(new[] { "Description", "Amount", "ModuleID", "Maincol" }, ((JObject)report["Report"][0]).Properties().Select(p => p.Name));
            // ModuleID is the report's sub-menu id, menu + 1, and Maincol names Recno, the column
            // saved with IsMaincol.
            Assert.Equal(((menu + 1).ToString(), "Recno"), ((string)report["Report"][0]["ModuleID"], (string)report["Report"][0]["Maincol"]));
            // The executed query is echoed back with the account as a quoted literal.
            Assert.Contains("= '" + account + "'", (string)report["Query Executed"].Single()["QueryExecuted"]);

            // Hides DrCr for module menu + 1. The change is then read back as IsDisplay 0 in
            // TableWidths.
            var hide = new { Userid = userid, ModuleID = menu + 1, ButtonID = 0, columnslist = new[] { new { colname = "DrCr", IsDisplay = false } } };
            Assert.Equal("Success", (string)await Ledgers.Post("UpdateReportColumn", hide, token));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT IsDisplay FROM TableWidths WHERE ModuleID = @m AND Colname = 'DrCr'", ("@m", menu + 1))));
        }

        /// <summary>
        /// A throwaway table with a VARCHAR Sales column, so some values are numbers and some are
        /// not. Sales is charted per Employeename.
        /// </summary>
        [Fact]
        public async Task AChartColumnSumsEachEmployeesNumbersAndCountsTheirValues()
        {
            var (userid, token) = await Ledgers.SignIn();
            string tab = "Chart" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Ledgers.Sql($"CREATE TABLE {tab} (Employeename VARCHAR(50), Sales VARCHAR(20), Visits INT)");
            // Ravi: 1200.4 → 1200, and "5 min" adds 0, giving 1200 over 2 rows; visits 3 + 4 = 7.
            // Uma: " 300.6" → 301 and "n/a" adds 0, giving 301 over 2; the NULL visit is not
            // counted, giving 2 over 1.
            Ledgers.Sql($"INSERT INTO {tab} VALUES ('Ravi', '1200.4', 3), ('Ravi', '5 min', 4), ('Uma', 'n/a', NULL), ('Uma', ' 300.6', 2)");
            // Every column declares Sales and Visits as its joined chart columns, but only Sales
            // is marked as a chart column.
            object Col(string name, bool chart = false) => new { Dbname = "INSURANCE", Tabname = tab, Colname = name, ischartColumn = chart, chartColumnTypes = "bar", ChartjoinCols = "Sales,Visits" };
            // NOT_EQUAL "-" matches every employee, so all four rows come back.
            var chart = await Ledgers.Post("GetReportData", new { Userid = userid, ReportID = 0, reportsColumns = new[] { Col("Employeename"), Col("Sales", true) },
                selected_DB_Tables = new[] { new { SelectedDb = "INSURANCE", SelectedTab = tab } },
                conditionalColsLists = new[] { new { ConditionDbname = "INSURANCE", ConditionTabname = tab, ConditionColumn = "Employeename", ConditionTypeApply = "NOT_EQUAL", conditionValues = new[] { new { ConditionValue = "-" } } } } }, token);
            // The chart series is keyed by the chart column's name, here "Sales".
            Assert.Equal(4, chart["Report"].Count());
            // Text that is no number counts but adds nothing; numbers are rounded to whole ones first.
            Assert.Equal(new[] { "Ravi bar Sales=1200/2 Visits=7/2", "Uma bar Sales=301/2 Visits=2/1" }, chart["Sales"].Select(r => r["Name"] + " " + r["ChartColumnType"] + " " +
                string.Join(" ", r["Columns"].Select(c => c["Colname"] + "=" + c["Value"] + "/" + c["Count"]))).OrderBy(s => s));

            // A filter that matches no rows gives an empty report and empty charts.
            var none = await Ledgers.Post("GetReportData", new { Userid = userid, ReportID = 0, reportsColumns = new[] { Col("Employeename"), Col("Sales", true) },
                selected_DB_Tables = new[] { new { SelectedDb = "INSURANCE", SelectedTab = tab } },
                conditionalColsLists = new[] { new { ConditionDbname = "INSURANCE", ConditionTabname = tab, ConditionColumn = "Employeename", ConditionTypeApply = "EQUAL", conditionValues = new[] { new { ConditionValue = "Nobody" } } } } }, token);
            // EQUAL "Nobody" matches no row, so the Sales series is empty as well.
            Assert.Empty(none["Report"]);
            Assert.Empty(none["Sales"]);
        }

        /// <summary>
        /// A report is resaved with new columns and run with distinct/sum, BETWEEN and LIKE
        /// filters. Then a malformed aggregate and a foreign userid are refused.
        /// </summary>
        [Fact]
        public async Task ReportsResaveTheirColumnsGroupAggregatesAndRefuseBadAggregatesAndOtherUsers()
        {
            var (userid, token) = await Ledgers.SignIn();
            var (menu, account) = NewStatement();
            Assert.Equal("Success", (string)await Ledgers.Post("Add_UpdateReport", Report(userid, 0, menu, Column("Recno", 1), Column("DrCr", 2), Column("Amount", 3)), token));
            int reportid = (int)(await Ledgers.Post("GetDynamicReports", new { Userid = userid, MainMenuID = menu.ToString(), MenuID = (menu + 1).ToString() }, token))["reportLists"].Single()["ReportID"];
            // Passing the existing id replaces the saved columns. Only Amount and DrCr remain, and
            // DrCr becomes the main column.
            Assert.Equal("Success", (string)await Ledgers.Post("Add_UpdateReport", Report(userid, reportid, menu, Column("Amount", 1), Column("DrCr", 2, isMaincol: true)), token));
            var detail = await Ledgers.Post("GetDynamicReportDetail", new { Userid = userid, ReportID = reportid }, token);
            Assert.Equal(new[] { "Amount", "DrCr" }, detail["columnsArray"].Select(c => (string)c["columnName"]));

            // Grouped by the distinct DrCr: CR = 300, DR = 1200 + 50 = 1250. Each row names DrCr
            // as Maincol after the resave.
            var totals = await Ledgers.Post("GetReportData", Run(userid, reportid, new[] { Read("DrCr", "distinct"), Read("Amount", "sum") }, Filter("AccountNumber", "EQUAL", account)), token);
            Assert.Equal(new[] { "CR|300.00|DrCr", "DR|1250.00|DrCr" }, totals["Report"].Select(r => (string)r["DrCr"] + "|" + (string)r["Amount"] + "|" + (string)r["Maincol"]).OrderBy(s => s));
            // BETWEEN includes both ends, so the 2 and 3 May rows give 300 and 50.
            var between = await Ledgers.Post("GetReportData", Run(userid, reportid, new[] { Read("Amount") }, Filter("AccountNumber", "EQUAL", account), Filter("TransDate", "BETWEEN", "2026-05-02", "2026-05-03")), token);
            Assert.Equal(new[] { "300.00", "50.00" }, between["Report"].Select(r => (string)r["Amount"]));
            // LIKE with no wildcard matches only the "X" account, giving its single 999 row.
            var like = await Ledgers.Post("GetReportData", Run(userid, reportid, new[] { Read("Amount") }, Filter("AccountNumber", "LIKE", account + "X")), token);
            Assert.Equal("999.00", (string)like["Report"].Single()["Amount"]);

            // An aggregate that is not a bare function name is answered 400 Bad Request, so
            // Site.PostJson is called directly rather than Post.
            var (status, _) = await Site.PostJson("api/Login/GetReportData", Run(userid, reportid, new[] { Read("Amount", "sum(1);--") }, Filter("AccountNumber", "EQUAL", account)), token);
            Assert.Equal(HttpStatusCode.BadRequest, status);
            // UpdateReportColumn refuses another userid with 403 Forbidden. Add_UpdateReport
            // answers the same case with a 201 and an error text.
            var (forbidden, _) = await Site.PostJson("api/Login/UpdateReportColumn", new { Userid = "someone@else", ModuleID = 1, ButtonID = 0, columnslist = new object[0] }, token);
            Assert.Equal(HttpStatusCode.Forbidden, forbidden);
            Assert.Equal("Invalid User/Session Expired", (string)await Ledgers.Post("Add_UpdateReport", Report("someone@else", 0, menu, Column("Amount", 1)), token));
        }
    }
}
