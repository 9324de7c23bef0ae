/*
 * Four POST endpoints build dashboard data for users in the listed roles, and each does work only
 * when the request's Userid matches the signed-in name, ignoring case. On a mismatch the endpoint
 * still returns status 201, with an empty object or DataSet. GetStatsDetails and
 * GetPartyVendorDetails append a financial-year suffix to a database name that the data layer
 * supplies, and splice it into SQL text that UserAuthentication runs. GetTransactions passes a
 * value to one of three data calls, chosen by InputType. GetCalender reshapes a four-table DataSet
 * into per-type calendars grouped by date, each with its events, companies and colours.
 */
using AdminPanelAPI.Models;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Linq;
using Google.Apis.Services;
using System.Net.Mail;
using ClosedXML.Excel;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Web;
using System.Web.UI;
using System.Web.Http;
using System.IO.Compression;
using System.Collections;
using MailKit;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns a two-level summary for the main ledger code sent in RecordID: subheads under
        /// that code, and within each subhead the voucher codes with their totals. It runs one
        /// query for the subheads and then one more query for each subhead.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetStatsDetails")]
        public HttpResponseMessage GetStatsDetails(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            Statdetailsresponse Obj = new Statdetailsresponse();
            // The Userid must not be null, because ToUpper on a null string throws before the name
            // check. When the names differ, subHeadDetails stays null in the response.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataTable ds1 = new DataTable();
                UserAuthentication objauth = new UserAuthentication();
                ds1 = objauth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                string AldevexName = ds1.Rows[0]["Aldevex"].ToString();
                string AldevexName1 = "";
                string AldevexName2 = "";
                AldevexName1 = AldevexName;
                // The database name gets a year suffix that changes in April. From January to
                // March the previous calendar year is used. In February 2024 the name becomes
                // name+"2023" and AldevexName2 is "2023". In May 2024 it becomes name+"2024".
                if (DateTime.Now.Month < 4)
                {
                    AldevexName1 = AldevexName1 + DateTime.Now.AddYears(-1).Year;
                    AldevexName2 = DateTime.Now.AddYears(-1).Year.ToString();
                }
                else
                {
                    AldevexName1 = AldevexName1 + DateTime.Now.Year;
                    AldevexName2 = DateTime.Now.Year.ToString();
                }
                string Query = "";
                // This picks GLMST rows with an empty GL_MINOR, the given GL_MAIN and a non-empty
                // GL_SUBHEAD. Each row's Code is GL_MAIN+GL_SUBHEAD. AMOUNT sums every voucher
                // whose first three VC_CODE characters equal that Code. For example, Code "ABC"
                // adds vouchers "ABC010" and "ABC020". ISNULL turns a subhead with no vouchers
                // into 0.
                Query = "SELECT DISTINCT(GL_MAIN+GL_SUBHEAD) AS Code,GL_DESCRIP as Name,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + AldevexName1 +
                    ".DBO.Voucher WHERE LEFT(VC_CODE,3)=(GL.GL_MAIN+GL.GL_SUBHEAD)),0) AS AMOUNT FROM " + AldevexName1 + ".DBO.GLMST GL WHERE GL_MINOR='' AND GL_MAIN=@CODE AND GL_SUBHEAD<>''";
                Obj.subHeadDetails = new List<SubHeadDetail>();
                DataTable objdata = new DataTable();
                // RecordID goes in alongside the query, and the query's filter expects @CODE.
                objdata = objauth.GetPARTYVENData(myclass.RecordID, Query);
                if (objdata.Rows.Count > 0)
                {
                    for (int j = 0; j < objdata.Rows.Count; j++)
                    {
                        SubHeadDetail objhead = new SubHeadDetail();
                        objhead.SubheadCode = objdata.Rows[j]["Code"].ToString();
                        objhead.SubheadName = objdata.Rows[j]["Name"].ToString();
                        objhead.SubheadAmount = objdata.Rows[j]["Amount"].ToString();
                        // Groups the vouchers for one subhead by their full VC_CODE. Name and
                        // Opening come from the first GLMST row whose GL_MAIN+GL_SUBHEAD+GL_MINOR
                        // equals that code. Opening falls back to 0 when no such row exists.
                        Query = "SELECT DISTINCT(VC_CODE) as Code,isnull(SUM(VC_AMOUNT),0) as Amount,(SELECT TOP(1)GL_DESCRIP FROM " + AldevexName1 + ".DBO.GLMST WHERE (GL_MAIN+GL_SUBHEAD+GL_MINOR)=VC.VC_CODE) as Name,Isnull((SELECT TOP(1)GL_OB_BAL FROM " + AldevexName1 + ".DBO.GLMST WHERE (GL_MAIN+GL_SUBHEAD+GL_MINOR)=VC.VC_CODE),0) as Opening FROM " + AldevexName1 + ".DBO.Voucher VC WHERE LEFT(VC_CODE,3)=@CODE GROUP BY VC_CODE";
                        DataTable objheaddata = new DataTable();
                        // The subhead Code from the first query becomes the @CODE value here,
                        // which ties each head list to its subhead.
                        objheaddata = objauth.GetPARTYVENData(objhead.SubheadCode, Query);
                        objhead.headDetails = new List<StatHeadDetail>();
                        for (int m = 0; m < objheaddata.Rows.Count; m++)
                        {
                            StatHeadDetail obdet = new StatHeadDetail();
                            obdet.HeadCode = objheaddata.Rows[m]["Code"].ToString();
                            obdet.Headname = objheaddata.Rows[m]["name"].ToString();
                            // The reported figure is the voucher sum plus the opening balance. A
                            // sum of 1500 with an opening of 250 gives "1750". Both values pass
                            // through ToString and double.Parse, so both follow the server's
                            // current culture.
                            obdet.Amount = (double.Parse(objheaddata.Rows[m]["Amount"].ToString()) + double.Parse(objheaddata.Rows[m]["Opening"].ToString())).ToString();
                            objhead.headDetails.Add(obdet);
                        }
                        Obj.subHeadDetails.Add(objhead);
                    }
                }
            }

            // The status is 201 whether or not the names matched and whether or not any subheads
            // were found.
            return Request.CreateResponse(HttpStatusCode.Created, Obj);
        }

        /// <summary>
        /// Sends Value to one of three data calls, chosen by InputType without regard to case.
        /// "CALENDER" (spelled as in the code) and "NOTIFICATION" have their own calls, and the
        /// notification call also receives Userid. Every other input goes to GetTransactions.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetTransactions")]
        public HttpResponseMessage GetTransactions(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objauth = new UserAuthentication();
                if (myclass.InputType.ToUpper() == "CALENDER") ds = objauth.GetCalenderDetails(myclass.Value, myclass.InputType);
                else if (myclass.InputType.ToUpper() == "NOTIFICATION") ds = objauth.GetNotificationTransactions(myclass.Value, myclass.InputType, myclass.Userid);
                else ds = objauth.GetTransactions(myclass.Value, myclass.InputType);
                // Table 0 is renamed so that the serialized DataSet exposes it under the name
                // "Transactions". A non-null DataSet that holds no tables would make this line
                // throw.
                if (ds != null)
                    ds.Tables[0].TableName = "Transactions";
            }
            return Request.CreateResponse(HttpStatusCode.Created, ds);
        }

        /// <summary>
        /// Builds the calendar for the month given by Year and Month. The DataSet has four tables,
        /// used as follows. Table 0 holds events tagged with CalenderType. Table 1 holds companies
        /// and boolean selection columns. Table 2 lists the calendar types. Table 3 holds colour
        /// settings per type.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetCalender")]
        public HttpResponseMessage GetCalender(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            CalenderResp Obj = new CalenderResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                Obj.MenuID = 229;
                string frmdt = "";
                string todt = "";
                // Month is not zero-padded, so Year 2024 and Month 2 give "2024-2-01", which
                // DateTime.Parse reads as 1 February.
                frmdt = myclass.Year + "-" + myclass.Month + "-01";
                DateTime d_t = DateTime.Parse(frmdt);
                // Adding one month and then taking away one day gives the last day of the month.
                // For example, 2024-02-01 becomes 2024-03-01 and then 2024-02-29, so todt is
                // "2024-02-29". The result also holds for 30-day months and for December.
                d_t = d_t.AddMonths(1);
                d_t = d_t.AddDays(-1);
                todt = d_t.ToString("yyyy-MM-dd");
                UserAuthentication objauth = new UserAuthentication();
                ds = objauth.GetCalenderData(frmdt, todt, myclass.Userid);
                if (ds != null)
                {
                    Obj.MenuID = 229;
                    Obj.calenders = new List<CalenderData>();
                    // The loop runs once for each row of Table 2, so the response has one calendar
                    // entry per listed type, even when that type has no events.
                    DataTable ctyp = ds.Tables[2];
                    DataTable slctd;
                    DataTable cmpnames;
                    for (int i = 0; i < ctyp.Rows.Count; i++)
                    {
                        DataTable dt = new DataTable();
                        dt = ds.Tables[0].Clone();
                        // Copies the Table 0 rows for this type into a clone that keeps Table 0's
                        // columns, so later filters and views work on this type only.
                        DataRow[] rows = ds.Tables[0].Select("CalenderType='" + ctyp.Rows[i]["CalenderType"].ToString() + "'");
                        foreach (DataRow row in rows)
                        {
                            dt.ImportRow(row);
                        }
                        CalenderData cal = new CalenderData();
                        cal.CalenderType = ctyp.Rows[i]["CalenderType"].ToString();
                        cal.eventDates = new List<EventDates>();
                        if (dt.Rows.Count > 0)
                        {
                            slctd = new DataTable();
                            slctd = ds.Tables[1];
                            DataView view = new DataView(dt);
                            // The distinct EventDate values produce one EventDates entry per day,
                            // each formatted as dd-MM-yyyy.
                            DataTable distinctValues = view.ToTable(true, "EventDate");
                            for (int j = 0; j < distinctValues.Rows.Count; j++)
                            {
                                EventDates evdDates = new EventDates();
                                evdDates.EventDate = DateTime.Parse(distinctValues.Rows[j]["EventDate"].ToString()).ToString("dd-MM-yyyy");
                                DataTable dtlst = new DataTable();
                                dtlst = dt.Clone();
                                DataRow[] row1 = dt.Select("EventDate='" + distinctValues.Rows[j]["EventDate"].ToString() + "'");
                                foreach (DataRow row in row1)
                                {
                                    dtlst.ImportRow(row);
                                }
                                if (dtlst.Rows.Count > 0)
                                {
                                    evdDates.eventTypes = new List<EventTypes>();
                                    DataView view1 = new DataView(dtlst);
                                    // The distinct view collapses rows that match in all eight
                                    // listed columns, so exact repeats of an event on a date
                                    // appear only once.
                                    DataTable distinctValues1 = view1.ToTable(true, "EventDate", "Type", "Description", "Company_name", "Colname", "sno", "dateflag", "Colorcode");
                                    for (int k = 0; k < distinctValues1.Rows.Count; k++)
                                    {
                                        EventTypes evdtyp = new EventTypes();
                                        // The parsed value has no time zone kind, so
                                        // ToUniversalTime treats it as the server's local time
                                        // when it converts.
                                        evdtyp.EventDateUTC = DateTime.Parse(distinctValues1.Rows[k]["EventDate"].ToString()).ToUniversalTime();
                                        evdtyp.Description = distinctValues1.Rows[k]["Description"].ToString();
                                        evdtyp.companiesNames = new List<EventCompaniesNames>();
                                        string cmpnms = "";
                                        // When the event names no company, Colname is taken as the
                                        // name of a boolean column in Table 1. Every Table 1 row
                                        // where that column is true adds a company, and every such
                                        // company carries this event's sno. An empty Colname
                                        // leaves the company list empty.
                                        if (distinctValues1.Rows[k]["Company_name"].ToString().Length == 0)
                                        {
                                            String colname = distinctValues1.Rows[k]["Colname"].ToString();
                                            if (colname.Length > 0)
                                            {
                                                cmpnames = new DataTable();
                                                cmpnames = slctd.Clone();
                                                DataRow[] row2 = slctd.Select(colname + "=true");
                                                foreach (DataRow row in row2)
                                                {
                                                    cmpnames.ImportRow(row);
                                                }
                                                for (int l = 0; l < cmpnames.Rows.Count; l++)
                                                {
                                                    EventCompaniesNames evdcmpnm = new EventCompaniesNames();
                                                    evdcmpnm.Company = cmpnames.Rows[l]["Company_name"].ToString();
                                                    // cmpnms builds a comma list that ends in a comma.
                                                    // Companies A and B give "A,B,".
                                                    cmpnms = cmpnms + evdcmpnm.Company + ",";
                                                    evdcmpnm.Sno = distinctValues1.Rows[k]["sno"].ToString();
                                                    evdtyp.companiesNames.Add(evdcmpnm);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            EventCompaniesNames evdcmpnm = new EventCompaniesNames();
                                            evdcmpnm.Company = distinctValues1.Rows[k]["Company_name"].ToString();
                                            cmpnms = evdcmpnm.Company;
                                            evdcmpnm.Sno = distinctValues1.Rows[k]["sno"].ToString();
                                            evdtyp.companiesNames.Add(evdcmpnm);
                                        }
                                        // dateflag must be parseable as a date. When it equals
                                        // 1900-01-01, the company list is appended to the event
                                        // type, so Type "X" with companies A and B gives "X A,B,".
                                        // Any other date keeps Type as it is.
                                        if (DateTime.Parse(distinctValues1.Rows[k]["dateflag"].ToString()).ToString("yyyy-MM-dd") == "1900-01-01")
                                            evdtyp.EventType = distinctValues1.Rows[k]["Type"].ToString() + " " + cmpnms;
                                        else
                                            evdtyp.EventType = distinctValues1.Rows[k]["Type"].ToString();
                                        evdtyp.ColorCode = distinctValues1.Rows[k]["Colorcode"].ToString();
                                        evdDates.eventTypes.Add(evdtyp);
                                    }
                                }
                                cal.eventDates.Add(evdDates);
                            }
                        }
                        else
                        {
                            // A type with no events still gets one date, the first of the
                            // requested month, holding one event with empty text. Clients
                            // therefore always receive at least one date entry per type.
                            EventDates evdDates = new EventDates();
                            evdDates.EventDate = "01-" + myclass.Month.ToString() + "-" + myclass.Year;
                            evdDates.eventTypes = new List<EventTypes>();
                            EventTypes evdtyp = new EventTypes() { Description = "", EventType = "", ColorCode = "" };
                            evdtyp.EventDateUTC = DateTime.Parse(evdDates.EventDate.ToString()).ToUniversalTime();
                            evdDates.eventTypes.Add(evdtyp);
                            cal.eventDates.Add(evdDates);
                        }
                        cal.colorsconfig = new List<ColorConfiguration>();
                        // Colour rows are matched to this calendar's type without regard to case.
                        // A type with no matching Table 3 rows gets an empty list.
                        for (int j = 0; j < ds.Tables[3].Rows.Count; j++)
                        {
                            if (ds.Tables[3].Rows[j]["CalenderType"].ToString().ToUpper() == cal.CalenderType.ToUpper())
                            {
                                ColorConfiguration colconf = new ColorConfiguration();
                                colconf.CalenderType = ds.Tables[3].Rows[j]["CalenderType"].ToString();
                                colconf.ColorCode = ds.Tables[3].Rows[j]["ColorCode"].ToString();
                                colconf.ColorName = ds.Tables[3].Rows[j]["ColorName"].ToString();
                                colconf.CondName = ds.Tables[3].Rows[j]["CondName"].ToString();
                                cal.colorsconfig.Add(colconf);
                            }
                        }
                        Obj.calenders.Add(cal);
                    }
                }
            }
            return Request.CreateResponse(HttpStatusCode.Created, Obj);
        }

        /// <summary>
        /// For every company returned by GetCompanies, reports a Party balance and a Vendor
        /// balance, plus the group names for each. The Value field can narrow the groups to
        /// accounts whose balance is zero ("ZERO") or non-zero ("NOTZERO"). Any other value lists
        /// every group.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetPartyVendorDetails")]
        public HttpResponseMessage GetPartyVendorDetails(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            PartyVendorDashReq resp = new PartyVendorDashReq();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                ds = ua.GetCompanies("");
                if (ds != null)
                {
                    resp.companies = new List<AldevexCompanies>();
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string Comanyname = ds.Tables[0].Rows[i]["Company"].ToString();
                        string AldevexName1 = ds.Tables[0].Rows[i]["AldevexName"].ToString();
                        string AldevexName = AldevexName1;
                        string AldevexName2 = "";
                        // This uses the same April switch as GetStatsDetails. AldevexName is the
                        // year-suffixed database and is used for Voucher. AldevexName1 has no suffix
                        // and is used for the PARTY and VENDOR masters. AldevexName2 is the bare
                        // year and picks the opening-balance column.
                        if (DateTime.Now.Month < 4)
                        {
                            AldevexName = AldevexName + DateTime.Now.AddYears(-1).Year;
                            AldevexName2 = DateTime.Now.AddYears(-1).Year.ToString();
                        }
                        else
                        {
                            AldevexName = AldevexName + DateTime.Now.Year;
                            AldevexName2 = DateTime.Now.Year.ToString();
                        }
                        DataSet ds1 = new DataSet();
                        UserAuthentication objauth = new UserAuthentication();
                        // Table 0 supplies Opening and Table 1 supplies Amount, both keyed by
                        // Code. Rows with Code 162010 feed the Party figures and rows with Code
                        // 250010 feed the Vendor figures. If a code appears twice, the last row
                        // wins, and a value that fails to parse sets the figure to 0.
                        ds1 = objauth.GetPartyVendorBalanceComanywise(AldevexName);
                        double PartyOB = 0.0, PartyDiff = 0.0, VenOB = 0.0, VenDiff = 0.0;
                        if (ds1 != null)
                        {
                            if (ds1.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < ds1.Tables[0].Rows.Count; j++)
                                {
                                    if (ds1.Tables[0].Rows[j]["Code"].ToString() == "162010") double.TryParse(ds1.Tables[0].Rows[j]["Opening"].ToString(), out PartyOB);
                                    if (ds1.Tables[0].Rows[j]["Code"].ToString() == "250010") double.TryParse(ds1.Tables[0].Rows[j]["Opening"].ToString(), out VenOB);
                                }
                            }
                            if (ds1.Tables[1].Rows.Count > 0)
                            {
                                for (int j = 0; j < ds1.Tables[1].Rows.Count; j++)
                                {
                                    if (ds1.Tables[1].Rows[j]["Code"].ToString() == "162010") double.TryParse(ds1.Tables[1].Rows[j]["Amount"].ToString(), out PartyDiff);
                                    if (ds1.Tables[1].Rows[j]["Code"].ToString() == "250010") double.TryParse(ds1.Tables[1].Rows[j]["Amount"].ToString(), out VenDiff);
                                }
                            }
                        }
                        AldevexCompanies com = new AldevexCompanies();
                        com.CompanyName = Comanyname;
                        com.AssetList = new List<AldevexAssets>();
                        AldevexAssets yatras = new AldevexAssets();
                        yatras.Assetname = "Party";
                        // The balance is the opening plus the movement. An opening of 1000 and a
                        // movement of -250 give "750".
                        yatras.Balance = (PartyOB + PartyDiff).ToString();
                        DataTable dt = new DataTable();
                        string Query = "";

                        // These lines work back from today in four windows of about fifteen days.
                        // If today is 2024-05-31, the windows are 05-16..05-31, 05-01..05-15,
                        // 04-16..04-30 and 04-01..04-15. In that case Todatefin is 2024-03-31, and
                        // _Financial is the suffix year followed by -04-01.
                        string _Fromdate = DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd");
                        string _Todate = DateTime.Now.ToString("yyyy-MM-dd");

                        string _FromdatePrev = DateTime.Parse(_Fromdate).AddDays(-15).ToString("yyyy-MM-dd");
                        string _TodatePrev = DateTime.Parse(_Fromdate).AddDays(-1).ToString("yyyy-MM-dd");

                        string _FromdatePrev1 = DateTime.Parse(_FromdatePrev).AddDays(-15).ToString("yyyy-MM-dd");
                        string _TodatePrev1 = DateTime.Parse(_FromdatePrev).AddDays(-1).ToString("yyyy-MM-dd");

                        string _FromdatePrev2 = DateTime.Parse(_FromdatePrev1).AddDays(-15).ToString("yyyy-MM-dd");
                        string _TodatePrev2 = DateTime.Parse(_FromdatePrev1).AddDays(-1).ToString("yyyy-MM-dd");
                        string _Financial = AldevexName2 + "-04-01";
                        string Todatefin = DateTime.Parse(_FromdatePrev2).AddDays(-1).ToString("yyyy-MM-dd");
                        // A party's balance is its CS_OB_<year> opening plus the sum of its
                        // vouchers with VC_CODE 162010, matched to the party's CODE through
                        // VC_SUB_LED. An opening of 500 with vouchers totalling -500 gives 0, so
                        // that party's group is listed under ZERO. A null or empty CS_TERITOR is
                        // reported as NOGROUP.
                        if (myclass.Value.ToUpper() == "ZERO")
                            Query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + AldevexName1 + ".DBO.PARTY PR WHERE  PR.CS_OB_" + AldevexName2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + AldevexName + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') = 0 order by GroupName";
                        else if (myclass.Value.ToUpper() == "NOTZERO")
                            Query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + AldevexName1 + ".DBO.PARTY PR WHERE  PR.CS_OB_" + AldevexName2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + AldevexName + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') <> 0 order by GroupName";
                        else
                            Query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + AldevexName1 + ".DBO.PARTY PR " +
                                " order by GroupName";


                        // The Party entry is added only when the query returns rows. A company
                        // with no matching parties therefore has no Party entry, and its computed
                        // balance is dropped.
                        dt = ua.GetDataB2b(Query);
                        if (dt.Rows.Count > 0)
                        {
                            DataView view1 = new DataView(dt);
                            DataTable distinctValues1 = view1.ToTable(true, "GroupName");
                            yatras.assetGroups = new List<AssetGroups>();
                            for (int k = 0; k < distinctValues1.Rows.Count; k++)
                            {
                                AssetGroups ag = new AssetGroups();
                                ag.GroupName = distinctValues1.Rows[k]["GroupName"].ToString();
                                yatras.assetGroups.Add(ag);
                            }
                            com.AssetList.Add(yatras);
                        }
                        AldevexAssets yatras1 = new AldevexAssets();
                        yatras1.Assetname = "Vendor";
                        yatras1.Balance = (VenOB + VenDiff).ToString();
                        dt.Reset();
                        // The vendor queries mirror the party ones, using VN_GRP_CD, VN_OB_<year>,
                        // code 250010 and VN_VEN_COD. Unlike the party queries they have no ORDER
                        // BY, so groups come back in whatever order the server returns.
                        if (myclass.Value.ToUpper() == "ZERO")
                            Query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + AldevexName1 + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + AldevexName2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + AldevexName + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') = 0";
                        else if (myclass.Value.ToUpper() == "NOTZERO")
                            Query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + AldevexName1 + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + AldevexName2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + AldevexName + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') <> 0";
                        else
                            Query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + AldevexName1 + ".DBO.VENDOR PR " ;
                        dt = ua.GetDataB2b(Query);
                        if (dt.Rows.Count > 0)
                        {                            
                            DataView view1 = new DataView(dt);
                            DataTable distinctValues1 = view1.ToTable(true, "GroupName");
                            yatras1.assetGroups = new List<AssetGroups>();
                            for (int k = 0; k < distinctValues1.Rows.Count; k++)
                            {
                                AssetGroups ag = new AssetGroups();
                                ag.GroupName = distinctValues1.Rows[k]["GroupName"].ToString();
                                yatras1.assetGroups.Add(ag);
                            }
                            com.AssetList.Add(yatras1);
                        }
                        // The company is added even when neither asset had any rows, which leaves
                        // it with an empty AssetList.
                        resp.companies.Add(com);
                    }
                }
            }
            // The status is 201 even when the names did not match, in which case companies stays
            // null.
            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }
    }
}
