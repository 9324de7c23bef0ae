/*
 * Turns billing data into GST e-invoice requests, and reconciles pending accounting and airline
 * ticket entries against billing and portal records. Generategsteinvbills checks the caller
 * against the token identity and loads invoices, credit notes and party details for a period. It
 * gets an e-invoice auth token once, then, for each invoice with a GST number, builds an EinvReq,
 * writes its JSON to disk and passes it to GSTController.GenerateGSTEinvoiceIRN. Reconcile marks
 * pending entries DONE when a lookup returns a bill number. AirlineReco compares each pending
 * airline ticket across three sources, then writes mismatch labels and a status.
 */
using AdminPanelAPI.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AdminPanelAPI.Models.GST;
using AdminPanelAPI.Models.GSTEinvoice;
using Newtonsoft.Json;
using System.IO;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Only acts when the Userid in the body matches the authenticated identity's name,
        /// ignoring case; otherwise it returns the text "Invalid User". Both outcomes use status
        /// 201 Created, so callers must read the body to tell them apart. On success the body is
        /// the DataSet with its three renamed tables, returned whether or not any e-invoice call
        /// succeeded.
        /// </summary>
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/Generategsteinvbills")]
        public HttpResponseMessage Generategsteinvbills(CommonCls myclass)
        {

            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = claimsIdentity.Claims
                            .Where(c => c.Type == ClaimTypes.Role)
                            .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == claimsIdentity.Name.ToString().ToUpper())
            {
                DataSet ds = new DataSet();
                UserAuthentication ua = new UserAuthentication();

                // Returns three tables for the period, which are renamed below by position:
                // invoices, credit notes, then party details. When the result is null no invoice
                // is processed and the response carries a null DataSet.
                ds = ua.GetDataForGstEinvoice(myclass.PeriodFrm,myclass.PeriodTo);
                Controllers.GSTController gt = new GSTController();
                if (ds !=null)
                {
                    ds.Tables[0].TableName = "MISINVOICES";
                    ds.Tables[1].TableName = "CRNOTES";
                    ds.Tables[2].TableName = "PARTYDETAILS";

                    Controllers.GSTController gg = new GSTController();
                    // The access token from GenerateTokenUAT is needed to get the auth token, so
                    // these two calls stay in this order. Both are fetched once, and the same auth
                    // token is reused for every invoice in the loop.
                    string accesstoken = gg.GenerateTokenUAT();
                    string authtoken = gg.GenerateGSTEinvoiceToken(accesstoken, myclass.GSTUsername, myclass.GSTPassword, myclass.GstNum);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Invoices without a buyer GST number are skipped, so no request file or
                        // IRN call is made for them.
                        if (ds.Tables[0].Rows[i]["GSTno"].ToString().Length == 0) continue;
                        EinvReq req = new EinvReq();
                        // Default HSN code and description. Three specific GSTno values below
                        // replace them with their own pair; the row value is upper-cased first, so
                        // its case in the data does not matter.
                        string hsn = "9985";
                        string desc = "AIR TICKET";
                        if (ds.Tables[0].Rows[i]["GSTno"].ToString().ToUpper() == "MPT25052")
                        {
                            hsn = "997212";
                            desc = "Rent";
                        }
                        else if (ds.Tables[0].Rows[i]["GSTno"].ToString().ToUpper() == "MPT25054")
                        {
                            hsn = "998551";
                            desc = "Commission";
                        }
                        else if (ds.Tables[0].Rows[i]["GSTno"].ToString().ToUpper() == "MPT25055")
                        {
                            hsn = "998552";
                            desc = "Commission";
                        }
                        req.Version = "1.1";


                        // dtd gets the party table's schema and then only the party rows whose
                        // AldevexCode equals this invoice's TK_CUS_COD; if several match, only the
                        // first is read below.
                        DataTable dtd = ds.Tables[2].Clone();

                        foreach (DataRow dr in ds.Tables[2].Select("AldevexCode='" + ds.Tables[0].Rows[i]["TK_CUS_COD"].ToString() + "'"))
                            dtd.ImportRow(dr);

                        string add1 = "";
                        string add2 = "";
                        string stcd = "";
                        string GstNumber = "";
                        string LegalName = "";
                        string Location = "";
                        string TradeName = "";
                        int pincode = 0;
                        

                        // With no stored party row, the buyer details come from a live GST lookup
                        // on the invoice's GST number. In that path the pincode stays 0, and the
                        // place-of-supply code is the first two characters of the returned GSTIN,
                        // e.g. a GSTIN starting "27" gives "27".
                        if (dtd.Rows.Count == 0)
                        {
                            GstSearchResp gg2 = new GstSearchResp();
                            gg2 = gt.GetGstData(ds.Tables[0].Rows[i]["GSTNO"].ToString());
                            add1 = gg2.data.pradr.addr.bno;
                            add2 = gg2.data.pradr.addr.dst;
                            GstNumber = gg2.data.gstin;
                            LegalName = gg2.data.lgnm;
                            Location = gg2.data.pradr.addr.loc;
                            TradeName = gg2.data.tradeNam;
                            stcd = GstNumber.Substring(0,2);
                        }
                        else
                        {
                            add1 = dtd.Rows[0]["Add1"].ToString();
                            add2 = dtd.Rows[0]["Add2"].ToString();
                            GstNumber = dtd.Rows[0]["GstNumber"].ToString();
                            LegalName = dtd.Rows[0]["LegalName"].ToString();
                            Location = dtd.Rows[0]["Location"].ToString();
                            // Takes the text after the last '.' in cddesc as the place-of-supply
                            // code, e.g. "ABC.27" gives "27"; with no '.', LastIndexOf returns -1
                            // and the whole value is kept.
                            stcd = dtd.Rows[0]["cddesc"].ToString().Substring(dtd.Rows[0]["cddesc"].ToString().LastIndexOf('.') + 1);
                            TradeName = dtd.Rows[0]["TradeName"].ToString();
                            // An empty or non-numeric pincode leaves the pincode at 0.
                            Int32.TryParse(dtd.Rows[0]["pincode"].ToString(), out pincode);
                            
                        }
                        BuyerDtls oBuyerDtls = new BuyerDtls();
                        oBuyerDtls.Addr1 = add1;
                        // Addresses longer than 99 characters are cut to their first 98 before
                        // being placed in the request.
                        if (oBuyerDtls.Addr1.Length > 99) oBuyerDtls.Addr1 = oBuyerDtls.Addr1.Substring(0, 98);

                        oBuyerDtls.Addr2 = add2;
                        if (oBuyerDtls.Addr2.Length > 99) oBuyerDtls.Addr2 = oBuyerDtls.Addr2.Substring(0, 98);

                        oBuyerDtls.Gstin = GstNumber.Trim();
                        oBuyerDtls.LglNm = LegalName;
                        oBuyerDtls.Loc = Location;
                        oBuyerDtls.Pin = pincode;
                        // Stcd always comes from the first two characters of the trimmed buyer
                        // GSTIN, while Pos holds the code chosen above, which can differ when it
                        // came from cddesc. A GSTIN shorter than two characters makes Substring
                        // throw out of the action.
                        oBuyerDtls.Stcd = GstNumber.Trim().Substring(0, 2);
                        oBuyerDtls.Pos = stcd;
                        req.BuyerDtls = oBuyerDtls;

                        DocDtls oDocDtls = new DocDtls();
                        // INVDATE is parsed with the server's culture and re-formatted as
                        // dd/MM/yyyy, e.g. the fifth of March becomes "05/03/" followed by the
                        // year.
                        oDocDtls.Dt = DateTime.Parse(ds.Tables[0].Rows[i]["INVDATE"].ToString()).ToString("dd/MM/yyyy");
                        oDocDtls.No = ds.Tables[0].Rows[i]["INVNO"].ToString();
                        oDocDtls.Typ = "INV";
                        req.DocDtls = oDocDtls;

                        TranDtls oTranDtls = new TranDtls();
                        
                        // IgstOnIntra is fixed to "Y", which decides the tax split further down.
                        oTranDtls.IgstOnIntra = "Y";
                        oTranDtls.RegRev = "N";
                        oTranDtls.TaxSch = "GST";
                        oTranDtls.SupTyp = "B2B";
                        req.TranDtls = oTranDtls;
                        // Seller details are the same fixed values for every invoice; only the
                        // buyer, document and amounts vary per row.
                        SellerDtls oSellerDtls = new SellerDtls();
                        oSellerDtls.Addr1 = "A-1";
                        oSellerDtls.Addr2 = "SAMPLE INDUSTRIAL AREA";
                        oSellerDtls.Gstin = "07ABCDE1234F1Z5";
                        oSellerDtls.LglNm = "EXAMPLE PROPRIETOR";
                        oSellerDtls.Loc = "SAMPLE NAGAR";
                        oSellerDtls.Pin = 110001;
                        oSellerDtls.Stcd = "07";
                        oSellerDtls.TrdNm = "EXAMPLE HOLIDAYS";

                        req.SellerDtls = oSellerDtls;

                        req.ItemList = new List<ItemList>();
                        double GST = 0.0;
                        double Sgst = 0.0;
                        double Sgst1 = 0.0;
                        double Addit = 0.0;
                        double IGST = 0.0;
                        // GST is the tax amount and GSTON the taxable value. A blank or
                        // non-numeric cell leaves either at 0 instead of throwing.
                        double.TryParse(ds.Tables[0].Rows[i]["GST"].ToString(), out GST);
                        double.TryParse(ds.Tables[0].Rows[i]["GSTON"].ToString(), out Addit);
                        // Because IgstOnIntra is "Y", the else branch runs: the whole tax goes to
                        // IGST and CGST/SGST stay 0. Only with "N" would the tax be halved into
                        // CGST and SGST, e.g. 180 into 90 and 90.
                        if (oTranDtls.IgstOnIntra == "N")
                        {
                            Sgst = GST / 2;
                            Sgst1 = GST / 2;
                        }
                        else
                        {
                            Sgst = 0;
                            Sgst1 = 0;
                            IGST = GST;
                        }
                        // A single service line carries the whole invoice. With GSTON 1000 and GST
                        // 180, AssAmt, PreTaxVal and TotAmt are 1000, IgstAmt is 180, and
                        // UnitPrice and TotItemVal are 1180 for quantity 1. The rate is fixed at
                        // 18 whatever the two amounts are.
                        ItemList ittemlist = new ItemList();
                        ittemlist.AssAmt = Addit;
                        ittemlist.CgstAmt = Sgst1;
                        ittemlist.FreeQty = 0;
                        ittemlist.GstRt = 18;
                        ittemlist.HsnCd = hsn;
                        ittemlist.IgstAmt = IGST;
                        ittemlist.IsServc = "Y";
                        ittemlist.PrdDesc = desc;
                        ittemlist.PreTaxVal = ittemlist.AssAmt;
                        ittemlist.Qty = 1;
                        ittemlist.SgstAmt = Sgst;
                        ittemlist.SlNo = "1";
                        ittemlist.TotAmt = Addit;
                        ittemlist.TotItemVal = Addit + GST;
                        ittemlist.Unit = "OTH";
                        ittemlist.UnitPrice = Addit + GST;
                        req.ItemList.Add(ittemlist);
                       
                        // Invoice totals repeat the single line, so TotInvVal equals the line's
                        // TotItemVal (1180 in the example above); cess, discount, other charges
                        // and rounding are all 0.
                        ValDtls oValDtls = new ValDtls();
                        oValDtls.AssVal = Addit;
                        oValDtls.CesVal = 0;
                        oValDtls.CgstVal = Sgst1;
                        oValDtls.Discount = 0;
                        oValDtls.IgstVal = IGST;
                        oValDtls.OthChrg = 0;
                        oValDtls.RndOffAmt = 0;
                        oValDtls.SgstVal = Sgst;
                        oValDtls.StCesVal = 0;
                        oValDtls.TotInvVal = Addit + GST;
                        req.ValDtls = oValDtls;
                        string serializedcus = "";
                        serializedcus = JsonConvert.SerializeObject(req).ToString();

                        string invsid = ds.Tables[0].Rows[i]["INVNO"].ToString();
                        // The serialized request is saved as the invoice number plus ".txt" under
                        // the HostingPath setting's AdminPanelAPI\SandBox\EinvoiceRequest folder
                        // before the IRN call, so a second run for the same invoice overwrites the
                        // file. A write failure throws out of the action before that invoice is
                        // submitted.
                        System.IO.File.WriteAllText(String.Concat(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\SandBox\\EinvoiceRequest\\",invsid,".txt"), serializedcus);
                        Controllers.GSTController gc = new GSTController();
                        // Submits the JSON with the shared auth token; the invoice number is
                        // passed both as invsid and again from the row, together with the caller's
                        // Userid.
                        gc.GenerateGSTEinvoiceIRN(authtoken, serializedcus, invsid, ds.Tables[0].Rows[i]["INVNO"].ToString(), myclass.Userid);

                    }
                }

                return Request.CreateResponse(HttpStatusCode.Created, ds);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }

        /// <summary>
        /// Walks pending entries from a fixed start date up to tomorrow, so entries dated today are
        /// included. Each entry whose lookup returns a bill number is marked DONE; entries that
        /// find none are left untouched and are picked up again on the next run. It takes no
        /// arguments and returns nothing, so its results show only in the stored data.
        /// </summary>
        public void Reconcile()
        {
            DataSet ds = new DataSet();
            UserAuthentication ua = new UserAuthentication();
            ds = ua.GetPendingEntries("2024-04-01", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string TransactionOn = "";
                string AccountCode = "";
                string Description = "";
                string Amount = "";
                string recno = "";
                string financialyear = "";
                TransactionOn = ds.Tables[0].Rows[i]["Transactionon"].ToString();
                AccountCode = ds.Tables[0].Rows[i]["AccountCode"].ToString();
                Description = ds.Tables[0].Rows[i]["Description"].ToString();
                Amount = ds.Tables[0].Rows[i]["Amount"].ToString();
                recno = ds.Tables[0].Rows[i]["recnumber"].ToString();
                // Thousands separators are removed before the lookup, e.g. "1,250.00" becomes
                // "1250.00".
                Amount = Amount.Replace(",", "");
                // TransDate is reduced to a yyyy-MM-dd string, which is both sent to the lookup
                // and parsed again to find the financial year.
                DateTime dr = DateTime.Parse(ds.Tables[0].Rows[i]["TransDate"].ToString());
                string ForMonthDate = dr.ToString("yyyy-MM-dd");
                dr = DateTime.Parse(ForMonthDate);
                // Financial years start in April, so January to March belong to the year before. A
                // transaction in February of year Y gives Y-1; one in May of Y gives Y.
                if (dr.Month < 4)
                {
                    dr = DateTime.Parse(ForMonthDate);
                    dr = dr.AddYears(-1);
                    financialyear = dr.Year.ToString();
                }
                else
                {
                    dr = DateTime.Parse(ForMonthDate);
                    financialyear = dr.Year.ToString();
                }
                DataSet dk = new DataSet();
                dk = ua.GetAldevexCode_SpendCode_RECO(TransactionOn, AccountCode, Description, Amount, ForMonthDate,financialyear);
                if (dk != null)
                {
                    // Only a result with exactly two tables, whose second table's first BILLNO is
                    // longer than five characters, counts as matched. A shorter or missing bill
                    // number, or a result of a different shape, leaves the entry as it is.
                    if (dk.Tables.Count == 2)
                    {
                        if (dk.Tables[1].Rows.Count > 0)
                        {
                            string billno = dk.Tables[1].Rows[0]["BILLNO"].ToString();
                            if (billno.Length > 5)
                            {
                                ua.UpdateEmailRecoEntry(billno, recno, "DONE");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reconciles AIR entries within a fixed date range. For each record it gathers three views
        /// of the same ticket: the airline record (dt2), the billing row (dt1) and the portal
        /// booking rows (dt). From these it derives five labels: amount, date, GST, card and
        /// commission. An empty label means that check passed.
        /// </summary>
        public void AirlineReco()
        {
            DataSet ds = new DataSet();
            UserAuthentication ua = new UserAuthentication();
            ds = ua.GetPendingEntriesReco("2024-04-01", "2024-04-10","AIR");
            DataTable dt2 = new DataTable();
            // ds.Tables[1] is kept as well; the card check further down uses it to map airline
            // card names to codes.
            dt2 = ds.Tables[0];
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                string recno = "";
                string ForMonthDate = "";
                string recostatus = "";
                string TicketNo = "";
                string portaltype = "";
                string airlinegst = "";
                string airoc = "";
                recno = dt2.Rows[i]["Record_no"].ToString();
                ForMonthDate = DateTime.Parse(dt2.Rows[i]["Transaction_date"].ToString()).ToString("yyyy-MM-dd");
                TicketNo = dt2.Rows[i]["ticket_no"].ToString();
                portaltype = dt2.Rows[i]["Ticket_Type"].ToString();
                airlinegst = dt2.Rows[i]["Airline_GST"].ToString();
                // An exception on a row, such as a failed double.Parse or DateTime.Parse on a
                // blank cell, is caught below and the loop moves on to the next record. If the
                // throw comes before them, neither the reconcile update nor the party update runs
                // for that row.
                try
                {
                    // Only ticket types TKT, TKTT and EMDA are compared. Other types keep
                    // recostatus empty and go straight to the party update below, unless they are
                    // SPDR.
                    if (portaltype.Trim().ToUpper() == "TKT" || portaltype.Trim().ToUpper() == "TKTT" || portaltype.Trim().ToUpper() == "EMDA")
                    {
                        string portalissue;
                        string yatraoc;
                        string portaliss;
                        string yatraccset;
                        string yatracardno;
                        string yatracus;
                        string yatrissuedt;
                        string yatravendor;
                        string portalissuedt;
                        string recodate;
                        string amountdiff;
                        string gstdiff;
                        string carddiff;
                        string datediff;
                        string commdiff;
                        string ccname;
                        double portalcomm;
                        double yatratotal;
                        double yatrafare;
                        double yatragst;
                        double yatracomm;
                        double portalfare;
                        double portalgst;
                        double airlinegstvalue;
                        double airlineoc;
                        double yatraoctax;
                        double portaltotal;
                        double airlinetotal;
                        double cashfare;

                        portalissue = "";
                        yatraoc = "";
                        portaliss = "";
                        yatraccset = "";
                        // The billing and portal date and card fields start as "NA". When either
                        // lookup finds no row, the date check cannot pass, and the card check
                        // fails unless one of its exemptions applies.
                        yatracardno = "NA";
                        yatracus = "NA";
                        yatrissuedt = "NA";
                        yatravendor = "NA";
                        portalissuedt = "NA";
                        recodate = "";
                        amountdiff = "";
                        gstdiff = "";
                        carddiff = "";
                        datediff = "";
                        commdiff = "";
                        ccname = "";
                        portalcomm = 0;
                        yatratotal = 0;
                        yatrafare = 0;
                        yatragst = 0;
                        yatracomm = 0;
                        portalfare = 0;
                        portalgst = 0;
                        airlinegstvalue = 0;
                        airlineoc = 0;
                        yatraoctax = 0;
                        portaltotal = 0;
                        // airline_total must be numeric; a blank value throws, and the catch skips
                        // the rest of the row.
                        airlinetotal = double.Parse(dt2.Rows[i]["airline_total"].ToString());
                        airoc = dt2.Rows[i]["airline"].ToString();
                        ccname = dt2.Rows[i]["airline_cardno"].ToString();
                        yatraoc = dt2.Rows[i]["airline_oc"].ToString();
                        DataSet ds2 = new DataSet();
                        // Gives the billing row for this ticket on the transaction date as table 0
                        // and the portal booking rows as table 1; only the first billing row is
                        // read.
                        ds2 = ua.GetTicketDataAldevex_Portal(ForMonthDate, TicketNo);
                        DataTable dt1 = new DataTable();
                        dt1 = ds2.Tables[0];
                        DataTable dt = new DataTable();
                        dt = ds2.Tables[1];
                        if (dt1.Rows.Count > 0)
                        {
                            yatrafare = double.Parse(dt1.Rows[0]["FARE"].ToString());
                            yatragst = double.Parse(dt1.Rows[0]["gst"].ToString());
                            yatrissuedt = DateTime.Parse(dt1.Rows[0]["tk_bliv_dt"].ToString()).ToString("yyyy-MM-dd");
                            yatravendor = dt1.Rows[0]["tk_vendor"].ToString();
                            yatracus = dt1.Rows[0]["tk_cus_cod"].ToString();
                            yatracomm = double.Parse(dt1.Rows[0]["rec_com"].ToString());
                            yatraoctax = double.Parse(dt1.Rows[0]["tk_oc_tax"].ToString());
                            yatraccset = dt1.Rows[0]["TK_CC_SET"].ToString();
                            yatracardno = dt1.Rows[0]["tk_creditcc_no"].ToString();
                        }
                        double vencomm = 0.0;
                        if (dt.Rows.Count > 0)
                        {
                            double gstrate;
                            gstrate = 0;
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                // Only OFF and GEN requests are considered. The issue date comes
                                // from creationdate when it holds more than three characters, and
                                // otherwise from createdate.
                                if (dt.Rows[j]["reqtype"].ToString().ToUpper().Trim() == "OFF" || dt.Rows[j]["reqtype"].ToString().ToUpper().Trim() == "GEN")
                                {
                                    portaliss = dt.Rows[j]["CCset"].ToString();
                                    portalissue = dt.Rows[j]["issuedbycc"].ToString();
                                    if (dt.Rows[j]["creationdate"].ToString().Length > 3)
                                    {
                                        portalissuedt = DateTime.Parse(dt.Rows[j]["creationdate"].ToString()).ToString("yyyy-MM-dd");
                                    }
                                    else
                                    { 
                                        portalissuedt = DateTime.Parse(dt.Rows[j]["createdate"].ToString()).ToString("yyyy-MM-dd");
                                    }
                                    // Only portal rows issued on the transaction date are summed,
                                    // so a ticket split over several portal rows that day is
                                    // compared as one total.
                                    if (ForMonthDate== DateTime.Parse(portalissuedt).ToString("yyyy-MM-dd") && dt.Rows[j]["reqtype"].ToString() != "RE ")
                                    {
                                        // For ticket numbers longer than seven characters, the
                                        // vendor commission is taken off the fare, except for the
                                        // source named in the first branch, which uses the full
                                        // fare. Shorter ticket numbers also use the full fare.
                                        // E.g. fare 5000 and ven_comm 150 give 4850 in the middle
                                        // case.
                                        if (TicketNo.Length > 7 && airoc.ToUpper() == "GALILEO")
                                        {
                                            portalfare += double.Parse(dt.Rows[j]["fare"].ToString());
                                        }
                                        else if (TicketNo.Length > 7)
                                        {
                                            portalfare += (double.Parse(dt.Rows[j]["fare"].ToString()) - double.Parse(dt.Rows[j]["ven_comm"].ToString()));
                                        }
                                        else
                                        {
                                            portalfare += double.Parse(dt.Rows[j]["fare"].ToString());
                                        }
                                        // The gst column is used when it is positive; otherwise
                                        // the ebt column is added in its place.
                                        gstrate = double.Parse(dt.Rows[j]["gst"].ToString());
                                        if (gstrate > 0)
                                        {
                                            portalgst += gstrate;
                                        }
                                        else
                                        {
                                            portalgst += double.Parse(dt.Rows[j]["ebt"].ToString());
                                        }
                                        // portaloc, bsp_rec_com and ven_comm are summed separately
                                        // for the commission checks below.
                                        portaltotal += double.Parse(dt.Rows[j]["portaloc"].ToString());
                                        portalcomm += double.Parse(dt.Rows[j]["bsp_rec_com"].ToString());
                                        vencomm += double.Parse(dt.Rows[j]["ven_comm"].ToString());

                                    }
                                }
                            }
                        }
                        cashfare = portalfare;
                        recodate = ForMonthDate;
                        // For BSPDOM the comparison total is BSPAMOUNT taken as a positive number,
                        // e.g. -1050 becomes 1050; it stays 0 when the cell is empty.
                        if (airoc.ToUpper() == "BSPDOM")
                        {
                            if ( dt2.Rows[i]["BSPAMOUNT"].ToString().Length > 0)
                            {
                                yatratotal = double.Parse(dt2.Rows[i]["BSPAMOUNT"].ToString());
                            }
                            if (yatratotal < 0)
                            {
                                yatratotal = yatratotal * -1;
                            }
                        }
                        // A missing airline GST, "NA" or blank, counts as 0.
                        if (airlinegst == "NA" || airlinegst == "")
                        {
                            airlinegstvalue = 0;
                        }
                        else
                        {
                            airlinegstvalue = double.Parse(airlinegst);
                        }
                        // The amount matches when the airline total, the portal fare sum and the
                        // billing fare are all equal. Two other cases can still clear it. When
                        // both portal and billing report CC set "Y" and the airline total is 0,
                        // both fares are zeroed before they are written. For BSPDOM with equal
                        // fares, each side adds its commission and must then equal the BSPAMOUNT
                        // total; fares 1000/1000, commissions 50/50 and BSPAMOUNT -1050 all give
                        // 1050.
                        if (airlinetotal == cashfare && airlinetotal == yatrafare && yatrafare == cashfare)
                        {
                            amountdiff = "";
                        }
                        else if (portaliss == "Y" && yatraccset == "Y" && airlinetotal == 0)
                        {
                            amountdiff = "";
                            cashfare = 0;
                            yatrafare = 0;
                        }
                        else if (yatrafare == cashfare && airoc.ToUpper() == "BSPDOM")
                        {
                            yatrafare = yatrafare + yatracomm;
                            cashfare = cashfare + vencomm;
                            if (yatrafare == cashfare && yatrafare == yatratotal && yatratotal == cashfare)
                            {
                                amountdiff = "";
                            }
                            else
                            {
                                amountdiff = "Amount Mismatch";
                            }
                        }
                        else
                        {
                            amountdiff = "Amount Mismatch";
                        }
                        // Dates match only when the transaction date equals both the billing and
                        // the portal issue dates, all as yyyy-MM-dd; an "NA" on either side fails.
                        if (recodate == yatrissuedt && recodate == portalissuedt && portalissuedt == yatrissuedt)
                        {
                            datediff = "";
                        }
                        else
                        {
                            datediff = "Date Mismatch";
                        }
                        // GST must agree across the airline, portal and billing figures; the one
                        // airline code in the inner branch is exempt from this check.
                        if (airlinegstvalue == portalgst && airlinegstvalue == yatragst && yatragst == portalgst)
                        {
                            gstdiff = "";
                        }
                        else
                        {
                            if (airoc.ToUpper() == "AIRASIA")
                            {
                                gstdiff = "";
                            }
                            else
                            {
                                gstdiff = "GST Difference";
                            }
                        }

                        // The card check passes when the airline card field equals the billing
                        // card number, when that field is BSPDOM, for the single customer code in
                        // the next branch, or when the portal issuedbycc is not "YES". Otherwise
                        // the card field is looked up in ds.Tables[1] by aircardno or AldevexCode,
                        // and the first match's AldevexCode is compared with the billing card
                        // number.
                        if (ccname == yatracardno || ccname.ToUpper() == "BSPDOM")
                        {
                            carddiff = "";
                        }
                        else
                        {
                            if (yatracus == "000105")
                            {
                                carddiff = "";
                            }
                            else
                            {
                                if (portalissue.ToUpper() != "YES")
                                {
                                    carddiff = "";
                                }
                                else
                                {
                                    DataTable dt3 = new DataTable();
                                    dt3 = ds.Tables[1].Clone();
                                    DataRow[] dr3 = ds.Tables[1].Select("aircardno='" + ccname + "' OR AldevexCode='"+ ccname + "'");

                                    foreach (DataRow dr2 in dr3)
                                        dt3.ImportRow(dr2);
                                    if (dt3.Rows.Count > 0)
                                        ccname = dt3.Rows[0]["AldevexCode"].ToString();
                                    if (ccname == yatracardno)
                                        carddiff = "";
                                    else
                                        carddiff = "Credit Card Mismatch";
                                }
                            }
                        }
                        // A blank airline_oc leaves airlineoc at 0.
                        if (yatraoc.Length > 0)
                        {
                            airlineoc = double.Parse(yatraoc);
                        }

                        // For BSPDOM the airline commission may differ from the billing commission
                        // by up to 4 either way, e.g. billing 100 accepts 96 through 104, and the
                        // billing commission must also equal the summed vendor commission. The
                        // four sources in the next branch skip the check and zero the billing OC
                        // tax. All others need the airline OC, the portal OC sum and the billing
                        // OC tax to be equal.
                        if (airoc.ToUpper() == "BSPDOM")
                        {
                            if (airlineoc >= (yatracomm - 4) && airlineoc <= (yatracomm + 4) && yatracomm == vencomm)
                            {
                                commdiff = "";
                            }
                            else
                            {
                                commdiff = "Commission Mismatch";
                            }
                        }
                        else if (airoc.ToUpper().Trim() == "AIRASIA" || airoc.ToUpper().Trim() == "SABRE" || airoc.ToUpper().Trim() == "AMADEUS" || airoc.ToUpper().Trim() == "GALILEO")
                        {
                            commdiff = "";
                            yatraoctax = 0;
                        }
                        else
                        {
                            if (airlineoc == portaltotal && airlineoc == yatraoctax && yatraoctax == portaltotal)
                            {
                                commdiff = "";
                            }
                            else
                            {
                                commdiff = "Commission Mismatch";
                            }
                        }
                        // The commission written back is the billing commission for BSPDOM and
                        // three of the four sources above. Otherwise it is the billing OC tax,
                        // which is 0 for the fourth source because of the zeroing above.
                        string portalcommission = "";
                        if (airoc.ToUpper() == "BSPDOM" || airoc.ToUpper().Trim() == "SABRE" || airoc.ToUpper().Trim() == "AMADEUS" || airoc.ToUpper().Trim() == "GALILEO")
                            portalcommission = yatracomm.ToString();
                        else
                            portalcommission = yatraoctax.ToString();
                        string updatequery = "";
                        // The record is DONE only when all five labels are empty; any single label
                        // makes it PENDING.
                        if (commdiff.Length < 1 && amountdiff.Length < 1 && carddiff.Length < 1 && gstdiff.Length < 1 && datediff.Length < 1)
                            recostatus = "DONE";
                        else
                            recostatus = "PENDING";

                        // The update is parameterised and keyed on record_no. It also clears
                        // modify_status and modify_date, so any earlier modify markers on that
                        // record are reset.
                        updatequery = "update Reconcile_Data set airline_oc=@airline_oc,airline_gst=@airline_gst,Amount_diff=@Amount_diff,Date_diff=@Date_diff,GST_diff=@GST_diff,Comm_diff=@Comm_diff,card_diff=@card_diff,Aldevex_Vendor_code=@Aldevex_Vendor_code,Portal_Booking_date=@Portal_Booking_date,Aldevex_Billing_date=@Aldevex_Billing_date,Portal_Total=@Portal_Total,Aldevex_Total=@Aldevex_Total,Portal_GST=@Portal_GST,Aldevex_GST=@Aldevex_GST,aldevex_cardno=@aldevex_cardno,portal_oc=@portal_oc,aldevex_oc=@aldevex_oc,modify_status='',modify_date=NULL,status=@status where record_no=@record_no";

                        ua.updatereco(updatequery, yatraoc, airlinegstvalue.ToString(), amountdiff, datediff, gstdiff, commdiff, carddiff, yatravendor, portalissuedt, yatrissuedt, cashfare.ToString(), yatrafare.ToString(), portalgst.ToString(), yatragst.ToString(), yatracardno, portaltotal.ToString(), portalcommission, recno, recostatus);
                    }
                    // Runs for every record type except SPDR, including types not compared above,
                    // which pass an empty recostatus.
                    if (portaltype.Trim().ToUpper() != "SPDR")
                    {
                        updatepartyreconciledata(recno, TicketNo, portaltype, airoc, ForMonthDate, recostatus);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

    }
}
