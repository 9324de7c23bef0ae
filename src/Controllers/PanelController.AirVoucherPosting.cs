/*
 * Posts the accounting vouchers for one air-ticket bill in the PanelController partial class.
 * insert_voucher_air reads the bill's ticket rows and the ledger mapping codes valid on the bill
 * date through UserAuthentication, then builds per-column totals and a party-side and vendor-side
 * amount. It checks payable against receivable, and only if they balance does it go on. It then
 * deletes the bill's old voucher rows in a year-suffixed database, writes a numbered series of
 * debit and credit lines through insert_into_voucher, and updates the flight header last.
 * SqlEscape and SqlIdentifier prepare each value that is spliced into these SQL strings.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using Newtonsoft.Json;

using AdminPanelAPI.Models;
using AdminPanelAPI.Providers;
using RestSharp;
using System.Net.Http.Headers;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using System.Data;
using System.Security.Policy;
using System.Linq;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util;
using Newtonsoft.Json.Linq;
using System.Reflection.Emit;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal. Null becomes an empty string
        /// and each single quote is doubled, so it's becomes it''s. The caller still writes the
        /// surrounding quotes itself, as every query below does.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Wraps a value as a bracketed SQL Server identifier and doubles any closing bracket so it
        /// cannot end the name early. For example, a]b becomes [a]]b], and null becomes []. It is
        /// applied to dbname alone and to dbname with the year appended.
        /// </summary>
        private static string SqlIdentifier(string value)
        {
            return "[" + (value ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Rebuilds the vouchers for one air bill. It sums the ticket rows of the bill, compares
        /// the payable and receivable totals, and only when they are equal to the paisa deletes the
        /// existing vouchers for the bill number and writes new ones. Then it marks the flight
        /// header as billed. Every exception is passed on to the caller, so a failure part-way,
        /// which leaves whatever was already deleted or inserted, is reported.
        /// </summary>
        protected void insert_voucher_air(string blivno, string billdate, string dbname, string userid, string Orderid)
        {
            // The catch only rethrows with a bare throw, which keeps the original stack trace. Any
            // parse, lookup or database failure therefore reaches the caller unchanged.
            try
            {
                string str = "";
                // Loads every ticket row of the bill from the company database named by dbname.
                // Each row is one ticket. Row 0 also supplies the bill-level values used later:
                // customer, vendor, payment flags, passenger, flight, sector and ticket number.
                str = "select * from " + SqlIdentifier(dbname) + ".dbo.ticket where tk_bliv_no='" + SqlEscape(blivno) + "'";
                DataTable dt = new DataTable();

                UserAuthentication Auth = new UserAuthentication();
                dt = Auth.GetBlivseries(str);
                // A bill with no ticket rows produces no vouchers and no header update; the method
                // just returns.
                if (dt.Rows.Count > 0)
                {
                    // Fetches the active AIR ledger mappings for this database whose start and end
                    // dates cover billdate. Each row pairs a TransactionCode with the vc_code
                    // account that a voucher line of that kind is posted to.
                    str = "select * from PTS_B2B.DBO.LedgerMappingCodes where dbname='" + SqlEscape(dbname) + "' and type='AIR' and status='Y' and '" + SqlEscape(billdate) + "' between startdate and enddate";

                    DataTable dt1 = new DataTable();
                    dt1.Reset();
                    Auth = new UserAuthentication();
                    dt1 = Auth.GetBlivseries(str);
                    string roundofff = "";
                    // Finds the round-off account code. The first VENROUNDOFF row wins, and the
                    // match ignores case because the stored code is upper-cased before comparing.
                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        if (dt1.Rows[k]["TransactionCode"].ToString().ToUpper() == "VENROUNDOFF")
                        {
                            roundofff = dt1.Rows[k]["vc_code"].ToString();
                            break;
                        }
                    }
                    // Without any mapping row nothing is computed or posted, because every voucher
                    // line takes its account code from this table.
                    if (dt1.Rows.Count > 0)
                    {
                        // Most fields come in pairs. One variable sums a column over all tickets
                        // and is later posted as a single voucher line. Its partner holds only the
                        // current ticket's value and feeds that ticket's share of ap_total and
                        // ar_total.
                        double tk_comm_amt = 0.0;
                        double tkt_or_amt = 0.0;
                        double tkt_comm_amt = 0.0;
                        double tk_hcp_amt = 0.0;
                        double tk_hcp = 0.0;
                        double tk_service_charge = 0.0;
                        double tk_service_charge_amt = 0.0;
                        double tk_mfe_st = 0.0;
                        double tk_mfe_st_amt = 0.0;
                        double TK_TDP_AMT = 0.0;
                        double TK_TDP_AMT_VALUE = 0.0;
                        double TK_MNG_FEE = 0.0;
                        double TK_MNG_FEE_VALUE = 0.0;
                        double amtpayableaccounts = 0.0;
                        double amtreceivableaccounts = 0.0;
                        double BONUS = 0.0;
                        double BONUS_VALUE = 0.0;
                        double TK_RS_PSF = 0.0;
                        double TK_RS_PSF_VALUE = 0.0;
                        double rec_comm = 0.0;
                        double rec_comm_amt = 0.0;
                        double iata_comm_amt = 0.0;
                        double tdsonvendorcommission = 0.0;
                        double tdsonvendorcommission_amt = 0.0;
                        double vendorservicecharge = 0.0;
                        double vendorservicecharge_amt = 0.0;

                        double ven_scg_amt = 0.0;
                        // ap_total becomes the party debit and ar_total the vendor credit. Both
                        // are built up ticket by ticket in the loop below.
                        double ar_total = 0.0;
                        double ap_total = 0.0;
                        double roundoff = 0.0;
                        if (roundofff.Length == 0)
                        {
                            roundoff = 0.0;
                        }

                        // One pass per ticket. The pass adds to the column sums, refreshes the
                        // per-ticket values, and then adds this ticket's share to the party and
                        // vendor amounts.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Any field that is null or not numeric makes double.Parse throw, and
                            // the catch then passes the failure on to the caller.
                            if (double.Parse(dt.Rows[i]["TK_OR_AMT"].ToString()) != 0)
                            {
                                // The OR amount has only a bill total and no per-ticket partner.
                                // It is posted as its own lines and enters both balance sides
                                // equally through test.
                                tkt_or_amt = tkt_or_amt + double.Parse(dt.Rows[i]["TK_OR_AMT"].ToString());
                            }

                            // Each per-ticket value is set back to zero when its column is zero
                            // for this ticket. Without that, a value from an earlier ticket would
                            // carry into this ticket's share of the totals.
                            if (double.Parse(dt.Rows[i]["tk_com_amt"].ToString()) != 0)
                            {
                                tk_comm_amt = tk_comm_amt + double.Parse(dt.Rows[i]["tk_com_amt"].ToString());
                                tkt_comm_amt = double.Parse(dt.Rows[i]["tk_com_amt"].ToString());
                            }
                            else
                            {
                                tkt_comm_amt = 0.0;
                            }
                            // HC payable and commission are taken off the party amount per ticket.
                            // The payable side adds the commission sum back, and the receivable
                            // side subtracts the HC payable sum, so both sides still agree.
                            if (double.Parse(dt.Rows[i]["TK_HC_PAYABLE"].ToString()) != 0)
                            {
                                tk_hcp_amt = tk_hcp_amt + double.Parse(dt.Rows[i]["TK_HC_PAYABLE"].ToString());
                                tk_hcp = double.Parse(dt.Rows[i]["TK_HC_PAYABLE"].ToString());
                            }
                            else
                            {
                                tk_hcp = 0.0;
                            }
                            // tk_ven_scg is summed here, but the per-ticket totals below read it
                            // again straight from the row.
                            if (double.Parse(dt.Rows[i]["tk_ven_scg"].ToString()) != 0)
                            {
                                ven_scg_amt = ven_scg_amt + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString());
                            }
                            if (double.Parse(dt.Rows[i]["tk_ser_chg"].ToString()) != 0)
                            {
                                tk_service_charge_amt = tk_service_charge_amt + double.Parse(dt.Rows[i]["tk_ser_chg"].ToString());
                                tk_service_charge = double.Parse(dt.Rows[i]["tk_ser_chg"].ToString());
                            }
                            else
                            {
                                tk_service_charge = 0.0;
                            }
                            if (double.Parse(dt.Rows[i]["tk_mfe_st"].ToString()) != 0)
                            {
                                tk_mfe_st_amt = tk_mfe_st_amt + double.Parse(dt.Rows[i]["tk_mfe_st"].ToString());
                                tk_mfe_st = double.Parse(dt.Rows[i]["tk_mfe_st"].ToString());
                            }
                            else
                            {
                                tk_mfe_st = 0.0;
                            }
                            if (double.Parse(dt.Rows[i]["TK_TDP_AMT"].ToString()) != 0)
                            {
                                TK_TDP_AMT_VALUE = TK_TDP_AMT_VALUE + double.Parse(dt.Rows[i]["TK_TDP_AMT"].ToString());
                                TK_TDP_AMT = double.Parse(dt.Rows[i]["TK_TDP_AMT"].ToString());
                            }
                            else
                            {
                                TK_TDP_AMT = 0.0;
                            }

                            if (double.Parse(dt.Rows[i]["TK_MNG_FEE"].ToString()) != 0)
                            {
                                TK_MNG_FEE_VALUE = TK_MNG_FEE_VALUE + double.Parse(dt.Rows[i]["TK_MNG_FEE"].ToString());
                                TK_MNG_FEE = double.Parse(dt.Rows[i]["TK_MNG_FEE"].ToString());
                            }
                            else
                            {
                                TK_MNG_FEE = 0.0;
                            }

                            // Bonus, PSF, management fee, TDS on party commission, GST and service
                            // charge enter the party amount per ticket. Their sums are added on
                            // the receivable side so that a consistent bill compares equal.
                            if (double.Parse(dt.Rows[i]["TK_BONUS"].ToString()) != 0)
                            {
                                BONUS_VALUE = BONUS_VALUE + double.Parse(dt.Rows[i]["TK_BONUS"].ToString());
                                BONUS = double.Parse(dt.Rows[i]["TK_BONUS"].ToString());
                            }
                            else
                            {
                                BONUS = 0.0;
                            }
                            if (double.Parse(dt.Rows[i]["TK_RS_PSF"].ToString()) != 0)
                            {
                                TK_RS_PSF_VALUE = TK_RS_PSF_VALUE + double.Parse(dt.Rows[i]["TK_RS_PSF"].ToString());
                                TK_RS_PSF = double.Parse(dt.Rows[i]["TK_RS_PSF"].ToString());
                            }
                            else
                            {
                                TK_RS_PSF = 0.0;
                            }
                            // tk_rec_amt feeds two sums that always end equal. rec_comm_amt is
                            // used for the vendor discount line and the card adjustment, and
                            // iata_comm_amt for the IATA commission line, which has its own sign
                            // rule.
                            if (double.Parse(dt.Rows[i]["tk_rec_amt"].ToString()) != 0)
                            {
                                rec_comm_amt = rec_comm_amt + double.Parse(dt.Rows[i]["tk_rec_amt"].ToString());
                                rec_comm = double.Parse(dt.Rows[i]["tk_rec_amt"].ToString());
                                iata_comm_amt = iata_comm_amt + double.Parse(dt.Rows[i]["tk_rec_amt"].ToString());
                            }
                            else
                            {
                                rec_comm = 0.0;
                            }

                            // TDS on vendor commission and vendor service tax enter only the
                            // vendor amount per ticket, not the party amount. Their sums are added
                            // on the payable side instead.
                            if (double.Parse(dt.Rows[i]["TK_TDV_AMT"].ToString()) != 0)
                            {
                                tdsonvendorcommission_amt = tdsonvendorcommission_amt + double.Parse(dt.Rows[i]["TK_TDV_AMT"].ToString());
                                tdsonvendorcommission = double.Parse(dt.Rows[i]["TK_TDV_AMT"].ToString());
                            }
                            else
                            {
                                tdsonvendorcommission = 0.0;
                            }
                            if (double.Parse(dt.Rows[i]["TK_VEN_STAX"].ToString()) != 0)
                            {
                                vendorservicecharge_amt = vendorservicecharge_amt + double.Parse(dt.Rows[i]["TK_VEN_STAX"].ToString());
                                vendorservicecharge = double.Parse(dt.Rows[i]["TK_VEN_STAX"].ToString());
                            }
                            else
                            {
                                vendorservicecharge = 0.0;
                            }
                            // The six fare components are read for every ticket. They enter the
                            // two amounts only for tickets whose TK_CC_SET is not Y.
                            double fare1 = 0;
                            double ps_fee1 = 0;
                            double iatt1 = 0;
                            double insurance1 = 0;
                            double oc_tax1 = 0;
                            double fs1 = 0;
                            fare1 = double.Parse(dt.Rows[i]["tk_fare"].ToString());
                            ps_fee1 = double.Parse(dt.Rows[i]["tk_ps_fee"].ToString());
                            iatt1 = double.Parse(dt.Rows[i]["tk_iatt"].ToString());
                            insurance1 = double.Parse(dt.Rows[i]["tk_insuran"].ToString());
                            oc_tax1 = double.Parse(dt.Rows[i]["tk_oc_tax"].ToString());
                            fs1 = double.Parse(dt.Rows[i]["tk_fs"].ToString());


                            // TK_CC_SET Y leaves the fare components out of the party amount.
                            // Example: a non-card ticket with fare 1000, other components 0,
                            // service charge 50, commission 30 and nothing else adds 1000 + 50 -
                            // 30 = 1020 to ap_total. As a card ticket it would add only 20.
                            if (dt.Rows[i]["TK_CC_SET"].ToString().ToUpper() == "Y")
                            {
                                ap_total = ap_total + BONUS + TK_RS_PSF + TK_MNG_FEE + tk_service_charge + TK_TDP_AMT + tk_mfe_st - tkt_comm_amt - tk_hcp + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString());
                            }
                            else
                            {
                                ap_total = ap_total + fare1 + ps_fee1 + iatt1 + insurance1 + oc_tax1 + fs1 + BONUS + TK_RS_PSF + TK_MNG_FEE + tk_service_charge + TK_TDP_AMT + tk_mfe_st - tkt_comm_amt - tk_hcp + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString());
                            }

                            // The vendor amount follows the same card rule, with the P/non-P flag
                            // read from the first ticket row. Any flag other than P also subtracts
                            // this ticket's tk_rec_amt. Example: a non-card ticket with fare 1000,
                            // vendor service tax 18, tk_rec_amt 25 and flag not P adds 1000 + 18 -
                            // 25 = 993 to ar_total.
                            if (dt.Rows[i]["TK_CC_SET"].ToString().ToUpper() == "Y")
                            {
                                if (dt.Rows[0]["TK_PAD_REC"].ToString().ToUpper() == "P")
                                {
                                    ar_total = ar_total + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString()) + tdsonvendorcommission + vendorservicecharge;
                                }
                                else
                                {
                                    ar_total = ar_total + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString()) + tdsonvendorcommission - rec_comm + vendorservicecharge;
                                }
                            }
                            else
                            {
                                if (dt.Rows[0]["TK_PAD_REC"].ToString().ToUpper() == "P")
                                {
                                    ar_total = ar_total + fare1 + ps_fee1 + iatt1 + insurance1 + oc_tax1 + fs1 + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString()) + tdsonvendorcommission + vendorservicecharge;
                                }
                                else
                                {
                                    ar_total = ar_total + fare1 + ps_fee1 + iatt1 + insurance1 + oc_tax1 + fs1 + double.Parse(dt.Rows[i]["tk_ven_scg"].ToString()) + tdsonvendorcommission - rec_comm + vendorservicecharge;
                                }
                            }
                        }


                        ar_total = ar_total + roundoff;





                        // test is the absolute value of the OR total. It is added to both the
                        // payable and the receivable side, so it never changes whether they
                        // balance.
                        double test = tkt_or_amt;
                        if (test < 0)
                        {
                            test = test * -1;
                        }

                        string cardnumber = "";
                        string ccvoucher = "";
                        // Card payment is decided by the first ticket row only. cardnumber and
                        // ccvoucher later control the vendor discount adjustment and the three
                        // extra card lines.
                        if (dt.Rows[0]["TK_CREDIT_CC"].ToString().ToUpper() == "Y")
                        {
                            cardnumber = dt.Rows[0]["TK_CREDITCC_NO"].ToString();
                            ccvoucher = "Y";
                        }

                        // Both totals are built from the same ingredients so that a consistent
                        // bill compares equal. With flag P, the vendor discount (rec_comm_amt) is
                        // added on the payable side, as its debit line is posted, to match the
                        // IATA commission (iata_comm_amt) on the receivable side.
                        if (dt.Rows[0]["TK_PAD_REC"].ToString().ToUpper() == "P")
                        {
                            amtpayableaccounts = ap_total + tk_comm_amt + rec_comm_amt + tdsonvendorcommission_amt + test + vendorservicecharge_amt + roundoff;
                            amtreceivableaccounts = ar_total - tk_hcp_amt + tk_service_charge_amt + tk_mfe_st_amt + TK_TDP_AMT_VALUE + TK_MNG_FEE_VALUE + BONUS_VALUE + TK_RS_PSF_VALUE + iata_comm_amt + test;
                        }
                        else
                        {
                            // Example with flag not P and one non-card ticket with fare 1000,
                            // commission 30 and everything else zero. ap_total is 970, so payable
                            // is 970 + 30 = 1000. ar_total is 1000, so receivable is 1000. The two
                            // sides balance and posting goes ahead.
                            amtpayableaccounts = ap_total + tk_comm_amt + tdsonvendorcommission_amt + test + vendorservicecharge_amt + roundoff;
                            amtreceivableaccounts = ar_total - tk_hcp_amt + tk_service_charge_amt + tk_mfe_st_amt + TK_TDP_AMT_VALUE + TK_MNG_FEE_VALUE + BONUS_VALUE + TK_RS_PSF_VALUE + iata_comm_amt + test;
                        }

                        // The totals are compared rounded to two decimals, so a floating-point
                        // rounding difference does not fail the check; a real difference makes the
                        // method exit without posting or marking anything.
                        if (Math.Round(amtpayableaccounts, 2) == Math.Round(amtreceivableaccounts, 2))
                        {
                            string yearr = "";
                            // Vouchers live in a per-year database named dbname followed by the
                            // starting year of an April-to-March year. A bill dated January to
                            // March of year Y goes to the database for Y-1, and one from April on
                            // goes to Y's. billdate must parse with DateTime.Parse under the
                            // current culture, or the exception reaches the caller.
                            if (System.DateTime.Parse(billdate).Month < 4)
                            {
                                yearr = System.DateTime.Parse(billdate).AddYears(-1).Year.ToString();
                            }
                            else
                            {
                                yearr = System.DateTime.Parse(billdate).Year.ToString();
                            }

                            // Old vouchers for this bill number are deleted before any insert.
                            // Rerunning the method for the same bill therefore replaces its lines
                            // instead of adding a second set beside them.
                            str = "delete from " + SqlIdentifier(dbname + yearr) + ".dbo.voucher where vc_vouchno='" + SqlEscape(blivno) + "'";

                            UserAuthentication UpdateBillseries = new UserAuthentication();
                            UpdateBillseries.UpdateBillseries(str);

                            string acode = "";
                            string tr_desc = "";
                            string cvoucher = "";
                            // rs numbers the voucher lines from 1 and rises by one after each line
                            // written. Its values follow the posting order below, and a skipped
                            // line uses no number.
                            int rs = 1;
                            // Finds the PARTY account; the first match wins. If none exists, acode
                            // stays empty and the party line is still written in the non-G branch.
                            for (int i = 0; i < dt1.Rows.Count; i++)
                            {
                                if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "PARTY")
                                {
                                    acode = dt1.Rows[i]["vc_code"].ToString();

                                    break;

                                }
                            }

                            // The description is the first ticket's passenger, flight number and
                            // bill date as dd-MM-yyyy, separated by spaces. It is cut to 24
                            // characters, so a 30-character result keeps only its first 24.
                            tr_desc = dt.Rows[0]["tk_passger"].ToString() + " " + dt.Rows[0]["tk_flg_no"].ToString() + " " + System.DateTime.Parse(dt.Rows[0]["tk_bliv_dt"].ToString()).ToString("dd-MM-yyyy");

                            if (tr_desc.Length > 24)
                            {
                                tr_desc = tr_desc.Substring(0, 24);
                            }
                            // Every voucher line is dated with the first ticket's tk_bliv_dt in
                            // yyyy-MM-dd form, not with the billdate argument.
                            string DATE1 = System.DateTime.Parse(dt.Rows[0]["tk_bliv_dt"].ToString()).ToString("yyyy-MM-dd");

                            string muserid = userid;

                            // The first line debits the party with ap_total. With TK_DR_PVG G, the
                            // customer code is passed where the other branch passes the PARTY
                            // mapping code, and the following argument is left empty. Otherwise,
                            // the customer code follows the PARTY code.
                            if (dt.Rows[0]["TK_DR_PVG"].ToString().ToUpper() == "G")
                                insert_into_voucher("AIR", dt.Rows[0]["tk_cus_cod"].ToString(), DATE1, blivno, "", ap_total.ToString(), "D", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                            else
                                insert_into_voucher("AIR", acode, DATE1, blivno, dt.Rows[0]["tk_cus_cod"].ToString(), ap_total.ToString(), "D", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                            rs = rs + 1;

                            acode = "";
                            // Finds the VENDOR account for the credit line; the first matching row
                            // wins.
                            for (int i = 0; i < dt1.Rows.Count; i++)
                            {
                                if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "VENDOR")
                                {
                                    acode = dt1.Rows[i]["vc_code"].ToString();
                                    break;
                                }
                            }
                            // The vendor side is posted as a negated amount marked C, so an
                            // ar_total of 993 is written as -993.
                            ar_total = ar_total * -1;

                            tr_desc = dt.Rows[0]["tk_passger"].ToString() + " " + dt.Rows[0]["tk_flg_no"].ToString() + " " + System.DateTime.Parse(dt.Rows[0]["tk_bliv_dt"].ToString()).ToString("dd-MM-yyyy");

                            if (tr_desc.Length > 24)
                            {
                                tr_desc = tr_desc.Substring(0, 24);
                            }
                            // On a card bill the vendor discount total is taken off the vendor
                            // credit as well. The last card line below debits that total on its
                            // own.
                            if (ccvoucher == "Y")
                            {
                                ar_total = ar_total - rec_comm_amt;
                            }

                            // A vendor amount of exactly zero writes no vendor line and uses no
                            // sequence number. This can happen when card tickets carry no vendor
                            // charges.
                            if (ar_total != 0)
                            {
                                insert_into_voucher("AIR", acode, DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), ar_total.ToString(), "C", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }

                            // Card bills add three lines against account code 250010: a card
                            // credit carrying the card number, a matching debit for the vendor,
                            // and a debit of the vendor discount total. The description is rebuilt
                            // the same way as for the party line.
                            if (ccvoucher == "Y")
                            {
                                tr_desc = dt.Rows[0]["tk_passger"].ToString() + " " + dt.Rows[0]["tk_flg_no"].ToString() + " " + System.DateTime.Parse(dt.Rows[0]["tk_bliv_dt"].ToString()).ToString("dd-MM-yyyy");
                                if (tr_desc.Length > 24)
                                {
                                    tr_desc = tr_desc.Substring(0, 24);
                                }
                                // Example: with ar_total at -500 and TDS on vendor commission 10,
                                // the card credit is -500 + 10 = -490.
                                insert_into_voucher("CCC", "250010", DATE1, blivno, cardnumber, (ar_total + tdsonvendorcommission_amt + roundoff).ToString(), "C", rs.ToString(), muserid, tr_desc,dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;

                                // ar_total is made positive so that the vendor debit mirrors the
                                // card credit. In the same example it becomes 500, and the debit
                                // is 500 - 10 = 490.
                                if (ar_total < 0)
                                {
                                    ar_total = ar_total * -1;
                                }
                                insert_into_voucher("CCC", "250010", DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), (ar_total - tdsonvendorcommission_amt - roundoff).ToString(), "D", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;

                                insert_into_voucher("AIR", "250010", DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), rec_comm_amt.ToString(), "D", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }

                            acode = "";
                            // The ticket commission total is posted as one line whenever it is
                            // nonzero, keeping its sign. A negative amount is marked C and a
                            // positive one D.
                            if (tk_comm_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_COM_AMT")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                tr_desc = "COMMISSION ON TICKET";

                                if (tk_comm_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                insert_into_voucher("AIR", acode, DATE1, blivno, "", tk_comm_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }

                            acode = "";
                            // When the bill has any tk_rec_amt, up to two lines follow. The vendor
                            // discount is written only for flag P, and the IATA commission is
                            // written in every case.
                            if (rec_comm_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_REC_AMT")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                tr_desc = "DISCOUNT GIVEN BY VENDOR";
                                if (rec_comm_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }
                                // Only flag P posts the discount itself. For other flags it was
                                // already subtracted from ar_total ticket by ticket.
                                if (dt.Rows[0]["TK_PAD_REC"].ToString().ToUpper() == "P")
                                {
                                    insert_into_voucher("AIR", acode, DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), rec_comm_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                    rs = rs + 1;
                                }

                                // The IATA commission account depends on the first ticket's
                                // tk_dom_int. D selects the VENCOM_DOM mapping, and any other
                                // value selects VENCOM_INT.
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    string pts_pucode = "";
                                    if (dt.Rows[0]["tk_dom_int"].ToString() == "D")
                                        pts_pucode="VENCOM_DOM";
                                    else
                                        pts_pucode = "VENCOM_INT";


                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == pts_pucode)
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                // The IATA amount is forced to zero or below, so the line is a
                                // credit. Example: 25 becomes -25 and is marked C.
                                if (iata_comm_amt > 0)
                                {
                                    iata_comm_amt = iata_comm_amt * -1;
                                }
                                if (iata_comm_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "IATA COMMISSION RECIEVED";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", iata_comm_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;


                            }

                            acode = "";
                            // TDS on vendor commission keeps its sign. A positive total is posted
                            // as a debit and a negative one as a credit.
                            if (tdsonvendorcommission_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_TDV_AMT")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                if (tdsonvendorcommission_amt > 0)
                                { cvoucher = "D"; }
                                else { cvoucher = "C"; }

                                tr_desc = "TDS BY VENDOR ON COMMISSION";
                                string squery;
                                System.Data.DataTable dt22;
                                // A vendor-specific TDS head from LedgerTDSCode replaces the
                                // mapped account when one exists. It is matched on the first
                                // ticket's vendor and this database, and the first such row is
                                // used.
                                squery = "select * from PTS_b2b.dbo.LedgerTDSCode where VendorCode='" + SqlEscape(dt.Rows[0]["tk_vendor"].ToString()) + "' AND DBNAME='" + SqlEscape(dbname) + "'";
                                dt22 = new System.Data.DataTable();
                                UserAuthentication UpdateBillseries2 = new UserAuthentication();
                                dt22 = UpdateBillseries2.GetBlivseries(squery);
                                if (dt22.Rows.Count > 0)
                                    acode = dt22.Rows[0]["HeadCode"].ToString();
                                insert_into_voucher("AIR", acode, DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), tdsonvendorcommission_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;

                            }



                            acode = "";
                            // HC payable is posted with the sign it already has. Most of the fee
                            // lines after it are negated before posting instead.
                            if (tk_hcp_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_HC_PAYABLE")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                if (tk_hcp_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "HC PAYABLE ON COMMISSION";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", tk_hcp_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            if (tk_service_charge_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_SER_CHG")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }

                                // Service charges are negated before posting, so a positive total
                                // of 50 is written as -50 and marked C. GST on fees, TDS on party
                                // commission, management fee, BFC and BFC ST below follow the same
                                // pattern.
                                tk_service_charge_amt = -tk_service_charge_amt;
                                if (tk_service_charge_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "SERVICE CHARGES ON TICKET";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", tk_service_charge_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            // A negative OR total writes two lines. First it credits the negative
                            // amount to account 250010 for the vendor. Then, after flipping the
                            // sign, it debits the positive amount to the TK_OR_AMT account.
                            // Example: -40 gives a C line of -40 and a D line of 40, while a
                            // positive total gives only the D line.
                            if (tkt_or_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_OR_AMT")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                if (tkt_or_amt < 0)
                                {
                                    cvoucher = "C";

                                    tr_desc = "OR CHARGES ON TICKET";
                                    insert_into_voucher("AIR", "250010", DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), tkt_or_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                    rs = rs + 1;

                                    tkt_or_amt = tkt_or_amt * -1;
                                }

                                if (tkt_or_amt > 0)
                                {

                                    cvoucher = "D";
                                    tr_desc = "OR CHARGES ON TICKET";
                                    insert_into_voucher("AIR", acode, DATE1, blivno, dt.Rows[0]["tk_vendor"].ToString(), tkt_or_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                    rs = rs + 1;
                                }



                            }

                            acode = "";
                            // GST on management fee and service charge is negated before posting,
                            // so a positive sum becomes a credit.
                            if (tk_mfe_st_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_MFE_ST")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                tk_mfe_st_amt = tk_mfe_st_amt * -1;

                                if (tk_mfe_st_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "GST ON MFEE AND SERCHG";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", tk_mfe_st_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            // TDS on party commission is negated before posting, so a positive sum
                            // becomes a credit.
                            if (TK_TDP_AMT_VALUE != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_TDP_AMT")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                TK_TDP_AMT_VALUE = TK_TDP_AMT_VALUE * -1;

                                if (TK_TDP_AMT_VALUE < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "TDS ON PARTY COMMISSION";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", TK_TDP_AMT_VALUE.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            // The management fee sum is negated before posting, so a positive fee
                            // is written as a credit.
                            if (TK_MNG_FEE_VALUE != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_MNG_FEE")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                TK_MNG_FEE_VALUE = TK_MNG_FEE_VALUE * -1;

                                if (TK_MNG_FEE_VALUE < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "MANAGMENT FEES";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", TK_MNG_FEE_VALUE.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            // The bonus sum is negated before posting, so a positive bonus is
                            // written as a credit with description BFC.
                            if (BONUS_VALUE != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_BONUS")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                BONUS_VALUE = BONUS_VALUE * -1;
                                if (BONUS_VALUE < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "BFC";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", BONUS_VALUE.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }

                            acode = "";
                            // Vendor service tax keeps its own sign, so a positive total is posted
                            // as a debit, mirroring how it was added on the payable side.
                            if (vendorservicecharge_amt != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_VEN_STAX")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                
                                if (vendorservicecharge_amt < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "VENDOR SERVICE CHARGE";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", vendorservicecharge_amt.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }

                            acode = "";
                            // The round-off account is looked up again here. A line is written
                            // only when the amount is nonzero and a VENROUNDOFF code exists, and
                            // it reuses the previous line's description.
                            for (int i = 0; i < dt1.Rows.Count; i++)
                            {
                                if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "VENROUNDOFF")
                                {
                                    acode = dt1.Rows[i]["vc_code"].ToString();
                                    break;
                                }
                            }
                            if (roundoff != 0 && acode.Length > 0)
                            {
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", roundoff.ToString(), "D", rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            acode = "";
                            // The PSF sum is negated before posting, so a positive amount is
                            // written as a credit with description BFC ST.
                            if (TK_RS_PSF_VALUE != 0)
                            {
                                for (int i = 0; i < dt1.Rows.Count; i++)
                                {
                                    if (dt1.Rows[i]["TransactionCode"].ToString().ToUpper() == "TK_RS_PSF")
                                    {
                                        acode = dt1.Rows[i]["vc_code"].ToString();
                                        break;
                                    }
                                }
                                TK_RS_PSF_VALUE = TK_RS_PSF_VALUE * -1;

                                if (TK_RS_PSF_VALUE < 0)
                                {
                                    cvoucher = "C";
                                }
                                else
                                {
                                    cvoucher = "D";
                                }

                                tr_desc = "BFC ST";
                                insert_into_voucher("AIR", acode, DATE1, blivno, "", TK_RS_PSF_VALUE.ToString(), cvoucher, rs.ToString(), muserid, tr_desc, dt.Rows[0]["tk_sector"].ToString(), dt.Rows[0]["tk_tkt_no"].ToString(), dbname);
                                rs = rs + 1;
                            }


                            // Marks the order's flight header with billing_status DONE and this
                            // bill number. It runs after the last voucher line, so a failure in
                            // any insert above leaves the header unmarked.
                            str = "update pts_b2b.dbo.T_flt_header set billing_status='DONE',bill_no='" + SqlEscape(blivno) + "' where flt_headerid='" + SqlEscape(Orderid) + "'";

                            UserAuthentication UpdateHeader = new UserAuthentication();
                            UpdateHeader.UpdateBillseries(str);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }

}
