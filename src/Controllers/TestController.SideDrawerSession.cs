/*
 * Serves a side-drawer layout, session checks, logout and a simple sum to authenticated callers,
 * as one part of the controller. Every action that takes a request body first compares the body's
 * Userid with the name in the caller's claims identity, ignoring case, and acts only on a match.
 * The layout action turns a three-table DataSet from UserAuthentication into groups, each holding
 * nested tabs, each holding field descriptors. The other actions fill a StatusResp, and some of
 * them write it out as JSON themselves.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Only callers holding one of the listed role claims reach this action. The body then
        /// builds one profiledata entry per group row and returns the whole list with status 201.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetSideDrawerData")]
        public HttpResponseMessage GetSideDrawerData(CommonCls myclass)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;
            var roles = claimsIdentity.Claims
                        .Where(c => c.Type == System.Security.Claims.ClaimTypes.Role)
                        .Select(c => c.Value);
            System.Data.DataSet dsdata = new System.Data.DataSet();
            SideDrawerresponse resp = new SideDrawerresponse();
            // Matching ignores case, so "jdoe" in the body matches a claims name "JDOE". A null
            // Userid throws before the data call is made.
            if (myclass.Userid.ToUpper() == claimsIdentity.Name.ToString().ToUpper())
            {
                UserAuthentication _UserAuth = new UserAuthentication();
                // The DataSet is read as follows: table 0 holds field rows keyed by GroupID, table
                // 1 holds group names, and table 2 holds nested tabs carrying Groupname and
                // Groupid.
                dsdata = _UserAuth.GetSideDrawerData(myclass.Userid, myclass.ModuleID, myclass.FieldID);
                resp.NoofCols = 3;
                resp.Data = new System.Collections.Generic.List<profiledata>();
                // Groups are emitted in the same order as the rows of table 1.
                for (int i = 0; i < dsdata.Tables[1].Rows.Count; i++)
                {
                    profiledata pd = new profiledata();
                    pd.IsAccordion = false;
                    pd.Tabname = dsdata.Tables[1].Rows[i]["GroupName"].ToString();
                    pd.Fields = new System.Collections.Generic.List<ProfileFields>();
                    // Every group scans all of table 2 and keeps the tabs whose Groupname equals
                    // the group name, ignoring case. A group with no matching tab ends up with an
                    // empty Fields list.
                    for (int c = 0; c < dsdata.Tables[2].Rows.Count; c++)
                    {
                        if (dsdata.Tables[2].Rows[c]["Groupname"].ToString().ToUpper() == pd.Tabname.ToUpper())
                        {
                            ProfileFields pf = new ProfileFields();
                            pf.Nestedtab = dsdata.Tables[2].Rows[c]["NestedTab"].ToString();
                            pf.Values = new System.Collections.Generic.List<ProfileFieldData>();
                            // Clone copies only the schema, so ImportRow can add the selected rows
                            // with the same columns.
                            System.Data.DataTable filtereddata = dsdata.Tables[0].Clone(); // copy structure only
                            // The filter compares GroupID to the tab's Groupid as a quoted
                            // literal; for example, Groupid 7 produces the filter GroupID='7'.
                            var rows = dsdata.Tables[0].Select("GroupID='" + dsdata.Tables[2].Rows[c]["Groupid"].ToString() + "'");
                            foreach (var row in rows) filtereddata.ImportRow(row);
                            for (int d = 0; d < filtereddata.Rows.Count; d++)
                            {
                                ProfileFieldData pfd = new ProfileFieldData();
                                bool isrdo = false;
                                // TryParse accepts "True" or "false" in any case. Values such as
                                // "1" or an empty cell leave isrdo false.
                                bool.TryParse(filtereddata.Rows[d]["IsReadonly"].ToString(), out isrdo);
                                pfd.Colname = filtereddata.Rows[d]["Colname"].ToString();
                                pfd.Dbname = filtereddata.Rows[d]["Dbname"].ToString();
                                pfd.FieldID = filtereddata.Rows[d]["FieldID"].ToString();
                                pfd.FieldName = filtereddata.Rows[d]["FieldName"].ToString();
                                pfd.FieldType = filtereddata.Rows[d]["FieldType"].ToString();
                                pfd.ValueType = filtereddata.Rows[d]["ValueType"].ToString();
                                // int.Parse throws on an empty or non-numeric Rownum or Colnum,
                                // which ends the whole request with an exception rather than
                                // skipping the row.
                                pfd.Rownum = int.Parse(filtereddata.Rows[d]["Rownum"].ToString());
                                pfd.Colnum = int.Parse(filtereddata.Rows[d]["Colnum"].ToString());
                                // The module id comes from the request, not from the row, so every
                                // field in the response carries the same value.
                                pfd.Moduleid = myclass.ModuleID;
                                pfd.IsReadonly = isrdo;
                                pfd.Tabname = filtereddata.Rows[d]["Tabname"].ToString();
                                pfd.Width = filtereddata.Rows[d]["width"].ToString();
                                pfd.Height = filtereddata.Rows[d]["Height"].ToString();
                                pfd.LabelDirection = filtereddata.Rows[d]["LabelDirection"].ToString();
                                pfd.ServerName = filtereddata.Rows[d]["ServerName"].ToString();
                                bool ismain = false, isapply = false, isprint = false,isfieldprint=false;
                                bool.TryParse(filtereddata.Rows[d]["IsMaincol"].ToString(), out ismain);
                                bool.TryParse(filtereddata.Rows[d]["IsFormulaApply"].ToString(), out isapply);
                                bool.TryParse(filtereddata.Rows[d]["IsFieldNamePrint"].ToString(), out isfieldprint);
                                bool.TryParse(filtereddata.Rows[d]["IsWatermarkPrint"].ToString(), out isprint);
                                pfd.IsMainCol = ismain;
                                pfd.IsFormulaApply = isapply;
                                pfd.IsWatermarkPrint = isprint;
                                pfd.IsFieldNamePrint = isfieldprint;
                                pfd.Align = filtereddata.Rows[d]["Align"].ToString();
                                pfd.WatermarkText = filtereddata.Rows[d]["WatermarkText"].ToString();
                                string strformula = filtereddata.Rows[d]["formula"].ToString();
                                // Formula labels are built only when the text contains '#'. For
                                // example, "A#B#" splits into "A", "B" and an empty label. Text
                                // without '#' leaves Formula unassigned.
                                if (strformula.Contains("#"))
                                {
                                    pfd.Formula = new System.Collections.Generic.List<Formulas>();
                                    string[] strformulans = strformula.Split(new char[] { '#' });
                                    for (int f = 0; f < strformulans.Length; f++)
                                    {
                                        Formulas fr = new Formulas();
                                        fr.label = strformulans[f].ToString();
                                        pfd.Formula.Add(fr);
                                    }
                                }
                                pf.Values.Add(pfd);
                            }
                            pd.Fields.Add(pf);
                        }
                    }
                    resp.Data.Add(pd);
                }
                return Request.CreateResponse(HttpStatusCode.Created, resp);
            }
            else
            {
                // A name mismatch still answers 201, but the body is a bare string instead of a
                // SideDrawerresponse.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }
        /// <summary>
        /// Only reports whether the body's Userid matches the authenticated name. On a match just
        /// Message is set; on a mismatch Error is set as well.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CheckStatus")]
        public HttpResponseMessage CheckStatus(MyClass myclass)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;
            var roles = claimsIdentity.Claims
                        .Where(c => c.Type == System.Security.Claims.ClaimTypes.Role)
                        .Select(c => c.Value);
            StatusResp status = new StatusResp();
            if (myclass.Userid.ToUpper() == claimsIdentity.Name.ToString().ToUpper())
            {
                status.Message = "Valid";
            }
            else
            {
                status.Message = "Authorization has been denied for this request.";
                status.Error = "Invalid User";
            }
            // The object is serialized with Newtonsoft and set as UTF-8 application/json content.
            // That content replaces the body of the empty 200 response created on the next line.
            var json = JsonConvert.SerializeObject(status, Formatting.Indented);
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return response;
        }

        /// <summary>
        /// This route has no Authorize or HttpPost attribute of its own. The fixed input is parsed
        /// with an exact day-month-year pattern, shifted forward by 5 hours 30 minutes, and
        /// rewritten year-first. Any time after 18:30 therefore rolls over to the next day.
        /// </summary>
        [Route("ccc")]
        public HttpResponseMessage ccc()
        {
            string input = "21-09-2024 14:16:39";
            // Parse the string into a DateTime object
            DateTime dateTime = DateTime.ParseExact(input, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            string formattedDate;
            // Add 5 hours and 30 minutes
            dateTime = dateTime.AddHours(5).AddMinutes(30);
            // Format the DateTime object into the desired format with seconds
            formattedDate = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
            // The formatted text is written as the raw response body, with no JSON serialization
            // step.
            var json = formattedDate;
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return response;
        }

        /// <summary>
        /// This overload is bound to api/Logout. It ends the session for the bearer token found in
        /// the request headers.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Logout")]
        public HttpResponseMessage ccc(MyClass myclass)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;
            var roles = claimsIdentity.Claims
                        .Where(c => c.Type == System.Security.Claims.ClaimTypes.Role)
                        .Select(c => c.Value);
            StatusResp status = new StatusResp();
            if (myclass.Userid.ToUpper() == claimsIdentity.Name.ToString().ToUpper())
            {
                // Headers are read from HttpContext.Current rather than from Request.
                System.Collections.Specialized.NameValueCollection headers = HttpContext.Current.Request.Headers;
                string url = "", token = "";
                foreach (string key in headers.AllKeys)
                {
                    string value = headers[key];
                    // Header names are compared ignoring case. The Origin value gets "/login"
                    // appended to form url.
                    if (key.ToUpper() == "origin".ToUpper())
                    {
                        url = value;
                        url += "/login";
                    }
                    if (key.ToUpper() == "Authorization".ToUpper())
                    {
                        token = value;
                        // Only the exact prefix "Bearer " with that capitalization and one space
                        // is removed from the Authorization value.
                        token = token.Replace("Bearer ", "");
                    }
                }
                // When no Authorization header is present, Logout is not called and status keeps
                // whatever values StatusResp starts with.
                if (token.Length > 0)
                {
                    UserAuthentication _UserAuth = new UserAuthentication();
                    _UserAuth.Logout(token, myclass.Userid);
                    status.Message = "Success";
                    status.Error = "";
                }
            }
            else
            {
                status.Message = "Authorization has been denied for this request.";
                status.Error = "Invalid User";
            }
            // Both outcomes return 201, so a caller has to inspect Message and Error to tell them
            // apart.
            return Request.CreateResponse(HttpStatusCode.Created, status);
        }
        /// <summary>
        /// Adds two numeric strings from the request and returns the total in a StatusResp whose
        /// FieldID is fixed at 370.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Calculate")]
        public HttpResponseMessage Calculate(CommonCls myclass)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;
            var roles = claimsIdentity.Claims
                        .Where(c => c.Type == System.Security.Claims.ClaimTypes.Role)
                        .Select(c => c.Value);
            StatusResp status = new StatusResp();
            if (myclass.Userid.ToUpper() == claimsIdentity.Name.ToString().ToUpper())
            {
                decimal val1 = 0,val2=0;
                // TryParse uses the current culture, and any unparsable or null text counts as 0.
                // For example, OldValue "12.5" with Value "abc" gives "12.5".
                decimal.TryParse(myclass.OldValue, out val1);
                decimal.TryParse(myclass.Value, out val2);
                val1 = val1 + val2;
                status.FieldID = 370;
                status.Value = val1.ToString();
            }
            else
            {
                status.Message = "Authorization has been denied for this request.";
                status.Error = "Invalid User";
            }
            // The output is serialized by hand exactly as in CheckStatus, so the mismatch case
            // also answers 200 with Message and Error set.
            var json = JsonConvert.SerializeObject(status, Formatting.Indented);
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return response;
        }
    }
}
