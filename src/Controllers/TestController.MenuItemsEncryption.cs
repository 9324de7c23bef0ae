/*
 * Serves menu and header-bar layout for a signed-in user through two POST endpoints. Each checks
 * that the requested user id matches the authenticated identity, loads a multi-table DataSet
 * through UserAuthentication.GetMenuItemsNew, logs the call, and maps rows into response objects.
 * GetMenuItems1 nests submenus inside menus inside headers. GetMenuItems2 returns headers and
 * menus as separate flat lists, with style fields and editing flags. When the Isallapiencrypt app
 * setting is on, GetMenuItems2 reads its user id and IP from a payload unpacked by Decryptapidata
 * and returns a string packed by Encryptapidata; these two helpers run mirrored steps keyed by the
 * PrivateKey app setting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AdminPanelAPI.Models;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Security.Claims;
using System.Security.Cryptography;
using System.IO.Compression;
using Google.Apis.Auth.OAuth2;
using System.Threading;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System.Net.Mail;
using System.Net.Mime;

namespace AdminPanelAPI.Controllers

{
        public partial class TestController : ApiController
    {
        /// <summary>
        /// Only callers holding one of the listed role claims get in; the user-id comparison inside
        /// the method adds a second, per-user gate.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMenuItems1")]
        public HttpResponseMessage GetMenuItems1(int ProjectType, string Userid, int device = 0, string ipaddress = "")
        {
            // The cast assumes claims-based authentication; identity.Name is the value the Userid
            // argument must match below.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                     .Where(c => c.Type == ClaimTypes.Role)
                     .Select(c => c.Value);
            // The same response object is filled on both the success and the mismatch branch.
            NewMenuItemResp Response = new NewMenuItemResp();

            // Both sides are upper-cased, so the match ignores case, e.g. "Ab@X" and "AB@x" pass.
            // A null Userid or identity name throws here. On a mismatch no data is loaded and the
            // caller gets Errorcode 1.
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                UserAuthentication User = new UserAuthentication();
                // The ipaddress argument is replaced by whatever getIpAddress() reports, so the
                // logs below record that value rather than the caller's.
                ipaddress = getIpAddress();
                DataTable dt = new DataTable();
                DataTable dtall1 = new DataTable();
                DataSet DTS = new DataSet();
                // The DataSet is read by position: Tables[0] headers, [1] menus, [2] submenus, [3]
                // header-bar items, [4] their values. A result with fewer tables makes the later
                // indexing throw.
                DTS = User.GetMenuItemsNew(ProjectType, Userid);
                dt = DTS.Tables[0];

                UserAuthentication obj1 = new UserAuthentication();
                string strurl = "";
                strurl = "Menu API Called For Project Type:" + ProjectType;

                // Logging runs before any row mapping, so the call is recorded even if a later
                // parse fails.
                obj1.SaveIPLogs(Userid, "GetMenuItems", ipaddress, strurl, "", "");

                SaveIPInformation(ipaddress, Userid);

                Response.MenuHeaders = new List<MenuHeaderList>();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    MenuHeaderList MenuHeaderDetails = new MenuHeaderList();
                    // int.Parse over ToString throws FormatException on a DBNull cell, because
                    // DBNull converts to an empty string. HeadingID, seqno and the other parsed id
                    // columns must therefore hold numbers.
                    MenuHeaderDetails.MenuHeaderID = int.Parse(dt.Rows[i]["HeadingID"].ToString());
                    MenuHeaderDetails.MenuHeaderName = dt.Rows[i]["HeaderName"].ToString();
                    MenuHeaderDetails.SortOrder = int.Parse(dt.Rows[i]["seqno"].ToString());

                    MenuHeaderDetails.menuitems = new List<MenuItems>();

                    DataTable dt1 = new DataTable();
                    // Clone copies only the schema. ImportRow then copies the matching rows, so
                    // dt1 holds just this header's menus, in sequence order, ready for index-based
                    // reading.
                    dt1 = DTS.Tables[1].Clone();
                    // The filter compares the id as quoted text, e.g. header 7 gives
                    // HeadingID='7'. The sort argument makes Select return the rows in
                    // MenuSequenceNo order.
                    foreach (DataRow dr in DTS.Tables[1].Select("HeadingID='" + MenuHeaderDetails.MenuHeaderID + "'", "MenuSequenceNo ASC"))
                    {
                        dt1.ImportRow(dr);
                    }

                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        MenuItems MenuDetails = new MenuItems();
                        MenuDetails.DefaultDbname = dt1.Rows[j]["DefaultDbname"].ToString();
                        MenuDetails.DefaultServername = dt1.Rows[j]["DefaultServername"].ToString();
                        MenuDetails.DefaultTablename = dt1.Rows[j]["DefaultTablename"].ToString();
                        MenuDetails.IconClassName = dt1.Rows[j]["IconClassName"].ToString();
                        MenuDetails.IconHeight = dt1.Rows[j]["IconHeight"].ToString();
                        MenuDetails.IconWidth = dt1.Rows[j]["IconWidth"].ToString();
                        MenuDetails.IconPathUrl = dt1.Rows[j]["MainMenuLogopath"].ToString();
                        MenuDetails.MainMenuID = int.Parse(dt1.Rows[j]["MainMenuID"].ToString());
                        MenuDetails.MainMenuName = dt1.Rows[j]["MainMenuName"].ToString();
                        // Header id and name are taken from the parent header object, not from the
                        // menu row.
                        MenuDetails.MenuHeaderID = MenuHeaderDetails.MenuHeaderID;
                        MenuDetails.MenuHeaderName = MenuHeaderDetails.MenuHeaderName;
                        MenuDetails.PanelName = dt1.Rows[j]["PanelName"].ToString();

                        MenuDetails.submenuitems = new List<SubmenuItems>();


                        DataTable dt2 = new DataTable();
                        dt2 = DTS.Tables[2].Clone();
                        // Submenus must match both the menu id and the header id. A menu id that
                        // appears under two headers therefore gets, under each header, only that
                        // header's submenus.
                        foreach (DataRow dr in DTS.Tables[2].Select("MainMenuID='" + MenuDetails.MainMenuID + "' and HeadingID='" + MenuHeaderDetails.MenuHeaderID + "'", "SubMenuSequenceNo ASC"))
                        {
                            dt2.ImportRow(dr);
                        }

                        // IsSubmenu is only ever set to true here; for a menu with no submenu rows
                        // it is left as constructed.
                        if (dt2.Rows.Count > 0)
                            MenuDetails.IsSubmenu = true;

                        for (int k = 0; k < dt2.Rows.Count; k++)
                        {
                            SubmenuItems Sinner = new SubmenuItems();
                            Sinner.DefaultDbname = dt2.Rows[k]["DefaultDbname"].ToString();
                            Sinner.DefaultTablename = dt2.Rows[k]["DefaultTabname"].ToString();
                            Sinner.HeadingID = MenuHeaderDetails.MenuHeaderID;
                            // Every submenu returned is marked active; no column is read for this
                            // flag.
                            Sinner.IsSubmenuActive = true;
                            Sinner.MenuID = int.Parse(dt2.Rows[k]["MenuID"].ToString());
                            Sinner.PathUrl = dt2.Rows[k]["PathURL"].ToString();
                            Sinner.ServerName = dt2.Rows[k]["ServerName"].ToString();

                            Sinner.SubMenuIconClsName = dt2.Rows[k]["SubMenuIconClsName"].ToString();
                            Sinner.SubmenuIconPathUrl = dt2.Rows[k]["iconpathurl"].ToString();
                            Sinner.SubmenuName = dt2.Rows[k]["SubMenuName"].ToString();
                            Sinner.SubMenuSequenceNo = int.Parse(dt2.Rows[k]["SubMenuSequenceNo"].ToString());
                            Sinner.LinkURL = dt2.Rows[k]["LinkURL"].ToString();

                            MenuDetails.submenuitems.Add(Sinner);

                        }
                        MenuHeaderDetails.menuitems.Add(MenuDetails);
                    }

                    Response.MenuHeaders.Add(MenuHeaderDetails);
                }
                // dt still refers to DTS.Tables[0], so Reset empties that table inside the
                // DataSet. It must come after the header loop, which is the last reader of
                // Tables[0].
                dt.Reset();
                DataTable dtheaderitems = new DataTable();

                dt = new DataTable();

                // Header-bar items come from Tables[3], and the values that belong to them come
                // from Tables[4].
                dt = DTS.Tables[3];
                dtheaderitems = DTS.Tables[4];


                Response.headerbar = new HeaderBar();
                Response.headerbar.headerbaritems = new List<HeaderBarItems>();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeaderBarItems HeaderData = new HeaderBarItems();
                    HeaderData.ItemID = int.Parse(dt.Rows[i]["ItemID"].ToString());
                    HeaderData.ItemType = dt.Rows[i]["ItemType"].ToString();
                    HeaderData.ItemName = dt.Rows[i]["ItemName"].ToString();
                    HeaderData.ItemIconPath = dt.Rows[i]["ItemIconPath"].ToString();
                    HeaderData.headeritemvalues = new List<HeaderItemValues>();

                    DataTable dt1 = new DataTable();
                    dt1 = dtheaderitems.Clone();
                    // Values are matched to their item by ItemID as text. No sort is given, so
                    // values keep the table's own row order.
                    foreach (DataRow dr in dtheaderitems.Select("ItemID='" + dt.Rows[i]["ItemID"].ToString() + "'"))
                    {
                        dt1.ImportRow(dr);
                    }
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        HeaderItemValues Hinner = new HeaderItemValues();
                        Hinner.Headervalues = dt1.Rows[j]["DisplayValue"].ToString();
                        Hinner.HeadervalueICONPath = dt1.Rows[j]["ValueIconPathURL"].ToString();
                        Hinner.ValueID = int.Parse(dt1.Rows[j]["ValueID"].ToString());
                        HeaderData.headeritemvalues.Add(Hinner);


                    }
                    Response.headerbar.headerbaritems.Add(HeaderData);
                }


                // Errorcode 0 with an empty message marks success for the client.
                Response.ErrorMsg = "";
                Response.Errorcode = 0;


                // The success branch and the mismatch branch both answer 201 Created; callers tell
                // them apart by Errorcode 0 or 1.
                return Request.CreateResponse(HttpStatusCode.Created, Response);
            }
            else
            {
                Response.ErrorMsg = "Invalid User/Timeout";
                Response.Errorcode = 1;
                return Request.CreateResponse(HttpStatusCode.Created, Response);
            }
        }

        /// <summary>
        /// Same role gate as GetMenuItems1.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMenuItems2")]
        public HttpResponseMessage GetMenuItems2(int ProjectType, string Userid, CommonCls common, int device = 0, string ipaddress = "")
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                     .Where(c => c.Type == ClaimTypes.Role)
                     .Select(c => c.Value);
            MenuItemClsResp Response = new MenuItemClsResp();
            string Orguserid = Userid;
            // A missing Isallapiencrypt setting makes ToString throw. This comparison is exact, so
            // only "YES" turns on decryption. The reply branch below upper-cases the setting
            // first, so a value of "yes" skips decryption but still encrypts the reply.
            string strisencrypt = System.Configuration.ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (strisencrypt == "YES")
            {
                // In encrypted mode the body must carry EncryptedData. The decrypted JSON replaces
                // common entirely, and its Userid and IpAddress override the query-string values.
                // If decryption fails, an empty string is what reaches the deserializer.
                string strjsonresponse = Decryptapidata(common.EncryptedData);

                common = JsonConvert.DeserializeObject<CommonCls>(strjsonresponse);

                Userid = common.Userid;
                ipaddress = common.IpAddress;
            }
            else
            {
                // Without encryption the body is optional; a null common leaves the query-string
                // Userid and ipaddress in use.
                if (common != null)
                {
                    Userid = common.Userid;
                    ipaddress = common.IpAddress;
                }

            }
            // Same case-insensitive identity check as GetMenuItems1, now applied to the user id
            // that may have come from the decrypted body.
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                UserAuthentication User = new UserAuthentication();

                // As in GetMenuItems1, the IP gathered so far is replaced by getIpAddress() before
                // it is logged.
                ipaddress = getIpAddress();
                DataTable dt = new DataTable();
                DataTable ds = new DataTable();
                DataSet DTS = new DataSet();


                DTS = User.GetMenuItemsNew(ProjectType, Userid);

                // The three edit flags are granted only when the upper-cased user id equals one of
                // two fixed ids; every other user gets all three set to false.
                if (Userid.ToUpper() == "EDITOR.ONE@SAMPLE.EXAMPLE" || Userid.ToUpper() == "EDITOR.TWO@SAMPLE.EXAMPLE")
                {
                    Response.IsSubmenuedit = true;
                    Response.Ismenuedit = true;
                    Response.IsHeaderedit = true;
                }
                else
                {
                    Response.IsSubmenuedit = false;
                    Response.Ismenuedit = false;
                    Response.IsHeaderedit = false;
                }


                // dt and, further down, ds both refer to DTS.Tables[0]; neither is a copy.
                dt = DTS.Tables[0];

                UserAuthentication obj1 = new UserAuthentication();
                string strurl = "";
                strurl = "Menu API Called For Project Type:" + ProjectType;

                obj1.SaveIPLogs(Userid, "GetMenuItems", ipaddress, strurl, "", "");

                SaveIPInformation(ipaddress, Userid);

                ds = DTS.Tables[0];

                Response.MenuHeaders = new List<MenuHeader>();
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    var IsBold = false;
                    var isitallic = false;
                    var isunderline = false;
                    // bool.TryParse accepts only "True" or "False", in any casing. Any other
                    // value, including "1" or the empty string from DBNull, leaves the flag false.
                    bool.TryParse(ds.Rows[i]["IsBold"].ToString(), out IsBold);
                    bool.TryParse(ds.Rows[i]["isitallic"].ToString(), out isitallic);
                    bool.TryParse(ds.Rows[i]["isunderline"].ToString(), out isunderline);

                    MenuHeader MenuHeaderDetails = new MenuHeader();
                    MenuHeaderDetails.MenuHeaderID = int.Parse(ds.Rows[i]["HeadingID"].ToString());
                    MenuHeaderDetails.MenuHeaderName = ds.Rows[i]["HeaderName"].ToString();
                    MenuHeaderDetails.SortOrder = int.Parse(ds.Rows[i]["Seqno"].ToString());
                    MenuHeaderDetails.FontName = ds.Rows[i]["FontName"].ToString();
                    MenuHeaderDetails.FontSize = ds.Rows[i]["FontSize"].ToString();
                    MenuHeaderDetails.Headerbgcolor = ds.Rows[i]["Headerbgcolor"].ToString();
                    MenuHeaderDetails.HeaderFontColor = ds.Rows[i]["HeaderFontColor"].ToString();
                    MenuHeaderDetails.IconClassName = ds.Rows[i]["IconClassName"].ToString();
                    MenuHeaderDetails.IconClscolor = ds.Rows[i]["IconClscolor"].ToString();
                    MenuHeaderDetails.IsBold = IsBold;
                    MenuHeaderDetails.IsItallic = isitallic;
                    MenuHeaderDetails.Isunderline = isunderline;

                    // int.TryParse sets its out value to 0 on failure, so the -1 start value is
                    // always overwritten. A DBNull Moduleid (read as "") becomes 0, and "12"
                    // becomes 12.
                    int intmoduleid = -1;
                    int.TryParse(ds.Rows[i]["Moduleid"].ToString(), out intmoduleid);
                    MenuHeaderDetails.ModuleID = intmoduleid;
                    Response.MenuHeaders.Add(MenuHeaderDetails);


                }
                // The flag stays true only when Tables[0] has no rows. If a row exists, any value
                // bool.TryParse rejects, such as "1", sets it to false. Only the first header row
                // is consulted.
                var blnverticle = true;
                if (dt.Rows.Count > 0)
                    bool.TryParse(dt.Rows[0]["isVertical"].ToString(), out blnverticle);

                Response.DisplayVertical = blnverticle;
                // Icon display is always off in this response, whatever the rows hold.
                Response.IsIconDisplay = false;


                // Unlike GetMenuItems1, menus form one flat list rather than being nested under
                // headers. Each menu takes its HeadingID and HeaderName from its own row, so the
                // client can group menus by header.
                Response.menuitems = new List<MenuItems>();

                // Every row of Tables[1] becomes a menu, in the table's own order; no sort is
                // applied here.
                for (int i = 0; i < DTS.Tables[1].Rows.Count; i++)
                {
                    var Isbold = false;
                    var IsItalic = false;
                    var IsUnderline = false;
                    // The same TryParse rule applies: any value other than "True" or "False"
                    // yields false.
                    bool.TryParse(DTS.Tables[1].Rows[i]["IsBold"].ToString(), out Isbold);
                    bool.TryParse(DTS.Tables[1].Rows[i]["IsItallic"].ToString(), out IsItalic);
                    bool.TryParse(DTS.Tables[1].Rows[i]["IsUnderline"].ToString(), out IsUnderline);
                    MenuItems MenuDetails = new MenuItems();
                    MenuDetails.DefaultDbname = DTS.Tables[1].Rows[i]["DefaultDbname"].ToString();
                    MenuDetails.DefaultServername = DTS.Tables[1].Rows[i]["DefaultServername"].ToString();
                    MenuDetails.DefaultTablename = DTS.Tables[1].Rows[i]["DefaultTablename"].ToString();
                    MenuDetails.IconClassName = DTS.Tables[1].Rows[i]["IconClassName"].ToString();
                    MenuDetails.IconHeight = DTS.Tables[1].Rows[i]["IconHeight"].ToString();
                    MenuDetails.IconWidth = DTS.Tables[1].Rows[i]["IconWidth"].ToString();
                    MenuDetails.IconPathUrl = DTS.Tables[1].Rows[i]["MainMenuLogopath"].ToString();
                    MenuDetails.MainMenuID = int.Parse(DTS.Tables[1].Rows[i]["MainMenuID"].ToString());
                    MenuDetails.MainMenuName = DTS.Tables[1].Rows[i]["MainMenuName"].ToString();
                    MenuDetails.MenuHeaderID = int.Parse(DTS.Tables[1].Rows[i]["HeadingID"].ToString());
                    MenuDetails.MenuHeaderName = DTS.Tables[1].Rows[i]["HeaderName"].ToString();
                    MenuDetails.PanelName = DTS.Tables[1].Rows[i]["PanelName"].ToString();
                    MenuDetails.BgColor = DTS.Tables[1].Rows[i]["BgColor"].ToString();
                    MenuDetails.IconClscolor = DTS.Tables[1].Rows[i]["IconClscolor"].ToString();
                    MenuDetails.FontColor = DTS.Tables[1].Rows[i]["FontColor"].ToString();
                    MenuDetails.FontSize = DTS.Tables[1].Rows[i]["FontSize"].ToString();
                    MenuDetails.FontName = DTS.Tables[1].Rows[i]["FontName"].ToString();

                    MenuDetails.IsBold = Isbold;
                    MenuDetails.IsItallic = IsItalic;
                    MenuDetails.IsUnderline = IsUnderline;

                    MenuDetails.submenuitems = new List<SubmenuItems>();

                    int intmoduleid = -1;
                    int.TryParse(DTS.Tables[1].Rows[i]["Moduleid"].ToString(), out intmoduleid);
                    MenuDetails.ModuleID = intmoduleid;
                    DataTable dt2 = new DataTable();
                    dt2 = DTS.Tables[2].Clone();
                    // Here submenus are filtered by MainMenuID alone and sorted by
                    // SubMenuSequenceNo; the heading is not part of the match.
                    foreach (DataRow dr in DTS.Tables[2].Select("MainMenuID='" + MenuDetails.MainMenuID + "'", "SubMenuSequenceNo ASC"))
                    {
                        dt2.ImportRow(dr);
                    }

                    if (dt2.Rows.Count > 0)
                        MenuDetails.IsSubmenu = true;
                    for (int k = 0; k < dt2.Rows.Count; k++)
                    {
                        SubmenuItems Sinner = new SubmenuItems();
                        Sinner.DefaultDbname = dt2.Rows[k]["DefaultDbname"].ToString();
                        Sinner.DefaultTablename = dt2.Rows[k]["DefaultTabname"].ToString();
                        // The submenu's heading is copied from its parent menu row rather than
                        // read from the submenu row.
                        Sinner.HeadingID = MenuDetails.MenuHeaderID;
                        Sinner.IsSubmenuActive = true;
                        Sinner.MenuID = int.Parse(dt2.Rows[k]["MenuID"].ToString());
                        Sinner.PathUrl = dt2.Rows[k]["PathURL"].ToString();
                        Sinner.ServerName = dt2.Rows[k]["ServerName"].ToString();

                        Sinner.SubMenuIconClsName = dt2.Rows[k]["SubMenuIconClsName"].ToString();
                        Sinner.SubmenuIconPathUrl = dt2.Rows[k]["iconpathurl"].ToString();
                        Sinner.SubmenuName = dt2.Rows[k]["SubMenuName"].ToString();
                        Sinner.SubMenuSequenceNo = int.Parse(dt2.Rows[k]["SubMenuSequenceNo"].ToString());
                        Sinner.LinkURL = dt2.Rows[k]["LinkURL"].ToString();

                        var SubIsbold = false;
                        var SubIsItalic = false;
                        var SubIsUnderline = false;
                        // Column names differ in case from the menu level (Isbold, IsItalic).
                        // DataRow lookup by name ignores case when no exact match exists, so both
                        // spellings resolve to the same columns.
                        bool.TryParse(dt2.Rows[k]["Isbold"].ToString(), out SubIsbold);
                        bool.TryParse(dt2.Rows[k]["IsItalic"].ToString(), out SubIsItalic);
                        bool.TryParse(dt2.Rows[k]["IsUnderline"].ToString(), out SubIsUnderline);


                        Sinner.BgColor = dt2.Rows[k]["BgColor"].ToString();
                        Sinner.FontColor = dt2.Rows[k]["FontColor"].ToString();
                        Sinner.FontName = dt2.Rows[k]["FontName"].ToString();
                        Sinner.FontSize = dt2.Rows[k]["FontSize"].ToString();

                        Sinner.IsBold = SubIsbold;
                        Sinner.IsItalic = SubIsItalic;
                        Sinner.IsUnderline = SubIsUnderline;
                        Sinner.SubMenuIconClscolor = dt2.Rows[k]["SubMenuIconClscolor"].ToString();

                        // As with the menu level, a ModuleID the parser rejects ends up as 0, not
                        // -1.
                        int intmoduleidsub = -1;
                        int.TryParse(dt2.Rows[k]["ModuleID"].ToString(), out intmoduleidsub);
                        Sinner.ModuleID = intmoduleidsub;
                        MenuDetails.submenuitems.Add(Sinner);

                    }
                    Response.menuitems.Add(MenuDetails);
                }
                Response.headerbar = new HeaderBar();
                // dt refers to Tables[0], so Reset clears it inside DTS. This is safe only because
                // the isVertical check above was the last read of that table.
                dt.Reset();
                DataTable dtheaderitems = new DataTable();
                dtheaderitems.Reset();
                dt = new DataTable();

                // Header-bar items and their values are mapped the same way as in GetMenuItems1.
                dt = DTS.Tables[3];
                dtheaderitems = DTS.Tables[4];


                Response.headerbar.headerbaritems = new List<HeaderBarItems>();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeaderBarItems HeaderData = new HeaderBarItems();
                    HeaderData.ItemID = int.Parse(dt.Rows[i]["ItemID"].ToString());
                    HeaderData.ItemType = dt.Rows[i]["ItemType"].ToString();
                    HeaderData.ItemName = dt.Rows[i]["ItemName"].ToString();
                    HeaderData.ItemIconPath = dt.Rows[i]["ItemIconPath"].ToString();
                    HeaderData.headeritemvalues = new List<HeaderItemValues>();

                    DataTable dt1 = new DataTable();
                    dt1 = dtheaderitems.Clone();
                    foreach (DataRow dr in dtheaderitems.Select("ItemID='" + dt.Rows[i]["ItemID"].ToString() + "'"))
                    {
                        dt1.ImportRow(dr);
                    }
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        HeaderItemValues Hinner = new HeaderItemValues();
                        Hinner.Headervalues = dt1.Rows[j]["DisplayValue"].ToString();
                        Hinner.HeadervalueICONPath = dt1.Rows[j]["ValueIconPathURL"].ToString();
                        Hinner.ValueID = int.Parse(dt1.Rows[j]["ValueID"].ToString());
                        HeaderData.headeritemvalues.Add(Hinner);


                    }
                    Response.headerbar.headerbaritems.Add(HeaderData);
                }


                DataTable dtsearchbox = new DataTable();

                // The search-box colour is taken from row 0 of Tables[4], the same table that
                // supplied the header-bar values above. That table must have at least one row and
                // a Searchboxbgcolor column, otherwise this throws.
                dtsearchbox = DTS.Tables[4];
                Response.Searchboxbgcolor = dtsearchbox.Rows[0]["Searchboxbgcolor"].ToString();


                // Tables[5] must exist and have at least one row; its first row supplies both the
                // menu colour and the hover colour.
                Response.Menubgcolor = DTS.Tables[5].Rows[0]["MenuColor"].ToString();
                Response.Hovercolor = DTS.Tables[5].Rows[0]["Hovercolor"].ToString();


                Response.ErrorMsg = "";
                Response.Errorcode = 0;

                // In encrypted mode the whole Response is serialized to JSON and sent as one
                // Base64 string. If Encryptapidata fails, that string is empty but is still sent
                // with 201.
                if (strisencrypt.ToUpper() == "YES")
                {
                    var apiresponsedata = Encryptapidata(JsonConvert.SerializeObject(Response).ToString());
                    return Request.CreateResponse(HttpStatusCode.Created, apiresponsedata);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, Response);
            }
            else
            {
                // The mismatch reply is sent as a plain object even when encryption is on.
                Response.ErrorMsg = "Invalid User/Timeout";
                Response.Errorcode = 1;
                return Request.CreateResponse(HttpStatusCode.Created, Response);
            }
        }


        /// <summary>
        /// Reverses Encryptapidata: it Base64-decodes the text, decrypts the bytes with the
        /// PrivateKey app setting through DecryptData, then turns them back into a string through
        /// Decompress. Any exception, such as bad Base64, a null input or a missing setting, is
        /// caught, and the method returns an empty string.
        /// </summary>
        protected string Decryptapidata(string enctext)
        {

            string strresponsedata = "";
            try
            {

                string strenckey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();

                string encryptedText = enctext;
                // The order must be the exact inverse of the encoding side. Compression was
                // applied before encryption there, so decryption has to come before decompression
                // here.
                byte[] encryptedResponseBytes = Convert.FromBase64String(encryptedText);
                byte[] responsebytes = DecryptData(encryptedResponseBytes, strenckey);
                strresponsedata = Decompress(responsebytes);

            }
            catch (Exception)
            {
            }
            return strresponsedata;
        }

        /// <summary>
        /// Compresses the text with CompressData, encrypts the result with the PrivateKey setting
        /// through EncryptData, then Base64-encodes it so it can travel as a JSON string. Any
        /// exception yields an empty string.
        /// </summary>
        protected string Encryptapidata(string enctext)
        {

            string encryptedText = string.Empty;
            try
            {
                string strenckey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();

                // These steps must stay in the order Decryptapidata undoes: compress, then
                // encrypt, then Base64.
                byte[] compressedResponseBytes = CompressData(enctext);
                byte[] encryptedResponseBytes = EncryptData(compressedResponseBytes, strenckey);
                encryptedText = Convert.ToBase64String(encryptedResponseBytes);

            }
            catch (Exception)
            {
            }
            return encryptedText;
        }


    }
}
