/*
 * Reconciles airline ticket entries across three sources: the pending reconciliation rows, a
 * portal booking table and an accounting table. Each row gets difference flags and a DONE or
 * PENDING status. AirlineRecothread fetches pending entries from a fixed start date up to
 * tomorrow. For ticket-type rows it compares fare, dates, GST, card and commission and updates
 * Reconcile_Data. It then calls updatepartyreconciledata, which reads party code, vendor,
 * commission and total from get_party_data_from_aldevex and get_party_data_from_portal as four
 * pipe-separated fields and writes the party differences. The party status can be DONE only when
 * the ticket status passed in is DONE. SearchLead is a separate endpoint that returns lead search
 * results to the signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using AdminPanelAPI.Models;
using System.Data.OleDb;
using System.Data;
using System.Web;
using System.Web.UI;
using ClosedXML;
using ClosedXML.Excel;
using System.Net.Mail;
using System.Web.Configuration;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Walks the rows of table 0 of the fetched DataSet one at a time. Table 1 of the same
        /// DataSet is used later as a card-number lookup. Rows whose Ticket_Type is not TKT, TKTT
        /// or EMDA skip the ticket comparison and reach the party check with tempStatus still
        /// empty, so the party status written for them is PENDING.
        /// </summary>
        public void AirlineRecothread()
        {
            DataSet dt = new DataSet();
            UserAuthentication obj = new UserAuthentication();
            // The end date is one day after today in yyyy-MM-dd form, so entries dated today fall
            // inside the requested period.
            dt = obj.GetPendingEntriesReco("2024-04-01", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), "AIR");
            // One slot for each of the five processentrytkt tasks started per row.
            var tempTasks = new Task<int>[5];
            DataTable tempTable = new DataTable();
            tempTable = dt.Tables[0];
            var i = 0;
            while (i < tempTable.Rows.Count)
            {
                int pp = 0;
                // Each task reads i when it runs. Task.WaitAll below returns only after all five
                // finish, and i is advanced only after that, so every task sees the current row.
                tempTasks[0] = Task.Factory.StartNew(() => processentrytkt(tempTable.Rows[i]["Record_no"].ToString(), tempTable));
                tempTasks[1] = Task.Factory.StartNew(() => processentrytkt(tempTable.Rows[i]["Record_no"].ToString(), tempTable));
                tempTasks[2] = Task.Factory.StartNew(() => processentrytkt(tempTable.Rows[i]["Record_no"].ToString(), tempTable));
                tempTasks[3] = Task.Factory.StartNew(() => processentrytkt(tempTable.Rows[i]["Record_no"].ToString(), tempTable));
                tempTasks[4] = Task.Factory.StartNew(() => processentrytkt(tempTable.Rows[i]["Record_no"].ToString(), tempTable));
                Task.WaitAll(tempTasks);

                // These per-row results are declared inside the loop, so no value from the
                // previous row carries into this one.
                String tempRecID = "";
                String tempIssueDate = "";
                String tempStatus = "";
                String tempTicketNo = "";
                String tempTicketType = "";
                String tempVendorGst = "";
                String airline = "";

                // Fields that keep "NA" stand for "no accounting row found". The card number is
                // then compared against that marker, so a ticket with no accounting row matches
                // only a card value that is also "NA".
                String ipay = "", airlineOc = "", ccSet = "", aldevexCcSet = "", aldevexCardNo = "NA", yInvCustCode = "NA", efDate = "NA", Vendor = "NA", tDate = "NA", portalDate = "", amountDiff = "", gstDiff = "", ccDiff = "", dateDiff = "", commAmountdiff = "", cardno = "";

                // Amounts from the three sources start at 0. A source with no matching rows
                // therefore takes part in the comparisons below as 0.
                double totalfare = 0.00, gstAmount = 0.00, portalGst = 0.00, bspamount = 0.00, bspRecComm = 0.00,
                     aldevexFare = 0.00, aldevexGst = 0.00, aldevexRecComm = 0.00, portalFare = 0.00, ocAmount = 0.00, aldevexOcTax = 0.00, portalOc = 0.00;
                tempRecID = tempTable.Rows[i]["Record_no"].ToString();
                try
                {
                    // An unreadable Transaction_date throws here. The empty catch at the end of
                    // the loop body then skips the whole row, including the party update, and
                    // nothing is written for it.
                    tempIssueDate = DateTime.Parse(tempTable.Rows[i]["Transaction_date"].ToString()).ToString("yyyy-MM-dd");
                    tempTicketNo = tempTable.Rows[i]["ticket_no"].ToString();
                    tempTicketType = tempTable.Rows[i]["Ticket_Type"].ToString();
                    tempVendorGst = tempTable.Rows[i]["Airline_GST"].ToString();
                    // Type matching ignores surrounding spaces and case. Any other type, SPDR
                    // included, skips the ticket comparison and its update.
                    if (tempTicketType.Trim().ToUpper() == "TKT" || tempTicketType.Trim().ToUpper() == "TKTT" || tempTicketType.Trim().ToUpper() == "EMDA")
                    {
                        // airline_total must parse as a number. An empty value throws and the row
                        // is skipped through the catch below.
                        totalfare = Double.Parse(tempTable.Rows[i]["airline_total"].ToString());
                        airline = tempTable.Rows[i]["airline"].ToString();
                        cardno = tempTable.Rows[i]["airline_cardno"].ToString();
                        airlineOc = tempTable.Rows[i]["airline_oc"].ToString();

                        DataSet dt1 = new DataSet();
                        // Table 0 is treated as the accounting record, and only its first row is
                        // read. Table 1 holds the portal rows, which are filtered and summed
                        // below.
                        dt1 = obj.GetTicketDataAldevex_Portal(tempIssueDate, tempTicketNo);
                        DataTable t_dt_aldevex = new DataTable();
                        t_dt_aldevex = dt1.Tables[0];
                        DataTable t_dt_201 = new DataTable();
                        t_dt_201 = dt1.Tables[1];

                        // With no accounting row, aldevexFare, aldevexGst and the others stay 0 and efDate
                        // stays "NA". The amount and date checks then mismatch unless the portal
                        // side is also empty.
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            aldevexFare = Double.Parse(t_dt_aldevex.Rows[0]["FARE"].ToString());
                            aldevexGst = Double.Parse(t_dt_aldevex.Rows[0]["gst"].ToString());
                            efDate = DateTime.Parse(t_dt_aldevex.Rows[0]["tk_bliv_dt"].ToString()).ToString("yyyy-MM-dd");
                            Vendor = t_dt_aldevex.Rows[0]["tk_vendor"].ToString();
                            yInvCustCode = t_dt_aldevex.Rows[0]["tk_cus_cod"].ToString();
                            aldevexRecComm = Double.Parse(t_dt_aldevex.Rows[0]["rec_com"].ToString());
                            aldevexOcTax = Double.Parse(t_dt_aldevex.Rows[0]["tk_oc_tax"].ToString());
                            aldevexCcSet = t_dt_aldevex.Rows[0]["TK_CC_SET"].ToString();
                            aldevexCardNo = t_dt_aldevex.Rows[0]["tk_creditcc_no"].ToString();
                        }

                        double venComm = 0.00;
                        // venComm and the portal sums build up over every portal row that passes
                        // both filters. A ticket with several portal entries on its issue date is
                        // compared as their total.
                        if (t_dt_201.Rows.Count > 0)
                        {
                            double gtemp = 0;
                            for (int x = 0; x < t_dt_201.Rows.Count; x++)
                            {
                                // Only OFF and GEN request types count. ccSet, ipay and tDate are
                                // overwritten by each such row before the date check, so the last
                                // OFF or GEN row sets them even if its date differs.
                                if (t_dt_201.Rows[x]["reqtype"].ToString().ToUpper().Trim() == "OFF" || t_dt_201.Rows[x]["reqtype"].ToString().ToUpper().Trim() == "GEN")
                                {
                                    ccSet = t_dt_201.Rows[x]["CCset"].ToString();
                                    ipay = t_dt_201.Rows[x]["issuedbycc"].ToString();
                                    // A creationdate of three characters or fewer, such as an
                                    // empty one, counts as absent, and createdate is parsed
                                    // instead. If createdate is unreadable too, the row is skipped
                                    // through the catch.
                                    if (t_dt_201.Rows[x]["creationdate"].ToString().Length > 3)
                                    {
                                        tDate = DateTime.Parse(t_dt_201.Rows[x]["creationdate"].ToString()).ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        tDate = DateTime.Parse(t_dt_201.Rows[x]["createdate"].ToString()).ToString("yyyy-MM-dd");
                                    }

                                    // Only portal rows created on the same day as the ticket's
                                    // issue date are added to the portal fare, GST, OC and
                                    // commission sums.
                                    if (tempIssueDate == DateTime.Parse(tDate).ToString("yyyy-MM-dd") && t_dt_201.Rows[x]["reqtype"].ToString() != "RE ")
                                    {
                                        // For ticket numbers longer than seven characters, the
                                        // row's ven_comm is subtracted from its fare, except for
                                        // the one named airline value, which adds the fare as it
                                        // is. Example: fare 5000 and ven_comm 150 add 4850; the
                                        // exempt airline adds 5000.
                                        if (tempTicketNo.Length > 7 && airline.ToUpper() == "GALILEO")
                                        {
                                            portalFare += Double.Parse(t_dt_201.Rows[x]["fare"].ToString());
                                        }
                                        else if (tempTicketNo.Length > 7)
                                        {
                                            portalFare = portalFare + Double.Parse(t_dt_201.Rows[x]["fare"].ToString()) - Double.Parse(t_dt_201.Rows[x]["ven_comm"].ToString());
                                        }
                                        else
                                        {
                                            portalFare += Double.Parse(t_dt_201.Rows[x]["fare"].ToString());
                                        }
                                        // GST falls back to the ebt column when gst is zero or
                                        // negative. Example: gst 180 adds 180 and ebt is ignored;
                                        // gst 0 with ebt 240 adds 240.
                                        gtemp = Double.Parse(t_dt_201.Rows[x]["gst"].ToString());
                                        if (gtemp > 0)
                                        {
                                            portalGst += gtemp;
                                        }
                                        else
                                        {
                                            portalGst += Double.Parse(t_dt_201.Rows[x]["ebt"].ToString());
                                        }
                                        portalOc += Double.Parse(t_dt_201.Rows[x]["portaloc"].ToString());
                                        bspRecComm += Double.Parse(t_dt_201.Rows[x]["bsp_rec_com"].ToString());
                                        venComm += Double.Parse(t_dt_201.Rows[x]["ven_comm"].ToString());
                                    }
                                }
                            }
                        }
                        // portalTotal starts as the summed portal fare. The BSPDOM amount branch
                        // below may raise it by venComm, and the card-settled branch may zero it,
                        // and that adjusted value is what gets stored as Portal_Total.
                        double portalTotal = portalFare;
                        // The portal date is taken as the ticket's issue date, because only portal
                        // rows from that day were summed.
                        portalDate = tempIssueDate;
                        if (airline.ToUpper() == "BSPDOM")
                        {
                            // An empty BSPAMOUNT leaves bspamount at 0. A negative one is turned
                            // positive. Example: -12000 becomes 12000.
                            if (tempTable.Rows[i]["BSPAMOUNT"].ToString().Length > 0)
                            {
                                bspamount = Double.Parse(tempTable.Rows[i]["BSPAMOUNT"].ToString());
                            }

                            if (bspamount < 0)
                            {
                                bspamount = bspamount * -1;
                            }
                        }
                        // A vendor GST of "NA" or empty counts as 0. Any other text must parse as
                        // a number, or the row is skipped.
                        if (tempVendorGst == "NA" || tempVendorGst == "")
                        {
                            gstAmount = 0.00;
                        }
                        else
                        {
                            gstAmount = Double.Parse(tempVendorGst);
                        }

                        // Amounts match only when all three are exactly equal as doubles, with no
                        // tolerance. Example: 9800, 9800 and 9800.01 give Amount Mismatch.
                        if (totalfare == portalTotal && totalfare == aldevexFare && aldevexFare == portalTotal)
                        {
                            amountDiff = "";
                        }
                        else if (ccSet == "Y" && aldevexCcSet == "Y" && totalfare == 0)
                        {
                            amountDiff = "";
                            portalTotal = 0;
                            aldevexFare = 0;
                        }
                        else if (aldevexFare == portalTotal && airline.ToUpper() == "BSPDOM")
                        {
                            aldevexFare += aldevexRecComm;
                            portalTotal += venComm;
                            if (aldevexFare == portalTotal && aldevexFare == bspamount && bspamount == portalTotal)
                            {
                                amountDiff = "";
                            }
                            else
                            {
                                amountDiff = "Amount Mismatch";
                            }
                        }
                        else
                        {
                            amountDiff = "Amount Mismatch";
                        }

                        // The date check passes only when the accounting billing date and the
                        // portal creation date both equal the issue date. If no OFF or GEN portal
                        // row exists, tDate stays "NA" and this gives Date Mismatch.
                        if (portalDate == efDate && portalDate == tDate && tDate == efDate)
                        {
                            dateDiff = "";
                        }
                        else
                        {
                            dateDiff = "Date Mismatch";
                        }

                        // GST needs exact equality across vendor, portal and accounting. The one
                        // named airline value below is never flagged for GST.
                        if (gstAmount == portalGst && gstAmount == aldevexGst && aldevexGst == portalGst)
                        {
                            gstDiff = "";
                        }
                        else if (airline.ToUpper() == "AIRASIA")
                        {
                            gstDiff = "";
                        }
                        else
                        {
                            gstDiff = "GST Difference";
                        }

                        // aldevexCardNo is the accounting row's card, or "NA" when there is no
                        // accounting row.
                        if (cardno == aldevexCardNo || cardno.ToUpper() == "BSPDOM")
                        {
                            ccDiff = "";
                        }
                        else
                        {
                            // No card difference is flagged when the accounting customer code is
                            // "000105", or when the portal issuedbycc is anything other than YES
                            // in any case.
                            if (yInvCustCode == "000105")
                            {
                                ccDiff = "";
                            }
                            else if (ipay.ToUpper() != "YES")
                            {
                                ccDiff = "";
                            }
                            else
                            {
                                DataTable filteredTable = new DataTable();
                                // The airline card is looked up by aircardno in table 1 of the
                                // pending DataSet. Single quotes are doubled so the value stays
                                // one literal inside the Select filter expression.
                                DataRow[] foundRows = dt.Tables[1].Select("aircardno='" + cardno.Replace("'", "''") + "'");
                                foreach (DataRow row in foundRows)
                                {
                                    filteredTable.ImportRow(row);
                                }
                                // If a mapping row is found, the first row's AldevexCode replaces
                                // cardno before the final compare. Example: card A mapped to code
                                // B matches when the accounting card is B. With no mapping row,
                                // the raw card is compared.
                                if (filteredTable.Rows.Count > 0)
                                    cardno = filteredTable.Rows[0]["AldevexCode"].ToString();
                                if (cardno == aldevexCardNo)
                                    ccDiff = "";
                                else
                                    ccDiff = "Credit Card Mismatch";
                            }
                        }

                        // An empty airline_oc leaves ocAmount at 0. Any other text must parse as a
                        // number, or the row is skipped.
                        if (airlineOc.Length > 0)
                            ocAmount = Double.Parse(airlineOc);
                        // The airline value picks one of three commission rules: a tolerance band
                        // for BSPDOM, no check for the four listed values, and exact three-way
                        // equality of OC amounts for the rest.
                        if (airline.ToUpper() == "BSPDOM")
                        {
                            // BSPDOM commission allows a ±4 band around accounting rec_com.
                            // Example: with aldevexRecComm 200, any ocAmount from 196 to 204 passes, as long
                            // as the portal vendor commission is exactly 200.
                            if (ocAmount >= aldevexRecComm - 4 && ocAmount <= aldevexRecComm + 4 && aldevexRecComm == venComm)
                            {
                                commAmountdiff = "";
                            }
                            else
                            {
                                commAmountdiff = "Commission Mismatch";
                            }
                        }
                        else if (airline.ToUpper().Trim() == "AIRASIA" || airline.ToUpper().Trim() == "SABRE" || airline.ToUpper().Trim() == "AMADEUS" || airline.ToUpper().Trim() == "GALILEO")
                        {
                            commAmountdiff = "";
                            // For these GDS and AIRASIA sources the commission is not compared.
                            // aldevexOcTax is zeroed so that the stored accounting OC shows 0.
                            aldevexOcTax = 0.00;
                        }
                        else
                        {
                            // For all other airlines, the airline OC, portal OC and accounting OC
                            // tax must be exactly equal.
                            if (ocAmount == portalOc && ocAmount == aldevexOcTax && aldevexOcTax == portalOc)
                            {
                                commAmountdiff = "";
                            }
                            else
                            {
                                commAmountdiff = "Commission Mismatch";
                            }
                        }

                        String commAmount = "";
                        // The value stored as aldevex_oc is rec_com for BSPDOM and three of the
                        // listed values. For the others it is the OC tax, which for the one listed
                        // value outside this condition was zeroed above, so 0 is stored.
                        if (airline.ToUpper() == "BSPDOM" || airline.ToUpper().Trim() == "SABRE" || airline.ToUpper().Trim() == "AMADEUS" || airline.ToUpper().Trim() == "GALILEO")
                            commAmount = aldevexRecComm.ToString();
                        else
                            commAmount = aldevexOcTax.ToString();

                        String sq_update_t = "";
                        // The status is DONE only when all five difference strings are empty. Any
                        // single flag makes the row PENDING.
                        if (commAmountdiff.Length < 1 && amountDiff.Length < 1 && ccDiff.Length < 1 && gstDiff.Length < 1 && dateDiff.Length < 1)
                            tempStatus = "DONE";
                        else
                            tempStatus = "PENDING";
                        // The update also resets modify_status to empty and modify_date to NULL
                        // each time a row is reconciled.
                        sq_update_t = "update Reconcile_Data set airline_oc=@airline_oc,airline_gst=@airline_gst,Amount_diff=@Amount_diff,Date_diff=@Date_diff,GST_diff=@GST_diff,Comm_diff=@Comm_diff,card_diff=@card_diff,Aldevex_Vendor_code=@Aldevex_Vendor_code,Portal_Booking_date=@Portal_Booking_date,Aldevex_Billing_date=@Aldevex_Billing_date,Portal_Total=@Portal_Total,Aldevex_Total=@Aldevex_Total,Portal_GST=@Portal_GST,Aldevex_GST=@Aldevex_GST,aldevex_cardno=@aldevex_cardno,portal_oc=@portal_oc,aldevex_oc=@aldevex_oc,modify_status='',modify_date=NULL,status=@status where record_no=@record_no";
                        // Values are passed positionally to updatereco, so their order here has to
                        // follow its parameter list. A reordering would write values into the
                        // wrong columns without any error.
                        obj.updatereco(sq_update_t, airlineOc, gstAmount.ToString(), amountDiff, dateDiff, gstDiff, commAmountdiff, ccDiff, Vendor, tDate, efDate, portalTotal.ToString(), aldevexFare.ToString(), portalGst.ToString(), aldevexGst.ToString(), aldevexCardNo, portalOc.ToString(), commAmount, tempRecID, tempStatus);
                    }
                    // Every ticket type except SPDR gets the party check, including the non-ticket
                    // types that skipped the block above. For those, airline and tempStatus are
                    // still empty here.
                    if (tempTicketType.Trim().ToUpper() != "SPDR")
                    {
                        updatepartyreconciledata(tempRecID, tempTicketNo, tempTicketType, airline, tempIssueDate, tempStatus);
                    }
                }
                catch (Exception ex)
                {

                }
                // The increment sits outside the try, so a row that throws still advances the loop
                // to the next row.
                i++;
            }
        }

        /// <summary>
        /// Returns 0 for any record number and table. The five tasks in AirlineRecothread only wait
        /// for it to finish.
        /// </summary>
        public int processentrytkt(String recno, DataTable dt)
        {
            return 0;
        }

        /// <summary>
        /// Compares party code, vendor code, party commission and party total between the
        /// accounting and portal getters, then writes the eight values, four difference flags and a
        /// status for recordno. Any exception, such as an unparsable commission, ends the method
        /// with no update written.
        /// </summary>
        protected void updatepartyreconciledata(String recordno, String ticketno, String ticket_type, String airline, String airlinedate, String oldstatus)
        {
            try
            {
                String sqlupdate = "";
                String PartypClickdata = "";
                String Partygdsdata = "";
                String partyDiff = "";
                String vendorDiff = "";
                String commDiff = "";
                String totalDiff = "";
                PartypClickdata = get_party_data_from_aldevex(ticketno, ticket_type, airline, airlinedate);
                string aldevexPartyCode = "";
                string yatravendorcode = "";
                string yatrapartycomm = "";
                string yatrapartytoal = "";
                // Each getter returns four pipe-separated fields: party code, vendor code,
                // commission and total. A string with fewer than four parts throws on indexing,
                // and the catch then skips the update.
                string[] str = PartypClickdata.Split('|');
                aldevexPartyCode = str[0].ToString();
                yatravendorcode = str[1].ToString();
                yatrapartycomm = str[2].ToString();
                yatrapartytoal = str[3].ToString();

                Partygdsdata = get_party_data_from_portal(ticketno, ticket_type, airline, airlinedate);
                string portalPartyCode = "";
                string portalvendorcode = "";
                string portalpartycomm = "";
                string portalpartytot = "";
                string[] str1 = Partygdsdata.Split('|');
                portalPartyCode = str1[0].ToString();
                portalvendorcode = str1[1].ToString();
                portalpartycomm = str1[2].ToString();
                portalpartytot = str1[3].ToString();


                // Only an exact, case-insensitive "RAIL REFUND" type clears all four party flags.
                // Other rail types still go through the comparisons.
                if (ticket_type.ToUpper() == "RAIL REFUND")
                {
                    partyDiff = "";
                    vendorDiff = "";
                    commDiff = "";
                    totalDiff = "";
                }
                else
                {
                    // "NA" on either side counts as a mismatch. A record found in neither source
                    // is still flagged PARTY MISMATCH.
                    if (aldevexPartyCode == "NA" || portalPartyCode == "NA")
                    {
                        partyDiff = "PARTY MISMATCH";
                    }
                    else if (aldevexPartyCode == portalPartyCode)
                    {
                        partyDiff = "";
                    }
                    else
                    {
                        partyDiff = "PARTY MISMATCH";
                    }

                    // Vendor codes are compared as exact strings, case and spaces included.
                    if (yatravendorcode == "NA" || portalvendorcode == "NA")
                    {
                        vendorDiff = "VENDOR MISMATCH";
                    }
                    else if (yatravendorcode == portalvendorcode)
                    {
                        vendorDiff = "";
                    }
                    else
                    {
                        vendorDiff = "VENDOR MISMATCH";
                    }

                    // Commissions are compared as parsed numbers, so "12.50" and "12.5" match.
                    // Non-numeric text other than "NA" throws and skips the update.
                    if (yatrapartycomm == "NA" || portalpartycomm == "NA")
                    {
                        commDiff = "PARTY COMMISSION MISMATCH";
                    }
                    else if (Double.Parse(yatrapartycomm) == Double.Parse(portalpartycomm))
                    {
                        commDiff = "";
                    }
                    else
                    {
                        commDiff = "PARTY COMMISSION MISMATCH";
                    }

                    double d1 = 0;
                    double d2 = 0;

                    // Totals of "NA" stay 0 here. The "NA" check below still flags them, so the 0
                    // is never compared.
                    if (yatrapartytoal != "NA")
                    {
                        d1 = double.Parse(yatrapartytoal);
                    }
                    if (portalpartytot != "NA")
                    {
                        d2 = double.Parse(portalpartytot);
                    }
                    // Totals are compared by absolute value rounded to whole units. Example:
                    // -1500.4 and 1499.6 both become 1500 and match, while 1500 and 1502 do not.
                    if (d1 < 0)
                    {
                        d1 = d1 * -1;
                    }
                    if (d2 < 0)
                    {
                        d2 = d2 * -1;
                    }

                    if (yatrapartytoal == "NA" || portalpartytot == "NA")
                    {
                        totalDiff = "PARTY TOTAL MISMATCH";
                    }
                    else if (Math.Round(d1, 0) == Math.Round(d2, 0))
                    {
                        totalDiff = "";
                    }
                    else
                    {
                        totalDiff = "PARTY TOTAL MISMATCH";
                    }
                }
                string PartyUpdateStatus = "";
                // The party status is DONE only when all four party flags are empty.
                if (partyDiff.Length == 0 && vendorDiff.Length == 0 && commDiff.Length == 0 && totalDiff.Length == 0)
                {
                    PartyUpdateStatus = "DONE";
                }
                else
                {
                    PartyUpdateStatus = "PENDING";
                }
                // The ticket status from AirlineRecothread acts as a gate. DONE is written only
                // when both the ticket check and the party check passed; an empty or PENDING old
                // status always yields PENDING.
                if (oldstatus.ToUpper() == "DONE" && PartyUpdateStatus == "DONE")
                {
                    PartyUpdateStatus = "DONE";
                }
                else
                {
                    PartyUpdateStatus = "PENDING";
                }

                // This update overwrites the Reconcile_Data status set by the ticket update for
                // the same record_no, so the combined status is what remains.
                sqlupdate = "update reconcile_data set portal_party_code=@portalcuscod,aldevex_party_code=@yatracuscod,portal_vendor_code=@portalvencod,Aldevex_Vendor_code=@yatravencod,portal_party_comm=@portalpartycom,aldevex_party_comm=@yatrapartycom,portal_party_total=@portalpartytot,aldevex_party_total=@yatrapartytot,party_code_diff=@partydiff,ven_code_diff=@vendiff,party_com_diff=@comdiff,party_total_diff=@totaldiff,status=@status where record_no=@record_no";
                UserAuthentication obj = new UserAuthentication();
                // Arguments are positional, so their order must follow updaterecoparty's parameter
                // list.
                obj.updaterecoparty(sqlupdate, portalPartyCode, aldevexPartyCode, portalvendorcode, yatravendorcode, portalpartycomm, yatrapartycomm, portalpartytot, yatrapartytoal, partyDiff, vendorDiff, commDiff, totalDiff, PartyUpdateStatus, recordno);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the portal-side "party|vendor|commission|total" string. It starts as
        /// "NA|NA|NA|NA" and keeps that value whenever no branch replaces it or an exception
        /// occurs.
        /// </summary>
        protected string get_party_data_from_portal(String ticketno, String issuetype, String vendor, string billdate)
        {
            string results = "NA|NA|NA|NA";
            try
            {
                string SqlCommand = "";
                DataSet dsAir = new DataSet();
                UserAuthentication obj = new UserAuthentication();
                // The portal party DataSet is fetched before the branch on vendor and type, using
                // the full ticket number and bill date.
                dsAir = obj.GetTicketDataAldevex_Portal_Party(billdate, ticketno);
                DataTable t_dt_aldevex = new DataTable();
                t_dt_aldevex.Reset();
                t_dt_aldevex = dsAir.Tables[0];
                // Vendor values here are compared exactly as given, without upper-casing. The
                // three rail vendor values take the rail branch and all others take the air
                // branch.
                if (vendor != "JUSTCLICK" && vendor != "JUSTCLICK_2" && vendor != "IRCTC")
                {
                    // Contains matches TKT, TKTT, EMDA and any type that includes one of these.
                    // That check comes before the refund check, so a type containing both kinds of
                    // text takes this branch.
                    if (issuetype.ToUpper().Contains("TKT") || issuetype.ToUpper().Contains("EMDA"))
                    {
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            double Portal_AirFare = 0;
                            double Portal_total = 0;

                            // Adult, child and infant fare results are summed across rows,
                            // skipping empty cells. This fare sum fills the commission field of
                            // the result.
                            for (int y = 0; y < t_dt_aldevex.Rows.Count; y++)
                            {
                                if (t_dt_aldevex.Rows[y]["resultadt"].ToString().Length > 0)
                                {
                                    Portal_AirFare += Double.Parse(t_dt_aldevex.Rows[y]["resultadt"].ToString());
                                }
                                if (t_dt_aldevex.Rows[y]["resultchd"].ToString().Length > 0)
                                {
                                    Portal_AirFare += Double.Parse(t_dt_aldevex.Rows[y]["resultchd"].ToString());
                                }
                                if (t_dt_aldevex.Rows[y]["resultinf"].ToString().Length > 0)
                                {
                                    Portal_AirFare += Double.Parse(t_dt_aldevex.Rows[y]["resultinf"].ToString());
                                }
                                // For card-settled rows the airline net amount is subtracted from
                                // the party net amount. Example: party 10000 and airline 9000 add
                                // 1000 when cc_set is Y, and 10000 otherwise.
                                if (t_dt_aldevex.Rows[y]["cc_set"].ToString().ToUpper() == "Y")
                                {
                                    Portal_total = Portal_total + Double.Parse(t_dt_aldevex.Rows[y]["party_net_amt"].ToString()) - Double.Parse(t_dt_aldevex.Rows[y]["airline_net_amt"].ToString());
                                }
                                else
                                {
                                    Portal_total += Double.Parse(t_dt_aldevex.Rows[y]["party_net_amt"].ToString());
                                }
                            }

                            // Party code and vendor come from the first row only. The fare and
                            // total are the sums over all rows.
                            results = t_dt_aldevex.Rows[0]["cus_cod"].ToString() + "|" + t_dt_aldevex.Rows[0]["tk_vendor"].ToString() + "|" + Portal_AirFare.ToString() + "|" + Portal_total.ToString();
                        }
                    }
                    else if (issuetype.ToUpper().Contains("RFND") || issuetype.ToUpper().Contains("REFUND"))
                    {
                        string partycode = "";
                        // Ticket numbers shorter than ten characters use the query with ticketno
                        // so rows can be grouped per ticket. Longer numbers take only the top
                        // matching row.
                        if (ticketno.Length < 10)
                        {
                            SqlCommand = "SELECT PARTY_CODE,net_refund_party AS RFDAMT,COMM,vendor,firstname,ticketno FROM REFUNDS WHERE TICKETNO LIKE '%" + ticketno + "%' and refund_date='" + billdate + "'";
                        }
                        else
                        {
                            SqlCommand = "SELECT TOP(1)party_code,Net_Refund_Party AS RFDAMT,COMM,vendor FROM REFUNDS WHERE TICKETNO LIKE '%" + ticketno + "%' and refund_date='" + billdate + "'";
                        }
                        DataTable t_dt_refund = new DataTable();
                        t_dt_refund.Reset();
                        if (t_dt_refund.Rows.Count > 0)
                        {
                            double Gross = 0;
                            double NR = 0;
                            if (ticketno.Length < 10)
                            {
                                DataView view = new DataView(t_dt_refund);
                                // Distinct ticket numbers are taken so that each ticket
                                // contributes only the first row of its group to the sums.
                                DataTable distinctValues = view.ToTable(true, "ticketno");
                                for (int y = 0; y < distinctValues.Rows.Count; y++)
                                {
                                    DataTable t_dt_refund1 = new DataTable();
                                    t_dt_refund1 = t_dt_refund.Clone();
                                    DataRow[] foundRows = t_dt_refund.Select("ticketno='" + distinctValues.Rows[y]["ticketno"].ToString() + "'");
                                    foreach (DataRow row in foundRows)
                                    {
                                        t_dt_refund1.ImportRow(row);
                                    }
                                    if (t_dt_refund1.Rows[0]["RFDAMT"].ToString().Length > 0)
                                    {
                                        if (t_dt_refund1.Rows[0]["ticketno"].ToString().ToUpper() == "")
                                        {
                                            NR += Double.Parse(t_dt_refund1.Rows[0]["RFDAMT"].ToString());
                                            partycode = t_dt_refund1.Rows[0]["PARTY_CODE"].ToString();
                                        }
                                    }

                                    if (t_dt_refund1.Rows[0]["COMM"].ToString().Length > 0)
                                    {
                                        if (t_dt_refund1.Rows[0]["ticketno"].ToString().ToUpper() == "")
                                        {
                                            Gross += Double.Parse(t_dt_refund1.Rows[0]["COMM"].ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (t_dt_refund.Rows[0]["RFDAMT"].ToString().Length > 0)
                                {
                                    NR = Double.Parse(t_dt_refund.Rows[0]["RFDAMT"].ToString());
                                }
                                if (t_dt_refund.Rows[0]["RFDAMT"].ToString().Length > 0)
                                {
                                    Gross = Double.Parse(t_dt_refund.Rows[0]["COMM"].ToString());
                                }
                                partycode = t_dt_refund.Rows[0]["party_code"].ToString().ToUpper();

                            }
                            // In the refund result the commission field carries Gross, the COMM
                            // value, and the total field carries NR, the net refund to the party.
                            results = partycode + "|" + t_dt_refund.Rows[0]["vendor"].ToString() + "|" + Gross + "|" + NR;
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                }
                else if (vendor == "JUSTCLICK" || vendor == "JUSTCLICK_2" || vendor == "IRCTC")
                {
                    if (issuetype.ToUpper().Contains("RAIL BOOKING"))
                    {
                        // For rail bookings the total is fare plus both service charges and the
                        // misc charge, minus discount, grouped by party and vendor code.
                        SqlCommand = "select distinct(party_code), sum(fare+schg+venschg-discount+misc_schg) as total,vendor_code,sum(discount) as discount from rail_ticket where pnr_no like '%" + ticketno + "%' group by party_code,vendor_code";
                        DataTable t_dt_rail = new DataTable();
                        t_dt_rail.Reset();
                        if (t_dt_rail.Rows.Count > 0)
                        {
                            double Portal_Commission = 0;
                            double Portal_DiffRails = 0;
                            if (t_dt_rail.Rows[0]["total"].ToString().Length > 0)
                            {
                                Portal_DiffRails = Double.Parse(t_dt_rail.Rows[0]["total"].ToString());
                            }
                            if (t_dt_rail.Rows[0]["discount"].ToString().Length > 0)
                            {
                                Portal_Commission = Double.Parse(t_dt_rail.Rows[0]["discount"].ToString());
                            }
                            // The third and fourth fields carry the discount and total column text
                            // exactly as read, not the parsed doubles above.
                            results = t_dt_rail.Rows[0]["party_code"].ToString() + "|" + t_dt_rail.Rows[0]["vendor_code"].ToString() + "|" + t_dt_rail.Rows[0]["discount"].ToString() + "|" + t_dt_rail.Rows[0]["total"].ToString();
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                return results;
            }
        }

        /// <summary>
        /// Builds the accounting-side "party|vendor|commission|total" string. It defaults to
        /// "NA|NA|NA|NA" when nothing matches or an exception occurs.
        /// </summary>
        protected string get_party_data_from_aldevex(String ticketno, String issuetype, String vendor, string billdate)
        {
            string results = "NA|NA|NA|NA";
            try
            {
                DataSet dsAir = new DataSet();
                UserAuthentication obj = new UserAuthentication();
                // The accounting DataSet is fetched with the full ticket number before the
                // trimming below, so only the refund query uses the trimmed number.
                dsAir = obj.GetTicketDataAldevex_Portal_Party_Aldevex(billdate, ticketno);
                // Unlike the portal getter, vendor values here are upper-cased before comparison,
                // so any casing of the three rail values selects the rail branch.
                if (vendor.ToUpper() != "JUSTCLICK" && vendor.ToUpper() != "JUSTCLICK_2" && vendor.ToUpper() != "IRCTC")
                {
                    // A 13-character ticket keeps its last ten characters. Example:
                    // "ABC1234567890" becomes "1234567890".
                    if (ticketno.Length == 13)
                    {
                        ticketno = ticketno.Substring(3, 10);
                    }
                    if (issuetype.ToUpper().Contains("TKT") || issuetype.ToUpper().Contains("EMDA"))
                    {
                        DataTable t_dt_aldevex = new DataTable();
                        t_dt_aldevex.Reset();
                        t_dt_aldevex = dsAir.Tables[0];
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            double dua1 = 0;
                            double dua2 = 0;
                            // tk_com_amt sums into the commission field and TK_CUS_REC into the
                            // total field, across all rows. Party code and vendor come from the
                            // first row.
                            for (int x = 0; x < t_dt_aldevex.Rows.Count; x++)
                            {
                                dua1 += Double.Parse(t_dt_aldevex.Rows[x]["tk_com_amt"].ToString());
                                dua2 += Double.Parse(t_dt_aldevex.Rows[x]["TK_CUS_REC"].ToString());
                            }
                            results = t_dt_aldevex.Rows[0]["tk_cus_cod"].ToString() + "|" + t_dt_aldevex.Rows[0]["tk_vendor"].ToString() + "|" + dua1.ToString() + "|" + dua2.ToString();
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                    else if (issuetype.ToUpper().Contains("RFND") || issuetype.ToUpper().Contains("REFUND"))
                    {
                        string Qrystrindisc = "";
                        // The refund query matches any credit note whose ticket number contains
                        // the number, with the credit date limited to the single bill day.
                        Qrystrindisc = "select  tk_cus_cod,tk_Vendor,tk_com_amt,tk_cus_ref,tk_tkt_no from cr_note where tk_tkt_no like '%" + ticketno + "%' and tk_cr_date between '" + DateTime.Parse(billdate).ToString("yyyy-MM-dd") + "' and '" + DateTime.Parse(billdate).ToString("yyyy-MM-dd") + "'";
                        DataTable t_dt_aldevex = new DataTable();
                        t_dt_aldevex.Reset();
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            double dua7 = 0;
                            double dua8 = 0;
                            for (int x = 0; x < t_dt_aldevex.Rows.Count; x++)
                            {
                                // Rows with ticket numbers shorter than ten characters are added
                                // only when their number is empty. Longer numbers are always
                                // added.
                                if (t_dt_aldevex.Rows[x]["tk_tkt_no"].ToString().Length < 10)
                                {
                                    if (t_dt_aldevex.Rows[x]["tk_tkt_no"].ToString().ToUpper() == "")
                                    {
                                        dua7 += Double.Parse(t_dt_aldevex.Rows[x]["tk_com_amt"].ToString());
                                        dua8 += Double.Parse(t_dt_aldevex.Rows[x]["tk_cus_ref"].ToString());
                                    }
                                }
                                else
                                {
                                    dua7 += Double.Parse(t_dt_aldevex.Rows[x]["tk_com_amt"].ToString());
                                    dua8 += Double.Parse(t_dt_aldevex.Rows[x]["tk_cus_ref"].ToString());
                                }
                            }
                            results = t_dt_aldevex.Rows[0]["tk_cus_cod"].ToString() + "|" + t_dt_aldevex.Rows[0]["tk_vendor"].ToString() + "|" + dua7.ToString() + "|" + dua8.ToString();
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                }
                else if (vendor.ToUpper() == "JUSTCLICK" || vendor.ToUpper() == "JUSTCLICK_2" || vendor.ToUpper() == "IRCTC")
                {
                    string Qrystry = "";
                    string yearTable = "";
                    // Only types containing BOOKING take this path. Types containing RAIL REFUND
                    // take the next one, and any other rail type keeps the "NA" result.
                    if (issuetype.ToUpper().Contains("BOOKING"))
                    {
                        // Year tables follow an April-to-March year. Example: a bill date of
                        // 2024-02-10 maps to VELTAZA2023, and 2024-04-10 maps to VELTAZA2024.
                        if (DateTime.Parse(billdate).Month < 4)
                        {
                            yearTable = "VELTAZA" + (DateTime.Parse(billdate).Year - 1).ToString() + "";
                        }
                        else
                        {
                            yearTable = "VELTAZA" + (DateTime.Parse(billdate).Year).ToString() + "";
                        }

                        // The voucher amount is read from the year database chosen above and
                        // matched by the O_VOUCH bill number. Commission is the sum of ot_disc_fe
                        // for that bill, and OT_PLAN must equal the ticket number exactly.
                        Qrystry = "SELECT DISTINCT((SELECT SUM(VC_AMOUNT) FROM " + yearTable + ".DBO.VOUCHER WHERE VC_TYPE='RAL' AND VC_CODE='162010' AND VC_VOUCHNO=TK.OT_BLIV_NO)) AS AMOUNT,OT_H_CODE,OT_CUS_COD,(select sum(ot_disc_fe) from O_VOUCH where OT_BLIV_NO=TK.OT_BLIV_NO) AS COMAMT FROM O_VOUCH TK WHERE OT_PLAN='" + ticketno + "'";
                        DataTable t_dt_aldevex = new DataTable();
                        t_dt_aldevex.Reset();
                        double d1 = 0;
                        double d2 = 0;
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            if (t_dt_aldevex.Rows[0]["COMAMT"].ToString().Length > 0)
                            {
                                d2 = Double.Parse(t_dt_aldevex.Rows[0]["COMAMT"].ToString());
                            }
                            if (t_dt_aldevex.Rows[0]["AMOUNT"].ToString().Length > 0)
                            {
                                d1 = Double.Parse(t_dt_aldevex.Rows[0]["AMOUNT"].ToString());
                            }
                            // Field order is customer code, ot_h_code, commission and then amount.
                            // Empty cells leave their value at 0.
                            results = t_dt_aldevex.Rows[0]["ot_cus_cod"].ToString() + "|" + t_dt_aldevex.Rows[0]["ot_h_code"].ToString() + "|" + d2 + "|" + d1;
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                    else if (issuetype.ToUpper().Contains("RAIL REFUND"))
                    {
                        if (DateTime.Parse(billdate).Month < 4)
                        {
                            yearTable = "VELTAZA" + (DateTime.Parse(billdate).Year - 1).ToString() + "";
                        }
                        else
                        {
                            yearTable = "VELTAZA" + (DateTime.Parse(billdate).Year).ToString() + "";
                        }
                        // Refund matching looks for the ticket number inside either the remark or
                        // the ticket number of a credit note. Amounts come from CRN vouchers in
                        // the year database.
                        Qrystry = "select DISTINCT((SELECT SUM(VC_AMOUNT) FROM " + yearTable + ".DBO.VOUCHER WHERE VC_TYPE='CRN' AND VC_CODE='162010' AND VC_VOUCHNO=TK.TK_CR_NO)) AS AMOUNT,TK_RL_CODE,TK_CUS_COD,(SELECT SUM(TK_COM_AMT) FROM CR_NOTE WHERE TK_CR_NO=TK.TK_CR_NO) AS COMAMT from cr_note TK where tk_remark like '%" + ticketno + "%' or TK_TKT_NO like '%" + ticketno + "%'";
                        DataTable t_dt_aldevex = new DataTable();
                        t_dt_aldevex.Reset();
                        if (t_dt_aldevex.Rows.Count > 0)
                        {
                            double d1 = 0;
                            double d2 = 0;
                            if (t_dt_aldevex.Rows[0]["amount"].ToString().Length > 0)
                            {
                                d1 = Double.Parse(t_dt_aldevex.Rows[0]["amount"].ToString());
                            }
                            if (t_dt_aldevex.Rows[0]["comamt"].ToString().Length > 0)
                            {
                                d2 = Double.Parse(t_dt_aldevex.Rows[0]["comamt"].ToString());
                            }
                            // The vendor slot holds TK_RL_CODE, and commission and amount are
                            // formatted as numbers, 0 when empty.
                            results = t_dt_aldevex.Rows[0]["tk_cus_cod"].ToString() + "|" + t_dt_aldevex.Rows[0]["TK_RL_CODE"].ToString() + "|" + d2 + "|" + d1;
                        }
                        else
                        {
                            results = "NA|NA|NA|NA";
                        }
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                return results;
            }
        }

        /// <summary>
        /// Only callers holding one of the listed role claims reach this action. Others are
        /// rejected by the Authorize filter before it runs.
        /// </summary>
        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/SearchLead")]
        public HttpResponseMessage SearchLead(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<String> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            String Result = "Failure";
            // The requested Userid must match the authenticated name, ignoring case. Otherwise no
            // search runs and dt stays an empty table.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication obj = new UserAuthentication();
                dt = obj.SearchLead(myclass.RecordID, myclass.ModuleID, myclass.PeriodFrm, myclass.PeriodTo);
            }
            // The response always carries status Created, with either the search results or an
            // empty table.
            return Request.CreateResponse(HttpStatusCode.Created, dt);
        }
    }
}
