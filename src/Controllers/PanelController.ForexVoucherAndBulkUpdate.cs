/*
 * Turns a stored forex purchase bill into double-entry voucher rows and serves several panel
 * endpoints for dynamic fields, controls, fares and corporate staff. insert_voucher_FOREX reads
 * the bill's transaction lines and master row and the ledger mappings valid on the bill date. It
 * then deletes the bill's old voucher rows and writes one party debit, one vendor credit and up to
 * four charge or tax rows through insert_into_voucher. Voucher rows go to a per-year database
 * named by the base name plus the year in which the April-to-March period starts. Each endpoint
 * first requires the request's Userid to equal the signed-in identity name, ignoring case;
 * otherwise it answers "Invalid User", still with status 201.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Collections;
using Google.Apis.Auth;
using System.Net.Mail;
using MailKit.Net.Smtp;
using MimeKit;
using System.Data;
using System.Security.Claims;
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Approvals;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
      

        /// <summary>
        /// Rebuilds the voucher for bill serial blivno in database dbname. The Type argument is
        /// replaced by fm_voc_typ from the master row before it is used. Only the first three
        /// characters of userid are stored as the voucher user. Nothing is written when there are
        /// no transaction lines, when no ledger mapping is active for the bill date, or when the
        /// two rounded totals differ. In those cases the old voucher rows are also left in place.
        /// </summary>
        protected void insert_voucher_FOREX(string blivno, string dbname, string Type,string userid,string vengstnumber)
        {
            try
            {
                string qry = "";
                // All transaction lines for the serial; their FT_RS_EQUL values make up the fare
                // amount, and the first line supplies the currency text.
                qry = "select * from " + dbname + ".dbo.FLM_TRAN where " +
                     "FT_SERIAL='" + blivno + "'";
                DataTable dt_pass = new DataTable();
                UserAuthentication us_pr = new UserAuthentication();
                dt_pass = us_pr.GetBlivseries(qry);

                DataTable dt_pass2 = new DataTable();
                // The master row carries the voucher type, bill date, charge and tax amounts and
                // the sub-ledger codes. Only Rows[0] is read, so a serial with no master row
                // throws on the next line, and the catch passes the exception on.
                qry = "select * from " + dbname + ".dbo.FLM_MAST where " +
                    "FM_SERIAL='" + blivno + "'";
                dt_pass2 = us_pr.GetBlivseries(qry);
                Type = dt_pass2.Rows[0]["fm_voc_typ"].ToString();
                DateTime dtmas = new DateTime();
                // With no transaction lines the whole method does nothing: it neither deletes nor
                // inserts.
                if (dt_pass.Rows.Count > 0)
                {
                    string flrdt;
                    
                    dtmas = DateTime.Parse(dt_pass2.Rows[0]["fm_date"].ToString());

                    // The yyyy-MM-dd form is used three times: to pick the mapping window, as the
                    // voucher date, and later to choose the year database.
                    flrdt = dtmas.ToString("yyyy-MM-dd");

                    // Only active mappings ('Y') for this voucher type and database whose start
                    // and end dates bracket the bill date count. From these rows the PARTY,
                    // VENDOR, SCHG, GST, CESS and KKC codes are picked.
                    qry = "select * from PTS_B2B.DBO.LedgerMappingCodes " +
                        "where type='" + Type + "' and dbname='" + dbname + "' and status='Y' and '" + flrdt + "' between startdate and enddate";
                    DataTable dt_mape = new DataTable();
                    dt_mape.Reset();
                    dt_mape = us_pr.GetBlivseries(qry);

                    if (dt_mape.Rows.Count > 0)
                    {
                        double fareamt = 0;
                        double FOREXAMT = 0;
                        double schargeamt = 0;
                        double gstamt = 0;
                        double cessamt = 0;
                        double kkcamt = 0;
                        double totalamt = 0;
                        double bliv_amt = 0;
                        double totalamt2 = 0;

                        int i;
                        // Adds up FT_RS_EQUL over all lines; skipping zero values leaves the sum
                        // unchanged. Example: lines of 1000.50 and 250 give fareamt 1250.50. A
                        // value that is not numeric makes double.Parse throw.
                        for (i = 0; i < dt_pass.Rows.Count; i++)
                        {
                            if (double.Parse(dt_pass.Rows[i]["FT_RS_EQUL"].ToString()) != 00)
                            {

                                fareamt = fareamt + double.Parse(dt_pass.Rows[i]["FT_RS_EQUL"].ToString());
                            }
                        }
                        // TryParse leaves the amount at 0 when the column is empty or not numeric,
                        // so a missing charge just drops its voucher row.
                        double.TryParse(dt_pass2.Rows[0]["FM_SCG_AMT"].ToString(), out schargeamt);
                        double.TryParse(dt_pass2.Rows[0]["FM_STAX_AMT"].ToString(), out gstamt);
                        double.TryParse(dt_pass2.Rows[0]["FM_EDU_AMT"].ToString(), out cessamt);
                        double.TryParse(dt_pass2.Rows[0]["FM_KKC_AMT"].ToString(), out kkcamt);
                        // Gross total debited to the party. Example: fare 1250.50, service charge
                        // 100, GST 18, cess 0, KKC 0 gives 1368.50.
                        totalamt = fareamt + schargeamt + gstamt + cessamt + kkcamt;
                        FOREXAMT = fareamt;
                        totalamt2 = totalamt;

                        bliv_amt = FOREXAMT + schargeamt + gstamt + cessamt + kkcamt;

                        // Rounding both totals to two decimals keeps floating-point noise from
                        // blocking the voucher.
                        if (Math.Round(totalamt2,2) == Math.Round(bliv_amt,2))
                        {
                            string yrval="";

                            // Picks the year database: a bill in January to March belongs to the
                            // period that began the previous April. So a February bill of year Y
                            // uses suffix Y-1, and an April bill of year Y uses suffix Y.
                            dtmas = DateTime.Parse(flrdt);
                            if (dtmas.Month < 04)
                            {
                                
                                dtmas = DateTime.Parse(flrdt);
                                dtmas = dtmas.AddYears(-1);
                                i = dtmas.Year;
                                yrval = i.ToString();
                            }
                            else
                            {
                                dtmas = DateTime.Parse(flrdt);
                                i = dtmas.Year;
                                yrval = i.ToString();
                            }

                            string typ = Type;
                            // Deletes earlier rows for this voucher number and type before
                            // inserting. Because of this, running the method again replaces the
                            // voucher instead of duplicating it. This must come before the inserts
                            // below.
                            qry = "delete from " + dbname + yrval + ".dbo.voucher where vc_vouchno='" + blivno + "'" +
                                " AND VC_TYPE='" + typ + "'";

                            UserAuthentication objbilladd = new UserAuthentication();
                            objbilladd.UpdateBillseries(qry);

                            string partycode = "", particulars = "", vengstnumber1 = "";
                            // Serial number of each voucher row; it starts at 1 and goes up by one
                            // after every row written, so the optional charge rows stay numbered
                            // without gaps.
                            int vc_record = 1;
                            
                            // Takes the first PARTY mapping's code. If there is none, the row is
                            // written with an empty code.
                            for (i = 0; i < dt_mape.Rows.Count; i++)
                            {
                                if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "PARTY")
                                {
                                    partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                    break;
                                }
                            }
                           
                            // Descriptions are cut to 24 characters. For example, "USD Currency
                            // Purchase" has 21 characters and stays whole.
                            particulars = dt_pass.Rows[0]["ft_curency"].ToString()+" Currency Purchase";
                            if (particulars.Length > 24)
                            {
                                particulars = particulars.Substring(0, 24);
                            }

                            string date1 = flrdt;
                            // Substring(0, 3) throws if userid has fewer than three characters.
                            string UserID = userid.Substring(0, 3);
                            // Row 1 debits the party with the gross total, using the master's
                            // FM_CUR_COD as sub-ledger and the currency as pay-to.
                            insert_into_voucher(typ, partycode, date1, blivno, dt_pass2.Rows[0]["FM_CUR_COD"].ToString(), totalamt.ToString(), "D", vc_record.ToString(),
                                UserID, particulars, dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);

                            vc_record = vc_record + 1;


                            partycode = "";
                            for (i = 0; i < dt_mape.Rows.Count; i++)
                            {
                                if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "VENDOR")
                                {
                                    partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                    break;
                                }
                            }
                            // The vendor is credited only with the fare, stored as a negative
                            // amount. Example: 1250.50 becomes -1250.50, posted with FM_CB_CODE as
                            // sub-ledger.
                            FOREXAMT = FOREXAMT * -1;

                            particulars = dt_pass.Rows[0]["ft_curency"].ToString() + " Currency Purchase";
                            if (particulars.Length > 24)
                            {
                                particulars = particulars.Substring(0, 24);
                            }

                            insert_into_voucher(typ, partycode, date1, blivno, dt_pass2.Rows[0]["FM_CB_CODE"].ToString(), FOREXAMT.ToString(), "C", vc_record.ToString(),
                                UserID, particulars, dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);

                            vc_record = vc_record + 1;

                            // A service-charge row is written only when the amount is non-zero.
                            // Its code and side come from the first SCHG mapping. Side "C" makes
                            // the amount negative. With no SCHG mapping, the side is empty and the
                            // amount stays positive.
                            if (schargeamt != 0)
                            {
                                partycode = "";
                                string dr_crschg="";
                                for (i = 0; i < dt_mape.Rows.Count; i++)
                                {
                                    if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "SCHG")
                                    {
                                        partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                        dr_crschg = dt_mape.Rows[i]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }
                                if (dr_crschg.ToUpper() == "C")
                                    schargeamt = schargeamt * -1;

                                particulars = dt_pass.Rows[0]["ft_curency"].ToString() + " Schg Currency Purchase";
                                if (particulars.Length > 24)
                                {
                                    particulars = particulars.Substring(0, 24);
                                }

                                insert_into_voucher(typ, partycode, date1, blivno, "", schargeamt.ToString(), dr_crschg, vc_record.ToString(), UserID, particulars,
                                    dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);
                                vc_record = vc_record + 1;
                            }
                            // GST follows the same pattern using the GST mapping. When every
                            // charge mapping is "C", the rows net to zero. Example: 1368.50 -
                            // 1250.50 - 100 - 18 = 0.
                            if (gstamt != 0)
                            {
                                partycode = "";
                                string dr_crgst = "";
                                for (i = 0; i < dt_mape.Rows.Count; i++)
                                {
                                    if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "GST")
                                    {
                                        partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                        dr_crgst = dt_mape.Rows[i]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }
                                if (dr_crgst.ToUpper() == "C")
                                    gstamt = gstamt * -1;

                                particulars = dt_pass.Rows[0]["ft_curency"].ToString() + " Schg Currency Purchase";
                                if (particulars.Length > 24)
                                {
                                    particulars = particulars.Substring(0, 24);
                                }

                                insert_into_voucher(typ, partycode, date1, blivno, "", gstamt.ToString(), dr_crgst, vc_record.ToString(), UserID, particulars,
                                    dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);
                                vc_record = vc_record + 1;
                            }

                            // Cess row, taken from the CESS mapping with the same sign rule; it is
                            // skipped when the amount is zero.
                            if (cessamt != 0)
                            {
                                partycode = "";
                                string dr_crcess= "";
                                for (i = 0; i < dt_mape.Rows.Count; i++)
                                {
                                    if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "CESS")
                                    {
                                        partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                        dr_crcess = dt_mape.Rows[i]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }
                                if (dr_crcess.ToUpper() == "C")
                                    cessamt = cessamt * -1;

                                particulars = dt_pass.Rows[0]["ft_curency"].ToString() + " Schg Currency Purchase";
                                if (particulars.Length > 24)
                                {
                                    particulars = particulars.Substring(0, 24);
                                }

                                insert_into_voucher(typ, partycode, date1, blivno, "", cessamt.ToString(), dr_crcess, vc_record.ToString(), UserID, particulars,
                                    dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);
                                vc_record = vc_record + 1;
                            }

                            // KKC row, taken from the KKC mapping with the same sign rule; it is
                            // skipped when the amount is zero.
                            if (kkcamt != 0)
                            {
                                partycode = "";
                                string dr_crkkc = "";
                                for (i = 0; i < dt_mape.Rows.Count; i++)
                                {
                                    if (dt_mape.Rows[i]["TransactionCode"].ToString().ToUpper() == "KKC")
                                    {
                                        partycode = dt_mape.Rows[i]["vc_code"].ToString();
                                        dr_crkkc = dt_mape.Rows[i]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }
                                if (dr_crkkc.ToUpper() == "C")
                                    kkcamt = kkcamt * -1;

                                particulars = dt_pass.Rows[0]["ft_curency"].ToString() + " Schg Currency Purchase";
                                if (particulars.Length > 24)
                                {
                                    particulars = particulars.Substring(0, 24);
                                }

                                insert_into_voucher(typ, partycode, date1, blivno, "", kkcamt.ToString(), dr_crkkc, vc_record.ToString(), UserID,
                                    particulars, dt_pass.Rows[0]["ft_curency"].ToString(), "", dbname);
                                vc_record = vc_record + 1;
                            }

                        }

                        
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw passes the exception on with its original stack trace; nothing is
                // caught and handled here.
                throw;
            }
        }

        /// <summary>
        /// Inserts one voucher row into the year database worked out from vcdate. The voucher
        /// number doubles as vc_bliv_no and vcdate doubles as vc_bliv_dt. vc_roe and vc_f_amt are
        /// set to '0', and vc_upd_dte is the server's current time. This variant trims the
        /// description but does not limit its length or the user code.
        /// </summary>
        protected void insert_into_voucher_air(string vctype, string vccode, string vcdate, string vcvouchno, string vcsubled, string vcamount,
             string vcdrcr, string vcsrno, string vcsup, string vcdescrip, string vcpayto, string tk_tkt_no,string dbname)
        {
            try
            {
                string qryma = "";
                string dbnameArr = "";
                DateTime thedate = DateTime.Parse(vcdate);
                // Same year rule as the forex voucher: months before April map to the previous
                // year's database.
                if (thedate.Month < 04)
                {

                    thedate = DateTime.Parse(vcdate);
                    thedate = thedate.AddYears(-1);
                    dbnameArr = thedate.Year.ToString();
                }
                else
                {
                    thedate = DateTime.Parse(vcdate);
                    dbnameArr = thedate.Year.ToString();
                }

                // Longer ticket numbers keep only their first 10 characters for vc_cheq_no.
                if (tk_tkt_no.Length >10) tk_tkt_no = tk_tkt_no.Substring(0, 10);

                // The column list and the value list must stay in the same order. vcvouchno and
                // vcdate each appear twice, filling both the voucher and bill columns.
                qryma = "insert into " + dbname + dbnameArr + ".dbo.voucher(vc_type,vc_code,vc_vouchdt,vc_vouchno,vc_bliv_no,vc_bliv_dt,vc_descrip,vc_sub_led,vc_amount,vc_dr_cr,vc_srno,vc_pay_to,vc_user,vc_upd_dte,vc_roe,vc_f_amt,vc_cheq_no) " +
                "values('" + vctype + "','" + vccode + "','" + vcdate + "','" + vcvouchno + "','" + vcvouchno + "','" + vcdate + "','" + vcdescrip.Trim() + "','" + vcsubled
                + "','" + vcamount + "','" + vcdrcr + "','" + vcsrno + "','" + vcpayto + "','" + vcsup + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," + "'0','0','" + tk_tkt_no + "')";

                UserAuthentication objbilladd = new UserAuthentication();
                objbilladd.UpdateBillseries(qryma);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts one voucher row, used for every forex voucher row. Before building the insert it
        /// cuts the user code to 3 characters and the description to 50. The year database is
        /// chosen by the same April rule as insert_into_voucher_air.
        /// </summary>
        protected void insert_into_voucher(string vctype, string vccode, string vcdate, string vcvouchno, string vcsubled, string vcamount,
           string vcdrcr, string vcsrno, string vcsup, string vcdescrip, string vcpayto, string ticketno, string Dbname)
        {
            try
            {
                string qryma = "";
                string dbnameArr = "";
                if (vcsup.Length > 3) vcsup = vcsup.Substring(0, 3);
                if (vcdescrip.Length > 50) vcdescrip = vcdescrip.Substring(0, 50);
                // Only a 13-character ticket number is reshaped: it keeps the 10 characters after
                // the first two and drops the last one. Tickets of any other length, including the
                // empty string passed by the forex voucher, are stored unchanged.
                if(ticketno.Length == 13)
                {
                    ticketno = ticketno.Substring(2, 10);
                }

                // vcdate must be text that DateTime.Parse accepts; the forex voucher passes
                // yyyy-MM-dd.
                DateTime thedate = DateTime.Parse(vcdate);
                if (thedate.Month < 04)
                {

                    thedate = DateTime.Parse(vcdate);
                    thedate = thedate.AddYears(-1);
                    dbnameArr = thedate.Year.ToString();
                }
                else
                {
                    thedate = DateTime.Parse(vcdate);
                    dbnameArr = thedate.Year.ToString();
                }
                // Apart from the length limits above, the values are the same ones
                // insert_into_voucher_air writes, with the ticket number in VC_CHEQ_NO.
                qryma = "insert into " + Dbname + dbnameArr + ".dbo.voucher(vc_type,vc_code,vc_vouchdt,vc_vouchno,vc_bliv_no,vc_bliv_dt,vc_descrip,vc_sub_led,vc_amount,vc_dr_cr,vc_srno,vc_pay_to,vc_user,vc_upd_dte,vc_roe,vc_f_amt,VC_CHEQ_NO) " +
                "values('" + vctype + "','" + vccode + "','" + vcdate + "','" + vcvouchno + "','" + vcvouchno + "','" + vcdate + "','" + vcdescrip + "','" + vcsubled
                + "','" + vcamount + "','" + vcdrcr + "','" + vcsrno + "','" + vcpayto + "','" + vcsup + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," + "'0','0','" + ticketno + "')";

                UserAuthentication objbilladd = new UserAuthentication();
                objbilladd.UpdateBillseries(qryma);
            }
            catch (Exception)
            {
                throw;
            }
        }



        #region Config
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; null
        /// becomes an empty string. Example: it's becomes it''s.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Leaves a name alone when it is longer than two characters, starts with '[' and its first
        /// ']' is the last character. Any other name is wrapped in brackets with each ']' doubled.
        /// Examples: "Amount" becomes "[Amount]", "a]b" becomes "[a]]b]", and "[Amount]" is
        /// returned as is. A null name throws.
        /// </summary>
        private static string SqlColumn(string name)
        {
            if (name.Length > 2 && name[0] == '[' && name.IndexOf(']') == name.Length - 1)
                return name;
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Inserts or updates many rows of the table linked to a module. Each record becomes its
        /// own statement, run on the module's server. The response carries the status of the last
        /// statement run, or "Failure" when nothing ran.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateDynamicFieldBulk")]
        public HttpResponseMessage UpdateDynamicFieldBulk(UpdateDynamicFieldBulkReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                  .Where(c => c.Type == ClaimTypes.Role)
                  .Select(c => c.Value);

            DataTable dtMain = new DataTable();
            string Status = "Failure"; 
            // Only the signed-in user may act under their own Userid; the comparison ignores case.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objUser = new UserAuthentication();
                // The first metadata row names the database, table, server and auto-increment
                // column. With no rows nothing is run and the status stays "Failure".
                dtMain = objUser.GetFieldsNewStatusNew(myclass.ModuleID.ToString());

                if (dtMain.Rows.Count > 0)
                {
                    string Dbname, TableName, ServerName, AutoCol;
                    Dbname = dtMain.Rows[0]["Dbname"].ToString();
                    TableName = dtMain.Rows[0]["TabName"].ToString();
                    ServerName = dtMain.Rows[0]["ServerName"].ToString();
                 
                    AutoCol = dtMain.Rows[0]["AutoCol"].ToString();
                    string qry = "";
                    // Any operation other than INSERT or UPDATE (case ignored) runs nothing and
                    // returns "Failure".
                    if(myclass.Operation.ToUpper()=="INSERT")
                    {
                        foreach (RecordsWise record in myclass.recordsbulk)

                        {
                           
                                // The column list leaves out the auto-increment column, compared
                                // without case, so the database fills it in.
                                qry = "insert into " + Dbname + ".dbo." + TableName + "(";
                                
                                foreach (FieldsDataNew key in record.fieldsDatanew)
                                {
                                    if (key.Colname.ToUpper() != AutoCol.ToUpper())
                                        qry = qry + SqlColumn(key.Colname) + ",";
                                }
                                // Drops the trailing comma left by the loop.
                                qry = qry.Substring(0, qry.Length - 1);
                                qry = qry + ") values(";
                            // Values are built with the same filter and in the same order as the
                            // columns, so each value lines up with its column.
                            foreach (FieldsDataNew key in record.fieldsDatanew)
                            {
                                if (key.Colname.ToUpper() != AutoCol.ToUpper())
                                {
                                    // The key field ignores the supplied value and takes the
                                    // current maximum plus one. An empty table gives 1; a maximum
                                    // of 41 gives 42. Each record's insert runs before the next
                                    // record reads the maximum, so records in one request get
                                    // rising keys.
                                    if (key.IsMain)
                                    {
                                        string selqry;
                                        selqry = "Select max(" + SqlColumn(key.Colname) + ") as colval from " + Dbname + ".dbo." + TableName + "";
                                        DataTable dt_id = new DataTable();
                                        dt_id = objUser.GetLastValue(selqry);
                                        int modid = (dt_id.Rows[0]["colval"] == DBNull.Value ? 0 : int.Parse(dt_id.Rows[0]["colval"].ToString())) + 1;

                                        qry = qry + "'" + modid + "',";
                                    }
                                    else if (key.Colname.ToUpper() == "CREATEDON" || key.Colname.ToUpper() == "UPDATEON")
                                    {
                                        qry = qry + "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',";
                                    }
                                    else if (key.Colname.ToUpper() == "CREATEDBY" || key.Colname.ToUpper() == "UPDATEBY")
                                    {
                                        qry = qry + "'" + SqlText(myclass.Userid) + "',";
                                    }
                                      else
                                        qry = qry + "'" + SqlText(key.FieldValue) + "',";
                                }
                            }
                            qry = qry.Substring(0, qry.Length - 1);
                            qry = qry + ")";


                            // Status is replaced after every record, so only the last record's
                            // result reaches the response.
                            Status = objUser.DynamicQuery(qry,ServerName);
                        }
                    }
                    else if(myclass.Operation.ToUpper()=="UPDATE") {
                        foreach (RecordsWise record in myclass.recordsbulk)

                        {
                           
                                // The key field becomes the WHERE condition instead of being set.
                                // If several fields are marked IsMain, the last one wins. The
                                // audit columns get the same treatment as in the insert branch.
                                qry = "Update " + Dbname + ".dbo." + TableName + " set ";
                                
                                string condition = "" ;
                                foreach (FieldsDataNew key in record.fieldsDatanew)
                                {
                                if(key.IsMain)
                                {
                                    condition = SqlColumn(key.Colname) + "='" + SqlText(key.FieldValue) + "'";
                                }
                                else if (key.Colname.ToUpper() == "CREATEDON" || key.Colname.ToUpper() == "UPDATEON")
                                {
                                    qry = qry + SqlColumn(key.Colname) + "='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',";
                                }
                                else if (key.Colname.ToUpper() == "CREATEDBY" || key.Colname.ToUpper() == "UPDATEBY")
                                {
                                    qry = qry + SqlColumn(key.Colname) + "='" + SqlText(myclass.Userid) + "',";
                                }
                                else
                                    qry = qry + SqlColumn(key.Colname) + "='" + SqlText(key.FieldValue) + "',";
                            }
                            // Drops the trailing comma before the WHERE clause is added.
                            qry = qry.Substring(0, qry.Length - 1);
                            qry = qry + " where " + condition ;

                            Status = objUser.DynamicQuery(qry, ServerName);
                        }
                    }
                }

                // Success and failure both answer 201; the caller has to read the status text.
                return Request.CreateResponse(HttpStatusCode.Created, Status);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }

        /// <summary>
        /// Returns the control definitions for a product as a DataSet. The first table is renamed
        /// "Controls" so it serializes under that key; the set must hold at least one table.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetWebControls")]
        public HttpResponseMessage GetWebControls(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                    .Where(c => c.Type == ClaimTypes.Role)
                    .Select(c => c.Value);

            DataSet dtMain = new DataSet();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objUser = new UserAuthentication();
                dtMain = objUser.GetControlsVal(myclass.Product);
                dtMain.Tables[0].TableName = "Controls";           
                return Request.CreateResponse(HttpStatusCode.Created, dtMain);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }


        /// <summary>
        /// Saves layout and formula settings for each field of a module. The target table depends
        /// on whether the module has tabs and whether the field is in one. The response holds the
        /// status of the last field saved.
        /// </summary>
        [HttpPost]
        [Route("api/Login/UpdateDynamicFieldsModuleWise")]
        public HttpResponseMessage UpdateDynamicFieldsModuleWise(UpdateFieldStructure_NEW myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                    .Where(c => c.Type == ClaimTypes.Role)
                    .Select(c => c.Value);

            DataSet dtMain = new DataSet();
            ApprovalRecordsResp myResp = new ApprovalRecordsResp();
            string Status = "Success";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objUser = new UserAuthentication();

                //Check If Module has any Tab 

                string moduleid = myclass.Fields[0].ModuleID.ToString();
                // Set to 1 when CheckTabField returns any row for the module of the first field,
                // so the whole request is treated as tabbed. An empty Fields list throws before
                // this point.
                int Tabexist = 0;
                DataTable dt_tab = new DataTable();
                dt_tab = objUser.CheckTabField(moduleid);
                if (dt_tab.Rows.Count > 0)
                    Tabexist = 1;

                foreach (FieldData key in myclass.Fields)
                {
                    string formula = "";
                    bool IsFormulaApply = false;
                    // Formula labels are joined with '#'. For example, labels A and B give "A#B".
                    // IsFormulaApply becomes true whenever Formula is not null, even when the list
                    // is empty.
                    if (key.Formula!=null)
                    {
                        foreach (Formulas fr in key.Formula)
                            formula = formula + fr.label + "#";
                        if (formula.Length > 0)
                            formula = formula.Substring(0, formula.Length - 1);
                        IsFormulaApply = true;
                    }

                    

                    string Query = "";
                    // The table is chosen per field. For tabbed modules, a field with no row from
                    // CheckFieldinTab goes to TabViewFieldsSideDrawer and one with a row goes to
                    // TabViewFields. Modules without tabs use ModuleFieldID_New.
                    if (Tabexist == 1)
                    {
                        DataTable dt =new DataTable();
                        dt = objUser.CheckFieldinTab(key.FieldID.ToString(), key.ModuleID.ToString());
                        if(dt.Rows.Count==0)
                        {
                            Query = "Update TabViewFieldsSideDrawer set FieldName=@FieldName,FieldType=@FieldType,ServerName=@ServerName,Dbname=@Dbname,Tabname=@Tabname,Colname=@Colname,IsActive=@isActive,Seqno=@Seqno,IsMainCol=@IsMainCol,Width=@Width,IsMandatory=@IsMandatory,ValueType=@ValueType,LeftPos=@LeftPos,TopPos=@TopPos,Height=@Height,IsDependent=@IsDependent,ParentID=@ParentID,DefaultVisibility=@Defaultvisible,Formula=@Formula,IsFormulaApply=@IsFormulaApply,ReadServername=@ReadServerName,ReadTabname=@ReadTabName,ReadDbname=@ReadDbname,ReadColname=@ReadColname,IsFieldNamePrint=@IsFieldNamePrint,IsWatermarkPrint=@IsWatermarkPrint,WatermarkText=@WatermarkText where Fieldid=@FieldId and ModuleID=@ModuleID";
                        }
                        else
                        {
                            Query = "Update TabViewFields set FieldName=@FieldName,FieldType=@FieldType,ServerName=@ServerName,Dbname=@Dbname,Tabname=@Tabname,Colname=@Colname,IsActive=@isActive,Seqno=@Seqno,IsMainCol=@IsMainCol,Width=@Width,IsMandatory=@IsMandatory,ValueType=@ValueType,LeftPos=@LeftPos,TopPos=@TopPos,Height=@Height,IsDependent=@IsDependent,ParentID=@ParentID,DefaultVisibility=@Defaultvisible,Formula=@Formula,IsFormulaApply=@IsFormulaApply,ReadServername=@ReadServerName,ReadTabname=@ReadTabName,ReadDbname=@ReadDbname,ReadColname=@ReadColname,IsFieldNamePrint=@IsFieldNamePrint,IsWatermarkPrint=@IsWatermarkPrint,WatermarkText=@WatermarkText where Fieldid=@FieldId and ModuleID=@ModuleID";
                        }
                        // The statement uses named parameters, and the field's values are passed
                        // as separate arguments in the same call. Status is overwritten for each
                        // field.
                        Status = objUser.UpdateDynamicFieldsModuleWise(key.FieldID.ToString(), key.ModuleID.ToString(), key.ModuleName, key.FieldName,
                              key.FieldType, key.ServerName, key.Dbname, key.TabName, key.Colname, key.IsActive, key.Seqno.ToString(), key.IsMainCol,
                              key.Width, key.IsMandatory, key.ValueType, key.LeftPos.ToString(), key.TopPos.ToString(), Query, key.Height, key.IsDependent,
                              key.ParentID, key.DefaultVisible, formula, IsFormulaApply,key.ReadServername,key.ReadDbname,key.ReadTablename,key.Readcolname,key.IsWatermarkPrint,key.IsFieldNamePrint,key.WatermarkText);
                    }
                    else
                    {
                        Query = "Update ModuleFieldID_New set FieldName=@FieldName,FieldType=@FieldType,ServerName=@ServerName,Dbname=@Dbname,Tabname=@Tabname,Colname=@Colname,IsActive=@isActive,Seqno=@Seqno,IsMainCol=@IsMainCol,Width=@Width,IsMandatory=@IsMandatory,ValueType=@ValueType,LeftPos=@LeftPos,TopPos=@TopPos,Height=@Height,IsDependent=@IsDependent,ParentID=@ParentID,DefaultVisibility=@Defaultvisible,Formula=@Formula,IsFormulaApply=@IsFormulaApply,ReadServername=@ReadServerName,ReadTabname=@ReadTabName,ReadDbname=@ReadDbname,ReadColname=@ReadColname,IsFieldNamePrint=@IsFieldNamePrint,IsWatermarkPrint=@IsWatermarkPrint,WatermarkText=@WatermarkText where Fieldid=@FieldId and ModuleID=@ModuleID";
                        Status = objUser.UpdateDynamicFieldsModuleWise(key.FieldID.ToString(), key.ModuleID.ToString(), key.ModuleName, key.FieldName,
                              key.FieldType, key.ServerName, key.Dbname, key.TabName, key.Colname, key.IsActive, key.Seqno.ToString(), key.IsMainCol,
                              key.Width, key.IsMandatory, key.ValueType, key.LeftPos.ToString(), key.TopPos.ToString(), Query, key.Height, key.IsDependent,
                              key.ParentID, key.DefaultVisible, formula, IsFormulaApply, key.ReadServername, key.ReadDbname, key.ReadTablename, key.Readcolname, key.IsWatermarkPrint, key.IsFieldNamePrint, key.WatermarkText);
                    }                   
                }
                return Request.CreateResponse(HttpStatusCode.Created, Status);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }


        /// <summary>
        /// Passes the enquiry number, value, user, AddIn, CalcType and air code to
        /// UpdateDynamicFaredb. Once the user check passes, the reply is always "Success" unless
        /// the call throws, because its result is not read.
        /// </summary>
        [HttpPost]
        [Route("api/Login/UpdateDynamicFare")]
        public HttpResponseMessage UpdateDynamicFare(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                    .Where(c => c.Type == ClaimTypes.Role)
                    .Select(c => c.Value);

            DataSet dtMain = new DataSet();
            ApprovalRecordsResp myResp = new ApprovalRecordsResp();
            string Status = "Success";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objUser = new UserAuthentication();
               
                    objUser.UpdateDynamicFaredb(myclass.Enquiryno,myclass.Value,myclass.Userid,myclass.AddIn,myclass.CalcType,myclass.AirCode);
                   return Request.CreateResponse(HttpStatusCode.Created, Status);

            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }
        #endregion

        #region Corporate Login

        /// <summary>
        /// Returns corporate staff data for a record. A non-empty EmulateID replaces the caller's
        /// own Userid for the lookup, so a caller can view another user's data. The identity check
        /// still uses Userid.
        /// </summary>
        [HttpPost]
        [Route("api/Login/GetCorporateStaff")]
        public HttpResponseMessage GetCorporateStaff(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                    .Where(c => c.Type == ClaimTypes.Role)
                    .Select(c => c.Value);

            DataSet dtMain = new DataSet();
            CommonResp myResp = new CommonResp();
            string Status = "Success";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objUser = new UserAuthentication();
                string UserID = "";
                if (myclass.EmulateID == null || myclass.EmulateID == "")
                    UserID = myclass.Userid;
                else
                    UserID = myclass.EmulateID;
                dtMain = objUser.GetCorpStaff(UserID, myclass.RecordID);

                return Request.CreateResponse(HttpStatusCode.Created, dtMain);

            }
            else
            {
                // Unlike the other endpoints, a mismatched user gets a CommonResp with ErrorCode 1
                // instead of a bare string.
                myResp.ErrorCode = 1;
                myResp.ErrorMessage = "Invalid User";
                myResp.Resp = "";
                return Request.CreateResponse(HttpStatusCode.Created, myResp);
            }
        }
        #endregion


    }
}
