/*
 * Posts ledger voucher lines for a bill number. Both posting methods read every O_VOUCH row for
 * the bill from dbname, sum its amount columns, and load the active ledger mapping codes for the
 * bill date. Only if a debit-versus-credit check agrees do they delete the bill's existing lines
 * in the financial-year database (dbname plus the start year) and write new ones through
 * insert_into_voucher, numbered from 1. insert_voucher_HOTEL uses fixed hotel columns and picks
 * debit or credit from each amount's sign. insert_voucher takes a caller-given Type, reads debit
 * or credit from the mapping rows, and splits vendor GST by the vendor number.
 */
using AdminPanelAPI.Models;
using RestSharp;
using MailKit.Net.Smtp;
using MimeKit;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using MySql.Data.MySqlClient;
using System.Web.Http.Description;
using System.Security.Cryptography.X509Certificates;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, for example
        /// O'Neil becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a database name in square brackets and doubles any closing bracket inside it, so
        /// "a]b" becomes "[a]]b]" and null becomes "[]". Callers pass dbname or dbname plus the
        /// year suffix, so the suffix ends up inside the brackets.
        /// </summary>
        private static string QuoteDbName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Nothing is written when the bill has no rows, no HTL mapping row covers its date, or the
        /// totals fail the balance check. userid must have at least three characters, or the
        /// Substring call that builds refid throws.
        /// </summary>
        protected void insert_voucher_HOTEL(string blivno, string dbname, string userid)
        {
            try
            {
                string SS;
                SS = "";
                // Reads every row for the bill. Later steps take dates, codes and narration from
                // the first row only, while the amounts are summed over all rows.
                SS = "select * from " + QuoteDbName(dbname) + ".dbo.O_VOUCH where OT_bliv_no='" + EscapeSqlLiteral(blivno) + "'";
                DataTable dv = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                dv = ua.GetBlivseries(SS);
                if (dv.Rows.Count > 0)
                {

                    string trdate, finyr;
                    // Parses with the current culture. The value is then reformatted as yyyy-MM-dd
                    // for the SQL date comparison and the voucher date.
                    DateTime db_date = DateTime.Parse(dv.Rows[0]["ot_bliv_dt"].ToString());
                    trdate = db_date.ToString("yyyy-MM-dd");
                    finyr = "";
                    db_date = DateTime.Parse(trdate);
                    // The financial year starts in April, so January to March belong to the year
                    // before. For example, 2024-02-15 gives finyr "2023" and 2024-04-01 gives
                    // "2024". finyr is appended to dbname to reach the year database.
                    if (db_date.Month < 04)
                    {
                        db_date = DateTime.Parse(trdate);
                        db_date = db_date.AddYears(-1);
                        Int32 year = db_date.Year;
                        finyr = year.ToString();

                    }
                    else
                    {
                        db_date = DateTime.Parse(trdate);
                        Int32 year = db_date.Year;
                        finyr = year.ToString();

                    }

                    // Picks HTL mapping rows with status Y whose start and end dates enclose the
                    // bill date, inclusive at both ends. Unlike insert_voucher, this query is not
                    // filtered by dbname.
                    SS = "select * from MIROLIX_B2B.DBO.LedgerMappingCodes where type='HTL' and status='Y' and '" + trdate + "' between startdate and enddate";
                    DataTable dq = new DataTable();
                    dq.Reset();
                    UserAuthentication uaq = new UserAuthentication();
                    dq = uaq.GetBlivseries(SS);
                    // Without mapping rows the method ends here, leaving existing voucher lines
                    // untouched.
                    if (dq.Rows.Count > 0)
                    {

                        Double fare_tot = 0.00;
                        Double misc_tot = 0.00;
                        Double Service_amt = 0.00;
                        Double commission = 0.00;
                        Double com1 = 0.00;
                        Double cus_amt = 0.00;
                        Double gros_amt = 0.00;
                        Double Levy = 0.00;
                        Double ot_add = 0.00;


                        // A non-empty card number on the first row sets ticreturn, which later
                        // adds a debit to the vendor and a credit to this card number.
                        string CC = "";
                        string ticreturn = "";
                        if (dv.Rows[0]["OT_creditcc_no"].ToString().Length > 0)
                        {
                            CC = dv.Rows[0]["OT_creditcc_no"].ToString();
                            ticreturn = "Y";
                        }
                        // Sums each amount column over all rows. An empty or DBNull value becomes
                        // "" and makes double.Parse throw a FormatException, which is rethrown.
                        // Skipping zero values does not change any total.
                        for (int fld = 0; fld < dv.Rows.Count; fld++)
                        {
                            if (double.Parse(dv.Rows[fld]["OT_MISC_CH"].ToString()) != 0.00)
                                misc_tot += double.Parse(dv.Rows[fld]["OT_MISC_CH"].ToString());

                            if (double.Parse(dv.Rows[fld]["ot_ser_chg"].ToString()) != 0.00)
                                Service_amt += double.Parse(dv.Rows[fld]["ot_ser_chg"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_ST_CXLSCG"].ToString()) != 0.00)
                                commission += double.Parse(dv.Rows[fld]["OT_ST_CXLSCG"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_SER_TAX"].ToString()) != 0.00)
                                Levy += double.Parse(dv.Rows[fld]["OT_SER_TAX"].ToString());

                            // DataRow column lookup ignores case, so OT_FARE and ot_fare name the
                            // same column.
                            if (double.Parse(dv.Rows[fld]["OT_FARE"].ToString()) != 0.00)
                                fare_tot += double.Parse(dv.Rows[fld]["ot_fare"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_SALE_AMT"].ToString()) != 0.00)
                                gros_amt += double.Parse(dv.Rows[fld]["OT_SALE_AMT"].ToString());

                        }

                        // Example: sale 1180, tax 32.4, OT_ST_CXLSCG 0 and misc 0 give gros_amt
                        // 1212.4, the amount of the customer debit.
                        gros_amt = gros_amt + Levy + commission - misc_tot;
                        cus_amt = fare_tot;

                        // Substituting gros_amt, ot_add is sale + Levy + commission, and com1 is
                        // fare + commission + Levy + service. The check therefore holds only when
                        // sale equals fare plus service. Example: sale 1180, fare 1000 and service
                        // 180 pass. With sale 1200 the method ends without writing anything.
                        ot_add = misc_tot + gros_amt;
                        com1 = cus_amt + commission + Levy + Service_amt;

                        // Math.Round with no mode rounds midpoints to even, so 0.125 becomes 0.12.
                        if (Math.Round(ot_add, 2) == Math.Round(com1, 2))
                        {


                            // Deletes every line with this voucher number in the year database,
                            // whatever its VC_TYPE, before writing. Running the method twice
                            // therefore replaces lines rather than duplicating them.
                            SS = "delete from " + QuoteDbName(dbname + finyr) + ".dbo.voucher where vc_vouchno='" + EscapeSqlLiteral(blivno) + "'";
                            UserAuthentication uad = new UserAuthentication();
                            uad.UpdateBillseries(SS);
                            string partycode = "";
                            string narration = "";
                            string faretype = "";
                            // h is the line sequence number, passed as a string and increased
                            // after each insert.
                            Int32 h = 1;
                            // Takes the first mapping row whose TransactionCode is PARTY in any
                            // case. With no match, partycode stays empty and the line is still
                            // inserted.
                            for (int u = 0; u < dq.Rows.Count; u++)
                            {
                                if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "PARTY")
                                {
                                    partycode = dq.Rows[u]["vc_code"].ToString();
                                    break;
                                }
                            }

                            // The narration is the passenger and narration fields joined by a
                            // space, cut to 24 characters.
                            narration = dv.Rows[0]["ot_passger"].ToString() + " " + dv.Rows[0]["ot_narrton"].ToString();
                            if (narration.Length > 24)
                            {
                                narration = narration.Substring(0, 24);
                            }
                            db_date = DateTime.Parse(dv.Rows[0]["ot_bliv_dt"].ToString());
                            string trdate1 = db_date.ToString("yyyy-MM-dd");
                            // refid is the first three characters of userid.
                            string refid = userid.Substring(0, 3);
                            // Customer debit: account ot_cus_cod, amount gros_amt formatted with
                            // the current culture.
                            insert_into_voucher("HTL", partycode, trdate1, blivno, dv.Rows[0]["ot_cus_cod"].ToString(), gros_amt.ToString(), "D", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                            h = h + 1;
                            partycode = "";
                            for (int u = 0; u < dq.Rows.Count; u++)
                            {
                                if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENDOR")
                                {
                                    partycode = dq.Rows[u]["vc_code"].ToString();
                                    break;
                                }
                            }
                            // The vendor credit uses fare_tot, the fare summed over all rows.
                            cus_amt = fare_tot;
                            // The credit carries a negative amount, for example fare 1000 is
                            // posted as "-1000".
                            cus_amt *= -1.00;
                            narration = dv.Rows[0]["ot_passger"].ToString() + " " + dv.Rows[0]["ot_narrton"].ToString();
                            if (narration.Length > 24)
                            {
                                narration = narration.Substring(0, 24);
                            }
                            // Vendor credit to account ot_code under the VENDOR mapping code.
                            insert_into_voucher("HTL", partycode, trdate1, blivno, dv.Rows[0]["ot_code"].ToString(), cus_amt.ToString(), "C", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                            h = h + 1;
                            // Card case: the vendor is debited the positive fare and the card
                            // number is credited the negative fare, so the vendor's two lines net
                            // to zero. Both lines keep the VENDOR partycode.
                            if (ticreturn == "Y")
                            {
                                insert_into_voucher("HTL", partycode, trdate1, blivno, dv.Rows[0]["ot_code"].ToString(), (cus_amt * -1.00).ToString(), "D", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                                insert_into_voucher("HTL", partycode, trdate1, blivno, CC, cus_amt.ToString(), "C", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }

                            #region Misc account
                            // Misc goes to the COMM mapping code. A negative total becomes a C
                            // line and any other nonzero total a D line, and the amount keeps its
                            // own sign. For example, -50 gives C with "-50".
                            if (misc_tot != 0)
                            {
                                partycode = "";
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "COMM")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();




                                        break;
                                    }
                                }

                                narration = "COMMISSION ON HOTEL";

                                if (misc_tot < 0)
                                {
                                    faretype = "C";
                                }
                                else
                                {
                                    faretype = "D";
                                }



                                // These tax and charge lines pass an empty account code, so the
                                // mapping partycode alone identifies the ledger.
                                insert_into_voucher("HTL", partycode, trdate1, blivno, "", misc_tot.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }
                            // This rule is the reverse of misc: a positive service charge is C and
                            // is then negated. For example, 180 gives C with "-180", and -20 gives
                            // D with "20".
                            if (Service_amt != 0)
                            {
                                partycode = "";
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "SCHG")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        break;
                                    }
                                }


                                if (Service_amt < 0)
                                {
                                    faretype = "D";
                                }
                                else
                                {
                                    faretype = "C";
                                }
                                Service_amt *= -1.00;


                                narration = "SERVICE CHARGES ON HOTEL";


                                insert_into_voucher("HTL", partycode, trdate1, blivno, "", Service_amt.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }
                            // The OT_ST_CXLSCG total goes to the TCS mapping code, with the same
                            // sign rule as the service charge.
                            if (commission != 0)
                            {
                                partycode = "";
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "TCS")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        break;
                                    }
                                }

                                narration = "TCS ON HOTEL";

                                if (commission < 0)
                                {
                                    faretype = "D";
                                }
                                else
                                {
                                    faretype = "C";
                                }
                                commission *= -1.00;

                                insert_into_voucher("HTL", partycode, trdate1, blivno, "", commission.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }
                            // Tax is always posted as C. A positive value is negated and a
                            // negative value is kept, so 32.4 becomes "-32.4" and -5 stays "-5".
                            if (Levy != 0)
                            {
                                partycode = "";
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "GST")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        break;
                                    }
                                }

                                narration = "GST on Service Charge ON HOTEL";

                                faretype = "C";
                                if (Levy > 0)
                                    Levy *= -1.00;

                                insert_into_voucher("HTL", partycode, trdate1, blivno, "", Levy.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                h = h + 1;
                            }
                            #endregion
                        }

                    }





                }

            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace. Nothing here rolls back a delete or
                // inserts that ran before the failure.
                throw;
            }
        }
        /// <summary>
        /// Type selects both the mapping rows and the VC_TYPE of the lines. vengstnumber decides
        /// how vendor tax is split and must not be null when vendor tax is nonzero. userid needs at
        /// least three characters.
        /// </summary>
        protected void insert_voucher(string blivno, string dbname, string Type, string userid, string vengstnumber)
        {
            try
            {
                string SS;
                SS = "";
                // The same bill read as in insert_voucher_HOTEL. Only the first row's date, codes
                // and narration are used.
                SS = "select * from " + QuoteDbName(dbname) + ".dbo.O_VOUCH where OT_bliv_no='" + EscapeSqlLiteral(blivno) + "'";

                DataTable dv = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                dv = ua.GetBlivseries(SS);
                if (dv.Rows.Count > 0)
                {

                    string trdate;
                    // The bill date is parsed with the current culture and reformatted as
                    // yyyy-MM-dd for the mapping query and the year calculation.
                    DateTime db_date = DateTime.Parse(dv.Rows[0]["ot_bliv_dt"].ToString());
                    trdate = db_date.ToString("yyyy-MM-dd");





                    // Unlike the hotel method, the mapping rows must also match Type and dbname.
                    // Both values are escaped as literals.
                    SS = "select * from MIROLIX_B2B.DBO.LedgerMappingCodes where type='" + EscapeSqlLiteral(Type) + "' and dbname='" + EscapeSqlLiteral(dbname) + "' and status='Y' and '" + trdate + "' between startdate and enddate";
                    DataTable dq = new DataTable();
                    dq.Reset();
                    UserAuthentication uaq = new UserAuthentication();
                    dq = uaq.GetBlivseries(SS);
                    if (dq.Rows.Count > 0)
                    {
                        // The totals come from a different column set than the hotel method:
                        // OT_DISC_FE, OT_OTHERS, OT_SER_TAX, OT_FARE, OT_INCIDEN, OT_ED_AMT and
                        // ot_ven_stax.
                        Double fare_tot = 0.00;
                        Double misc_tot = 0.00;
                        Double Incidental_charges = 0.00;
                        Double Service_amt = 0.00;
                        Double commission = 0.00;
                        Double com1 = 0.00;
                        Double cus_amt = 0.00;
                        Double gros_amt = 0.00;
                        Double Levy = 0.00;
                        Double nt = 0.00;
                        Double ot_add = 0.00;
                        Double ot_vendortax = 0.00;
                        // An empty or DBNull amount makes double.Parse throw, and the exception is
                        // rethrown. Zero values are skipped without changing any total.
                        for (int fld = 0; fld < dv.Rows.Count; fld++)
                        {
                            if (double.Parse(dv.Rows[fld]["OT_DISC_FE"].ToString()) != 0.00)
                                commission += double.Parse(dv.Rows[fld]["OT_DISC_FE"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_OTHERS"].ToString()) != 0.00)
                                misc_tot += double.Parse(dv.Rows[fld]["OT_OTHERS"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_SER_TAX"].ToString()) != 0.00)
                                Levy += double.Parse(dv.Rows[fld]["OT_SER_TAX"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_FARE"].ToString()) != 0.00)
                                fare_tot += double.Parse(dv.Rows[fld]["ot_fare"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_INCIDEN"].ToString()) != 0.00)
                                Incidental_charges += double.Parse(dv.Rows[fld]["OT_INCIDEN"].ToString());

                            if (double.Parse(dv.Rows[fld]["OT_ED_AMT"].ToString()) != 0.00)
                                Service_amt += double.Parse(dv.Rows[fld]["OT_ED_AMT"].ToString());

                            if (double.Parse(dv.Rows[fld]["ot_ven_stax"].ToString()) != 0.00)
                                ot_vendortax += double.Parse(dv.Rows[fld]["ot_ven_stax"].ToString());
                        }

                        // cus_amt is the customer debit and gros_amt the vendor credit. Example:
                        // fare 1000, commission 50, misc 100 and Levy 18 give cus_amt 1068 and
                        // gros_amt 1000.
                        cus_amt = fare_tot - commission + misc_tot + Levy + Incidental_charges + Service_amt;
                        gros_amt = fare_tot + Incidental_charges + Service_amt;
                        // Expanded, both sides equal fare + misc + Levy + service + vendor tax +
                        // twice the incidentals. They can differ only through rounding, for
                        // example because commission and cus_amt are rounded separately. With the
                        // figures above, both come to 1118.
                        com1 = Math.Round(cus_amt, 2, MidpointRounding.AwayFromZero) + commission + Math.Round(ot_vendortax, 2, MidpointRounding.AwayFromZero) + Math.Round(Incidental_charges, 2, MidpointRounding.AwayFromZero);
                        // AwayFromZero rounds an exact midpoint up in size, so 0.125 becomes 0.13,
                        // where the default would give 0.12.
                        ot_add = Math.Round(gros_amt, 2, MidpointRounding.AwayFromZero) + Math.Round(misc_tot, 2, MidpointRounding.AwayFromZero) + Math.Round(Levy, 2, MidpointRounding.AwayFromZero) + Math.Round(ot_vendortax, 2, MidpointRounding.AwayFromZero) + Math.Round(Incidental_charges, 2, MidpointRounding.AwayFromZero);
                        com1 = Math.Round(com1, 2, MidpointRounding.AwayFromZero);
                        ot_add = Math.Round(ot_add, 2, MidpointRounding.AwayFromZero);
                        nt = 0.00;

                        // Both values are already rounded to two places, so this rounding changes
                        // nothing. A mismatch ends the method with no delete and no insert.
                        if (Math.Round(com1, 2) == Math.Round(ot_add, 2))

                        {
                           
                            // Same April-start rule as the hotel method: a January bill of 2024
                            // gives "2023". The result picks the year database.
                            string finyr1 = "";
                            DateTime date = DateTime.Parse(trdate);
                            if (date.Month < 04)
                            {
                                date = DateTime.Parse(trdate);
                                date = date.AddYears(-1);
                                Int32 year = date.Year;
                                finyr1 = year.ToString();

                            }
                            else
                            {
                                date = DateTime.Parse(trdate);
                                Int32 year = date.Year;
                                finyr1 = year.ToString();
                            }


                            string finyr2 = "";
                            // Maps Type to the VC_TYPE stored on the lines, case-insensitively.
                            // Any other Type leaves finyr2 empty, so the lines are then written and
                            // deleted with VC_TYPE ''.
                            if (Type.ToUpper() == "HOTEL")
                                finyr2 = "HTL";
                            else if (Type.ToUpper() == "MIS")
                                finyr2 = "MIS";
                            else if (Type.ToUpper() == "AIR")
                                finyr2 = "AIR";


                            // This delete is limited to VC_TYPE finyr2, so lines of other types
                            // with the same voucher number stay in place.
                            SS = "delete from " + QuoteDbName(dbname + finyr1) + ".dbo.voucher where vc_vouchno='" + EscapeSqlLiteral(blivno) + "' AND VC_TYPE='"+ finyr2 + "'";
                            UserAuthentication uad = new UserAuthentication();
                            uad.UpdateBillseries(SS);
                            string partycode = "";
                            string narration = "";
                            string faretype = "";
                            // Lines are numbered from 1 in insert order, so the number a line gets
                            // depends on which earlier blocks posted.
                            Int32 h = 1;
                            // Takes the first PARTY row. If none matches, the customer debit is
                            // posted with an empty partycode.
                            for (int u = 0; u < dq.Rows.Count; u++)
                            {
                                if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "PARTY")
                                {
                                    partycode = dq.Rows[u]["vc_code"].ToString();
                                    break;
                                }
                            }

                            // The narration is the passenger and narration fields of the first
                            // row, cut to 24 characters.
                            narration = dv.Rows[0]["ot_passger"].ToString() + " " + dv.Rows[0]["ot_narrton"].ToString();
                            if (narration.Length > 24)
                            {
                                narration = narration.Substring(0, 24);
                            }

                            date = DateTime.Parse(dv.Rows[0]["ot_bliv_dt"].ToString());
                            string trdate1 = date.ToString("yyyy-MM-dd");
                            string refid = userid.Substring(0, 3);
                            // Every line here is inserted with the VC_TYPE of Type, the one the
                            // delete above clears.
                            insert_into_voucher(finyr2, partycode, trdate1, blivno, dv.Rows[0]["ot_cus_cod"].ToString(), cus_amt.ToString(), "D", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                            h = h + 1;
                            partycode = "";
                            for (int u = 0; u < dq.Rows.Count; u++)
                            {
                                if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENDOR")
                                {
                                    partycode = dq.Rows[u]["vc_code"].ToString();
                                    break;
                                }
                            }
                            // The vendor credit is negated, so gros_amt 1000 is posted as "-1000".
                            gros_amt *= -1.00;
                            narration = dv.Rows[0]["ot_passger"].ToString() + " " + dv.Rows[0]["ot_narrton"].ToString();
                            if (narration.Length > 24)
                            {
                                narration = narration.Substring(0, 24);
                            }
                            insert_into_voucher(finyr2, partycode, trdate1, blivno, dv.Rows[0]["ot_code"].ToString(), gros_amt.ToString(), "C", h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                            h = h + 1;

                            #region Misc account


                            // From here on, each line's debit or credit comes from the vc_dr_cr of
                            // the matched mapping row. Both values are reset before each block, so
                            // a missing mapping code leaves them empty rather than carrying over.
                            partycode = "";
                            faretype = "";

                            // The commission is posted with its own sign whatever vc_dr_cr says.
                            // The later blocks negate their amount when vc_dr_cr is C.
                            if (commission != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "COMM")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "COMMISSION ON HOTEL";
                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", commission.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }

                           
                           
                            partycode = "";
                            faretype = "";
                            // A 15-character vendor number starting with 07 splits vendor tax into
                            // SGST and CGST lines. Any other 15-character number, or any other
                            // length, posts one IGST line.
                            if (ot_vendortax != 0)
                            {
                                if (vengstnumber.Length == 15)
                                {
                                    if (vengstnumber.Substring(0, 2) == "07")
                                    {
                                        for (int u = 0; u < dq.Rows.Count; u++)
                                        {
                                            if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENSGST")
                                            {
                                                partycode = dq.Rows[u]["vc_code"].ToString();
                                                faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                                break;
                                            }
                                        }

                                        narration = "VENDOR SGST ON HOTEL";
                                        double venlevycode = 0.00;
                                        if (faretype == "C")
                                        {
                                            // This negation changes ot_vendortax itself, so the
                                            // EDAMT block below starts from the flipped value and
                                            // flips it again if its own code is C. For example, 36
                                            // becomes -36 here and 36 again there.
                                            ot_vendortax *= -1.00;
                                        }
                                        // Both halves are posted unrounded. The CGST line reuses
                                        // this amount, so its sign comes from the VENSGST row even
                                        // though its dr/cr comes from the VENCGST row.
                                        venlevycode = ot_vendortax / 2.00;

                                        insert_into_voucher(finyr2, partycode, trdate1, blivno, "", venlevycode.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                        h = h + 1;

                                        for (int u = 0; u < dq.Rows.Count; u++)
                                        {
                                            if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENCGST")
                                            {
                                                partycode = dq.Rows[u]["vc_code"].ToString();
                                                faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                                break;
                                            }
                                        }
                                        narration = "VENDOR CGST ON HOTEL";
                                        // nt is the remainder left after rounding the half, and it
                                        // is added to the incidentals below. Example: tax 0.25
                                        // gives a half of 0.125, which rounds to even as 0.12,
                                        // leaving nt about 0.01.
                                        nt = ot_vendortax - (Math.Round(venlevycode, 2) * 2);

                                        insert_into_voucher(finyr2, partycode, trdate1, blivno, "", venlevycode.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                        h = h + 1;
                                    }
                                    else
                                    {
                                        // A 15-character number with any other first two
                                        // characters posts the whole vendor tax as one IGST line.
                                        for (int u = 0; u < dq.Rows.Count; u++)
                                        {
                                            if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENIGST")
                                            {
                                                partycode = dq.Rows[u]["vc_code"].ToString();
                                                faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                                break;
                                            }
                                        }
                                        narration = "VENDOR IGST";
                                        if (faretype == "C")
                                        {
                                            ot_vendortax *= -1.00;
                                        }
                                        insert_into_voucher(finyr2, partycode, trdate1, blivno, "", ot_vendortax.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                        h = h + 1;
                                    }
                                }
                                else
                                {
                                    // A vendor number of any length other than 15, including
                                    // empty, is also posted as IGST.
                                    for (int u = 0; u < dq.Rows.Count; u++)
                                    {
                                        if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENIGST")
                                        {
                                            partycode = dq.Rows[u]["vc_code"].ToString();
                                            faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                            break;
                                        }
                                    }

                                    narration = "VENDOR IGST";
                                    
                                    if (faretype == "C")
                                    {
                                        ot_vendortax *= -1.00;
                                    }
                                    insert_into_voucher(finyr2, partycode, trdate1, blivno, "", ot_vendortax.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                    h = h + 1;
                                }

                            }

                            partycode = "";
                            faretype = "";
                            // The negation for C changes Incidental_charges itself, and that
                            // signed value carries into the VENSCHG line below.
                            if (Incidental_charges != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENSCHGPAID")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "VENDOR SERVICE PAID";

                                if (faretype == "C")
                                {
                                    Incidental_charges *= -1.00;
                                }

                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", Incidental_charges.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "",dbname);
                                h = h + 1;
                            }

                            #region Misc
                            partycode = "";
                            faretype = "";
                            // The OT_OTHERS total goes to the SCHG mapping code.
                            if (misc_tot != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "SCHG")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "VENDOR SERVICE";

                                if (faretype == "C")
                                {
                                    misc_tot *= -1.00;
                                }

                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", misc_tot.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                h = h + 1;
                            }

                            partycode = "";
                            faretype = "";
                            // Example: incidentals 10 negated to -10 above, plus nt 0.01, gives
                            // -9.99 before this line's own sign rule. If the incidentals are zero
                            // but nt is not, a VENSCHG line is posted for nt alone.
                            Incidental_charges += nt;
                            if (Incidental_charges != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "VENSCHG")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "VENDOR SERVICE";

                                if (faretype == "C")
                                {
                                    Incidental_charges *= -1.00;
                                }

                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", Incidental_charges.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                h = h + 1;
                            }
                            partycode = "";
                            faretype = "";
                            // The OT_SER_TAX total goes to the GST mapping code and is negated
                            // when vc_dr_cr is C.
                            if (Levy != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "GST")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "VENDOR SERVICE";

                                if (faretype == "C")
                                {
                                    Levy *= -1.00;
                                }

                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", Levy.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                h = h + 1;
                            }
                            partycode = "";
                            faretype = "";
                            // Posts ot_vendortax again under EDAMT, after any sign change made by
                            // the SGST or IGST blocks above.
                            if (ot_vendortax != 0)
                            {
                                for (int u = 0; u < dq.Rows.Count; u++)
                                {
                                    if (dq.Rows[u]["TransactionCode"].ToString().ToUpper() == "EDAMT")
                                    {
                                        partycode = dq.Rows[u]["vc_code"].ToString();
                                        faretype = dq.Rows[u]["vc_dr_cr"].ToString();
                                        break;
                                    }
                                }

                                narration = "VENDOR SERVICE";

                                if (faretype == "C")
                                {
                                    ot_vendortax *= -1.00;
                                }

                                insert_into_voucher(finyr2, partycode, trdate1, blivno, "", ot_vendortax.ToString(), faretype, h.ToString(), refid, narration, dv.Rows[0]["ot_r_des"].ToString(), "", dbname);
                                h = h + 1;
                            }
                            #endregion

                            #endregion

                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace. A delete or inserts already run are not
                // undone here.
                throw;
            }
        }
    }
}
