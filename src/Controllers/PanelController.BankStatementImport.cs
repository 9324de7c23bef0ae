/*
 * Imports a base64-encoded Excel workbook posted to the panel API. For banking statements it
 * stores each non-zero pending row as banking records, and creates vouchers where a matching
 * record is approved. For digital-marketing uploads it builds one INSERT per row into a table
 * chosen from database metadata. UploadTransWithMapping saves the file, reads its first sheet
 * through OLE DB and renames columns with the caller's mapping; banking rows then go through
 * CreateVoucher, which numbers, writes and mirrors the voucher lines. Both endpoints proceed only
 * when the posted Userid matches the authenticated identity name, ignoring case.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Claims;
using System.IO;
using ClosedXML.Excel;
using System.Data.OleDb;
using System.Security.Cryptography;
using AdminPanelAPI.Models;
using System.Data.SqlClient;
using System.Diagnostics.Contracts;
using RestSharp;
using System.Net.Http.Formatting;
using System.Globalization;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        
      /// <summary>
      /// Answers 201 Created with either the mapped DataTable or the string "Invalid User", so
      /// callers must inspect the body rather than the status code. The banking branch and the
      /// mapping save both read dt.Rows[0], so a sheet with no data rows ends in an exception.
      /// </summary>
      [HttpPost]
        [Route("api/Login/UploadTransWithMapping")]
        public HttpResponseMessage UploadTransWithMapping(UploadTransMapping myclass)
        {
            var identityCards = (System.Security.Claims.ClaimsIdentity)User.Identity;
            var roles = identityCards.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // Both sides are upper-cased, so a Userid that differs only in case still passes; a
            // null Userid throws before the comparison.
            if (myclass.Userid.ToUpper() == identityCards.Name.ToString().ToUpper())
            {

                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                byte[] bytes = null;
                // Convert.FromBase64String throws FormatException on malformed input before
                // anything is written to disk.
                bytes = Convert.FromBase64String(myclass.Base64string);
                string filename = DateTime.Now.ToString();
                // The name is the server's default DateTime text with colons, dashes, slashes and
                // spaces removed, plus .xlsx. Its digits depend on the server culture, and two
                // uploads whose timestamps render identically write to the same file.
                filename = filename.Replace(":", "").Replace("-", "").Replace("/", "").Replace(" ", "") + ".xlsx";
                // HostingPath is concatenated as is, so it must end with a path separator for the
                // FILES folder to resolve.
                File.WriteAllBytes(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\FILES\" + filename, bytes);

                // HDR is set to Yes below, so the first sheet row supplies the column names that
                // the mapping step matches; IMEX=1 makes the ACE provider read mixed-type columns
                // as text.
                string conStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0 Xml;HDR={1};IMEX=1'";
                
                string upload_path = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\FILES\" + filename;
                conStr = String.Format(conStr, upload_path, "Yes");
                OleDbConnection connExcel = new OleDbConnection(conStr);
                OleDbCommand cmdExcel = new OleDbCommand();
                OleDbDataAdapter oda = new OleDbDataAdapter();
                cmdExcel.Connection = connExcel;
                connExcel.Open();
                DataTable dtExcelSchema = connExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                // Only the first entry that the provider returns from the schema table is read, so
                // only that one sheet is imported.
                string SheetName = dtExcelSchema.Rows[0]["TABLE_NAME"].ToString();
                connExcel.Close();
                connExcel.Open();
                cmdExcel.CommandText = "SELECT * From [" + SheetName + "]";
                oda.SelectCommand = cmdExcel;
                // Fill loads every sheet row into dt, with column names taken from the header row.
                oda.Fill(dt);
                connExcel.Close();
                // An InputType other than BANKING or DIGITALMARKETING skips both branches, and dt
                // is returned only with its header names.
                if (myclass.InputType.ToUpper() == "BANKING")
                {

                    UserAuthentication UA = new UserAuthentication();
                    // AppID and AldevexCode are added when missing so approved rows can be tagged
                    // below and the caller sees the matches in the returned table.
                    if (dt.Columns.Contains("AppID") == false)
                    {
                        dt.Columns.Add("AppID");
                    }
                    if (dt.Columns.Contains("AldevexCode") == false)
                    {
                        dt.Columns.Add("AldevexCode");
                    }
                   
                    // Each sheet column takes the OurColumn of the first mapping whose
                    // excelcolname matches case-insensitively, and unmapped columns keep their
                    // header. Later code reads AccountCode, Amount, TransDate, Msgnum, CRDR,
                    // Transid and DESCRIPTION, so the mapping must produce those names or the row
                    // indexers throw.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {

                        foreach (MappedColumns mc in myclass.MappedCols)
                        {
                            if (mc.excelcolname.ToUpper() == dt.Columns[i].ColumnName.ToUpper())
                            {
                                dt.Columns[i].ColumnName = mc.OurColumn;
                                break;
                            }
                        
                        }
                    }

                    UserAuthentication UA1 = new UserAuthentication();
                    DataTable dtyatra = new DataTable();
                    // Only the first row's AccountCode is looked up, so every row is treated as
                    // belonging to that account. Row 0 of the result supplies the Aldevex prefix
                    // and the AldevexCode used for all vouchers and records.
                    dtyatra = UA1.GetAldevexCode(dt.Rows[0]["AccountCode"].ToString(), myclass.InputType.ToUpper());

                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        DataSet dsapchk = new DataSet();
                        decimal amt = 0;
                        // TryParse leaves amt at 0 for blank or unparsable cells, and the amt != 0
                        // test then skips those rows.
                        decimal.TryParse(dt.Rows[j]["Amount"].ToString(), out amt);
                        object tdcell = dt.Rows[j]["TransDate"];
                        // Cells typed as dates are formatted day/month/year; text cells are taken
                        // as they are and must already use day/month/year order with slashes.
                        string dtin = tdcell is DateTime ? ((DateTime)tdcell).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : tdcell.ToString(); //10/04/2024
                        string[] spdtin = dtin.Split('/');
                        // The three slash parts are reversed, so dd/MM/yyyy becomes yyyy-MM-dd;
                        // text with fewer than two slashes throws IndexOutOfRangeException.
                        string dtinsp = spdtin[2].ToString() + "-" + spdtin[1].ToString() + "-" + spdtin[0].ToString(); //2024-04-10
                        dtin = dtinsp;
                        // This two-decimal text is used only for the record lookup, while later
                        // calls pass the raw cell text of Amount.
                        string amount = amt.ToString("0.00");

                        if (amt != 0)
                        {
                            string transdate = dtin;
                            string status = "";
                            string appnarr = "";
                            DataTable dtchk = new DataTable();
                            dtchk.Reset();
                            // Existing rows are looked up by message number, raw amount, account,
                            // CR/DR flag and transaction id.
                            dtchk = UA.CheckExistingTransaction(dt.Rows[j]["Msgnum"].ToString(), dt.Rows[j]["Amount"].ToString(), dt.Rows[j]["AccountCode"].ToString(), dt.Rows[j]["CRDR"].ToString(), dt.Rows[j]["Transid"].ToString());
                            // A row is processed when no earlier record exists or the existing one
                            // is still PENDING; any other status leaves status empty and the row
                            // is skipped.
                            if (dtchk.Rows.Count == 0)
                                status = "PENDING";
                            else 
                                if (dtchk.Rows[0]["Status"].ToString() == "PENDING")
                                    status = "PENDING";
                            if (status == "PENDING")
                            {
                                // Segments are scanned from the last one backwards, so the
                                // right-most segment holding one of the four markers wins,
                                // upper-cased with tabs and spaces removed. Example: "A/ap20 7/B"
                                // checks "B", then "ap20 7", and yields "AP207".
                                if (dt.Rows[j]["DESCRIPTION"].ToString().Contains("/"))
                                {
                                    string[] spdesc = dt.Rows[j]["DESCRIPTION"].ToString().Split('/');
                                    for (int cs = spdesc.Length-1; cs >=0 ; cs--)
                                    {
                                        if (spdesc[cs].ToString().ToUpper().Contains("AP20") || spdesc[cs].ToString().ToUpper().Contains("IR20") || spdesc[cs].ToString().ToUpper().Contains("PAY20") || spdesc[cs].ToString().ToUpper().Contains("DEP20"))
                                        {
                                            appnarr = spdesc[cs].ToString().ToUpper().Trim();
                                            appnarr = appnarr.Replace("\t", "");
                                            appnarr = appnarr.Replace(" ", "");
                                            break;
                                        }
                                    }
                                }
                                // transdate and dtin hold the same reformatted date here, so both
                                // date arguments are identical.
                                dsapchk = UA.CheckAPRecord(amount, transdate, dt.Rows[j]["DESCRIPTION"].ToString(), dtin, appnarr);
                                // apdspct is set to 1 when the lookup found a match. With several
                                // tables, table 1 decides if it has an App_id column and table 0
                                // decides otherwise; with one table, table 0 decides.
                                int apdspct = 0;
                                if (dsapchk.Tables.Count > 1)
                                {
                                    if (dsapchk.Tables[1].Columns.Contains("App_id"))
                                    {
                                        if (dsapchk.Tables[1].Rows.Count > 0)
                                            apdspct = 1;
                                    }
                                    else
                                    {
                                        if ((dsapchk.Tables[0].Rows.Count > 0))
                                            apdspct = 1;
                                    }
                                }
                                else if ((dsapchk.Tables[0].Rows.Count > 0))
                                    apdspct = 1;
                                if (apdspct == 1)
                                {
                                    string taxdate = "";
                                    string appid = "";
                                    int apprvstatus = 0;
                                    // With more than one table the matched row is read from the
                                    // last table, otherwise from table 0; its first row supplies
                                    // App_id, vccode and Subled.
                                    int striterate = 0;
                                    if (dsapchk.Tables.Count > 1)
                                        striterate = dsapchk.Tables.Count-1;
                                    taxdate = transdate;
                                    appid = dsapchk.Tables[striterate].Rows[0]["App_id"].ToString();

                                    // A credit with no marker in its description is approved on
                                    // the match alone; otherwise the marker must equal the matched
                                    // App_id after trimming. A debit without a marker is never
                                    // approved but is still recorded below, with an empty voucher
                                    // number.
                                    if ((appnarr.Length == 0) && (dt.Rows[j]["CRDR"].ToString().ToUpper() == "CR" || dt.Rows[j]["CRDR"].ToString().ToUpper() == "C"))                                    
                                        apprvstatus = 1;

                                    else if (appid.ToUpper().Trim() == appnarr.ToUpper().Trim())
                                        apprvstatus = 1;

                                    string insvoucheno = "";
                                    string vctp = "";
                                    string ledyatra = "";
                                    string subled = "";
                                    if (apprvstatus == 1)
                                    {
                                        // Only approved rows get AppID and AldevexCode filled in
                                        // the returned table.
                                        dt.Rows[j]["AppID"] = dsapchk.Tables[striterate].Rows[0]["App_id"].ToString();
                                        dt.Rows[j]["AldevexCode"] = dsapchk.Tables[striterate].Rows[0]["vccode"].ToString();
                                        ledyatra = dsapchk.Tables[striterate].Rows[0]["vccode"].ToString();
                                        subled = dsapchk.Tables[striterate].Rows[0]["Subled"].ToString();
                                        int getmonth = Convert.ToDateTime(taxdate).Month;
                                        string yatfrmt;
                                        // The year suffix follows a year that starts in April:
                                        // month 2 of year N gives the Aldevex value plus N-1, and
                                        // month 4 gives it plus N.
                                        if (Convert.ToDateTime(taxdate).Month < 4)                                        
                                            yatfrmt = dtyatra.Rows[0]["Aldevex"].ToString() + (Convert.ToDateTime(taxdate).AddYears(-1).Year).ToString();                                       
                                        else
                                            yatfrmt = dtyatra.Rows[0]["Aldevex"].ToString() + (Convert.ToDateTime(taxdate).Year).ToString();

                                        // For a debit (BPV) the matched Subled is the debit head
                                        // with vccode as its subledger, and the bank AldevexCode
                                        // is the credit head; a credit (BRV) swaps the sides. Any
                                        // other CRDR value leaves insvoucheno and vctp empty.
                                        // decimal.Parse sees the same text that TryParse already
                                        // accepted as non-zero.
                                        if (dt.Rows[j]["CRDR"].ToString().ToUpper() == "DR" || dt.Rows[j]["CRDR"].ToString().ToUpper() == "D")
                                        {
                                            vctp = "BPV";
                                            insvoucheno = CreateVoucher(yatfrmt, dt.Rows[j]["description"].ToString(), subled, dtyatra.Rows[0]["AldevexCode"].ToString(), Convert.ToDateTime(taxdate).ToString("yyyy-MM-dd"), decimal.Parse(dt.Rows[j]["Amount"].ToString()), ledyatra, "", "BPV", myclass.Userid, appid, dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["AccountCode"].ToString(), "D", "");

                                        }
                                        else if (dt.Rows[j]["CRDR"].ToString().ToUpper() == "CR" || dt.Rows[j]["CRDR"].ToString().ToUpper() == "C")
                                        {
                                            vctp = "BRV";
                                            insvoucheno = CreateVoucher(yatfrmt, dt.Rows[j]["description"].ToString(), dtyatra.Rows[0]["AldevexCode"].ToString(), subled, Convert.ToDateTime(taxdate).ToString("yyyy-MM-dd"), decimal.Parse(dt.Rows[j]["Amount"].ToString()), "", ledyatra, "BRV", myclass.Userid, appid, dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["AccountCode"].ToString(),"C", "");
                                        }
                                    }

                                    // Always true inside this branch, so both inserts run. A
                                    // matched but unapproved row carries its App_id with empty
                                    // voucher number, type and subledger.
                                    if(myclass.InputType.ToUpper()=="BANKING")
                                    {
                                        UA.InsertBankingData(dt.Rows[j]["Msgnum"].ToString(), dt.Rows[j]["Amount"].ToString(), transdate , dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["CRDR"].ToString(), insvoucheno, appid, subled, dtyatra.Rows[0]["AldevexCode"].ToString(), "EXCELUPLOAD",dt.Rows[j]["AccountCode"].ToString());
                                        UA.InsertBankingRecoData(dt.Rows[j]["AccountCode"].ToString(), transdate, dt.Rows[j]["CRDR"].ToString(), dt.Rows[j]["Amount"].ToString(), insvoucheno, vctp, myclass.Userid, dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["description"].ToString(), ledyatra,appid);

                                    }

                                }
                                else
                                    {
                                    // Rows with no matching record are still stored, with empty
                                    // voucher, App_id and subledger fields.
                                    if(myclass.InputType.ToUpper()=="BANKING")
                                    {
                                        UA.InsertBankingData(dt.Rows[j]["Msgnum"].ToString(), dt.Rows[j]["Amount"].ToString(), transdate,  dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["CRDR"].ToString(), "", "", "", dtyatra.Rows[0]["AldevexCode"].ToString(), "EXCELUPLOAD", dt.Rows[j]["AccountCode"].ToString());
                                        UA.InsertBankingRecoData(dt.Rows[j]["AccountCode"].ToString(), transdate, dt.Rows[j]["CRDR"].ToString(), dt.Rows[j]["Amount"].ToString(), "", "", myclass.Userid, dt.Rows[j]["Transid"].ToString(), dt.Rows[j]["description"].ToString(),"","");
                                    }
                                }
                            }
                        }
                    }
                   
                    DataTable dtmpp = new DataTable();
                    //check mapping for account code in db
                    dtmpp = UA.CheckExcelMappinginDB(dt.Rows[0]["AccountCode"].ToString(), myclass.InputType.ToUpper());
                    int mapcnt = 0;
                    // A cnt that fails to parse counts as 0.
                    int.TryParse(dtmpp.Rows[0]["cnt"].ToString(), out mapcnt);
                    if(mapcnt==0)
                    {
                        foreach(MappedColumns mc in myclass.MappedCols)
                        {
                            // When no mapping is stored for this account and Bankname is longer
                            // than one character, every posted mapping pair is saved under that
                            // bank.
                            if (dtmpp.Rows[0]["Bankname"].ToString().Length > 1)
                                UA.InsertExcelMapping(mc.OurColumn, mc.excelcolname, myclass.InputType, dtmpp.Rows[0]["Bankname"].ToString());

                        }
                    }
                }
                else if (myclass.InputType.ToUpper() == "DIGITALMARKETING")
                {
                    DataTable dtFinalTbl = new DataTable();
                    DataSet dsdb = new DataSet();
                    UserAuthentication UAMKT = new UserAuthentication();
                    dsdb = UAMKT.GetDbtabdetails_UploadExcel(myclass.InputType.ToUpper());
                    // Table 0 names the target database (Dbname), table (tabname) and key column
                    // (Colname); table 1 lists allowed column names under colname.
                    dtFinalTbl = dsdb.Tables[0];
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        foreach (MappedColumns mc in myclass.MappedCols)
                        {
                            if (mc.excelcolname.ToUpper() == dt.Columns[i].ColumnName.ToUpper())
                            {
                                dt.Columns[i].ColumnName = mc.OurColumn;
                                break;
                            }

                        }
                    }
                    if (dtFinalTbl.Rows.Count > 0)
                    {
                        if (dtFinalTbl.Rows[0]["Dbname"].ToString().Length > 0)
                        {
                            string fieldrec = dtFinalTbl.Rows[0]["Colname"].ToString();
                            
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                // A new RecordID is fetched for each row, and rows whose request
                                // returns no RecordID are not inserted.
                                DataSet dsgetuniqueid = new DataSet();
                                dsgetuniqueid = UAMKT.GenerateUniqueID(myclass.InputType.ToUpper());
                                if (dsgetuniqueid.Tables[0].Rows.Count > 0)
                                {
                                    string uniqueid = dsgetuniqueid.Tables[0].Rows[0]["RecordID"].ToString();
                                    string insquery = "";
                                    // The column list starts with the key column, followed by each
                                    // sheet column other than the key that appears in table 1, in
                                    // sheet order. Example: key RID with Name and City listed
                                    // gives Insert into [Db].dbo.[T](RID,Name,City)
                                    // Values('id','a','b').
                                    insquery = "Insert into [" + dtFinalTbl.Rows[0]["Dbname"].ToString() + "].dbo.[" + dtFinalTbl.Rows[0]["tabname"].ToString() +
                                        "](" + fieldrec + ",";
                                    for (int i = 0; i < dt.Columns.Count; i++)
                                    {
                                        if (dt.Columns[i].ColumnName.ToUpper() != fieldrec.ToUpper())
                                        {
                                            // dts1 only counts the table-1 rows whose colname
                                            // equals the column name exactly.
                                            DataTable dts1 = dsdb.Tables[1].Clone();
                                            foreach (DataRow rows in (dsdb.Tables[1]).Select("colname='" + EscapeSqlLiteral(dt.Columns[i].ColumnName) + "'"))
                                                dts1.ImportRow(rows);
                                            if (dts1.Rows.Count > 0)
                                                insquery += dt.Columns[i].ColumnName + ",";
                                        }
                                    }
                                    // Drops the trailing comma; if no column qualified, it removes
                                    // the comma after the key column instead.
                                    insquery = insquery.Substring(0, insquery.Length - 1);
                                    insquery += ") Values('" + uniqueid + "',";
                                    for (int i = 0; i < dt.Columns.Count; i++)
                                    {
                                        if (dt.Columns[i].ColumnName.ToUpper() != fieldrec.ToUpper())
                                        {
                                            DataTable dts1 = dsdb.Tables[1].Clone();
                                            foreach (DataRow rows in (dsdb.Tables[1]).Select("colname='" + EscapeSqlLiteral(dt.Columns[i].ColumnName) + "'"))
                                                dts1.ImportRow(rows);
                                            if (dts1.Rows.Count > 0)
                                                insquery += "'" + dt.Rows[j][dt.Columns[i].ColumnName].ToString().Replace("'","") + "',";
                                        }
                                    }
                                    insquery = insquery.Substring(0, insquery.Length - 1);
                                    insquery += ")";

                                    // UpdateBillseries receives the finished INSERT text, as it
                                    // receives the log and delete statements in the voucher
                                    // methods.
                                    UAMKT.UpdateBillseries(insquery);
                                }
                            }
                        }
                    }
                }
                // dt is returned with its renamed columns and, for banking, with AppID and
                // AldevexCode filled on approved rows.
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        
        /// <summary>
        /// Returns a voucher number without writing voucher lines. With no vcno it asks
        /// Getvoucherno for a candidate and repeats while Checkvoucher reports anything but 0 or
        /// -1. With a vcno it copies that voucher's lines into the log table and then deletes them
        /// from the ledger.
        /// </summary>
        public string createvouchergstinput(string ledgeryatra, string vcno, string vc_type)
        {
            UserAuthentication gg = new UserAuthentication();
            string strvoucher = "";
            int check = 0;
            if (vcno.Length == 0)
            {
                do
                {
                    strvoucher = gg.Getvoucherno(ledgeryatra, vc_type);
                    check = gg.Checkvoucher(ledgeryatra, vc_type, strvoucher);
                } while (check != 0 && check != -1);
            }
            else
            {
                strvoucher = vcno;
                //copy old and delete old 
                string insqry = "insert into CommonDB_For_UI.dbo.voucher_log(VC_TYPE,VC_CODE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_BLIV_NO,VC_BLIV_DT,VC_CHEQ_NO,VC_CHEQ_DT,VC_RECON,VC_DR_CR,VC_AMOUNT,VC_SYS_DAT,VC_SYS_TIM,VC_CTRLTOT,VC_PAY_TO,VC_SUB_LED,VC_SRNO,VC_USER,VC_UPD_DTE,VC_UPD_TIM,VC_BDSN,VC_CC,VC_BRN_ID,VC_CUR_COD,VC_ROE,VC_F_AMT,yatraname) select VC_TYPE,VC_CODE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_BLIV_NO,VC_BLIV_DT,VC_CHEQ_NO,VC_CHEQ_DT,VC_RECON,VC_DR_CR,VC_AMOUNT,VC_SYS_DAT,VC_SYS_TIM,VC_CTRLTOT,VC_PAY_TO,VC_SUB_LED,VC_SRNO,VC_USER,VC_UPD_DTE,VC_UPD_TIM,VC_BDSN,VC_CC,VC_BRN_ID,VC_CUR_COD,VC_ROE,VC_F_AMT,'" + EscapeSqlLiteral(ledgeryatra) + "' from " + ledgeryatra + ".dbo.voucher where vc_type='" + EscapeSqlLiteral(vc_type) + "' and vc_vouchno='" + EscapeSqlLiteral(strvoucher) + "'";
                gg.UpdateBillseries(insqry);
                string delqry = "delete from " + ledgeryatra + ".dbo.voucher where vc_type='" + EscapeSqlLiteral(vc_type) + "' and vc_vouchno='" + EscapeSqlLiteral(strvoucher) + "'";
                gg.UpdateBillseries(delqry);
            }
            return strvoucher;
        }
        public string CreateVoucher(string ledgeryatra , string Descrip, string vccode, string vccodeCR, string VoucherDate, decimal Amount, string vc_subled, string vc_subledCR, string vc_type, string userid, string appid, string transid, string accno, string vcdrcr, string vcno,decimal diff=0, string ShortCode="",DataTable dtvouch=null)
        {
            UserAuthentication con = new UserAuthentication();
            string strvoucher = "";
            int check = 0;
            // Same numbering and reuse steps as createvouchergstinput, run on this method's own
            // connection object.
            if (vcno.Length == 0)
            {
                do
                {
                    strvoucher = con.Getvoucherno(ledgeryatra, vc_type);
                    check = con.Checkvoucher(ledgeryatra, vc_type, strvoucher);
                } while (check != 0 && check != -1);
            }
            else
            {
                strvoucher = vcno;
                //copy old and delete old 
                string insqry = "insert into CommonDB_For_UI.dbo.voucher_log(VC_TYPE,VC_CODE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_BLIV_NO,VC_BLIV_DT,VC_CHEQ_NO,VC_CHEQ_DT,VC_RECON,VC_DR_CR,VC_AMOUNT,VC_SYS_DAT,VC_SYS_TIM,VC_CTRLTOT,VC_PAY_TO,VC_SUB_LED,VC_SRNO,VC_USER,VC_UPD_DTE,VC_UPD_TIM,VC_BDSN,VC_CC,VC_BRN_ID,VC_CUR_COD,VC_ROE,VC_F_AMT,yatraname) select VC_TYPE,VC_CODE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_BLIV_NO,VC_BLIV_DT,VC_CHEQ_NO,VC_CHEQ_DT,VC_RECON,VC_DR_CR,VC_AMOUNT,VC_SYS_DAT,VC_SYS_TIM,VC_CTRLTOT,VC_PAY_TO,VC_SUB_LED,VC_SRNO,VC_USER,VC_UPD_DTE,VC_UPD_TIM,VC_BDSN,VC_CC,VC_BRN_ID,VC_CUR_COD,VC_ROE,VC_F_AMT,'" + EscapeSqlLiteral(ledgeryatra) + "' from " + ledgeryatra + ".dbo.voucher where vc_type='" + EscapeSqlLiteral(vc_type) + "' and vc_vouchno='" + EscapeSqlLiteral(strvoucher) + "'";
                con.UpdateBillseries(insqry);
                string delqry = "delete from " + ledgeryatra+ ".dbo.voucher where vc_type='" + EscapeSqlLiteral(vc_type) + "' and vc_vouchno='" + EscapeSqlLiteral(strvoucher) + "'";
                con.UpdateBillseries(delqry);
            }

            // Lines are written only when check is 0, that is, for a fresh number that
            // Checkvoucher accepted or for a reused vcno. A -1 from Checkvoucher ends the loop and
            // skips every write, yet the number is still returned.
            if (check == 0)
            {

                // The App_id is stored as the invoice reference on every line.
                string vcinvno = appid;
                decimal amtinput = 0;
                if (diff != decimal.Zero)
                    amtinput = Amount - diff;
                else
                    amtinput = Amount;
                int ressub2 = 1;
                int ressub1 = con.InsertVoucher(ledgeryatra,vc_type, vccode, strvoucher, VoucherDate, Descrip, strvoucher, VoucherDate, "D", Amount, vc_subled, "001", vcinvno);
                if (dtvouch == null)

                    ressub2 = con.InsertVoucher(ledgeryatra,vc_type, vccodeCR, strvoucher, VoucherDate, Descrip, strvoucher, VoucherDate, "C", -amtinput, vc_subledCR, "002", vcinvno);
                else if (dtvouch.Rows.Count == 0)
                    ressub2 = con.InsertVoucher(ledgeryatra,vc_type, vccodeCR, strvoucher, VoucherDate, Descrip, strvoucher, VoucherDate, "C", -amtinput, vc_subledCR, "002", vcinvno);
                else
                {
                    for (int i=0;i<dtvouch.Rows.Count;i++)
                    {
                        decimal dfamt = 0;
                        decimal.TryParse(dtvouch.Rows[i]["DIFFAMOUNT"].ToString(), out dfamt);
                        // Each dtvouch row uses its VCBLIVNO as the bill reference and is numbered
                        // from 002 upward by row index.
                        ressub2 = con.InsertVoucher(ledgeryatra, vc_type, "162010", strvoucher, VoucherDate, Descrip, dtvouch.Rows[i]["VCBLIVNO"].ToString(), VoucherDate, "C", -dfamt, vc_subledCR, "00"+(2 + i).ToString(), vcinvno);
                    }
                }
                if (diff != decimal.Zero)
                {
                    string drcreh = "D";
                    // A positive diff is posted as a credit and a negative one as a debit, and the
                    // stored amount is the negated diff.
                    if (diff > decimal.Zero)
                    {
                        drcreh = "C";
                    }
                    diff = -diff;
                    int difsub3 = con.InsertVoucher(ledgeryatra, vc_type, ShortCode, strvoucher, VoucherDate, Descrip, strvoucher, VoucherDate, drcreh, diff, "", "003", vcinvno);
                }
                if (ressub1 == 0 && ressub2 == 0)
                {
                    ApproveApproval(strvoucher, vc_type, Amount.ToString(), vcinvno, VoucherDate, userid);

                    // payid joins type and number, for example BPV followed by the voucher number;
                    // the company text depends on whether the ledger name contains one fixed
                    // marker.
                    string payid = vc_type + strvoucher;
                    string compony = "";
                    if (ledgeryatra.Contains("PINKIAIRSERVICES"))
                        compony = "VELTAZA CAPITAL SERVICES PVT LTD";
                    else
                        compony = "Veltaza Tours(Regd.)";
                    // The mirror records use +Amount and -Amount, not the reduced credit amount,
                    // and the diff line uses the already negated diff under ShortCode with the
                    // caller's vcdrcr flag.
                    insertinb2bvoucher(payid, userid, vc_type, Amount.ToString(), VoucherDate, strvoucher, Descrip, appid, vc_subled, vccode, "D", compony, transid, "", "");
                    insertinb2bvoucher(payid, userid, vc_type, (-Amount).ToString(), VoucherDate, strvoucher, Descrip, appid, vc_subledCR, vccodeCR, "C", compony, transid, "", "");
                    if (diff != decimal.Zero)

                        insertinb2bvoucher(payid, userid, vc_type, (diff).ToString(), VoucherDate, strvoucher, Descrip, appid, vc_subledCR, ShortCode, vcdrcr, compony, transid, "", "");


                    UserAuthentication UA = new UserAuthentication();
                    // The reconcile record is marked DONE and holds the bank account, the caller's
                    // D/C flag, the full Amount and the current local time as yyyy-MM-dd HH:mm:ss.
                    UA.InsertB2BVoucherReconcile("", accno, "", VoucherDate, vcdrcr, Amount.ToString(), VoucherDate, Amount.ToString(), strvoucher, vc_type, VoucherDate, strvoucher, Amount.ToString(), vc_type, "", "", "", "", "DONE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), userid, transid, Descrip, "VELTAZA2024");
                }
            }
            return strvoucher;
        }
        /// <summary>
        /// Builds a remark from user, payment date, voucher number, type and amount, then forwards
        /// it under a category chosen by the first marker found in appid, checked in the order
        /// AP20, IR20, PAY20. Ids with none of these, such as DEP20 ones, trigger no call.
        /// </summary>
        protected void ApproveApproval(string vouchno, string type, string amount, string appid, string paymentdate, string userid)
        {


            UserAuthentication UA = new UserAuthentication();
            string remnew = "User : " + userid + ",Date: "+ paymentdate+ "  Payment Voucher : " + vouchno + " Type: " + type + " Added, Amount = " + amount;

            if (appid.ToUpper().Contains("AP20"))
                UA.CheckIDForApprove(vouchno, type, amount, appid, "APPROVAL", paymentdate, remnew, userid);
            else if (appid.ToUpper().Contains("IR20"))
                UA.CheckIDForApprove(vouchno, type, amount, appid, "AGTCOM", paymentdate, remnew, userid);
            else if (appid.ToUpper().Contains("PAY20"))
                UA.CheckIDForApprove(vouchno, type, amount, appid, "PAYID", paymentdate, remnew, userid);
        }
        /// <summary>
        /// Any exception from InsertB2BVoucher is discarded, so a failed mirror insert never stops
        /// CreateVoucher and is not reported to its caller.
        /// </summary>
        protected void insertinb2bvoucher(string payid, string Userid, string type, string amt, string date, string vouchno, string narration, string appid, string subledcode, string headcode, string vcdrcr, string company, string transid, string headname, string subledname)
        {
            try
            {
                UserAuthentication UA = new UserAuthentication();
                UA.InsertB2BVoucher(payid, Userid, type, amt, date, vouchno, narration, appid, subledcode, headcode, vcdrcr, company, transid, headname, subledname);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns GetDataForGstEinvoice's data for PeriodFrm to PeriodTo. Tables 0 and 1 are
        /// renamed INVOICES and CRNOTES, and these names become the keys in the JSON that the
        /// client receives. A name mismatch gets 201 with "Invalid User".
        /// </summary>
        [HttpPost]
        [Route("api/Login/Listgsteinvbills")]
        public HttpResponseMessage Listgsteinvbills(CommonCls myclass)
        {
            var identityCards = (System.Security.Claims.ClaimsIdentity)User.Identity;
            var roles = identityCards.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identityCards.Name.ToString().ToUpper())
            {

                    DataSet bills = new DataSet();
                    UserAuthentication UA = new UserAuthentication();
                    bills = UA.GetDataForGstEinvoice(myclass.PeriodFrm, myclass.PeriodTo);
                    
                    // A null result is returned as is; a non-null set must hold at least two
                    // tables or the renaming throws.
                    if(bills!=null)
                    {
                        bills.Tables[0].TableName = "INVOICES";
                        bills.Tables[1].TableName = "CRNOTES";
                       
                    }
                    return Request.CreateResponse(HttpStatusCode.Created, bills);
            
            }
            else return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }

    }

    }
