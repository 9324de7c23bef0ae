/*
 * Builds customer air-ticket bill PDFs and emails payment links. air_bill_download finds the bill
 * numbers for a customer and date range. For each bill it loads the ticket rows with party details
 * and writes HTML invoice markup with a fare row per ticket and a summary block. iTextSharp's
 * HtmlWorker renders that markup into one Document that writes to a MemoryStream. GetStatus reads
 * reconciliation flags to decide whether a bill gets an "Under Process" watermark and the Footer
 * page event, which is removed again after each bill. Generatepaymentlink works on its own: it
 * packs a request into an encrypted, URL-safe payment link and mails it in a filled template.
 */
using AdminPanelAPI.Models;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Caching;
using System.Text;
using System.Web.Hosting;
using System.Web.Http;
using Font = iTextSharp.text.Font;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// This builds one PDF page per distinct bill number issued to the customer within the date
        /// range. Bills under reconciliation are given a watermark and a footer notice. It returns
        /// the PDF's bytes, or null when the customer has no bill in the range.
        /// </summary>
        protected byte[] air_bill_download(string pcode, string frmtxt, string totxt, string Dbname, string blivno, string gstno)
        {
            // Every exception reaches the caller unchanged, because the catch block only rethrows
            // it.
            try
            {
                string stext = "";
                string Maintext = "";
                // Single quotes are doubled and null arguments become empty strings before they
                // are put into the SQL. BETWEEN includes both the from and to dates.
                stext = "select distinct(tk_bliv_no) from ticket where tk_cus_cod='" + (pcode ?? "").Replace("'", "''") + "' and tk_bliv_dt between '" + (frmtxt ?? "").Replace("'", "''") + "' and '" + (totxt ?? "").Replace("'", "''") + "'";
                DataTable dt = new DataTable();
                dt.Reset();
                UserAuthentication objclsPendency = new UserAuthentication();
                dt = objclsPendency.GetDataFromQuery(stext, "", "");
                if (dt.Rows.Count > 0)
                {
                    // A4 page with 10pt margins on the left, right and top and no bottom margin.
                    Document document = new Document(PageSize.A4, 10f, 10f, 10f, 0.0F);


                    // The worker is bound to the shared document, so each later Parse call adds
                    // elements at the current page position.
                    iTextSharp.text.html.simpleparser.HtmlWorker hw = new iTextSharp.text.html.simpleparser.HtmlWorker(document);

                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {

                        // The writer must be attached before document.Open, so that everything
                        // rendered goes into memoryStream.
                        PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Each party field comes from its own top(1) subquery keyed on the
                            // ticket's customer code. Rows are sorted by passenger and then by
                            // travel date, so each passenger's tickets sit together on the
                            // invoice.
                            stext = "select *,(select top(1)cs_zip from party where code=tk.TK_CUS_COD) as cs_zip,(select top(1)state from party where code=tk.TK_CUS_COD) as state,(select top(1)city from party where code=tk.TK_CUS_COD) as city,(select top(1)code from party where code=tk.TK_CUS_COD) as party_code,(select top(1)name from party where code=tk.TK_CUS_COD) as party_name,(select top(1)address from party where code=tk.TK_CUS_COD) as party_address,(select top(1)cs_street from party where code=tk.TK_CUS_COD) as address2,(select top(1)cs_gst_no from party where code=tk.TK_CUS_COD) as gst_code from ticket tk where tk_bliv_no='" + dt.Rows[i]["tk_bliv_no"].ToString().Replace("'", "''") + "' ORDER BY TK_PASSGER,TK_TRVL_DT,TK_BLIV_DT,TK_BLIV_NO";
                            DataTable dt1 = new DataTable();
                            dt1.Reset();
                            dt1 = objclsPendency.GetDataFromQuery(stext, "", "");
                            // These totals are reset for every bill. Some are overwritten on each
                            // ticket row (basic, fees, fuel, void) and others are summed across
                            // rows (commission, TDS, management fee, GST, service charge).
                            double DiscountAmt = 0;
                            double myAmt = 0;
                            double myBasic = 0;
                            double myImp = 0;
                            double myIata = 0;
                            double myTtax = 0;
                            double myFuel = 0;
                            double myiCom = 0;
                            double myTaxes = 0;
                            double myTCS = 0;
                            double myTDS = 0;
                            double myOC = 0;
                            double mySc = 0;
                            double myVF = 0;
                            double myMIs = 0;
                            double myMgt = 0;
                            double myGST = 0;
                            double myTotal = 0;
                            double myBonus = 0;
                            if (dt1.Rows.Count > 0)
                            {
                                // The first row's void amount decides for the whole bill whether a
                                // Void Amt column appears. An empty or DBNull value gives an empty
                                // string, which double.Parse rejects with an exception.
                                double Voidamt = double.Parse(dt1.Rows[0]["TK_V_AMT"].ToString());

                                StringBuilder objStr = new StringBuilder();

                                string strdatetype = "";
                                string mybilldate = "";
                                // The length check skips empty dates. The dd-MM-yyyy text made
                                // here is parsed again later to decide whether the status lookup
                                // is needed.
                                if (dt1.Rows[0]["tk_bliv_dt"].ToString().Length > 2) { mybilldate = DateTime.Parse(dt1.Rows[0]["tk_bliv_dt"].ToString()).ToString("dd-MM-yyyy"); }
                                if (dt1.Rows[0]["tk_dom_int"].ToString().ToUpper() == "D") { strdatetype = "DOMESTIC"; } else if (dt1.Rows[0]["tk_dom_int"].ToString().ToUpper() == "I") { strdatetype = "INTERNATIONAL"; }
                                objStr.Append("<header>");
                                objStr.Append("<table><tr><td valign='top' align='left' width='30%'><img src='C:\\Hosting\\b2b.northwind.example\\images\\logo.png' height='40' width='40'><h3 align=center>BILL OF SUPPLY</h3></td></tr></table><br>");
                                objStr.Append("<font size='1'><table width='100%' cellspacing='10' border='1'><tr bgcolor='#e6fdff'>");
                                // The GST Code shown comes from the gstno argument, not from the
                                // gst_code column the query returns.
                                objStr.Append("<td><U><b>NORTHWIND JOURNEYS (REGD.)</b></U><br>Unit 1, Sample Street,<br>Sample City - 000000<br>GST No : 00AAAAA0000A0Z0<br>Phone : 0000000000<br>Email ID : accounts@northwind.example</td><td valign='top' align='center'>Invoice Number : " + dt1.Rows[0]["tk_bliv_no"].ToString() + "<br>Invoice Date : " + mybilldate + "<br>Ticket Type : " + strdatetype + "<br>Party Code : " + dt1.Rows[0]["party_code"].ToString() + "</td><td width=25%>Party Name : " + dt1.Rows[0]["party_name"].ToString() + "<br>Address : " + dt1.Rows[0]["party_address"].ToString() + " " + dt1.Rows[0]["address2"].ToString() + "<br>City : " + dt1.Rows[0]["city"].ToString() + "<br>State : " + dt1.Rows[0]["state"].ToString() + " - " + dt1.Rows[0]["cs_zip"].ToString() + "<br>GST Code : " + gstno + "</td></tr></table>");
                                objStr.Append("</header>");
                                objStr.Append("<br><p><font color='#1d3cca'>Your Account Has Been Debited For the Purchases of the Following Tickets</font></p><br><main>");
                                objStr.Append("<table border=1>");
                                objStr.Append("<thead>");
                                objStr.Append("<tr align='center' bgcolor='#e6fdff'>");
                                objStr.Append("<th colspan='2'>Ticket No</th>");
                                objStr.Append("<th colspan='2'>Pax Name</th>");
                                objStr.Append("<th>Sector</th>");
                                objStr.Append("<th>Class</th>");
                                objStr.Append("<th>Flight</th>");
                                objStr.Append("<th colspan='2'>Travel Date</th>");
                                objStr.Append("<th>Basic</th>");
                                objStr.Append("<th>YQ</th>");
                                objStr.Append("<th>K3</th>");
                                objStr.Append("<th>Taxes</th>");
                                // The header cell and each data cell test the same Voidamt, so the
                                // columns stay aligned across the table.
                                if (Voidamt != 0) { objStr.Append("<th>Void Amt</th>"); }
                                objStr.Append("<th>Total</th>");
                                objStr.Append("</tr>");
                                for (int J = 0; J < dt1.Rows.Count; J++)
                                {
                                    // Basic, fees, taxes and fuel are replaced on each row and
                                    // hold only the current ticket's values.
                                    myBasic = double.Parse(dt1.Rows[J]["tk_FARE"].ToString());
                                    myImp = double.Parse(dt1.Rows[J]["TK_PS_FEE"].ToString());
                                    myIata = double.Parse(dt1.Rows[J]["TK_IATT"].ToString());
                                    myTtax = double.Parse(dt1.Rows[J]["TK_OC_TAX"].ToString());
                                    myFuel = double.Parse(dt1.Rows[J]["TK_FS"].ToString());
                                    // The discount total grows on each row by the commission and,
                                    // two lines later, by TK_HC_PAYABLE. For example, commission
                                    // 100 plus payable 10 adds 110.
                                    myiCom = myiCom + double.Parse(dt1.Rows[J]["TK_COM_AMT"].ToString());
                                    myTCS = double.Parse(dt1.Rows[J]["TK_HC_PAYABLE"].ToString());
                                    myTDS = myTDS + double.Parse(dt1.Rows[J]["TK_TDP_AMT"].ToString());
                                    myMgt = myMgt + double.Parse(dt1.Rows[J]["TK_MNG_FEE"].ToString());
                                    myGST = myGST + double.Parse(dt1.Rows[J]["TK_MFE_ST"].ToString());
                                    mySc = mySc + double.Parse(dt1.Rows[J]["TK_SER_CHG"].ToString());
                                    myVF = double.Parse(dt1.Rows[J]["TK_V_AMT"].ToString());
                                    myiCom = myiCom + myTCS;
                                    myOC = double.Parse(dt1.Rows[J]["TK_INSURAN"].ToString()) + double.Parse(dt1.Rows[J]["TK_RSC"].ToString());
                                    string chkdtremp = "";
                                    string chkdteremp = "";
                                    // Bonus is added to the fare here, so the row total includes
                                    // it while the Basic column below shows only the raw fare.
                                    myBasic = myBasic + double.Parse(dt1.Rows[J]["TK_BONUS"].ToString());
                                    // Other charges are insurance plus TK_RSC plus TK_RS_PSF plus
                                    // TK_VEN_SCG.
                                    myOC = myOC + double.Parse(dt1.Rows[J]["TK_RS_PSF"].ToString()) + double.Parse(dt1.Rows[J]["TK_VEN_SCG"].ToString());
                                    // Card-settled tickets (Y) count only their void amount.
                                    // Otherwise the fare and all charges are added: for example,
                                    // fare 4900 + bonus 100 + 200 + 50 + 300 + 800 fuel + 0 other
                                    // + 0 void = 6350.
                                    if (dt1.Rows[J]["TK_CC_SET"].ToString().ToUpper() == "Y") { myAmt = myVF; } else { myAmt = myBasic + myImp + myIata + myTtax + myFuel + myOC + myVF; }
                                    // The English culture gives a day, a short month name and a
                                    // year without century; spaces are then replaced by hyphens,
                                    // giving text like 05-Mar-24. Outbound and return dates are
                                    // formatted the same way.
                                    if (dt1.Rows[J]["TK_TRVL_DT"].ToString().Length > 2) { chkdtremp = DateTime.Parse(dt1.Rows[J]["TK_TRVL_DT"].ToString()).ToString("dd MMM y", new CultureInfo("en")); chkdtremp = chkdtremp.Replace(" ", "-"); }

                                    if (dt1.Rows[J]["TK_TRVL_RE"].ToString().Length > 2) { chkdteremp = DateTime.Parse(dt1.Rows[J]["TK_TRVL_RE"].ToString()).ToString("dd MMM y", new CultureInfo("en")); chkdteremp = chkdteremp.Replace(" ", "-"); }
                                    string mytkno = "";
                                    mytkno = dt1.Rows[J]["tk_tkt_no"].ToString();
                                    // Ten-character ticket numbers get the airline code and a
                                    // hyphen in front; any other length is shown as stored.
                                    if (mytkno.Length == 10) { mytkno = dt1.Rows[J]["tk_airline"].ToString() + "-" + mytkno; }
                                    objStr.Append("<tr align='center'><th colspan='2'>" + mytkno + "</th>");
                                    objStr.Append("<th colspan='2'>" + dt1.Rows[J]["tk_passger"].ToString() + "</th>");
                                    objStr.Append("<th>" + dt1.Rows[J]["tk_sector"].ToString() + "</th>");
                                    objStr.Append("<th>" + dt1.Rows[J]["tk_class"].ToString() + "</th>");
                                    objStr.Append("<th>" + dt1.Rows[J]["TK_FLG_NO"].ToString() + "<BR>" + dt1.Rows[J]["TK_FLG_RET"].ToString() + "</th>");
                                    objStr.Append("<th colspan='2'>" + chkdtremp + "<BR>" + chkdteremp + "</th>");
                                    // The Basic and YQ cells drop the fraction of the raw fare and
                                    // TK_PS_FEE, while the K3 cell shows fuel as parsed.
                                    objStr.Append("<th>" + Math.Truncate(double.Parse(dt1.Rows[J]["tk_FARE"].ToString())) + "</th>");
                                    objStr.Append("<th>" + Math.Truncate(double.Parse(dt1.Rows[J]["TK_PS_FEE"].ToString())) + "</th>");
                                    objStr.Append("<th>" + myFuel + "</th>");
                                    // The Taxes cell is TK_IATT plus TK_OC_TAX plus the
                                    // other-charges total.
                                    objStr.Append("<th>" + (myIata + myTtax + myOC) + "</th>");
                                    if (Voidamt != 0) { objStr.Append("<th>" + myVF + "</th>"); }
                                    objStr.Append("<th>" + myAmt + "</th>");

                                    // DiscountAmt is the running sum of ticket totals, which is
                                    // the bill's gross Total in the summary.
                                    DiscountAmt = DiscountAmt + myAmt;
                                }

                                // Net total is gross minus discount plus TDS, management fee, GST
                                // and service charge. For example, 6350 - 110 + 5 + 0 + 18 + 100 =
                                // 6363.
                                myMIs = DiscountAmt - myiCom + myTDS + myMgt + myGST + mySc;
                                objStr.Append("</table></font><br><br><br>");
                                objStr.Append("</main>");

                                // The summary writes each double with its default ToString, and a
                                // minus sign is typed before the discount figure.
                                objStr.Append("<font size='1'><table><tr><td>&nbsp; </td><td>&nbsp; </td><td><table><tr><td><table><tr><td border='1'><table><tr><td>Total :</td><td align='right'>" + DiscountAmt + "</td></tr><tr><td>Discount :</td><td align='right'>-" + myiCom + "</td></tr><tr><td>TDS :</td><td align='right'>" + myTDS + "</td></tr><tr><td>Ser.Chg. :</td><td align='right'>" + mySc + "</td></tr><tr><td>Mgt. Fee :</td><td align='right'>" + myMgt + "</td></tr><tr><td>GST<br>(on Sch+Mng @18%) :</td><td align='right'>" + myGST + "</td></tr><tr><td>Net Total :</td><td align='right'>" + myMIs + "</td></tr></table></td></tr></table></td></tr></table></td></tr></table></font>");

                                objStr.Append("<div id='notices'>");
                                objStr.Append("<div>NOTE:</div>");
                                objStr.Append("</div>");
                                objStr.Append("<footer>");
                                objStr.Append("<font size='1'>Cash : Payment Should be made directly to Chief cashier in our office and to no one else.<br>");
                                objStr.Append("Receipts : Receipt on our official receipt form duly signed by our cashier only will be considered valid.<br>");
                                objStr.Append("Cheque : All Cheques should drawn in favour of NORTHWIND JOURNEYS REGD. and Crossed A/C Payee.<br>");
                                objStr.Append("Computer Generated Invoice hence no Signature and Seal required.</font><br><br><br><br><br><br><p align='right'>For Northwind Journeys (Regd.)</p>");
                                objStr.Append("</footer>");
                                Maintext = Maintext + objStr.ToString();

                                // The reader holds only this bill's markup, so each parse renders
                                // a single invoice.
                                StringReader sr = new StringReader(objStr.ToString());
                                string status = "";
                                // Bills with no date, or dated after the fixed cutoff, look up
                                // their reconciliation status; older bills count as DONE. The
                                // length test comes first so ParseExact never sees an empty
                                // string.
                                if (mybilldate.Length == 0 || DateTime.ParseExact(mybilldate, "dd-MM-yyyy", CultureInfo.InvariantCulture) > new DateTime(2019, 3, 31))
                                { status = GetStatus(dt.Rows[i]["tk_bliv_no"].ToString()); }
                                else
                                { status = "DONE"; }
                                // GetStatus returns only DONE or PENDING, so any bill that is not
                                // DONE gets the watermark.
                                if (status == "PENDING")
                                {
                                    // The footer event is attached before the page content, so it
                                    // fires when this bill's page ends.
                                    writer.PageEvent = new Footer();
                                    document.Open();

                                    BaseFont baseFont = BaseFont.CreateFont(BaseFont.TIMES_ITALIC, BaseFont.CP1252, false);
                                    Font NormalFont = new Font(baseFont, 90.50f, Font.ITALIC, BaseColor.LightGray);

                                    // The watermark is drawn on the direct content at fixed
                                    // coordinates near the middle of an A4 page, before the HTML
                                    // body is added.
                                    ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, new Phrase("Under Process", NormalFont), 300.50f, 480, 0);
                                }
                                else
                                {
                                    document.Open();
                                }
                                // Adds this bill's parsed HTML elements to the document at the
                                // current page position.
                                hw.Parse(sr);

                                // NewPage ends the page and fires OnEndPage while the footer is
                                // still attached. Clearing the event afterwards keeps the notice
                                // off the next bill unless that bill is pending too.
                                document.NewPage();
                                writer.PageEvent = null;
                            }
                        }
                        // Close writes the rest of the PDF into the stream. MemoryStream.ToArray
                        // still returns the bytes after the stream is closed.
                        document.Close();
                        byte[] bytes = memoryStream.ToArray();
                        memoryStream.Close();
                        return bytes;
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // Reached only when the first query finds no bill number.
            return null;
        }
        /// <summary>
        /// Returns DONE only when the first reconciliation row has both status and recostatus equal
        /// to DONE. If there is no row, or either flag is anything else, it returns PENDING.
        /// </summary>
        protected string GetStatus(string billno)
        {
            string Status = "";
            string stext = "";
            DataTable dt = new DataTable();
            dt.Reset();
            // The table is addressed with its full database and schema name, so it does not depend
            // on the current database. Quotes in the bill number are doubled.
            stext = "SELECT status,recostatus from PTS_B2B.DBO.RECONCILEDATA_MAILWISE where blivno='" + (billno ?? "").Replace("'", "''") + "'";
            UserAuthentication objclsPendency = new UserAuthentication();
            dt = objclsPendency.GetDataFromQuery(stext, "", "");
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["status"].ToString() == "DONE" && dt.Rows[0]["recostatus"].ToString() == "DONE") { Status = "DONE"; }
                else { Status = "PENDING"; }
            }
            else
            { Status = "PENDING"; }
            return Status;
        }
        /// <summary>
        /// Builds a payment link and sends it by email. The Product argument is not read; the
        /// request always carries product SOFTWARE.
        /// </summary>
        protected void Generatepaymentlink(string Amount, string Userid, string Product, string enquiryno, string returl, string Table)
        {
            DataTable dtTemplate = new DataTable();
            UserAuthentication objAuth = new UserAuthentication();
            // The template table must have at least one row, because Rows[0] is read below without
            // a check.
            dtTemplate = objAuth.Getmailtemplate("PAYMENT");
            Paymentlinkreq objReq = new Paymentlinkreq();
            objReq.enquiryId = enquiryno;
            objReq.emulateId = "";
            objReq.product = "SOFTWARE";
            objReq.returnUrl = returl;
            objReq.userId = Userid;
            // The request JSON is compressed, encrypted with the configured key, Base64-encoded
            // and then URL-encoded. The last step matters because Base64 output can contain +, /
            // and =, which would be misread in a query string.
            string jsonReq = JsonConvert.SerializeObject(objReq).ToString();
            string privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            byte[] compressed = CompressData(jsonReq);
            byte[] encrypted = EncryptData(compressed, privateKey);
            string base64Data = Convert.ToBase64String(encrypted);
            string encodedData = WebUtility.UrlEncode(base64Data);
            string paymentUrl = "https://payments.example/?data=" + encodedData;
            // Each placeholder is replaced wherever it appears; placeholders that are missing from
            // the template are simply ignored.
            string mailBody = dtTemplate.Rows[0]["EmailTemplate"].ToString();
            mailBody = mailBody.Replace("{{CustomerName}}", Userid);
            mailBody = mailBody.Replace("{{CompanyName}}", "Contoso Software Pvt Ltd");
            mailBody = mailBody.Replace("{{InvoiceNo}}", enquiryno);
            mailBody = mailBody.Replace("{{InvoiceDate}}", DateTime.Now.ToString("dd/MM/yyyy"));
            mailBody = mailBody.Replace("{{TotalAmount}}", Amount);
            // The expiry shown is three days after sending; it appears only as text in the mail
            // body.
            mailBody = mailBody.Replace("{{ExpiryDate}}", DateTime.Now.AddDays(3).ToString("dd/MM/yyyy"));
            mailBody = mailBody.Replace("{{CompanyAddress}}", "Unit 2, Sample Road, Sample City-000000");
            mailBody = mailBody.Replace("{{SupportEmail}}", "support@contoso.example");
            mailBody = mailBody.Replace("{{SupportPhone}}", "+10000000000");
            mailBody = mailBody.Replace("{{PaymentLink}}", paymentUrl);
            mailBody = mailBody.Replace("{{TABLE}}", Table);
            // Userid is both the recipient passed to SendEmail and the customer name in the body.
            // Server and port come from app settings.
            SendEmail(mailBody, Userid, "billing@northwind.example", "Payment Link For Software Products", "reminder@northwind.example", "YOUR_SMTP_PASSWORD", ConfigurationManager.AppSettings["GmailSentServer"], ConfigurationManager.AppSettings["GmailSentPort"], true);
        }
        /// <summary>
        /// Page event that prints the under-process notice at the foot of each page that ends while
        /// it is attached.
        /// </summary>
        public class Footer : PdfPageEventHelper
        {
            public override void OnEndPage(PdfWriter writer, iTextSharp.text.Document doc)
            {
                string myfoot = "";
                myfoot = "If WaterMarks Exist In The Bill It Means Bill Is In Under Process";
                Paragraph headerst = new Paragraph(myfoot, FontFactory.GetFont("Times-Bold", 14, Font.UNDERLINE));
                headerst.Alignment = Element.ALIGN_RIGHT;
                // A one-column table needs a TotalWidth before WriteSelectedRows can place it at
                // absolute coordinates.
                PdfPTable tabFoote = new PdfPTable(1);
                tabFoote.TotalWidth = 600f;
                tabFoote.HorizontalAlignment = Element.ALIGN_CENTER;
                PdfPCell celss = new PdfPCell(headerst);
                celss.Border = 0;
                celss.PaddingLeft = 2;
                tabFoote.AddCell(celss);
                // Rows 0 to -1 means all rows. The table is placed with its top-left corner at x
                // 100, y 30 from the bottom-left of the page, on the direct content layer.
                tabFoote.WriteSelectedRows(0, -1, 100, 30, writer.DirectContent);
            }
        }
    }
}
