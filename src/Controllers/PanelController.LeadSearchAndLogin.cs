/*
 * Serves lead-search, FAQ, call-lookup and client-mapping endpoints, along with the helpers for
 * the encrypted login exchange. The role-protected actions first compare the body's Userid with
 * the authenticated identity name, ignoring case, and only then call UserAuthentication or the
 * other data classes. Their results come back as DataSets or as DynamicListResponse objects that
 * pair search rows with card layout data. The encrypted endpoints move data as base64 text wrapped
 * around AES ciphertext wrapped around gzip data. Inbound data goes through base64 decoding,
 * DecryptData and Decompress, and outbound data goes through CompressData, EncryptData and base64
 * encoding, all with the PrivateKey app setting.
 */
using AdminPanelAPI.Models;
using ClosedXML.Excel;
using MimeKit;
using MailKit.Net.Smtp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.IO;
using System.IO.Compression;
using System.Security.Claims;
using System.Security.Cryptography;
using Google.Apis.Auth;
using Google.Apis.Services;
using Newtonsoft.Json;
using System.Net;
using MailKit.Security;
using RestSharp;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Web;
using ClosedXML.Attributes;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns lead search rows together with card layout data. If the body's Userid does not
        /// match the caller, the response is still 201 Created but carries an empty
        /// DynamicListResponse. A null Userid throws before the comparison.
        /// </summary>
        [Authorize(Roles ="MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SearchLeadV2")]
        public HttpResponseMessage SearchLeadV2(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            DataTable DT = new DataTable();
            DataSet DS = new DataSet();
            DataSet DSNew = new DataSet();
            string resp = "Failure";
            DynamicListResponse dynamicListResponse = new DynamicListResponse();
            // Both sides are upper-cased, so "abc" and "ABC" match. Everything inside this block
            // runs only for the caller's own Userid.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication UA = new UserAuthentication();
                // Only PeriodFrm is checked. When it holds the literal "Invalid date", both bounds
                // are blanked. A PeriodTo holding that text on its own is passed through
                // unchanged.
                if (myclass.PeriodFrm == "Invalid date")
                {
                    myclass.PeriodFrm = "";
                    myclass.PeriodTo = "";
                }
                // The search DataSet is placed in the response as-is, so its table order and
                // columns come from SearchLeadv2.
                DS = UA.SearchLeadv2(myclass.RecordID, myclass.ModuleID, myclass.PeriodFrm, myclass.PeriodTo);
                dynamicListResponse.Tables = DS;
                // DSNew is read as two tables: table 0 has one row per card, and table 1 has the
                // field rows.
                DSNew = UA.SearchLeadv2_OtherData(myclass.ModuleID, myclass.Userid);
                dynamicListResponse.cardData = new List<CardData>();
                // Each row of table 0 becomes one CardData. int.Parse throws FormatException when
                // FieldID is non-numeric or DBNull, because DBNull converts to an empty string.
                for (int i = 0; i < DSNew.Tables[0].Rows.Count; i++)
                {
                    CardData cardData = new CardData();
                    cardData.Colnum = DSNew.Tables[0].Rows[i]["Colnum"].ToString();
                    cardData.FieldID = int.Parse(DSNew.Tables[0].Rows[i]["FieldID"].ToString());
                    cardData.FieldName = DSNew.Tables[0].Rows[i]["FieldName"].ToString();
                    cardData.Height = DSNew.Tables[0].Rows[i]["Height"].ToString();
                    cardData.Rownum = DSNew.Tables[0].Rows[i]["Rownum"].ToString();
                    cardData.Width = DSNew.Tables[0].Rows[i]["Width"].ToString();
                    bool IsTab = false;
                    bool IsBrowser = false;
                    bool IsModalPopup = false;
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace. Any other stored value, such as "1", leaves the flag false.
                    bool.TryParse(DSNew.Tables[0].Rows[i]["IsTab"].ToString(), out IsTab);
                    bool.TryParse(DSNew.Tables[0].Rows[i]["IsBrowser"].ToString(), out IsBrowser);
                    bool.TryParse(DSNew.Tables[0].Rows[i]["IsModalPopup"].ToString(), out IsModalPopup);
                    cardData.IsBrowser = IsBrowser;
                    cardData.IsTab = IsTab;
                    cardData.IsModalPopup = IsModalPopup;
                    cardData.cardFields = new List<CardFields>();
                    // Field rows are not filtered by card. Every row of table 1 is added to every
                    // card, so 3 cards and 5 field rows give each card the same 5 fields.
                    for (int j = 0; j < DSNew.Tables[1].Rows.Count; j++)
                    {
                        bool IsMainCol = false;
                        CardFields cardFields = new CardFields();
                        cardFields.Colname = DSNew.Tables[1].Rows[j]["colname"].ToString();
                        cardFields.FieldID = int.Parse(DSNew.Tables[1].Rows[j]["FieldID"].ToString());
                        cardFields.Height = DSNew.Tables[1].Rows[j]["Height"].ToString();
                        cardFields.Width = DSNew.Tables[1].Rows[j]["Width"].ToString();
                        // This action reads the Rownum and Colnum columns for card fields, while
                        // SearchLeadV3 reads CardRownum and CardColnum instead.
                        cardFields.Rownum = DSNew.Tables[1].Rows[j]["Rownum"].ToString();
                        cardFields.Colnum = DSNew.Tables[1].Rows[j]["Colnum"].ToString();
                        cardFields.LinkURL = DSNew.Tables[1].Rows[j]["LinkURL"].ToString();
                        bool.TryParse(DSNew.Tables[1].Rows[j]["IsMainCol"].ToString(), out IsMainCol);
                        cardFields.IsMain = IsMainCol;
                        cardData.cardFields.Add(cardFields);
                    }
                    dynamicListResponse.cardData.Add(cardData);
                }
            }
            // The status is always 201 Created, whether or not the user check passed.
            return Request.CreateResponse(HttpStatusCode.Created, dynamicListResponse);
        }
        /// <summary>
        /// Builds a SELECT statement from the module's column metadata and the posted criteria,
        /// then runs it against the server named in that metadata. Card data is assembled
        /// afterwards, outside the user check.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SearchLeadV3")]
        public HttpResponseMessage SearchLeadV3(SearchLeadv3Req myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            DataTable DT = new DataTable();
            DataSet DS = new DataSet();
            string resp = "Failure";
            DynamicListResponse dynamicListResponse = new DynamicListResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication UA = new UserAuthentication();
                // Table 0 lists the candidate columns with their CNT and Colname values and is
                // returned to the client as TableWidth. Row 0 of table 1 supplies the main column
                // name, the database, the table and the server.
                DS=  UA.GetReportcolsforsearch(myclass.ModuleID.ToString(),myclass.Userid);
                dynamicListResponse.TableWidth = DS.Tables[0];
                string str = "";
                string strst = "Select ";
                string dbname = "";
                string tabname = "";
                string servername = "";
                // The statement starts with two literal columns. For example, Colname "Lead_No"
                // and ModuleID 12 give: Select 'Lead_No' as MainCol,'12' as Moduleid,
                strst = strst + "'" + DS.Tables[1].Rows[0]["Colname"].ToString() + "' as MainCol,'" + myclass.ModuleID + "' as Moduleid, ";
                // The database, table and server are read only when at least one criterion is
                // posted. Otherwise they stay empty and the FROM clause becomes [].dbo.[] with an
                // empty server name.
                if (myclass.SearchData.Count > 0)
                {
                    dbname = DS.Tables[1].Rows[0]["Dbname"].ToString();
                    tabname = DS.Tables[1].Rows[0]["TabName"].ToString();
                    servername = DS.Tables[1].Rows[0]["ServerName"].ToString();
                }
                for (var i = 0; i < DS.Tables[0].Rows.Count;i++)
                {
                    // Columns whose CNT is "0" and columns with an empty name are skipped. Each
                    // remaining name is appended as stored, followed by a comma.
                    if (DS.Tables[0].Rows[i]["CNT"].ToString() != "0")
                    {
                        if (DS.Tables[0].Rows[i]["Colname"].ToString().Length > 0)
                            strst = strst + DS.Tables[0].Rows[i]["Colname"].ToString() + ",";
                    }
                }
                // Drops the last character, which is the comma after the final appended column.
                strst = strst.Substring(0, strst.Length - 1);
                // Database and table names are bracketed, and each "]" is doubled, so a]b becomes
                // [a]]b]. The null coalescing turns a missing name into an empty one.
                strst = strst + " From [" + (dbname ?? "").Replace("]", "]]") + "].dbo.[" + (tabname ?? "").Replace("]", "]]") + "] where ";
                string ss = "";
                // Each criterion appends either nothing or one condition ending in " and ". The
                // trailing connector is trimmed after the loop.
                foreach(var item in myclass.SearchData)
                {
                    // A DATE criterion with values becomes a BETWEEN on Values[0] and Values[1],
                    // for example [Col] between 'A' and 'B'. Such a criterion therefore needs at
                    // least two values. Single quotes inside values are doubled.
                    if (item.FieldType.ToUpper() == "DATE" && item.Values.Count > 0)
                        str = str + "[" + (item.Colname ?? "").Replace("]", "]]") + "] between '" + (item.Values[0].Value ?? "").Replace("'", "''") + "' and '" + (item.Values[1].Value ?? "").Replace("'", "''") + "' and ";
                    else
                    {
                        if (item.Values.Count > 0)
                        {
                            if (item.Values[0].Value.Length > 0)
                            {
                                string STR1 = "";
                                // When the value contains a pipe, only the text before the first
                                // pipe is compared, so "X|Y" produces [Col]='X'.
                                if (item.Values[0].Value.Contains("|"))
                                {
                                    string[] aaaa = item.Values[0].Value.Split('|');
                                    STR1 = aaaa[0].ToString();
                                }
                                else
                                    STR1 = item.Values[0].Value;
                                str = str + "[" + (item.Colname ?? "").Replace("]", "]]") + "]='" + STR1.Replace("'", "''") + "' and ";
                            }

                        }
                    }
                    // The value of the criterion whose FieldID is "2758" is kept in ss for the
                    // fallback check below. Any such criterion with no values throws here.
                    if (item.FieldID == "2758")
                        ss = item.Values[0].Value;
                }
                // Removes the trailing "and " and leaves a single space. If no criterion added a
                // condition, str is empty and Substring throws ArgumentOutOfRangeException.
                str = str.Substring(0, str.Length - 4);
                strst = strst + str;
                DataTable dtTable = new DataTable();
                DataSet dset = new DataSet();
                // The finished statement runs on the server taken from the metadata. The second
                // argument is passed as an empty string.
                dtTable = UA.GetDataFromQuery(strst, "",servername);
                // The fallback applies only when the captured value equals "INSURANCE" in any case
                // and the first query returned no rows.
                if (ss.ToUpper() == "INSURANCE" && dtTable.Rows.Count == 0)
                {
                    // The whole condition text, values included, is upper-cased. VENDOR_CODE is
                    // then renamed to PARTYCODE, so a condition such as [vendor_code]='ab' becomes
                    // [PARTYCODE]='AB'.
                    str = str.ToUpper().Replace("VENDOR_CODE", "PARTYCODE");
                    // A fixed column list with aliases replaces the metadata-driven one. The
                    // rebuilt condition text is applied to the fixed BROKER table on the same
                    // server.
                    strst = "Select 'sup_id' as MainCol,"+ "'309' as Moduleid"+ ", clientcompanyname,Company,'' AS sup_airline,"
+ "sup_id,company AS sup_name, PartyCode AS "
+ " vendor_code,'Sample Agency' AS "
+ " Company,clientcompanyname,clientcompanyname,clientcompanyname,'' AS duedate From INSURANCE.dbo.BROKER WHERE ";
                    strst = strst + str;
                    dtTable = UA.GetDataFromQuery(strst, "",servername);
                }
                // The response carries exactly one table: the primary result, or the fallback
                // result when the fallback ran.
                dset.Tables.Add(dtTable);
                dynamicListResponse.Tables = dset;
            }
            // A separate UserAuthentication builds the card data. Because this runs outside the
            // user check, a mismatched caller still receives cards but no Tables.
            UserAuthentication UA1 = new UserAuthentication();
            DataSet DSNew = new DataSet();
            DSNew = UA1.SearchLeadv2_OtherData(myclass.ModuleID, myclass.Userid);
            dynamicListResponse.cardData = new List<CardData>();
            // Same card assembly as in SearchLeadV2. Every field row of table 1 is attached to
            // every card, and FieldID values must parse as integers.
            for (int i = 0; i < DSNew.Tables[0].Rows.Count; i++)
            {
                CardData cardData = new CardData();
                cardData.Colnum = DSNew.Tables[0].Rows[i]["Colnum"].ToString();
                cardData.FieldID = int.Parse(DSNew.Tables[0].Rows[i]["FieldID"].ToString());
                cardData.FieldName = DSNew.Tables[0].Rows[i]["FieldName"].ToString();
                cardData.Height = DSNew.Tables[0].Rows[i]["Height"].ToString();
                cardData.Rownum = DSNew.Tables[0].Rows[i]["Rownum"].ToString();
                cardData.Width = DSNew.Tables[0].Rows[i]["Width"].ToString();

                bool IsTab = false;
                bool IsBrowser = false;
                bool IsModalPopup = false;

                bool.TryParse(DSNew.Tables[0].Rows[i]["IsTab"].ToString(), out IsTab);
                bool.TryParse(DSNew.Tables[0].Rows[i]["IsBrowser"].ToString(), out IsBrowser);
                bool.TryParse(DSNew.Tables[0].Rows[i]["IsModalPopup"].ToString(), out IsModalPopup);

                cardData.IsBrowser = IsBrowser;
                cardData.IsTab = IsTab;
                cardData.IsModalPopup = IsModalPopup;

                cardData.cardFields = new List<CardFields>();
                for (int j = 0; j < DSNew.Tables[1].Rows.Count; j++)
                {
                    bool IsMainCol = false;
                    CardFields cardFields = new CardFields();
                    cardFields.Colname = DSNew.Tables[1].Rows[j]["colname"].ToString();
                    cardFields.FieldID = int.Parse(DSNew.Tables[1].Rows[j]["FieldID"].ToString());
                    cardFields.Height = DSNew.Tables[1].Rows[j]["Height"].ToString();
                    cardFields.Width = DSNew.Tables[1].Rows[j]["Width"].ToString();
                    // Card field positions come from CardRownum and CardColnum here, unlike the
                    // Rownum and Colnum columns that SearchLeadV2 reads.
                    cardFields.Rownum = DSNew.Tables[1].Rows[j]["CardRownum"].ToString();
                    cardFields.Colnum = DSNew.Tables[1].Rows[j]["CardColnum"].ToString();
                    cardFields.LinkURL = DSNew.Tables[1].Rows[j]["LinkURL"].ToString();

                    bool.TryParse(DSNew.Tables[1].Rows[j]["IsMainCol"].ToString(), out IsMainCol);

                    cardFields.IsMain = IsMainCol;
                    cardData.cardFields.Add(cardFields);
                }
                dynamicListResponse.cardData.Add(cardData);
            }
            HttpResponseMessage httpResponseMessage = Request.CreateResponse(HttpStatusCode.Created, dynamicListResponse);
            return httpResponseMessage;
        }
        /// <summary>
        /// Returns a DataSet with the search rows as table 0 and the module's card data as table 1.
        /// A mismatched user gets an empty DataSet with 201 Created.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SearchLead2")]
        public HttpResponseMessage SearchLead2(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            DataTable DT = new DataTable();
            DataSet DS = new DataSet();
            string resp = "Failure";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication UA = new UserAuthentication();
                DT = UA.SearchLead(myclass.RecordID, myclass.ModuleID, myclass.PeriodFrm, myclass.PeriodTo);
                DataTable DS2 = new DataTable();
                DS2.Reset();
                DS2 = UA.GetCardData(myclass.ModuleID);
                // The add order fixes the table positions the client sees: search results first,
                // card data second.
                DS.Tables.Add(DT);
                DS.Tables.Add(DS2);
            }
            return Request.CreateResponse(HttpStatusCode.Created, DS);
        }
        /// <summary>
        /// Returns the FAQ DataSet from DisplayFaq(0). It expects at least two tables and throws
        /// IndexOutOfRangeException if there are fewer.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DisplayFAQ")]
        public HttpResponseMessage DisplayFAQ(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            DataSet dt = new DataSet();
            string resp = "Failure";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication UA = new UserAuthentication();
                dt = UA.DisplayFaq(0);
                // Newtonsoft serializes a DataSet as an object keyed by table name, so these
                // renames set the JSON property names FaqTypes and FaqData.
                dt.Tables[0].TableName = "FaqTypes";
                dt.Tables[1].TableName = "FaqData";
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            // A mismatched user gets the plain string "Invalid User", still with 201 Created.
            return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        /// <summary>
        /// Finds the record number of a call that is currently transferred to the caller. It first
        /// resolves the caller's ViciUser value, then looks up the live call, then maps that call's
        /// vendor_lead_code to a Call_Data Record_ID.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/getNumber")]
        public HttpResponseMessage getNumber(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                autocllresp resp = new autocllresp();
                try
                {
                    List<DataRow> rows = null;

                    // Uses the ViciUser column from the first row of the caller's lead data. If no
                    // row exists, the exception is caught below and an empty resp is returned.
                    string extno = new UserAuthentication().getleaddata(myclass.Userid, "").Tables[0].Rows[0]["ViciUser"].ToString();
                    string user = myclass.Userid;

                    string sql = null;
                    string query = "";
                    // Joins the auto-call table to the list table on lead_id and keeps only rows
                    // whose status is xfer or CLOSER and whose list user is the resolved ViciUser
                    // value.
                    query = "SELECT AC.phone_number,AC.status,VL.User,VL.vendor_lead_code,VL.source_id FROM vicidial_auto_calls AC,vicidial_list VL where " +
                    "(AC.status='xfer' or AC.status='CLOSER') and AC.lead_id=VL.LEAD_ID and VL.User='" + SqlText(extno) + "'";


                    DataSet ds1 = new DataSet();
                    DataTable DT = new DataTable();
                    DT.Reset();
                    MySqlFunc srt = new MySqlFunc();
                    DT = srt.getnumber(query);
                    // Only the first matching call row is considered.
                    if (DT.Rows.Count > 0)
                    {
                        // The lookup runs only when vendor_lead_code is longer than 3 characters
                        // and source_id is empty. For example, "12345" with an empty source_id
                        // qualifies, but "123" does not.
                        if (DT.Rows[0]["vendor_lead_code"].ToString().Length > 3 && DT.Rows[0]["source_id"].ToString().Length == 0)
                        {
                            // The statement filters on the @recordid placeholder. The
                            // vendor_lead_code is passed alongside it to GetLeadnumber.
                            query = "select Record_ID,Caller_name,Caller_ID,Manager_ID,Cust_Name,Cust_Company,Phone1,Phone2,Phone3,Email,Provider,AgentID,License,Address,City,State,Pan_No,"
            + "CreationDate,Remind_Date,UpdateDate,Status,Comments,Process_By,Monitor,portaluserid,email2,remind_status,remind_time,AssignDate,Recnumber,LastUpdateDate,meetingdate,meeting_time,"
            + "Lead_Type,meeting_assign_to,agent_meeting_date,meet_remarks_by_caller,meeting_assign,Longitude,Latitude,filesentstatus,banktype,compaddress,currentaddress,salary,"
            + "filesentdate,incompletedocs,apptype,docsrequired,pincode,ccmail,CONVERT(varchar, remind_date, 23) as DateToStrin,whatsapp,"
            + "VehicleType,Manufacturer,Vehicle,Fuel,Variant,rto,"
            + "PrevEnddate,Vehicleno,NcbPer,RegnDate,IDV,ManufYear,PartyUserid,PartyName,PolicyNo,Product,assignlead,policyperiod,issuetype,policytype "
            + "from Call_Data where record_id=@recordid";
                            DataTable DT1 = new DataTable();
                            DT1.Reset();
                            UserAuthentication UA = new UserAuthentication();
                            DT1 = UA.GetLeadnumber(query, DT.Rows[0]["vendor_lead_code"].ToString());
                            if (DT1.Rows.Count > 0)
                            {
                                // Of the many columns selected, only Record_ID is copied into the
                                // response.
                                resp.RecordNo= DT1.Rows[0]["Record_ID"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // Any exception inside the try block is swallowed, so the caller receives the
                // autocllresp in whatever state it had reached, still with 201 Created.
                return Request.CreateResponse(HttpStatusCode.Created, resp);
            }
            return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        /// <summary>
        /// Runs ClientMapping and then ClientMapping1 with the same EmulateID and InputType, in
        /// that order. It returns "Done" once both return.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Mapclient")]
        public HttpResponseMessage Mapclient(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication UA = new UserAuthentication();
                UA.ClientMapping(myclass.EmulateID, myclass.InputType);
                UA.ClientMapping1(myclass.EmulateID, myclass.InputType);
                return Request.CreateResponse(HttpStatusCode.Created, "Done");
            }
            return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        /// <summary>
        /// Inflates a whole gzip buffer and decodes the bytes as UTF-8 text. It is the inverse of
        /// CompressData, and input that is not gzip data throws.
        /// </summary>
        public static string Decompress(byte[] compressedData)
        {
            using (MemoryStream compressedStream = new MemoryStream(compressedData))
            using (GZipStream gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (MemoryStream decompressedStream = new MemoryStream())
            {
                gzipStream.CopyTo(decompressedStream);
                return System.Text.Encoding.UTF8.GetString(decompressedStream.ToArray());
            }
        }

        /// <summary>
        /// Decrypts with AES using the key's UTF-8 bytes as the key and Aes.Create defaults, which
        /// are CBC mode and PKCS7 padding. The key must encode to 16, 24 or 32 bytes or setting Key
        /// throws. The IV matches EncryptData's, so output from one can be read by the other.
        /// </summary>
        public static byte[] DecryptData(byte[] encryptedData, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16]; // AES requires a 16-byte IV (Initialization Vector)

                using (MemoryStream ms = new MemoryStream(encryptedData))
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (MemoryStream decryptedStream = new MemoryStream())
                {
                    // Reading through the CryptoStream strips the padding. A wrong key or
                    // corrupted data usually fails here with a CryptographicException.
                    cs.CopyTo(decryptedStream);
                    return decryptedStream.ToArray();
                }
            }
        }
        /// <summary>
        /// Takes form fields username and password, each sent as base64 of AES-encrypted gzip text.
        /// It decodes both and passes them to the four-argument Login overload.
        /// </summary>
        [HttpPost]
        [Route("token1")]
        public HttpResponseMessage token1()
        {
            System.Collections.Specialized.NameValueCollection formData = System.Web.HttpContext.Current.Request.Form;
            string username = formData["username"];
            string password = formData["password"];
            string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
            try
            {
                string base64String = username;
                byte[] encryptedData = Convert.FromBase64String(base64String);

                byte[] decryptedData = DecryptData(encryptedData, PrivateKey);
                string decompressedData = Decompress(decryptedData);

                username = decompressedData;
                // Removes every double quote, so a JSON-quoted value such as "abc" becomes abc.
                username = username.Replace("\"", "");

                base64String = password;
                encryptedData = Convert.FromBase64String(base64String);

                decryptedData = DecryptData(encryptedData, PrivateKey);
                decompressedData = Decompress(decryptedData);

                password = decompressedData;
                password = password.Replace("\"", "");
            }
            catch (Exception e)
            {

            }
            LoginResponse response1 = new LoginResponse();
            response1 = Login(username, password,"0","");
            return Request.CreateResponse(HttpStatusCode.Created, response1);
        }
        /// <summary>
        /// Gzips the UTF-8 bytes of the text. leaveOpen is true so memoryStream stays readable
        /// after the gzip stream is disposed. Disposing the gzip stream writes the gzip trailer,
        /// which is why ToArray runs after the inner using block.
        /// </summary>
        static byte[] CompressData(string text)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(inputBytes, 0, inputBytes.Length);
                }

                return memoryStream.ToArray();
            }
        }
        /// <summary>
        /// Encrypts with the same key handling and IV as DecryptData. The inner using must end
        /// before ToArray so the CryptoStream flushes its final padded block. MemoryStream.ToArray
        /// still works after the stream is closed.
        /// </summary>
        static byte[] EncryptData(byte[] data, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16]; // AES requires a 16-byte IV (Initialization Vector)

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                    }

                    return ms.ToArray();
                }
            }
        }
        /// <summary>
        /// Takes one encrypted payload that decodes to LoginReq JSON and checks the credentials
        /// through the four-argument Login. It tracks failures per client address and returns the
        /// LoginResponse encrypted through the same pipeline in reverse.
        /// </summary>
        [HttpPost]
        [Route("Login")]
        public HttpResponseMessage Login(EncData enc)
        {
            EncData enc1 = new EncData();
            try
            {
                System.Web.HttpContext context = System.Web.HttpContext.Current;

                // Uses the X-Forwarded-For value when present and REMOTE_ADDR otherwise. The
                // header value is taken whole, so a list such as "a, b" counts as a single key for
                // failure tracking.
                string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                string ipAddress1 = context.Request.ServerVariables["REMOTE_ADDR"];

                if (ipAddress == null)
                {
                    ipAddress = context.Request.ServerVariables["REMOTE_ADDR"];
                }
                BruteForceDetector bruteService = new BruteForceDetector();
                // A blocked address is rejected before any decryption, with status 500 and a plain
                // message.
                if (bruteService.IsBlocked(ipAddress))
                {
                    enc1.Message = "Too many failed attempts. Try again later.";
                    return Request.CreateResponse(HttpStatusCode.InternalServerError, enc1);
                }

                string base64String = enc.EncryptedData;


                string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
                string input = base64String;
                byte[] encryptedData = Convert.FromBase64String(input);
                // Decrypt data
                byte[] decryptedData = DecryptData(encryptedData, PrivateKey);
                string decompressedData = Decompress(decryptedData);
                LoginReq loginReq = new LoginReq();
                // JSON that deserializes to null makes the next line throw. That exception ends in
                // the catch below, which returns 400 "Fail".
                loginReq = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginReq>(decompressedData);
                string username = loginReq.Userid;
                string password = loginReq.password;
                string DeviceType = loginReq.DeviceType;
                string DeviceToken = loginReq.DeviceToken;
                LoginResponse resp = new LoginResponse();
                resp = Login(username, password, "0",DeviceType);
                // The device token is stored only when ErrorCode is 0.
                if (resp.ErrorCode == 0)
                {
                    ChatDB chatDB = new ChatDB();
                    chatDB.UpdateDeviceToken(username, loginReq.DeviceToken);
                }

                // Only ErrorCode 1 counts as a failed attempt. Any other code, such as 0 or 2,
                // clears the address's counter.
                if (resp.ErrorCode == 1)
                    bruteService.RegisterFailedAttempt(ipAddress);
                else
                    bruteService.ResetAttempts(ipAddress);
                // Compress data
                byte[] compressedData = CompressData(Newtonsoft.Json.JsonConvert.SerializeObject(resp).ToString());

                // Encrypt data
                byte[] encryptedData1 = EncryptData(compressedData, PrivateKey);


                string enc11 = Convert.ToBase64String(encryptedData1);

                enc1.EncryptedData = enc11;
                enc1.Message = "Success";
                return Request.CreateResponse(HttpStatusCode.Created, enc1);
            }
            catch (Exception e) {
                enc1.Message = "Fail";
                return Request.CreateResponse(HttpStatusCode.BadRequest, enc1);
            }

        }
        
        /// <summary>
        /// Converts text to or from the encrypted wire format for one fixed Userid only, compared
        /// ignoring case. Other users, and ValueType values other than ENCRYPT or DECRYPT, receive
        /// an empty CommonResp.
        /// </summary>
        [HttpPost]
        [Route("enc_decp")]
        public HttpResponseMessage enc_decp(CommonCls common)
        {
            CommonResp resp = new CommonResp();
            if(common.Userid.ToUpper()== "demo@quavaro".ToUpper())
            {
                if(common.ValueType.ToUpper()=="ENCRYPT")
                {
                    string content = common.Value;
                    string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
                    // Encryption is compress, then encrypt, then base64, which matches the format
                    // that Login accepts.
                    byte[] compressedData = CompressData(content);
                    byte[] encryptedData = EncryptData(compressedData, PrivateKey);
                    string data1 = Convert.ToBase64String(encryptedData);
                    resp.Resp = data1;
                }
                else if (common.ValueType.ToUpper() == "DECRYPT")
                {

                    string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
                    string base64String = common.Value;
                    string input = base64String;
                    // Decryption reverses ENCRYPT: base64 decode, AES decrypt, gunzip.
                    byte[] encryptedData = Convert.FromBase64String(input);
                    // Decrypt data
                    byte[] decryptedData = DecryptData(encryptedData, PrivateKey);
                    string decompressedData = Decompress(decryptedData);
                    resp.Resp= decompressedData;
                }
                
                
            }
            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }
        /// <summary>
        /// Reads test.txt from a FILES folder under the HostingPath setting. The setting must end
        /// with a path separator because the two strings are joined directly. The compressed bytes
        /// go to updatebyte before encryption, and the encrypted form is returned as base64.
        /// </summary>
        [HttpPost]
        [Route("test")]
        public HttpResponseMessage test()
        {
            string data = File.ReadAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\test.txt");
            string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
            string content = "Dear User Your OTP Code : 123456 For The Online POS Training Regards Sample Agency";
            byte[] compressedData = CompressData(data);
            UserAuthentication UA = new UserAuthentication();
            UA.updatebyte(compressedData);
            byte[] encryptedData = EncryptData(compressedData, PrivateKey);
            var data1 = Convert.ToBase64String(encryptedData);
            return Request.CreateResponse(HttpStatusCode.Created, data1);
        }
        /// <summary>
        /// Reads base64 text from testenc.txt under the same folder, then decrypts and decompresses
        /// it. Saving the output of test into that file round-trips to the original text.
        /// </summary>
        [HttpGet]
        [Route("testdecrypt")]
        public HttpResponseMessage testdecrypt()
        {
            string data = File.ReadAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\testenc.txt");
            string PrivateKey = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
            byte[] encryptedData = Convert.FromBase64String(data);
            // Decrypt data
            byte[] decryptedData = DecryptData(encryptedData,PrivateKey);
            string decompressedData = Decompress(decryptedData);
            return Request.CreateResponse(HttpStatusCode.Created, decompressedData);
        }

    }
}
