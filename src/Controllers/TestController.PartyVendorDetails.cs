/*
 * Builds an encrypted dashboard of party and vendor balances and group names for every company
 * linked to the signed-in user. For each company row it reads balance rows from a database named
 * after the company and fiscal year, then runs two group queries against the company's PARTY and
 * VENDOR tables. Each company becomes one entry holding up to two assets, Party and Vendor. The
 * whole result is serialized to JSON, then passed to CompressData and then EncryptData, and
 * returned as Base64. A caller whose posted Userid differs from the authenticated name gets a
 * plain "Invalid User" string instead.
 */
namespace AdminPanelAPI.Controllers
{
    using AdminPanelAPI.Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Claims;
    using System.Security.Cryptography;
    using System.Web.Http;

    public partial class TestController : ApiController
    {
        #region Get Party Vendor Details
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetPartyVendorDetailsENC")]
        public HttpResponseMessage GetPartyVendorDetailsENC(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleClaims = identity.Claims.Where(c => c.Type == ClaimsIdentity.DefaultRoleClaimType).Select(c => c.Value);

            DataSet ds = new DataSet();
            PartyVendorDashReq yatt = new PartyVendorDashReq();

            // The role check in the attribute is not enough on its own: the posted Userid must
            // also match the signed-in identity name, compared case-insensitively after ToUpper.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                ds = ua.GetCompanies(myclass.Userid);
                // If GetCompanies returns null, companies is never assigned and the object is
                // serialized without a list. A non-null DataSet is assumed to hold at least one
                // table.
                if (ds != null)
                {
                    yatt.companies = new List<AldevexCompanies>();
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string finalfirmname = ds.Tables[0].Rows[i]["Company"].ToString();
                        string finalyatraname = ds.Tables[0].Rows[i]["AldevexName"].ToString();
                        string finalyear2 = "";
                        // For the demo account only, real firm names containing REGD or LTD are
                        // replaced with placeholder names. The LTD check runs second, so a name
                        // containing both ends up as "XYZ Company".
                        if (myclass.Userid.ToUpper() == "demo@demoagency.example".ToUpper())
                        {
                            if (finalfirmname.ToUpper().Contains("REGD")) finalfirmname = "ABC Company";
                            if (finalfirmname.ToUpper().Contains("LTD")) finalfirmname = "XYZ Company";
                        }
                        string finalyear = finalyatraname;
                        // The fiscal year starts in April, so January to March belong to the
                        // previous year. If today is in February of year N, finalyear2 is N-1. In
                        // any month from April on, it is N.
                        if (DateTime.Now.Month < 4)
                        {
                            finalyear = finalyear + DateTime.Now.AddYears(-1).Year;
                            finalyear2 = DateTime.Now.AddYears(-1).Year + "";
                        }
                        else
                        {
                            finalyear = finalyear + DateTime.Now.Year;
                            finalyear2 = DateTime.Now.Year + "";
                        }
                        DataSet ds1 = new DataSet();
                        UserAuthentication ua1 = new UserAuthentication();
                        // The balance database name is the company's AldevexName followed by the
                        // year, for example a name plus "2024".
                        ds1 = ua1.GetPartyVendorBalanceComanywise(finalyear);

                        double partyopeningbor = 0;
                        double partycurrentbor = 0;
                        double venopeningbor = 0;
                        double venclosingopenbor = 0;

                        // TryParse leaves a value at 0 when the text does not parse. If several
                        // rows share a code, the last one wins. Table 0 supplies opening amounts
                        // and table 1 supplies current amounts, matched by code to the Party or
                        // Vendor total.
                        if (ds1 != null)
                        {
                            if (ds1.Tables[0].Rows.Count > 0)
                            {
                                for (int ii = 0; ii < ds1.Tables[0].Rows.Count; ii++)
                                {
                                    if (ds1.Tables[0].Rows[ii]["Code"].ToString() == "162010") double.TryParse(ds1.Tables[0].Rows[ii]["Opening"].ToString(), out partyopeningbor);
                                    if (ds1.Tables[0].Rows[ii]["Code"].ToString() == "250010") double.TryParse(ds1.Tables[0].Rows[ii]["Opening"].ToString(), out venopeningbor);
                                }
                            }
                            if (ds1.Tables[1].Rows.Count > 0)
                            {
                                for (int ii = 0; ii < ds1.Tables[1].Rows.Count; ii++)
                                {
                                    if (ds1.Tables[1].Rows[ii]["Code"].ToString() == "162010") double.TryParse(ds1.Tables[1].Rows[ii]["Amount"].ToString(), out partycurrentbor);
                                    if (ds1.Tables[1].Rows[ii]["Code"].ToString() == "250010") double.TryParse(ds1.Tables[1].Rows[ii]["Amount"].ToString(), out venclosingopenbor);
                                }
                            }
                        }


                        AldevexCompanies AldevexCompanies = new AldevexCompanies();
                        AldevexCompanies.CompanyName = finalfirmname;
                        AldevexCompanies.AssetList = new List<AldevexAssets>();
                        AldevexAssets temp = new AldevexAssets();
                        temp.Assetname = "Party";
                        // The balance is the opening amount plus the current amount, formatted
                        // with double's default ToString. For example, 1000 plus -250 gives "750".
                        temp.Balance = (partyopeningbor + partycurrentbor) + "";
                        DataTable dt = new DataTable();
                        string query = "";

                        // These lines build four 15-day windows stepping back from today. Counting
                        // today as day 40, the windows are days 25 to 40, 10 to 24, -5 to 9 and
                        // -20 to -6, and dtssss is day -21. Round-tripping through yyyy-MM-dd
                        // strings drops the time of day.
                        DateTime thisweed = DateTime.Now.AddDays(-15);
                        string thisweedfromdate = thisweed.ToString("yyyy-MM-dd");
                        string thisweedtodate = DateTime.Now.ToString("yyyy-MM-dd");

                        DateTime lastweed = DateTime.Parse(thisweedfromdate).AddDays(-15);
                        string lastweedtodate = lastweed.ToString("yyyy-MM-dd");
                        string lastweedfromdate = DateTime.Parse(thisweedfromdate).AddDays(-1).ToString("yyyy-MM-dd");

                        DateTime lastmonth = DateTime.Parse(lastweedtodate).AddDays(-15);
                        string lastmonthtodate = lastmonth.ToString("yyyy-MM-dd");
                        string lastmonthfromdate = DateTime.Parse(lastweedtodate).AddDays(-1).ToString("yyyy-MM-dd");

                        DateTime olddate = DateTime.Parse(lastmonthtodate).AddDays(-15);
                        string olddatetodate = olddate.ToString("yyyy-MM-dd");
                        string olddatefromdate = DateTime.Parse(lastmonthtodate).AddDays(-1).ToString("yyyy-MM-dd");
                        // yrs is the first of April of the fiscal start year, built from
                        // finalyear2.
                        string yrs = finalyear2 + "-04-01";
                        DateTime dtss = DateTime.Parse(olddatetodate).AddDays(-1);
                        string dtssss = dtss.ToString("yyyy-MM-dd");

                        myclass.Value = "NOTZERO";
                        // Each branch selects territory groups from the company's PARTY table,
                        // with blank or null territories reported as NOGROUP. ZERO keeps parties
                        // whose opening balance column for the year plus their summed 162010
                        // voucher amounts equals zero, and NOTZERO keeps those where it does not.
                        // Any other value lists every group.
                        if (myclass.Value.ToUpper() == "ZERO")
                            query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + finalyatraname + ".DBO.PARTY PR WHERE  PR.CS_OB_" + finalyear2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + finalyear + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') = 0 order by GroupName";
                        else if (myclass.Value.ToUpper() == "NOTZERO")
                            query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + finalyatraname + ".DBO.PARTY PR WHERE  PR.CS_OB_" + finalyear2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + finalyear + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') <> 0 order by GroupName";
                        else
                            query = "SELECT distinct(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName FROM " + finalyatraname + ".DBO.PARTY PR  order by GroupName";

                        // GetDataB2b runs the query through the same UserAuthentication instance
                        // that loaded the companies.
                        dt = ua.GetDataB2b(query);

                        // The Party asset is added only when at least one group comes back. With
                        // no groups, its computed balance is dropped from the response.
                        if (dt.Rows.Count > 0)
                        {
                            DataView view = new DataView(dt);
                            // ToTable with distinct set to true removes duplicate GroupName values
                            // again, whatever the SQL returned.
                            DataTable distinctValues = view.ToTable(true, "GroupName");
                            temp.assetGroups = new List<AssetGroups>();
                            for (int j = 0; j < distinctValues.Rows.Count; j++)
                            {
                                AssetGroups yr = new AssetGroups();
                                yr.GroupName = distinctValues.Rows[j]["GroupName"].ToString();
                                temp.assetGroups.Add(yr);
                            }
                            AldevexCompanies.AssetList.Add(temp);
                        }

                        // The vendor half follows the party half step for step. It reads vendor
                        // group codes, the VN_OB_ opening column and 250010 voucher amounts
                        // matched on the vendor code.
                        AldevexAssets rr = new AldevexAssets();
                        rr.Assetname = "Vendor";
                        rr.Balance = (venopeningbor + venclosingopenbor) + "";
                        dt.Reset();
                        // The vendor query has no ORDER BY, so vendor group order is whatever the
                        // database returns, unlike the sorted party groups.
                        if (myclass.Value.ToUpper() == "ZERO")
                            query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + finalyatraname + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + finalyear2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + finalyear + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') = 0";
                        else if (myclass.Value.ToUpper() == "NOTZERO")
                            query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + finalyatraname + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + finalyear2 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + finalyear + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') <> 0";
                        else
                            query = "SELECT distinct(CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName FROM " + finalyatraname + ".DBO.VENDOR PR ";
                        dt = ua.GetDataB2b(query);

                        // As with Party, the Vendor asset is left out when no group rows are
                        // returned.
                        if (dt.Rows.Count > 0)
                        {
                            DataView view = new DataView(dt);
                            DataTable distinctValues = view.ToTable(true, "GroupName");
                            rr.assetGroups = new List<AssetGroups>();
                            for (int j = 0; j < distinctValues.Rows.Count; j++)
                            {
                                AssetGroups yr = new AssetGroups();
                                yr.GroupName = distinctValues.Rows[j]["GroupName"].ToString();
                                rr.assetGroups.Add(yr);
                            }
                            AldevexCompanies.AssetList.Add(rr);
                        }

                        // Each company is added even when it has neither asset, in which case its
                        // AssetList is empty.
                        yatt.companies.Add(AldevexCompanies);
                    }
                }

                string jsonResult = JsonConvert.SerializeObject(yatt).ToString();
                // The key comes from the PrivateKey app setting. A missing setting throws here,
                // before any response is built.
                string PVTK = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                // Compression runs before encryption, so a client must Base64-decode, decrypt and
                // then decompress to recover the JSON.
                byte[] compresseddata = CompressData(jsonResult);
                byte[] encrypteddata = EncryptData(compresseddata, PVTK);
                string EncryptedData = Convert.ToBase64String(encrypteddata);
                // Success returns 201 Created with the Base64 text as the body.
                return Request.CreateResponse(HttpStatusCode.Created, EncryptedData);
            }
            // The mismatch reply uses the same 201 status, so clients tell it apart by the
            // unencrypted "Invalid User" body.
            return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        #endregion
    }
}
