/*
 * Hands out bill and voucher numbers from counters kept per financial year in an hpparam table, in
 * a database named by the given name plus the year the April-to-March period starts. Getblivno
 * reuses an 8-character number already stored on an AIR ticket. Otherwise it picks a series code
 * from the type, then loops: it raises the counter, builds a candidate from the row's prefix
 * columns and a zero-padded count, and stops once no existing document carries that candidate.
 * Getvouchno does the same with the FA series and its own padding. All SQL is built as text, with
 * the last two helpers quoting names and values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Net.Mail;
using AdminPanelAPI.Models;
using System.Data.SqlTypes;
using Newtonsoft.Json;
using MailKit;
using MimeKit;
using System.Runtime.Caching;




namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Any exception, such as an unparsable Billdate or a failed query, is caught and turns the
        /// result into an empty string.
        /// </summary>
        public string Getblivno(string Billdate, string Dbname, string Type, string ticketno, string Forextype = "")
        {

            try
            {
                string query = "";
                string blivDate = "";
                string blivnumber = "";
                string valCode = "";
                if (Type == "AIR")
                {
                    // Only AIR looks for a number already saved on the ticket; other types always
                    // draw a new number from the counter.
                    query = "select tk_bliv_no from " + QuoteIdentifier(Dbname) + ".dbo.ticket where tk_tkt_no='" + EscapeSqlValue(ticketno) + "'";
                    DataTable dt1 = new DataTable();
                    dt1.Reset();
                    UserAuthentication Obj01 = new UserAuthentication();
                    dt1 = Obj01.GetBlivseries(query);
                    if (dt1.Rows.Count > 0)
                        blivnumber = dt1.Rows[0]["tk_bliv_no"].ToString();
                }

                // A stored number of exactly 8 characters is returned as is, and no counter is
                // touched.
                if (blivnumber.Length == 8)
                    return blivnumber;
                else
                {
                    // A type outside these four leaves valCode empty, so the counter update looks
                    // for par_id=''.
                    if (Type == "MIS")
                        valCode = "MB";
                    else if (Type == "HOTEL")
                        valCode = "HBB";
                    else if (Type == "AIR")
                        valCode = "DOM";
                    else if (Type == "FOREX")
                    {
                        // Any Forextype other than SALE, in any letter case, including the default
                        // empty string, selects DPU.
                        if (Forextype.ToUpper() == "SALE")
                            valCode = "SOL";
                        else
                            valCode = "DPU";
                    }
                }

                DateTime Bilparstdt = DateTime.Parse(Billdate);
                // January to March belong to the previous year, e.g. 2025-02-10 gives "2024" and
                // 2025-05-10 gives "2025"; that year is appended to Dbname, so "ABC" becomes
                // [ABC2024].
                if (Bilparstdt.Month < 4)
                {
                    Bilparstdt = DateTime.Parse(Billdate);
                    Bilparstdt = Bilparstdt.AddYears(-1);
                    blivDate = Bilparstdt.Year.ToString();
                }
                else
                {
                    Bilparstdt = DateTime.Parse(Billdate);
                    blivDate = Bilparstdt.Year.ToString();
                }
                if (blivnumber.Length != 8)
                {
                    while (true)
                    {

                        // The increment and the read happen in one statement, and OUTPUT deleted
                        // returns the values from before the increment.
                        query = "update " + QuoteIdentifier(Dbname + blivDate) + ".dbo.hpparam set par_passwd = par_passwd + 1 output deleted.par_passwd, deleted.par_dr_cr, deleted.par_bak_no where par_type='RT' and par_id='" + EscapeSqlValue(valCode) + "'";
                        DataTable dt = new DataTable();
                        dt.Reset();
                        UserAuthentication Obj = new UserAuthentication();
                        dt = Obj.GetBlivseries(query);
                        if (dt.Rows.Count > 0)
                        {
                            double blivno = 0;
                            blivno = double.Parse(dt.Rows[0]["par_passwd"].ToString());
                            // After this step blivno equals the value the update above has just
                            // stored.
                            blivno++;

                            // The less-than condition means this statement can only raise the
                            // counter, never lower it.
                            query = "update " + QuoteIdentifier(Dbname + blivDate) + ".dbo.hpparam set par_passwd='" + blivno.ToString() + "' where par_type='RT' and par_id='" + EscapeSqlValue(valCode) + "' and par_passwd < " + blivno.ToString();
                            Obj.UpdateBillseries(query);
                            blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString();

                            // Counts of one to five digits are left-padded to five after the
                            // prefix, e.g. prefix "AB" with count 42 gives "AB00042".
                            int v = blivno.ToString().Length;
                            if (v == 1)
                            {

                                blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString() + "0000" + blivno.ToString();
                            }
                            else if (v == 2)
                            {
                                blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString() + "000" + blivno.ToString();
                            }
                            else if (v == 3)
                            {
                                blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString() + "00" + blivno.ToString();
                            }
                            else if (v == 4)
                            {
                                blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString() + "0" + blivno.ToString();
                            }
                            else if (v == 5)
                            {
                                blivnumber = dt.Rows[0]["par_dr_cr"].ToString() + dt.Rows[0]["par_bak_no"].ToString() + blivno.ToString();
                            }

                        }
                        else
                        {
                            // With no counter row for the code, the loop stops and blivnumber is
                            // returned as it stands.
                            break;
                        }

                        DataTable dt3 = new DataTable();
                        dt3.Reset();
                        string query3 = "";
                        // The candidate is checked in the table where its type keeps numbers:
                        // O_VOUCH for HOTEL and MIS, FLM_MAST for FOREX, ticket for the rest.
                        // These tables are in Dbname without the year.
                        if (Type.ToUpper() == "HOTEL" || Type.ToUpper() == "MIS")
                            query3 = "select * from " + QuoteIdentifier(Dbname) + ".dbo.O_VOUCH where ot_bliv_no='" + EscapeSqlValue(blivnumber) + "'";
                        else if (Type.ToUpper() == "FOREX")
                            query3 = "select * from " + QuoteIdentifier(Dbname) + ".dbo.FLM_MAST where FM_Serial='" + EscapeSqlValue(blivnumber) + "'";
                        else
                            query3 = "select * from " + QuoteIdentifier(Dbname) + ".dbo.ticket where TK_bliv_no='" + EscapeSqlValue(blivnumber) + "'";
                        dt3 = Obj.GetBlivseries(query3);
                        // An unused candidate ends the loop. A taken one sends control back to
                        // raise the counter again.
                        if (dt3.Rows.Count == 0)
                        {
                            break;
                        }

                    }
                }
                return blivnumber;

            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// The prefix comes from the first row and is followed by the fixed text "25001". If no
        /// rows come back, the row indexer throws.
        /// </summary>
        public string GetGSTBlivno(string type)
        {
            DataTable dtresult = new DataTable();
            UserAuthentication obj = new UserAuthentication();
            dtresult = obj.getgstblivseries(type);
            string sp = "";


            sp = dtresult.Rows[0]["prefix"].ToString() + "25001";





            return sp;
        }

        /// <summary>
        /// Unlike Getblivno there is no catch, so parse or query errors reach the caller. Type is
        /// used both as the counter's par_id and as the VC_TYPE to check against.
        /// </summary>
        public string Getvouchno(string Billdate, string Dbname, string Type)
        {
            string query = "";
            string blivDate = "";
            string blivnumber = "";
            string valCode = "";

            valCode = Type;
            DateTime Bilparstdt = DateTime.Parse(Billdate);
            if (Bilparstdt.Month < 4)
            {
                Bilparstdt = DateTime.Parse(Billdate);
                Bilparstdt = Bilparstdt.AddYears(-1);
                blivDate = Bilparstdt.Year.ToString();
            }
            else
            {
                Bilparstdt = DateTime.Parse(Billdate);
                blivDate = Bilparstdt.Year.ToString();
            }
            if (blivnumber.Length != 8)
            {
                while (true)
                {

                    // Same pattern as the bill counter, but on PAR_RM_TOT for par_type 'FA';
                    // OUTPUT deleted again gives the value before the increment.
                    query = "update " + QuoteIdentifier(Dbname + blivDate) + ".dbo.hpparam set PAR_RM_TOT = PAR_RM_TOT + 1 output deleted.PAR_RM_TOT where par_type='FA' and par_id='" + EscapeSqlValue(valCode) + "'";
                    DataTable dt = new DataTable();
                    dt.Reset();
                    UserAuthentication Obj = new UserAuthentication();
                    dt = Obj.GetBlivseries(query);
                    if (dt.Rows.Count > 0)
                    {
                        double blivno = 0;
                        blivno = double.Parse(dt.Rows[0]["PAR_RM_TOT"].ToString());
                        blivno++;

                        query = "update " + QuoteIdentifier(Dbname + blivDate) + ".dbo.hpparam set PAR_RM_TOT='" + blivno.ToString() + "' where par_type='FA' and par_id='" + EscapeSqlValue(valCode) + "' and PAR_RM_TOT < " + blivno.ToString();
                        Obj.UpdateBillseries(query);
                        blivnumber = blivno.ToString();

                        // Counts are left-padded to six digits, e.g. 7 gives "000007"; six or more
                        // digits are kept unchanged.
                        int v = blivno.ToString().Length;
                        if (v == 1)
                        {

                            blivnumber = "00000" + blivno.ToString();
                        }
                        else if (v == 2)
                        {
                            blivnumber = "0000" + blivno.ToString();
                        }
                        else if (v == 3)
                        {
                            blivnumber = "000" + blivno.ToString();
                        }
                        else if (v == 4)
                        {
                            blivnumber = "00" + blivno.ToString();
                        }
                        else if (v == 5)
                        {
                            blivnumber = "0" + blivno.ToString();
                        }
                        else blivnumber = blivno.ToString();

                    }

                    // If no counter row was found, blivnumber is still empty here, and the loop
                    // ends only when no voucher of this type has an empty number.
                    DataTable dt3 = new DataTable();
                    dt3.Reset();
                    string query3 = "";
                    query3 = "select * from " + QuoteIdentifier(Dbname) + ".dbo.VOUCHER where VC_VOUCHNO='" + EscapeSqlValue(blivnumber) + "' AND VC_TYPE='" + EscapeSqlValue(Type) + "'";
                    dt3 = Obj.GetBlivseries(query3);
                    if (dt3.Rows.Count == 0)
                    {
                        break;
                    }

                }
            }
            return blivnumber;
        }

        /// <summary>
        /// Doubling single quotes lets the value sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket, e.g. ab]c becomes
        /// [ab]]c]. A null or empty name yields "", which leaves the query text starting at
        /// ".dbo.".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
