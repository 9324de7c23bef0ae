/*
 * Builds forex register and stock tables and records a document approval for dynamic panel
 * requests. Most handlers read their inputs from myclass.PostedJson by field ID. They then run SQL
 * through a fresh UserAuthentication helper and reshape the rows into a DataTable. The result goes
 * back in a DynamicPostResp together with a table FieldID and a Message. The purchase register
 * calls Getforexdocstatus once per row to fill its document column. The sale-side remittance list
 * calls several helper lookups per row, and may ask a configured utility service to generate
 * missing links. Handlers share no fields, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Caching;
using System.Web;
using System.Data.OleDb;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.Hosting;
using AdminPanelAPI.Models;
using Newtonsoft.Json;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        #region Forex
        /// <summary>
        /// Builds a purchase register for a posted date range, with one amount column per currency
        /// found in the data. The currency columns are placed between the document-details column
        /// and Rate. If anything throws, the empty catch returns the response as built so far,
        /// possibly with no Table and no Message.
        /// </summary>
        protected DynamicPostResp FLM3(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();


            try
            {
                //declare variables
                string qry = "";
                string fromdt = "";
                string todt = "";
                UserAuthentication Obj = new UserAuthentication();

                // Field 2158 supplies the from date and field 2159 the to date. If a field is
                // absent, its date stays an empty string and is still passed to the query.
                foreach (PostedJson item in myclass.PostedJson)
                {

                    if (item.FieldID == "2158") fromdt = item.FieldValue;
                    if (item.FieldID == "2159") todt = item.FieldValue;
                }
                DataTable tbl = new DataTable();
                tbl.Columns.Add("Date", typeof(string));
                tbl.Columns.Add("Serial", typeof(string));
                tbl.Columns.Add("Name", typeof(string));
                tbl.Columns.Add("Nationality And Full Address", typeof(string));
                tbl.Columns.Add("Details of Identification of Documents", typeof(string));
                DataTable dt = new DataTable();
                // Selects purchase ('P') master rows joined to their transaction lines of the same
                // purchase/sale flag. GROUP BY puts currency and rate in each group, so one serial
                // yields one row per currency and rate pair. Example: a serial with USD lines of
                // 100 and 50, both at rate 83, gives a single row with Amount 150 and RS as the
                // summed rupee equivalents.
                qry = "select distinct(convert(varchar, MS.fm_date, 3)) as Date,FM_SERIAL as Serial, FM_NAME AS Name,(FM_NATION+' '+FM_ADDRESS+' '+FM_STREET+' '+FM_CITY) as 'Nationality',TR.FT_CURENCY as Currency,SUM(TR.FT_AMOUNT) AS Amount,TR.FT_RATE AS Rate,SUM(TR.FT_RS_EQUL) AS RS,'Purchase From Public' as Remarks  from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL";
                qry += " AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='P' GROUP BY TR.FT_CURENCY,ms.FM_DATE,MS.FM_CB_CODE,TR.FT_RATE,MS.FM_SERIAL,MS.FM_NAME,MS.FM_NATION,MS.FM_ADDRESS,MS.FM_STREET,MS.FM_CITY ORDER BY Date";
                // The query names @Periodfrm and @Periodto, and GetFLM8Data is given the two
                // posted dates in that order.
                dt = Obj.GetFLM8Data(fromdt, todt, qry);

                DataView view = new DataView(dt);
                // ToTable with distinct set to true keeps one row per Currency value, in the order
                // each value first appears in dt.
                DataTable getDistinctCurrency = view.ToTable(true, "Currency");

                for (int i = 0; i < getDistinctCurrency.Rows.Count; i++)
                {

                    // Example: if dt holds USD and EUR rows, columns named USD and EUR are added
                    // here, so the header runs Date … Details of Identification of Documents, USD,
                    // EUR, Rate, and so on.
                    tbl.Columns.Add(getDistinctCurrency.Rows[i]["Currency"].ToString(), typeof(string));
                }
                tbl.Columns.Add("Rate", typeof(string));
                tbl.Columns.Add("Rupees Equivalent", typeof(string));

                tbl.Columns.Add("Encashment No And Certificate No and Date", typeof(string));
                tbl.Columns.Add("Remarks", typeof(string));

                // Each source row becomes one output row. Only the column named after that row's
                // currency gets an amount, so the other currency columns stay null.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    DataRow dtRow = tbl.NewRow();
                    dtRow["Date"] = dt.Rows[j]["Date"].ToString();

                    dtRow["Serial"] = dt.Rows[j]["Serial"].ToString();
                    dtRow["Name"] = dt.Rows[j]["Name"].ToString();
                    dtRow["Nationality And Full Address"] = dt.Rows[j]["Nationality"].ToString();
                    // Runs up to two extra queries per row, looking up documents by this serial
                    // with type 'P'. An empty string comes back when no UI master row matches.
                    dtRow["Details of Identification of Documents"] = Getforexdocstatus(dt.Rows[j]["Serial"].ToString(), "P");
                    dtRow["Rate"] = dt.Rows[j]["Rate"].ToString();
                    dtRow["Rupees Equivalent"] = dt.Rows[j]["RS"].ToString();
                    // The indexer uses the currency value itself as the column name. That column
                    // always exists because the currency columns were built from this same dt.
                    dtRow[dt.Rows[j]["Currency"].ToString()] = dt.Rows[j]["Amount"].ToString();

                    dtRow["Encashment No And Certificate No and Date"] = "";
                    dtRow["Remarks"] = dt.Rows[j]["Remarks"].ToString();
                    tbl.Rows.Add(dtRow);
                }
                // When the range has no rows, a single row holding the digits 1 to 9 is added so
                // the table is never empty. Currency columns cannot exist in this case, because
                // there were no rows to derive them from.
                if (dt.Rows.Count == 0)
                {
                    DataRow dtRow = tbl.NewRow();
                    dtRow["Date"] = "1";
                    dtRow["Serial"] = "2";
                    dtRow["Name"] = "3";
                    dtRow["Nationality And Full Address"] = "4";
                    dtRow["Details of Identification of Documents"] = "5";
                    dtRow["Rate"] = "6";
                    dtRow["Rupees Equivalent"] = "7";

                    dtRow["Encashment No And Certificate No and Date"] = "8";
                    dtRow["Remarks"] = "9";
                    tbl.Rows.Add(dtRow);
                }

                // FieldID 2161 tells the caller which panel table receives this data, and
                // OutsideBorder is set for this register.
                processResponse.fields = new List<RespFields>();
                processResponse.Table = tbl;
                processResponse.FieldID = 2161;
                processResponse.TabVisibility = true;
                processResponse.OutsideBorder = true;
                processResponse.Message = "Success";

            }
            catch (Exception ex)
            {

            }

            return processResponse;
        }
        /// <summary>
        /// Lists sale-side forex bills for one remittance date. Each row is enriched with enquiry
        /// details, a USD amount and link columns. An exception leaves the response partly filled.
        /// </summary>
        protected DynamicPostResp LRS(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();


            try
            {
                //declare variables
                string qry = "";
                string remitdate = "";
                string periodto = "";
                UserAuthentication Obj = new UserAuthentication();


                foreach (PostedJson item in myclass.PostedJson)
                {

                    // Only field 2262 is read. periodto stays empty and is passed as the second
                    // date, which the single-date query does not use.
                    if (item.FieldID == "2262") remitdate = item.FieldValue;

                }
                DataTable tbl = new DataTable();
                tbl.Columns.Add("PAN of Remitter", typeof(string));
                tbl.Columns.Add("Name of Remitter", typeof(string));
                tbl.Columns.Add("Aadhar No", typeof(string));

                tbl.Columns.Add("Beneficiary Country Code", typeof(string));
                tbl.Columns.Add("Date of remittance", typeof(string));
                tbl.Columns.Add("Purpose Code", typeof(string));

                tbl.Columns.Add("Currency", typeof(string));
                tbl.Columns.Add("FC Amount", typeof(string));
                tbl.Columns.Add("Amount(Amount in USD)", typeof(string));

                tbl.Columns.Add("Remarks/Any other comments", typeof(string));
                tbl.Columns.Add("Track Number", typeof(string));
                tbl.Columns.Add("Product", typeof(string));
                tbl.Columns.Add("LRSLink", typeof(string));
                tbl.Columns.Add("Adformlink", typeof(string));

                DataTable dt = new DataTable();
                // Only sale-side ('S') bills on the single date @Periodfrm are selected. The
                // remit date is passed as GetFLM8Data's from-date, and periodto stays empty.
                qry = "select isnull((SELECT TOP(1) CS_PAN_NO FROM PINKIAIRSERVICES.DBO.PARTY WHERE CODE=FM.FM_CB_CODE),'') AS Pan,CONCAT(FM_NAME,' ',FM_SUR_NME) AS Name,'' as Aadhar,'' as CountryCode,convert(varchar, FM.FM_DATE, 3) as RemitDate,(select top(1)femacode from CommonDB_For_UI.dbo.FLM_FemaCodes where Purpose=fm.FM_PUR_VIS) as PurposeCode,FT.FT_CURENCY AS CURRENCY,FT.FT_AMOUNT AS FCAMOUNT,'' AS USDAMT,'FOREX PURCHASE' AS REMARKS,(SELECT TOP(1)FM_SERIAL FROM CommonDB_For_UI.DBO.FLM_MAST WHERE BILLNO=FM.FM_SERIAL and FM_PUR_SOL=fm.FM_PUR_SOL) AS Tracknumber,(case when FT.FT_TYPE='C' THEN 'CURRENCY' ELSE 'FOREX CARD' END) AS Product FROM PINKIAIRSERVICES.DBO.FLM_MAST FM,PINKIAIRSERVICES.DBO.FLM_TRAN FT WHERE FM_DATE=@Periodfrm AND FM.FM_SERIAL=FT.FT_SERIAL AND FM.FM_PUR_SOL=FT.FT_PUR_SOL  and FM.FM_PUR_SOL='S'";
                dt = Obj.GetFLM8Data(remitdate, periodto, qry);

                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    // Tracknumber is the UI master serial whose BILLNO equals this bill's serial.
                    // Each lookup below is keyed on it, one set of queries per bill row.
                    string enquiryno = dt.Rows[j]["Tracknumber"].ToString();

                    string pan = "";
                    string aadhar = "";
                    string purposecode = "";
                    string countrycode = "";
                    // Track Number falls back to the enquiry number itself when no enquiry row is
                    // found.
                    string billno = enquiryno;
                    string q = "select Billno, Aadharnumber,PanNum,FemaCode,nationcode from FOREX.dbo.ForexEnquiry where Enquiryno=@value";
                    DataTable getenquiry = Obj.getdatafromquery(q, enquiryno, "DLF");
                    // Only the first matching enquiry row is used. Without a match, PAN, Aadhar,
                    // purpose code and country code are output as empty strings.
                    if (getenquiry.Rows.Count > 0)
                    {
                        pan = getenquiry.Rows[0]["PanNum"].ToString();
                        aadhar = getenquiry.Rows[0]["Aadharnumber"].ToString();
                        purposecode = getenquiry.Rows[0]["FemaCode"].ToString();
                        countrycode = getenquiry.Rows[0]["nationcode"].ToString();
                        billno = getenquiry.Rows[0]["BILLNO"].ToString();

                    }
                    DataTable getusdrates = new DataTable();
                    // Fetches a rate for this currency on the remit date. The value is taken from
                    // the Amount column of the first returned row.
                    getusdrates = Obj.GetUSDRates(remitdate, dt.Rows[j]["Currency"].ToString());
                    decimal ExchRate = 0;
                    decimal ftamount = 0;
                    decimal usdconvamount = 0;
                    if (getusdrates.Rows.Count > 0)
                    {
                        // TryParse leaves ExchRate at 0 when the value is not a decimal, and no
                        // rows also leaves it at 0.
                        decimal.TryParse(getusdrates.Rows[0]["Amount"].ToString(), out ExchRate);

                    }

                    decimal.TryParse(dt.Rows[j]["FCAmount"].ToString(), out ftamount);
                    // Example: FC amount 500 with a rate of 1.08 gives 540.00. With a rate of 0,
                    // the product is 0, and that 0 is shown as an empty cell below.
                    usdconvamount = ftamount * ExchRate;

                    DataRow dtRow = tbl.NewRow();
                    dtRow["PAN of Remitter"] = pan;
                    // DataTable column lookup here does not depend on case, so "name",
                    // "remitdate", "Currency" and "FCAmount" resolve to the uppercase and
                    // mixed-case aliases in the SELECT.
                    dtRow["Name of Remitter"] = dt.Rows[j]["name"].ToString();
                    dtRow["Aadhar No"] = aadhar;

                    dtRow["Beneficiary Country Code"] = countrycode;
                    dtRow["Date of remittance"] = dt.Rows[j]["remitdate"].ToString();
                    dtRow["Purpose Code"] = purposecode;

                    dtRow["Currency"] = dt.Rows[j]["Currency"].ToString();
                    dtRow["FC Amount"] = dt.Rows[j]["FCAmount"].ToString();
                    // For USD rows, the FC amount is copied as is, so the conversion rate is not
                    // used for them.
                    if (dt.Rows[j]["Currency"].ToString().ToUpper() == "USD")
                        dtRow["Amount(Amount in USD)"] = dt.Rows[j]["FCAmount"].ToString();
                    else
                    {
                        // A zero result, whether from a missing rate or a zero amount, leaves the
                        // USD column empty rather than showing 0.
                        if (usdconvamount != 0)
                            dtRow["Amount(Amount in USD)"] = usdconvamount.ToString();
                        else
                            dtRow["Amount(Amount in USD)"] = "";
                    }

                    dtRow["Remarks/Any other comments"] = dt.Rows[j]["Remarks"].ToString();
                    dtRow["Track Number"] = billno;
                    dtRow["Product"] = dt.Rows[j]["Product"].ToString();
                    DataTable lpr = new DataTable();
                    lpr = Obj.getlrslink(enquiryno);
                    // When getlrslink returns rows, its first row supplies both link columns.
                    if (lpr.Rows.Count > 0)
                    {
                        dtRow["LRSLink"] = lpr.Rows[0]["Lrslink"].ToString();
                        dtRow["Adformlink"] = lpr.Rows[0]["Adformlink"].ToString();
                    }
                    else
                    {
                        // When there are no link rows, a request is sent to the UtilityURL app
                        // setting plus the Generatezip path for this enquiry. The link columns of
                        // this row stay null in this response.
                        Hitthirdpartyapi_WithoutJSON(System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/Forex/Generatezip?Enquiryno=" + enquiryno);
                    }

                    tbl.Rows.Add(dtRow);

                }


                processResponse.fields = new List<RespFields>();
                processResponse.Table = tbl;
                processResponse.FieldID = 2264;
                processResponse.TabVisibility = true;
                processResponse.Message = "Success";

            }
            catch (Exception ex)
            {

            }

            return processResponse;
        }
        /// <summary>
        /// Marks an enquiry's documents as approved by the requesting user and returns approver,
        /// approval date and status as fields 2182 to 2184. Unlike most handlers here, a failure is
        /// reported in Message.
        /// </summary>
        protected DynamicPostResp UpdateForexDocApproveStatus(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();


            try
            {
                //declare variables
                string qry = "";
                string enquiryno = "";
                UserAuthentication Obj = new UserAuthentication();
                DataTable dt;
                foreach (PostedJson item in myclass.PostedJson)
                {

                    // Field 2028 carries the enquiry number. If it is absent, an empty string is
                    // sent to the update.
                    if (item.FieldID == "2028") enquiryno = item.FieldValue;
                }
                dt = new DataTable();
                processResponse.fields = new List<RespFields>();
                dt = Obj.UpdateForexDocStatus(enquiryno, myclass.Userid);
                // Fields are added and the IP report is written only when the update returns at
                // least one row. Otherwise the response carries an empty field list with Message
                // "Success".
                if (dt.Rows.Count > 0)
                {
                    RespFields fld = new RespFields();
                    fld.FieldID = "2182";
                    fld.FieldName = "Approve By";
                    fld.Visibility = true;
                    fld.Value = dt.Rows[0]["Approveby"].ToString();
                    processResponse.fields.Add(fld);
                    fld = new RespFields();
                    fld.FieldID = "2183";
                    fld.FieldName = "Approve Date";
                    fld.Visibility = true;
                    fld.Value = dt.Rows[0]["Approvedate"].ToString();
                    processResponse.fields.Add(fld);

                    fld = new RespFields();
                    fld.FieldID = "2184";
                    fld.FieldName = "Status";
                    fld.Visibility = true;
                    fld.Value = dt.Rows[0]["DocStatus"].ToString();
                    processResponse.fields.Add(fld);
                    // The caller's IP address is obtained through a new TestController instance.
                    // It is logged under "KYCDOCS" against this user and enquiry.
                    TestController tstobj = new TestController();
                    string ipaddress = tstobj.getIpAddress();
                    Obj.InsertIPReport(myclass.Userid, "KYCDOCS", ipaddress, "Document and KYC Approved", enquiryno);
                }
               
                processResponse.FieldID = 2161;
                processResponse.TabVisibility = true;
                processResponse.Message = "Success";
            }
            catch (Exception ex)
            {
                // The exception text is passed to the caller after the "Failed: " prefix.
                processResponse.Message = "Failed: " + ex.Message;
            }

            return processResponse;
        }
        /// <summary>
        /// Returns a queue report dataset for the module and button unchanged, with the VENDOR tab
        /// preselected.
        /// </summary>
        protected DynamicPostResp GetForexQueueReport(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();
            try
            {
                string @msg = "";
                processResponse.DefaultTabSelected = "VENDOR";
                string template = myclass.ButtonID;
                UserAuthentication Obj = new UserAuthentication();
                DataSet ds = new DataSet();
                DataTable dtfinal = new DataTable();

                processResponse.fields = new List<RespFields>();
                // The first table of the dataset is the report. The second table supplies the
                // FieldID of the panel table.
                ds = Obj.GetForexQueueReport(myclass.ModuleID, myclass.ButtonID);
                dtfinal = ds.Tables[0];
                int tableid = 0;
                if (dtfinal.Rows.Count > 0)
                {
                    // The second table is read only when the first has rows, so an empty report
                    // returns FieldID 0. A failed parse also leaves tableid at 0.
                    int.TryParse(ds.Tables[1].Rows[0]["FieldID"].ToString(), out tableid);
                }
                processResponse.Table = dtfinal;
                processResponse.FieldID = tableid;
                processResponse.TabVisibility = true;
                processResponse.Message = "Success";
            }

            catch (Exception ex)
            {

            }

            return processResponse;
        }
        /// <summary>
        /// Builds a sale register for a posted date range and returns it as a two-block table. The
        /// upper block holds one row of identity and travel details per record. Below it come a
        /// header row and a lower block with the money details of the same records.
        /// </summary>
        protected DynamicPostResp FLM5(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();


            try
            {
                //declare variables
                string qry = "";
                string fromdt = "";
                string todt = "";
                UserAuthentication Obj = new UserAuthentication();

                foreach (PostedJson item in myclass.PostedJson)
                {

                    // Field 2166 supplies the from date and field 2167 the to date.
                    if (item.FieldID == "2166") fromdt = item.FieldValue;
                    if (item.FieldID == "2167") todt = item.FieldValue;
                }
                DataTable tbl = new DataTable();
                tbl.Columns.Add("Date", typeof(string));
                tbl.Columns.Add("Srno", typeof(string));
                tbl.Columns.Add("Name of Tenderer", typeof(string));
                tbl.Columns.Add("Nationality And Full Address", typeof(string));
                tbl.Columns.Add("Details of Identification of Documents", typeof(string));
                tbl.Columns.Add("Name of the sponsoring Organisation", typeof(string));
                tbl.Columns.Add("Countries of Visit", typeof(string));
                tbl.Columns.Add("Purpose of Visit", typeof(string));
                tbl.Columns.Add("Duration of Stay Abroad(no of days)", typeof(string));
                tbl.Columns.Add("Name of Currency", typeof(string));
                tbl.Columns.Add("Amount in Notes/Coin", typeof(string));
                tbl.Columns.Add("Amount in TC/cards", typeof(string));
                tbl.Columns.Add("Rate", typeof(string));
                tbl.Columns.Add("Rupees Equivalent", typeof(string));
                tbl.Columns.Add("Commission charged if any", typeof(string));
                tbl.Columns.Add("Amount in Cash", typeof(string));
                tbl.Columns.Add("Amount in Cheque", typeof(string));
                tbl.Columns.Add("Cash Memo no And Date", typeof(string));
                tbl.Columns.Add("Remarks", typeof(string));
                //since ware house is managed based on financial year, pick right financial year
                string myfinyr = "";
                // Picks the financial year from the from date, where the year starts in April. A
                // from date in February of year N gives N-1, and one in June of year N gives N. An
                // empty or unparsable from date throws here, which ends in the empty catch.
                DateTime dtch = System.DateTime.Parse(fromdt);
                if(dtch.Month<4)
                {
                    dtch = System.DateTime.Parse(fromdt);
                    dtch = dtch.AddYears(-1);
                    myfinyr = dtch.Year.ToString();
                }
                else
                {
                    dtch = System.DateTime.Parse(fromdt);
                    myfinyr= dtch.Year.ToString();
                }
                DataTable dt = new DataTable();
                // For each master serial, joins every distinct CRV voucher as "type
                // number(dd/mm/yyyy)" into one comma-separated string. The vouchers come from the
                // database named with myfinyr, so the whole range reads a single year's vouchers.
                string str = "SELECT STRING_AGG(v.vouchinfo, ',') AS CombinedVoucher FROM(SELECT DISTINCT vc_type + ' ' + vc_vouchno + '(' + CONVERT(VARCHAR(10), vc_vouchdt, 103)+')' AS vouchinfo FROM PINKIAIRSERVICES"+myfinyr+".dbo.Voucher WHERE  VC_TYPE = 'crv' AND VC_BLIV_NO = MS.fm_serial) v";
                // Sums the CRV voucher amounts for account code 162010 against the serial and
                // negates the sum. It yields '0' when there are no vouchers.
                string vals= "isnull((select sum(vc_amount)*-1 froM PINKIAIRSERVICES"+myfinyr+".DBO.VOUCHER WHERE vc_code='162010' and vc_type='CRV' and vc_bliv_no=MS.fm_serial),'0')";
                // Per serial, currency and rate, sums foreign amount, rupee equivalent and
                // commission. It also adds the cash amount and cash-memo string computed above as
                // FM_BY_CASH and FM_CSH_MEM.
                qry = "select distinct(convert(varchar, MS.fm_date, 3)) as Date,FM_SERIAL as Srno, (MS.FM_NAME+' '+FM_SUR_NME) AS Name,(FM_NATION+' '+FM_ADDRESS+' '+FM_STREET+' '+FM_CITY) as 'Nationality',TR.FT_CURENCY as Currency,SUM(TR.FT_AMOUNT) AS Amount,TR.FT_RATE AS Rate,SUM(TR.FT_RS_EQUL) AS RS,FM_PROC_TO AS COUNTRY,FM_NO_DAYS AS NOOFDAYS,FM_PUR_VIS AS PURPOSE,FM_BY_CHEQ,"+vals+" as FM_BY_CASH,("+str+") as FM_CSH_MEM ,'Sale To Public' as Remarks,SUM(TR.FT_COM_AMT) AS COMGVN,FM_PASSPOR AS PASSPORTNO  from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL";
                // Limits the rows to sale ('S') bills in the range and drops transaction lines
                // whose FT_CUR_NO is 'void'.
                qry += " AND TR.FT_CUR_NO<>'void' and TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='P' GROUP BY TR.FT_CURENCY,ms.FM_DATE,MS.FM_CB_CODE,TR.FT_RATE,MS.FM_SERIAL,MS.FM_NAME,MS.FM_NATION,MS.FM_ADDRESS,MS.FM_STREET,MS.FM_CITY,FM_PROC_TO,FM_NO_DAYS,FM_PUR_VIS,FM_BY_CHEQ,FM_BY_CASH, FM_CSH_MEM,FM_SUR_NME,FM_PASSPOR  ORDER BY Date"; 
                dt = Obj.GetFLM8Data(fromdt, todt, qry);

                // Fills the full-width register row by row, reading "srno" and "fm_csh_mem"
                // through the lookup that ignores case.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    DataRow dtRow = tbl.NewRow();
                    dtRow["Date"] = dt.Rows[j]["Date"].ToString();
                    dtRow["Srno"] = dt.Rows[j]["srno"].ToString();
                    dtRow["Name of Tenderer"] = dt.Rows[j]["Name"].ToString();
                    dtRow["Nationality And Full Address"] = dt.Rows[j]["Nationality"].ToString();
                    dtRow["Details of Identification of Documents"] = dt.Rows[j]["PASSPORTNO"].ToString();

                    dtRow["Name of the sponsoring Organisation"] = "";
                    dtRow["Countries of Visit"] = dt.Rows[j]["Country"].ToString();
                    dtRow["Purpose of Visit"] = dt.Rows[j]["Purpose"].ToString();
                    dtRow["Duration of Stay Abroad(no of days)"] = dt.Rows[j]["Noofdays"].ToString();

                    dtRow["Name of Currency"] = dt.Rows[j]["Currency"].ToString();
                    dtRow["Amount in Notes/Coin"] = dt.Rows[j]["Amount"].ToString();
                    dtRow["Amount in TC/cards"] = "0";
                    dtRow["Rate"] = dt.Rows[j]["Rate"].ToString();
                    dtRow["Rupees Equivalent"] = dt.Rows[j]["RS"].ToString();
                    dtRow["Commission charged if any"] = dt.Rows[j]["COMGVN"].ToString();
                    dtRow["Amount in Cash"] = dt.Rows[j]["FM_BY_CASH"].ToString();
                    dtRow["Amount in Cheque"] = dt.Rows[j]["FM_BY_CHEQ"].ToString();
                    dtRow["Cash Memo no And Date"] = dt.Rows[j]["fm_csh_mem"].ToString();

                    dtRow["Remarks"] = dt.Rows[j]["Remarks"].ToString();
                    tbl.Rows.Add(dtRow);
                }
                // dtCopy has only ten columns. Both blocks reuse these same column slots, so each
                // slot's meaning changes below the header row.
                DataTable dtCopy = new DataTable();
                dtCopy.Columns.Add("Date", typeof(string));
                dtCopy.Columns.Add("Srno", typeof(string));
                dtCopy.Columns.Add("Name of Tenderer", typeof(string));
                dtCopy.Columns.Add("Nationality And Full Address", typeof(string));
                dtCopy.Columns.Add("Details of Identification of Documents", typeof(string));
                dtCopy.Columns.Add("Name of the sponsoring Organisation", typeof(string));
                dtCopy.Columns.Add("Countries of Visit", typeof(string));
                dtCopy.Columns.Add("Purpose of Visit", typeof(string));
                dtCopy.Columns.Add("Duration of Stay Abroad(no of days)", typeof(string));

                dtCopy.Columns.Add("Remarks", typeof(string));
                // Upper block: one row per record with the identity and travel columns, while
                // Remarks stays null in these rows.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    DataRow dtCopyRow = dtCopy.NewRow();
                    dtCopyRow["Date"] = dt.Rows[j]["Date"].ToString();
                    dtCopyRow["Srno"] = dt.Rows[j]["srno"].ToString();
                    dtCopyRow["Name of Tenderer"] = dt.Rows[j]["Name"].ToString();
                    dtCopyRow["Nationality And Full Address"] = dt.Rows[j]["Nationality"].ToString();
                    dtCopyRow["Details of Identification of Documents"] = dt.Rows[j]["PASSPORTNO"].ToString();

                    dtCopyRow["Name of the sponsoring Organisation"] = "";
                    dtCopyRow["Countries of Visit"] = dt.Rows[j]["Country"].ToString();
                    dtCopyRow["Purpose of Visit"] = dt.Rows[j]["Purpose"].ToString();
                    dtCopyRow["Duration of Stay Abroad(no of days)"] = dt.Rows[j]["Noofdays"].ToString();


                    dtCopy.Rows.Add(dtCopyRow);
                }
                // This row puts the money-column titles into the reused slots. For example, the
                // Date slot reads "Name of Currency" and the Srno slot reads "Amount in
                // Notes/Coin".
                DataRow dtCopyHead = dtCopy.NewRow();

                dtCopyHead["Date"] = "Name of Currency";
                dtCopyHead["Srno"] = "Amount in Notes/Coin";
                dtCopyHead["Name of Tenderer"] = "Amount in TC/cards";
                dtCopyHead["Nationality And Full Address"] = "Rate";
                dtCopyHead["Details of Identification of Documents"] = "Rupees Equivalent";
                dtCopyHead["Name of the sponsoring Organisation"] = "Commission charged if any";
                dtCopyHead["Countries of Visit"] = "Amount in Cash";
                dtCopyHead["Purpose of Visit"] = "Amount in Cheque";
                dtCopyHead["Duration of Stay Abroad(no of days)"] = "Cash Memo no And Date";
                dtCopyHead["Remarks"] = "Remarks";

                dtCopy.Rows.Add(dtCopyHead);
                // Lower block: row j here belongs to the same record as row j above. Example: two
                // records give two upper rows, one header row and two lower rows, five in total.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    DataRow dtCopyRow = dtCopy.NewRow();
                    dtCopyRow["Date"] = dt.Rows[j]["Currency"].ToString();
                    dtCopyRow["Srno"] = dt.Rows[j]["Amount"].ToString();
                    // The slot under "Amount in TC/cards" is always "0", matching the value the
                    // full-width register uses.
                    dtCopyRow["Name of Tenderer"] = "0";
                    dtCopyRow["Nationality And Full Address"] = dt.Rows[j]["Rate"].ToString();
                    dtCopyRow["Details of Identification of Documents"] = dt.Rows[j]["RS"].ToString();
                    dtCopyRow["Name of the sponsoring Organisation"] = dt.Rows[j]["COMGVN"].ToString();
                    dtCopyRow["Countries of Visit"] = dt.Rows[j]["FM_BY_CASH"].ToString();
                    dtCopyRow["Purpose of Visit"] = dt.Rows[j]["FM_BY_CHEQ"].ToString();
                    dtCopyRow["Duration of Stay Abroad(no of days)"] = dt.Rows[j]["fm_csh_mem"].ToString();
                    dtCopyRow["Remarks"] = dt.Rows[j]["Remarks"].ToString();


                    dtCopy.Rows.Add(dtCopyRow);
                }
                processResponse.fields = new List<RespFields>();
                // Only the two-block dtCopy is sent, under FieldID 2169.
                processResponse.Table = dtCopy;
                processResponse.FieldID = 2169;
                processResponse.TabVisibility = true;
                processResponse.OutsideBorder = true;
                processResponse.Message = "Success";

            }
            catch (Exception ex)
            {

            }

            return processResponse;
        }
        /// <summary>
        /// Returns the comma-separated document names of the enquiry linked to a bill number and
        /// purchase/sale type. Any missing step yields an empty string.
        /// </summary>
        protected string Getforexdocstatus(string billno,string Type)
        {
            string retvalue = "";
           
            string qry = "";
            // Type is placed in the SQL text, while the bill number is bound as @value.
            qry = "select * from CommonDB_For_UI.dbo.FLM_MAST WHERE BILLNO=@value and FM_PUR_SOL='"+ Type + "'";
            DataTable billnos = new DataTable();
            UserAuthentication Obj = new UserAuthentication();
            billnos = Obj.getdatafromquery(qry, billno,"");
            if(billnos.Rows.Count>0)
            {
                // Only the first matching UI master row is used, and its FM_serial is taken as the
                // enquiry number.
                string enquiryno = billnos.Rows[0]["FM_serial"].ToString();
                qry = "select STRING_AGG(DOCUMENTNAME, ', ') as Docs from Forex.dbo.ForexEnquiryDocs WHERE Enquiryno=@value";
                DataTable data = new DataTable();
                data = Obj.getdatafromquery(qry, enquiryno, "DLF");
                // STRING_AGG with no matching documents still returns one row with NULL. The
                // NULL's ToString gives an empty string.
                if (data.Rows.Count > 0)
                    retvalue = data.Rows[0]["Docs"].ToString();
            }
            return retvalue;

        }
        /// <summary>
        /// Sums one currency's purchases and sales from the start of the financial year that holds
        /// the posted to date up to that date.
        /// </summary>
        protected DynamicPostResp GetForexStock(PostDynamicRequest myclass)
        {
            DynamicPostResp processResponse = new DynamicPostResp();


            try
            {
                string qry = "";
                string fromdt = "";
                string todt = "";
                string currency = "";

                // Quotes in ModuleID are doubled before it goes into the SQL literal.
                qry = "select * from CommonDB_For_UI.dbo.TableWidths where moduleid='" + ("" + myclass.ModuleID).Replace("'", "''") + "'";
                DataTable tblwidth = new DataTable();
                UserAuthentication Obj = new UserAuthentication();
                tblwidth = Obj.GetBlivseries(qry);
                
                processResponse.FieldID = 2085;
                foreach (PostedJson item in myclass.PostedJson)
                {
                    // Field 2034 is the currency and field 2036 the from date. The stock query
                    // below is built from the currency and the to date only.
                    if (item.FieldID == "2034") currency = item.FieldValue;                    
                    if (item.FieldID == "2036") fromdt = item.FieldValue;
                    if (item.FieldID == "2042")
                    {
                        // The to date from field 2042 is reparsed and rewritten as yyyy-MM-dd for
                        // the SQL literal. When this field is missing, todt stays empty and the
                        // Parse below throws.
                        DateTime dtttr = DateTime.Parse(item.FieldValue);
                        todt= dtttr.ToString("yyyy-MM-dd");
                    }
                }
                string financialyear = "";
                // A to date in January of year N falls in the financial year starting N-1. One in
                // May of year N falls in the year starting N.
                DateTime dtch = System.DateTime.Parse(todt);
                if (dtch.Month < 4)
                {
                    dtch = System.DateTime.Parse(todt);
                    dtch = dtch.AddYears(-1);
                    financialyear = dtch.Year.ToString();
                }
                else
                {
                    dtch = System.DateTime.Parse(todt);
                    financialyear = dtch.Year.ToString();
                }

                string b = "";
                // b is April 1 of that financial year, in the same yyyy-MM-dd form.
                b = financialyear + "-04-01";
                // Groups by currency and purchase/sale flag, so one currency yields up to one
                // Purchase row and one Sale row. Any other flag is labelled NA.
                qry = "select distinct(ft_curency) as Currency,(case when Ft_PUR_SOL='P' THEN 'Purchase' when FT_PUR_SOL='S' then 'Sale' else 'NA' end) as Type, sum(ft_amount) as Qty from PINKIAIRSERVICES.dbo.FLM_TRAN where FT_DATE between '"+b+"' and '" + todt + "' and FT_CURENCY='" + (currency ?? "").Replace("'", "''") + "' group by FT_CURENCY,FT_PUR_SOL";
              
                DataTable blvtbl = new DataTable();
                UserAuthentication Obj1 = new UserAuthentication();
                blvtbl = Obj1.GetBlivseries(qry);
                // FieldID 2085 was set before the inputs were parsed, so it is present even when a
                // later step throws.
                processResponse.Table = blvtbl;
                processResponse.Message = "Success";

            }
            catch (Exception ex)
            {

            }

            return processResponse;
        }
        #endregion Forex
    }
}
