/*
 * Turns forex enquiries into bill records and serves related lookups for the dynamic-form panel.
 * Each method reads posted values by numeric FieldID, calls UserAuthentication for data access,
 * and fills a DynamicPostResp whose Message is usually "Success" or "Fail". The sale and purchase
 * methods load one enquiry through GetForexSaleEntry, write a master bill and transaction rows,
 * then pass a serial, a database name and a date to InsertInAldevex. Getblivwise, GetStock and
 * AssignPrepaidCard run lookups or updates keyed by enquiry number or year. FetchBilling pulls a
 * booking from an external service by PNR and last name and maps it onto form fields.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Dynamic;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Spreadsheet;
using Google.Apis.Auth;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MySql.Data.MySqlClient;
using MySql.Web.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Net.Mail;
using System.Security.Claims;
using System.Web;
using System.Web.DynamicData;
using System.Web.Http;
using System.Web.Hosting;
using System.Web.UI;
using static Org.BouncyCastle.Math.Primes;
using DataTable = System.Data.DataTable;
using System.Net.Http;


namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {

        /// <summary>
        /// Builds the sale side of a forex enquiry. It writes one master bill from the enquiry's
        /// first row and one transaction per enquiry row, then creates a record through
        /// InsertInAldevex whose returned bill number goes back as field 2090. Returns "Fail" when
        /// no enquiry number was posted. Any exception inside the try is caught, and the response
        /// is returned as filled so far, so Message can be left unset.
        /// </summary>
        protected DynamicPostResp CreateForexSaleEntry(PostDynamicRequest myclass)
        {
            DynamicPostResp addmoreList = new DynamicPostResp { };
            try
            {
                string userid = "";
                string EnqNo = "";
                string Bgroup = "";
                string customertype = "";
                string sale_purchase = ""; string _dbname = "PINKIAIRSERVICES";
                // Takes the enquiry number from 2028, the party code from 2086 and the group from
                // 2088; if a FieldID appears more than once, the last value wins.
                foreach (PostedJson item in myclass.PostedJson)
                {

                    if (item.FieldID == "2028")
                        EnqNo = item.FieldValue;
                    if (item.FieldID == "2086")
                        customertype = item.FieldValue;
                    if (item.FieldID == "2088")
                        Bgroup = item.FieldValue;
                }
                UserAuthentication user_auth = new UserAuthentication();

                // Sale type defaults to "P" and becomes "D" below when the party's CS_TERITOR is
                // FX, compared in upper case; that choice later picks voucher type DPS over SOL.
                string purchasesale = "P";

                DataTable dt1 = new DataTable();
                // The party status is looked up with the posted party code and the fixed database
                // name; an empty result keeps "P".
                dt1 = user_auth.GETPARTYSTATUS(customertype, _dbname);
                if (dt1.Rows.Count > 0)
                {
                    if (dt1.Rows[0]["CS_TERITOR"].ToString().ToUpper() == "FX")
                        purchasesale = "D";
                }

                if (EnqNo.Length > 0)
                {

                    DataSet dsEquiry = new DataSet();
                    // Table 0 holds one row per enquiry line, and the master bill reads only row
                    // 0, so an enquiry with no rows raises an index error that ends in the catch
                    // block.
                    dsEquiry = user_auth.GetForexSaleEntry(EnqNo);

                    Forexmastbillsavereq forexmastbillsavereq = new Forexmastbillsavereq();

                    string FirstName = "";
                    string LastName = "";
                    string vouchertype = "";

                    // Splits the customer name on spaces and keeps only the first two parts. A
                    // name with one space gives a first and last name, any parts after the second
                    // are dropped, and a name without a space leaves LastName empty.
                    if (dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString().Contains(" "))
                    {
                        string[] names = dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString().Split(' ');
                        FirstName = names[0].ToString();
                        LastName = names[1].ToString();
                    }
                    else
                    {
                        FirstName = dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString();
                    }

                    sale_purchase = purchasesale;
                    forexmastbillsavereq.FM_SERIAL = dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString();
                    // createdon is parsed with the current culture and rewritten as yyyy-MM-dd;
                    // the same date fills FM_DATE, FM_MEM_DTE and FM_DTE_ISU, and an unparsable
                    // value throws into the catch.
                    forexmastbillsavereq.FM_DATE = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                    forexmastbillsavereq.FM_NAME = FirstName;
                    forexmastbillsavereq.FM_PASSPOR = dsEquiry.Tables[0].Rows[0]["Passportno"].ToString();
                    forexmastbillsavereq.FM_NATION = dsEquiry.Tables[0].Rows[0]["Nationality"].ToString();
                    // FM_PUR_SOL is always "S" in this method, while FM_PU_SL_T carries the P/D
                    // choice from the party status.
                    forexmastbillsavereq.FM_PUR_SOL = "S";
                    forexmastbillsavereq.FM_PU_SL_T = sale_purchase;
                    forexmastbillsavereq.FM_PUR_VIS = dsEquiry.Tables[0].Rows[0]["Purpose"].ToString();
                    forexmastbillsavereq.FM_MEM_DTE = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                    forexmastbillsavereq.FM_REMARKS = dsEquiry.Tables[0].Rows[0]["Product"].ToString();
                    forexmastbillsavereq.FM_I_PLACE = dsEquiry.Tables[0].Rows[0]["CitySelected"].ToString();
                    forexmastbillsavereq.FM_DTE_ISU = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                    forexmastbillsavereq.FM_TKT_NO = dsEquiry.Tables[0].Rows[0]["Ticketno"].ToString();
                    forexmastbillsavereq.FM_ADDRESS = dsEquiry.Tables[0].Rows[0]["Address1"].ToString();
                    forexmastbillsavereq.FM_STREET = dsEquiry.Tables[0].Rows[0]["Landmark"].ToString();
                    forexmastbillsavereq.FM_CITY = dsEquiry.Tables[0].Rows[0]["CitySelected"].ToString();
                    forexmastbillsavereq.FM_STATE = dsEquiry.Tables[0].Rows[0]["State"].ToString();
                    forexmastbillsavereq.FM_BTQ_LER = "L";
                    forexmastbillsavereq.FM_PHONE = dsEquiry.Tables[0].Rows[0]["Phone"].ToString();
                    forexmastbillsavereq.FM_AIRLINE = "";
                    forexmastbillsavereq.FM_TRVL_DT = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["TravelStartDate"].ToString()).ToString("yyyy-MM-dd");
                    forexmastbillsavereq.FM_CSH_BNK = "P";
                    forexmastbillsavereq.FM_STAX_AMT = dsEquiry.Tables[0].Rows[0]["GSTAmount"].ToString();
                    // In the sale the party code goes into FM_CB_CODE and the fixed code 240060
                    // into FM_CUR_COD; the purchase method places them the other way round.
                    forexmastbillsavereq.FM_CB_CODE = customertype;
                    if (sale_purchase == "D")
                        forexmastbillsavereq.FM_VOC_TYP = "DPS";
                    else
                        forexmastbillsavereq.FM_VOC_TYP = "SOL";
                    forexmastbillsavereq.FM_CUR_PVG = "G";
                    forexmastbillsavereq.FM_CUR_COD = "240060";
                    forexmastbillsavereq.FM_TITLE = "";
                    forexmastbillsavereq.FM_SUR_NME = LastName;
                    forexmastbillsavereq.FM_OREF_NO = dsEquiry.Tables[0].Rows[0]["Aadharnumber"].ToString();
                    forexmastbillsavereq.FM_FILE_NO = "";
                    forexmastbillsavereq.FM_PROC_TO = dsEquiry.Tables[0].Rows[0]["Transfertocountry"].ToString();
                    // The day count is end minus start as a double turned to text. A start three
                    // days before the end gives "3", a twelve-hour gap gives "0.5", and an end
                    // before the start gives a negative value.
                    DateTime dt_from = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["TravelStartdate"].ToString());
                    DateTime dt_to = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["Travelenddate"].ToString());
                    string TotDays = (dt_to - dt_from).TotalDays.ToString();
                    forexmastbillsavereq.FM_NO_DAYS = TotDays;

                    // The master bill is written before its transactions, and the enquiry number
                    // used as serial ties them together.
                    user_auth.InsertForexMasterbillEntry(forexmastbillsavereq);


                    // Writes one transaction per enquiry row, with FT_TYPE taken from that row's
                    // product: FOREX CARD gives B, CURRENCY NOTES gives C and anything else gives
                    // T, compared in upper case.
                    for (int j = 0; j < dsEquiry.Tables[0].Rows.Count; j++)
                    {
                        if (dsEquiry.Tables[0].Rows[j]["Product"].ToString().ToUpper() == "FOREX CARD") vouchertype = "B";
                        else if (dsEquiry.Tables[0].Rows[j]["Product"].ToString().ToUpper() == "CURRENCY NOTES") vouchertype = "C";
                        else vouchertype = "T";

                        Forextranssavereq forextranssavereq = new Forextranssavereq();
                        forextranssavereq.FT_TYPE = vouchertype;
                        forextranssavereq.FT_SERIAL = dsEquiry.Tables[0].Rows[j]["Enquiryno"].ToString();
                        forextranssavereq.FT_DATE = DateTime.Parse(dsEquiry.Tables[0].Rows[j]["createdon"].ToString()).ToString("yyyy-MM-dd");
                        forextranssavereq.FT_CURENCY = dsEquiry.Tables[0].Rows[j]["CurrencyWant"].ToString();
                        forextranssavereq.FT_AMOUNT = dsEquiry.Tables[0].Rows[j]["ForexAmount"].ToString();
                        forextranssavereq.FT_RATE = dsEquiry.Tables[0].Rows[j]["ConversionAmount"].ToString();
                        // Rate and rupee equivalent are copied as text from the enquiry row and
                        // not recalculated, unlike in the purchase method.
                        forextranssavereq.FT_RS_EQUL = dsEquiry.Tables[0].Rows[j]["INRAmount"].ToString(); ;
                        forextranssavereq.FT_PUR_SOL = "S";
                        forextranssavereq.FT_PU_SL_T = sale_purchase;
                        forextranssavereq.FT_CARD_REFNO = "";





                        user_auth.InsertForextransbillEntry(forextranssavereq);
                    }


                    // The InsertInAldevex request carries the posted module and user and three
                    // fields: the serial marked IsMain, the database name and the bill date.
                    // Int32.Parse throws on a non-numeric ModuleID.
                    UpdateDynamicFieldNewReq clue = new UpdateDynamicFieldNewReq();

                    clue.ModuleID = Int32.Parse(myclass.ModuleID);
                    clue.Operation = "INSERT";
                    clue.Userid = myclass.Userid;
                    clue.fieldsDatanew = new List<FieldsDataNew>();

                    FieldsDataNew clue_first = new FieldsDataNew();
                    clue_first.IsMain = true;
                    clue_first.Fieldname = "FM_serial";
                    clue_first.Colname = "FM_serial";
                    clue_first.FieldValue = dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString();

                    FieldsDataNew clue_second = new FieldsDataNew();
                    clue_second.IsMain = false;
                    clue_second.Fieldname = "dbname";
                    clue_second.Colname = "dbname";
                    clue_second.FieldValue = _dbname;

                    FieldsDataNew clue_third = new FieldsDataNew();
                    clue_third.IsMain = false;
                    clue_third.Fieldname = "FM_DATE";
                    clue_third.Colname = "FM_DATE";
                    clue_third.FieldValue = forexmastbillsavereq.FM_DATE;


                    clue.fieldsDatanew.Add(clue_first);
                    clue.fieldsDatanew.Add(clue_second);
                    clue.fieldsDatanew.Add(clue_third);

                    // The "SALE" call returns the bill number, which goes back to the form as
                    // visible field 2090 named Billno.
                    string billnoreq = InsertInAldevex(clue, dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString(), "SALE");
                    addmoreList.fields = new List<RespFields>();
                    RespFields reqapponly = new RespFields();

                    reqapponly.Visibility = true;
                    reqapponly.Value = billnoreq;
                    reqapponly.FieldID = "2090";
                    reqapponly.FieldName = "Billno";
                    addmoreList.fields.Add(reqapponly);
                    addmoreList.Message = "Success";
                }
                else
                    addmoreList.Message = "Fail";


            }
            catch (Exception ex)
            {
            }
            return addmoreList;
        }

        /// <summary>
        /// Builds the purchase side from the vendor rows of the same enquiry data set. Each row of
        /// table 4 produces one master bill, one transaction and one InsertInAldevex "PURCHASE"
        /// record. Returns "Vendor Entries Missing" in both Message and remarks when table 4 is
        /// empty, "Fail" when no enquiry number was posted, and otherwise "Success" with one empty
        /// field. Exceptions are caught and the partly filled response is returned.
        /// </summary>
        protected DynamicPostResp CreateForexPurchaseEntry(PostDynamicRequest myclass)
        {
            DynamicPostResp addmoreList = new DynamicPostResp { };
            try
            {
                string userid = "";
                string EnqNo = "";
                string Bgroup = "";
                string customertype = "";
                string sale_purchase = ""; string _dbname = "PINKIAIRSERVICES";
                // Only field 2028 is read here; the party code comes from each vendor row instead
                // of the posted form.
                foreach (PostedJson item in myclass.PostedJson)
                {

                    if (item.FieldID == "2028")
                        EnqNo = item.FieldValue;
                }
                UserAuthentication user_auth = new UserAuthentication();

                // Defaults to "D", and a vendor whose VN_GRP_CD is FX, compared in upper case,
                // sets it to "S".
                string purchasesale = "D";

                if (EnqNo.Length > 0)
                {

                    DataSet dsEquiry = new DataSet();
                    dsEquiry = user_auth.GetForexSaleEntry(EnqNo);

                    // Table 4 supplies Vendorcode, CurrencyRec, VendorForexQty and PurchaseAmount
                    // per vendor; a data set without a fifth table throws into the catch.
                    if(dsEquiry.Tables[4].Rows.Count == 0)
                    {
                        addmoreList.Message = "Vendor Entries Missing";
                        addmoreList.remarks = "Vendor Entries Missing";
                        return addmoreList;
                    }

                    for (int d = 0; d < dsEquiry.Tables[4].Rows.Count; d++)
                    {

                        customertype = dsEquiry.Tables[4].Rows[d]["Vendorcode"].ToString();

                        
                        DataTable dt1 = new DataTable();
                        // The vendor status is looked up with the vendor code and the fixed
                        // database name.
                        dt1 = user_auth.GETVENDORSTATUS(customertype, _dbname);
                        if (dt1.Rows.Count > 0)
                        {
                            if (dt1.Rows[0]["VN_GRP_CD"].ToString().ToUpper() == "FX")
                                purchasesale = "S";
                        }



                        // Each vendor row writes its own master bill with the same serial and
                        // header data from enquiry row 0, so an enquiry with two vendors gets two
                        // master bills.
                        Forexmastbillsavereq forexmastbillsavereq = new Forexmastbillsavereq();

                        string FirstName = "";
                        string LastName = "";
                        string vouchertype = "";

                        if (dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString().Contains(" "))
                        {
                            string[] names = dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString().Split(' ');
                            FirstName = names[0].ToString();
                            LastName = names[1].ToString();
                        }
                        else
                        {
                            FirstName = dsEquiry.Tables[0].Rows[0]["CustomerName"].ToString();
                        }

                        sale_purchase = purchasesale;
                        forexmastbillsavereq.FM_SERIAL = dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString();
                        forexmastbillsavereq.FM_DATE = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                        forexmastbillsavereq.FM_NAME = FirstName;
                        // The purchase bill leaves the passport blank, fixes the nationality to
                        // INDIAN and sets FM_PUR_SOL to "P".
                        forexmastbillsavereq.FM_PASSPOR = "";
                        forexmastbillsavereq.FM_NATION = "INDIAN";
                        forexmastbillsavereq.FM_PUR_SOL = "P";
                        forexmastbillsavereq.FM_PU_SL_T = sale_purchase;
                        forexmastbillsavereq.FM_PUR_VIS = dsEquiry.Tables[0].Rows[0]["Purpose"].ToString();
                        forexmastbillsavereq.FM_MEM_DTE = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                        forexmastbillsavereq.FM_REMARKS = dsEquiry.Tables[0].Rows[0]["Product"].ToString();
                        forexmastbillsavereq.FM_I_PLACE = dsEquiry.Tables[0].Rows[0]["CitySelected"].ToString();
                        forexmastbillsavereq.FM_DTE_ISU = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                        forexmastbillsavereq.FM_TKT_NO = dsEquiry.Tables[0].Rows[0]["Ticketno"].ToString();
                        forexmastbillsavereq.FM_ADDRESS = dsEquiry.Tables[0].Rows[0]["Address1"].ToString();
                        forexmastbillsavereq.FM_STREET = dsEquiry.Tables[0].Rows[0]["Landmark"].ToString();
                        forexmastbillsavereq.FM_CITY = dsEquiry.Tables[0].Rows[0]["CitySelected"].ToString();
                        forexmastbillsavereq.FM_STATE = dsEquiry.Tables[0].Rows[0]["State"].ToString();
                        forexmastbillsavereq.FM_BTQ_LER = "L";
                        forexmastbillsavereq.FM_PHONE = dsEquiry.Tables[0].Rows[0]["Phone"].ToString();
                        forexmastbillsavereq.FM_AIRLINE = "";
                        forexmastbillsavereq.FM_TRVL_DT = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["TravelStartDate"].ToString()).ToString("yyyy-MM-dd");
                        forexmastbillsavereq.FM_CSH_BNK = "G";
                        forexmastbillsavereq.FM_STAX_AMT = dsEquiry.Tables[0].Rows[0]["GSTAmount"].ToString();
                        // Here the fixed code 240060 goes into FM_CB_CODE and the vendor code into
                        // FM_CUR_COD, with FM_CUR_PVG set to "V" where the sale uses "G".
                        forexmastbillsavereq.FM_CB_CODE = "240060";
                        if (sale_purchase == "D" || sale_purchase=="S")
                            forexmastbillsavereq.FM_VOC_TYP = "DPS";
                        else
                            forexmastbillsavereq.FM_VOC_TYP = "PUR";
                        forexmastbillsavereq.FM_CUR_PVG = "V";
                        forexmastbillsavereq.FM_CUR_COD = customertype;
                        forexmastbillsavereq.FM_TITLE = "";
                        forexmastbillsavereq.FM_SUR_NME = LastName;
                        forexmastbillsavereq.FM_OREF_NO = dsEquiry.Tables[0].Rows[0]["Aadharnumber"].ToString();
                        forexmastbillsavereq.FM_FILE_NO = "";
                        forexmastbillsavereq.FM_PROC_TO = dsEquiry.Tables[0].Rows[0]["Transfertocountry"].ToString();
                        DateTime dt_from = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["TravelStartdate"].ToString());
                        DateTime dt_to = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["Travelenddate"].ToString());
                        string TotDays = (dt_to - dt_from).TotalDays.ToString();
                        forexmastbillsavereq.FM_NO_DAYS = TotDays;

                        user_auth.InsertForexMasterbillEntry(forexmastbillsavereq);


                        // FT_TYPE comes from the product on enquiry row 0, so every vendor
                        // transaction of one enquiry shares the same type.
                        if (dsEquiry.Tables[0].Rows[0]["Product"].ToString().ToUpper() == "FOREX CARD") vouchertype = "B";
                        else if (dsEquiry.Tables[0].Rows[0]["Product"].ToString().ToUpper() == "CURRENCY NOTES") vouchertype = "C";
                        else vouchertype = "T";

                        Forextranssavereq forextranssavereq = new Forextranssavereq();
                        forextranssavereq.FT_TYPE = vouchertype;
                        forextranssavereq.FT_SERIAL = dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString();
                        forextranssavereq.FT_DATE = DateTime.Parse(dsEquiry.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd");
                        // Currency, quantity and rate come from the current vendor row, and the
                        // vendor code is also stored in FT_CARD_REFNO.
                        forextranssavereq.FT_CURENCY = dsEquiry.Tables[4].Rows[d]["CurrencyRec"].ToString();
                        forextranssavereq.FT_AMOUNT = dsEquiry.Tables[4].Rows[d]["VendorForexQty"].ToString();
                        forextranssavereq.FT_RATE = dsEquiry.Tables[4].Rows[d]["PurchaseAmount"].ToString();
                        forextranssavereq.FT_CARD_REFNO = customertype;
                        decimal dec_amt;
                        decimal dec_rat;
                        // The rupee equivalent is quantity times rate, and TryParse leaves 0 for
                        // text that does not parse. For example, "1000" and "83.5" give "83500.0",
                        // while a blank rate gives "0".
                        decimal.TryParse(forextranssavereq.FT_AMOUNT, out dec_amt);
                        decimal.TryParse(forextranssavereq.FT_RATE, out dec_rat);
                        forextranssavereq.FT_RS_EQUL = (dec_amt * dec_rat).ToString();
                        forextranssavereq.FT_PUR_SOL = "P";
                        forextranssavereq.FT_PU_SL_T = sale_purchase;





                        user_auth.InsertForextransbillEntry(forextranssavereq);
                        // Uses the same three fields as the sale plus a fourth that maps Vendor to
                        // column FM_CUR_COD, so the vendor code is sent with each record that
                        // shares the serial.
                        UpdateDynamicFieldNewReq clue = new UpdateDynamicFieldNewReq();

                        clue.ModuleID = Int32.Parse(myclass.ModuleID);
                        clue.Operation = "INSERT";
                        clue.Userid = myclass.Userid;
                        clue.fieldsDatanew = new List<FieldsDataNew>();

                        FieldsDataNew clue_first = new FieldsDataNew();
                        clue_first.IsMain = true;
                        clue_first.Fieldname = "FM_serial";
                        clue_first.Colname = "FM_serial";
                        clue_first.FieldValue = dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString();

                        FieldsDataNew clue_second = new FieldsDataNew();
                        clue_second.IsMain = false;
                        clue_second.Fieldname = "dbname";
                        clue_second.Colname = "dbname";
                        clue_second.FieldValue = _dbname;

                        FieldsDataNew clue_third = new FieldsDataNew();
                        clue_third.IsMain = false;
                        clue_third.Fieldname = "FM_DATE";
                        clue_third.Colname = "FM_DATE";
                        clue_third.FieldValue = forexmastbillsavereq.FM_DATE;

                        FieldsDataNew clue_fourth = new FieldsDataNew();
                        clue_fourth.IsMain = false;
                        clue_fourth.Fieldname = "Vendor";
                        clue_fourth.Colname = "FM_CUR_COD";
                        clue_fourth.FieldValue = customertype;


                        clue.fieldsDatanew.Add(clue_first);
                        clue.fieldsDatanew.Add(clue_second);
                        clue.fieldsDatanew.Add(clue_third);
                        clue.fieldsDatanew.Add(clue_fourth);

                        // Called once per vendor row; the returned value is not placed in the
                        // response.
                        string billnoreq = InsertInAldevex(clue, dsEquiry.Tables[0].Rows[0]["Enquiryno"].ToString(), "PURCHASE");
                    }


                    // The success response holds a single visible field with empty id, name and
                    // value.
                    addmoreList.fields = new List<RespFields>();
                    RespFields reqapponly = new RespFields();

                    reqapponly.Visibility = true;
                    reqapponly.Value = "";
                    reqapponly.FieldID = "";
                    reqapponly.FieldName = "";
                    addmoreList.fields.Add(reqapponly);
                    addmoreList.Message = "Success";
                }
                else
                    addmoreList.Message = "Fail";


            }
            catch (Exception ex)
            {
            }
            return addmoreList;
        }

        /// <summary>
        /// Returns the bill-wise outstanding table for a key built from a posted prefix and a year
        /// that starts in April. It sets the response FieldID to 2739 for module 309 and to 2267
        /// otherwise, and adds an ADD table button for the Amount column. Exceptions are caught and
        /// the partly filled response is returned.
        /// </summary>
        protected DynamicPostResp Getblivwise(PostDynamicRequest myclass)
        {
            DynamicPostResp getpastdate = new DynamicPostResp { };
            try
            {

                string userid = "";
                string EnqNo = "";
                string yr = "";string bd = ""; string bkg_typ = ""; string date = "", flyyear = "";
                foreach (PostedJson item in myclass.PostedJson)
                {

                    // The enquiry number comes from 2228 or 1134, the prefix from 2269 or 2670,
                    // the date from 2217 and the booking type from 2213.
                    if (item.FieldID == "2228" || item.FieldID == "1134")
                        EnqNo = item.FieldValue;
                    else if (item.FieldID == "2269" || item.FieldID == "2670")
                        bd = item.FieldValue;
                    else if (item.FieldID == "2217")
                        date = item.FieldValue;
                    else if (item.FieldID == "2213")
                        bkg_typ = item.FieldValue;
                }

                    if (myclass.ModuleID == "309")
                    getpastdate.FieldID = 2739;
                else
                    getpastdate.FieldID = 2267;

                // A posted date in January to March counts toward the previous year and April
                // onward toward its own, so month 3 of year N gives N-1 and month 4 gives N.
                // Without a date, the current year is used and the April rule is not applied.
                if(date.Length > 0)
                {
                    DateTime dt = DateTime.Parse(date);
                    if (dt.Month < 4)
                    {
                       dt = DateTime.Parse(date);
                       dt= dt.AddYears(-1);
                        flyyear = dt.Year.ToString();
                    }else
                    {
                        dt = DateTime.Parse(date);
                        flyyear = dt.Year.ToString();
                    }
                }
                else
                {
                    DateTime dt = DateTime.Now;
                    flyyear = dt.Year.ToString();
                }

                // The prefix and the four-digit year are joined with no separator; an empty prefix
                // leaves just the year.
                yr = bd + flyyear;

               UserAuthentication user_auth = new UserAuthentication();

                DataTable lt = new DataTable();
                // The table returned for the key, enquiry number and booking type goes into the
                // response Table unchanged.
                lt = user_auth.GetBillwiseoutstanding(yr, EnqNo, bkg_typ);
                getpastdate.Table= lt;
                getpastdate.fields = new List<RespFields>();

                // The field added here always has id 2739, whichever module was posted.
                RespFields getpast = new RespFields();

                getpast.Visibility = true;
                getpast.Value = "";
                getpast.FieldID = "2739";
                getpast.FieldName = "";
                getpastdate.fields.Add(getpast);
                getpastdate.tablebuttons = new List<TableButtons>();
                TableButtons tpbtn = new TableButtons();
                tpbtn.ButtonName = "ADD";
                tpbtn.columnnames= new List<ColList>();
                ColList getcollist = new ColList();
                getcollist.Colname = "Amount";
                tpbtn.columnnames.Add(getcollist);
                getpastdate.tablebuttons.Add(tpbtn);

                getpastdate.Message = "Success";
            }
            catch (Exception ex)
            {
            }
            return getpastdate;
        }      

       /// <summary>
       /// Returns a per-currency balance from FLM_TRAN as the response Table, with response FieldID
       /// 2308. Exceptions are caught and the partly filled response is returned.
       /// </summary>
       protected DynamicPostResp GetStock(PostDynamicRequest myclass)
        {
            DynamicPostResp getstock = new DynamicPostResp { };
            try
            {

                string query = "";
                string EnqNo = "";
                string _dbname = "PINKIAIRSERVICES";
                foreach (PostedJson item in myclass.PostedJson)
                {

                    if (item.FieldID == "2028")
                        EnqNo = item.FieldValue;
                }
               
                    getstock.FieldID = 2308;
                
                UserAuthentication user_auth = new UserAuthentication();

                DataTable dt = new DataTable();
                // Groups FLM_TRAN by currency and sums FT_AMOUNT, negating rows whose FT_PUR_SOL
                // equals @value. With @value set to S, rows of 500 P and 200 S for one currency
                // give an Opening of 300; DISTINCT adds nothing beyond the GROUP BY.
                query = "SELECT DISTINCT(FT_CURENCY) as Currency, SUM(CASE WHEN FT_PUR_SOL=@value THEN FT_AMOUNT*-1 ELSE FT_AMOUNT END) AS Opening FROM PINKIAIRSERVICES.DBO.FLM_TRAN GROUP BY FT_CURENCY";

                // "S" is passed as the second argument together with the query that holds the
                // @value placeholder.
                dt = user_auth.getdatafromquery(query, "S", "");
                getstock.Table = dt;
                getstock.fields = new List<RespFields>();

                RespFields getpast = new RespFields();

                getpast.Visibility = true;
                getpast.Value = "";
                getpast.FieldID = "";
                getpast.FieldName = "";
                getstock.fields.Add(getpast);
                getstock.Message = "Success";


            }
            catch (Exception ex)
            {
            }
            return getstock;
        }

        /// <summary>
        /// Reads every enquiry row for the posted enquiry number and calls UpdatePrepaidCardStatus
        /// with the posted card number (2139) and that row's currency and forex amount. An enquiry
        /// with three currencies therefore updates the card three times. Returns "Fail" when no
        /// enquiry number was posted.
        /// </summary>
        protected DynamicPostResp AssignPrepaidCard(PostDynamicRequest myclass)
        {
            DynamicPostResp assigncard = new DynamicPostResp { };
            try
            {

                string query = "";
                string EnqNo = "";
                string cardNo = "";
                foreach (PostedJson item in myclass.PostedJson)
                {

                    if (item.FieldID == "2028")
                        EnqNo = item.FieldValue;
                    if (item.FieldID == "2139")
                        cardNo = item.FieldValue;
                }

                UserAuthentication user_auth = new UserAuthentication();
                if (EnqNo.Length > 0)
                {
                    DataTable dt = new DataTable();
                    // An enquiry number with no matching rows makes no update and still returns
                    // "Success".
                    query = "select * from forex.dbo.ForexEnquiry where enquiryno=@value";
                    dt = user_auth.getdatafromquery(query, EnqNo, "DLF");
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        
                        user_auth.UpdatePrepaidCardStatus(cardNo, dt.Rows[i]["CurrencyWant"].ToString(), dt.Rows[i]["ForexAmount"].ToString());
                    }

                    assigncard.fields = new List<RespFields>();
                    assigncard.Message = "Success";
                }
                else
                    assigncard.Message = "Fail";


            }
            catch (Exception ex)
            {
            }
            return assigncard;
        }

        /// <summary>
        /// Fetches a booking by PNR (field 441) and last name (field 480) from an external service
        /// and turns the result into form values. This method has no try block, so exceptions from
        /// the call, from parsing or from table access reach the caller.
        /// </summary>
        protected DynamicPostResp FetchBilling(PostDynamicRequest myclass)
        {
            DynamicPostResp getphhn = new DynamicPostResp { };

            BillFetchRequest billfetch = new BillFetchRequest { }; 

            string pnr = "";
            // The group code is fixed at "098" and is used only for the charges lookup at the end.
            string Bgroup = "098";
            string lastname = "";
            foreach (PostedJson item in myclass.PostedJson)
            {

                string checkfortrim = item.FieldID;
                string forvalue = item.FieldValue;
                if (checkfortrim == "441")
                {
                    pnr = item.FieldValue;
                }
                if (checkfortrim == "480")
                {
                    lastname = item.FieldValue;
                }
            }

            billfetch.PNR = pnr;
            billfetch.LastName = lastname;

            // Posts the PNR and last name as JSON to the TravelAgencyUtilityURL app setting with
            // api/CommonFunctions/FetchBilling appended directly, so the setting must end with a
            // slash. An empty result leads to "Fail" with "Bill Details Not Fetched".
            string result = Hitthirdpartyapi(JsonConvert.SerializeObject(billfetch), System.Configuration.ConfigurationManager.AppSettings["TravelAgencyUtilityURL"] + "api/CommonFunctions/FetchBilling");
            if (result.Length > 0)
            {
                DataSet DS_Is_EmptyTemplate = new DataSet();
                #region NEW code for dynamic
                UserAuthentication user_auth = new UserAuthentication();
                // The service result is passed both to GetBilldatafromenq, which yields the
                // booking tables, and to GetAutoCalls with the user and module, whose table 2
                // lists the form fields to fill.
                DS_Is_EmptyTemplate = user_auth.GetBilldatafromenq(result);
                DataSet dsaddmore = new DataSet();
                dsaddmore = user_auth.GetAutoCalls(myclass.Userid, Int32.Parse(myclass.ModuleID), result, 0);
                getphhn.fields = new List<RespFields>();
                for (int i = 0; i < dsaddmore.Tables[2].Rows.Count; i++)
                {
                    RespFields resp = new RespFields();
                    resp.FieldID = dsaddmore.Tables[2].Rows[i]["FieldID"].ToString();
                    resp.FieldName = dsaddmore.Tables[2].Rows[i]["fieldname"].ToString();
                    resp.Visibility = true;

                    resp.IsAddMore = false;
                    resp.AddMoreGroup = "";
                    resp.addmorevalues = new List<AddMoreValues>();
                    bool addmoreCheck = false;
                    bool.TryParse(dsaddmore.Tables[2].Rows[i]["Isaddmore"].ToString(), out addmoreCheck);
                    resp.IsAddMore = addmoreCheck;
                    string fieldvalue = "";
                    string colanem = dsaddmore.Tables[2].Rows[i]["colname"].ToString();
                    string value = "";
                    int tabid = 0;
                    string AddMoreGroup = "";
                    // The add-more group is Addmoregrpname, or tabname when Addmoregrpname is
                    // blank.
                    if (dsaddmore.Tables[2].Rows[i]["Addmoregrpname"].ToString().Length == 0)
                        AddMoreGroup = dsaddmore.Tables[2].Rows[i]["tabname"].ToString();
                    else
                        AddMoreGroup = dsaddmore.Tables[2].Rows[i]["Addmoregrpname"].ToString();

                    // tabname picks the booking table, compared case-insensitively: header 0,
                    // flight info 1, passenger info 2, fare info 3. Any other name keeps 0 and
                    // reads from the header table.
                    if (dsaddmore.Tables[2].Rows[i]["tabname"].ToString().ToUpper() == "T_FLT_Header".ToUpper())
                        tabid = 0;
                    if (dsaddmore.Tables[2].Rows[i]["tabname"].ToString().ToUpper() == "T_FLT_FlightInfo".ToUpper())
                        tabid = 1;
                    if (dsaddmore.Tables[2].Rows[i]["tabname"].ToString().ToUpper() == "T_FLT_PaxInfo".ToUpper())
                        tabid = 2;
                    if (dsaddmore.Tables[2].Rows[i]["tabname"].ToString().ToUpper() == "T_FLT_FareInfo".ToUpper())
                        tabid = 3;
                    // A field keeps an empty value when its table has no rows or lacks the column
                    // named by colname.
                    if (DS_Is_EmptyTemplate.Tables[tabid].Rows.Count > 0)
                    {
                        if (DS_Is_EmptyTemplate.Tables[tabid].Columns.Contains(colanem))
                        {
                            // Add-more fields get one value per table row with ValIndex counted
                            // from 1, so three passenger rows give indexes 1, 2 and 3;
                            // resp.FieldID must parse as an integer here. Other fields take row 0
                            // only.
                            if (addmoreCheck)
                            {
                                resp.AddMoreGroup = AddMoreGroup;
                                for (int adm = 0; adm < DS_Is_EmptyTemplate.Tables[tabid].Rows.Count; adm++)
                                {
                                    AddMoreValues vl = new AddMoreValues();
                                    vl.FieldID_N = Int32.Parse(resp.FieldID);
                                    vl.FieldName_N = resp.FieldName;
                                    vl.FieldValue = DS_Is_EmptyTemplate.Tables[tabid].Rows[adm][colanem].ToString();
                                    vl.ValIndex = adm + 1;
                                    resp.addmorevalues.Add(vl);
                                }
                            }
                            else
                                value = DS_Is_EmptyTemplate.Tables[tabid].Rows[0][colanem].ToString();
                        }

                    }
                    resp.Value = value;
                    getphhn.fields.Add(resp);
                }
                #endregion

                getphhn.remarks = "Bill Fetched Successfully";
                getphhn.Message = "Success";
                // Charges are requested with 1 and the fixed group only when at least one field
                // definition came back.
                if (dsaddmore.Tables[2].Rows.Count > 0)
                {
                    DataTable dt = new DataTable();
                    dt = user_auth.GetFetchbillingCharges(1, Bgroup);
                }


            }

            else
            {
                getphhn.remarks = "Bill Details Not Fetched";
                getphhn.Message = "Fail";
            }


            return getphhn;
        }


    }
}
