/*
 * Builds a JSON workbook of payer, payee, challan, payment and salary-detail sheets from the data
 * set that UserAuthentication.Get_Data_TDSSheet returns, and runs a two-stage remote job around
 * it. CreateTDSSheet returns the workbook directly. getchallanjson builds the same workbook and
 * looks in a status table for a row keyed by TAN, form, quarter and financial year. With no row it
 * POSTs a new job, saves the workbook locally and PUTs it to the returned URL; with a row it polls
 * that job instead. GenerateFVU starts from a job id held in the same status table, requests
 * generation, downloads the txt and csi files whose URLs updatefvuurl returns, and PUTs them to
 * the upload URLs in the response. HitAPI and HitAPIGET add the shared headers, and a nested
 * generator writes caret-delimited txt and csi files to disk from two DataTables.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web.Http;
using System.IO;
using RestSharp;
using Newtonsoft.Json;
using System.Web;
using AdminPanelAPI;
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.TDS;


namespace AdminPanelAPI.Controllers
{

    /// <summary>
    /// The controller keeps no fields. Each call creates its own UserAuthentication and
    /// GSTController, so nothing is shared between requests except the process-wide
    /// ServicePointManager protocol setting that several methods assign.
    /// </summary>
    public class TDSController : ApiController
    {

        /// <summary>
        /// Web API splits this list on commas and trims each entry, so the caller needs one of
        /// these role claims. A name with a space, such as TEAM LEADER, is matched as a whole.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CreateTDSSheet")]
        public HttpResponseMessage CreateTDSSheet(CommonCls myclass)
        {
            // The cast assumes claims-based authentication. Only identity.Name is used below, to
            // tie the posted Userid to the signed-in user.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> Roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            TDSSheet_req req = new TDSSheet_req();
            // The comparison ignores case, so a Userid of "jdoe" matches an identity named "JDOE".
            // On a mismatch nothing is built, and the empty req is still serialized and returned
            // with 200. A null Userid throws here.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                // CalcType is not passed to the data call; it only chooses the workbook name and
                // the salary-detail branch further down.
                ds = ua.Get_Data_TDSSheet(myclass.InputType, myclass.Company);

                // #131: call SP and build TDS sheet

                if (ds != null)
                {
                    DataTable dtPayer = new DataTable();
                    // Only the first payer row is read. Any further rows in Tables[0] are ignored.
                    dtPayer = ds.Tables[0];
                    req.entity = "workbook";
                    // Only 24Q or 26Q, compared without regard to case, set a name. Any other
                    // value leaves req.name null, and NullValueHandling.Ignore then drops it from
                    // the JSON.
                    if (myclass.CalcType.ToUpper() == "24Q")
                        req.name = "form24q_workbook";
                    else if (myclass.CalcType.ToUpper() == "26Q")
                        req.name = "form26q_workbook";
                    req.sheets = new List<Sheet>();
                    Sheet payer_sheet = new Sheet();
                    payer_sheet.name = "payer_sheet";
                    payer_sheet.entity = "sheet";
                    payer_sheet.blocks = new List<Block>();
                    Block list_of_payer_block = new Block();
                    list_of_payer_block.entity = "list";
                    list_of_payer_block.name = "payer_list";
                    list_of_payer_block.items = new List<Item>();
                    // Each Item gets a single property and goes into the list as its own element.
                    // With null properties ignored at serialization, the list comes out as one-key
                    // objects in this fixed order, for example {"name":…}, {"tan":…}, {"pan":…}.
                    Item payer_item = new Item();
                    payer_item.name = dtPayer.Rows[0]["Company"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.tan = dtPayer.Rows[0]["TAN"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.pan = dtPayer.Rows[0]["pan"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.branch = dtPayer.Rows[0]["branch"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    // A gstin entry is added only when gstnumber is exactly 15 characters. A
                    // DBNull column gives "" (length 0) and is left out, as is a 14-character
                    // value. Every later item then sits one position earlier.
                    if(dtPayer.Rows[0]["gstnumber"].ToString().Length== 15)
                    {
                        payer_item = new Item();
                        payer_item.gstin = dtPayer.Rows[0]["gstnumber"].ToString();
                        list_of_payer_block.items.Add(payer_item);
                    }
                    payer_item = new Item();
                    payer_item.street = dtPayer.Rows[0]["street"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.area = dtPayer.Rows[0]["area"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.city = dtPayer.Rows[0]["city"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.state = dtPayer.Rows[0]["state"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.postal_code = dtPayer.Rows[0]["pincode"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.email = dtPayer.Rows[0]["email"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.mobile = dtPayer.Rows[0]["mobile"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                    payer_sheet.blocks.Add(list_of_payer_block);
                    // The responsible-person list reuses the payer row's address, email and
                    // mobile. Its designation and pan are constants, not columns.
                    Block responsible_person_list_block = new Block();
                    responsible_person_list_block.entity = "list";
                    responsible_person_list_block.name = "responsible_person_list";
                    responsible_person_list_block.items = new List<Item>();
                    payer_item = new Item();
                    payer_item.name = dtPayer.Rows[0]["TDSPersonName"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.designation = "ACCOUNTANT";
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.pan = "ABCPR5678K";
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.street = dtPayer.Rows[0]["street"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.area = dtPayer.Rows[0]["area"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.city = dtPayer.Rows[0]["city"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.state = dtPayer.Rows[0]["state"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.postal_code = dtPayer.Rows[0]["pincode"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.email = dtPayer.Rows[0]["email"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_item = new Item();
                    payer_item.mobile = dtPayer.Rows[0]["mobile"].ToString();
                    responsible_person_list_block.items.Add(payer_item);
                    payer_sheet.blocks.Add(responsible_person_list_block);
                    req.sheets.Add(payer_sheet);
                    Sheet Deductee_sheet = new Sheet();
                    Deductee_sheet.name = "payee_sheet";
                    Deductee_sheet.entity = "sheet";
                    Deductee_sheet.blocks = new List<Block>();
                    Block Deductee_challan_block = new Block();
                    Deductee_challan_block.name = "payee_table";
                    Deductee_challan_block.entity = "table";
                    Deductee_challan_block.header = new List<string>();

                    // Header labels come from the Colname rows of Tables[1], in row order. The
                    // data rows below come from the column order of Tables[5], so the n-th Colname
                    // row has to describe the n-th column.
                    for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                        Deductee_challan_block.header.Add(ds.Tables[1].Rows[i]["Colname"].ToString());
                    Deductee_challan_block.rows = new List<List<object>>();
                    // For SALARY input, the payee table gets one fixed five-value row in place of
                    // Tables[5]. InputType is upper-cased first, so "salary" also matches.
                    if (myclass.InputType.ToUpper() == "SALARY")
                    {
                        Deductee_challan_block.rows = new List<List<object>>
                        {
                                new List<object>
                                    {
                                        1,"ABCPE1234F","SAMPLE EMPLOYEE",false,"general"
                                    }
                        };
                    }
                    else
                    {
                        DataTable dtdeductee = ds.Tables[5];
                        List<List<object>> row1 = new List<List<object>>();
                        // ItemArray yields the row's values in column order, so a three-column row
                        // becomes a three-element list. An empty table leaves rows as an empty
                        // list, which serializes as [] rather than being dropped.
                        foreach (DataRow dr in dtdeductee.Rows)
                        {
                            List<object> lstdata = new List<object>();
                            foreach (object obj in dr.ItemArray)
                            {
                                lstdata.Add(obj);
                            }
                            row1.Add(lstdata);
                        }

                        Deductee_challan_block.rows = row1;
                    }
                    Deductee_sheet.blocks.Add(Deductee_challan_block);
                    req.sheets.Add(Deductee_sheet);
                    Sheet challan_sheet = new Sheet();
                    challan_sheet.name = "challan_sheet";
                    challan_sheet.entity = "sheet";
                    challan_sheet.blocks = new List<Block>();
                    Block challan_block = new Block();
                    challan_block.name = "challan_table";
                    challan_block.entity = "table";
                    challan_block.header = new List<string>();

                    // Challan headers come from Tables[2] and challan values from Tables[6],
                    // paired by position in the same way as the payee sheet.
                    for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                        challan_block.header.Add(ds.Tables[2].Rows[i]["Colname"].ToString());
                    challan_block.rows = new List<List<object>>();
                    DataTable dtchallan = ds.Tables[6];
                    List<List<object>> challanrows = new List<List<object>>();
                    foreach (DataRow dr in dtchallan.Rows)
                    {
                        List<object> lstdata = new List<object>();
                        foreach (object obj in dr.ItemArray)
                        {
                            lstdata.Add(obj);

                        }
                        challanrows.Add(lstdata);
                    }

                    challan_block.rows = challanrows;
                    challan_sheet.blocks.Add(challan_block);
                    req.sheets.Add(challan_sheet);
                    Sheet Salarypayment_sheet = new Sheet();
                    Salarypayment_sheet.name = "payment_sheet";
                    Salarypayment_sheet.entity = "sheet";
                    Salarypayment_sheet.blocks = new List<Block>();
                    Block payment_challan_block = new Block();
                    payment_challan_block.name = "payment_table";
                    payment_challan_block.entity = "table";
                    payment_challan_block.header = new List<string>();
                    // Payment headers come from Tables[3] and payment values from Tables[7].
                    for (int i = 0; i < ds.Tables[3].Rows.Count; i++)
                        payment_challan_block.header.Add(ds.Tables[3].Rows[i]["Colname"].ToString());
                    payment_challan_block.rows = new List<List<object>>();
                    DataTable dtpayment = ds.Tables[7];
                    List<List<object>> paymentrows = new List<List<object>>();
                    foreach (DataRow dr in dtpayment.Rows)
                    {
                        List<object> lstdata = new List<object>();
                        foreach (object obj in dr.ItemArray)
                        {
                            lstdata.Add(obj);

                        }
                        paymentrows.Add(lstdata);
                    }

                    payment_challan_block.rows = paymentrows;
                    Salarypayment_sheet.blocks.Add(payment_challan_block);
                    req.sheets.Add(Salarypayment_sheet);
                    // Both branches add the same salary-detail sheet; they differ only in the
                    // literal values in the rows. CalcType is not upper-cased here, so only the
                    // exact text Q4 takes the first branch.
                    if (myclass.InputType.ToUpper() == "SALARY" && myclass.CalcType == "Q4")
                    {
                        Sheet Salarydetail_sheet = new Sheet();
                        Salarydetail_sheet.name = "salary_detail_sheet";
                        Salarydetail_sheet.entity = "sheet";
                        Salarydetail_sheet.blocks = new List<Block>();

                        Block Deductee_table_block = new Block();
                        Deductee_table_block.name = "salary_detail_table";
                        Deductee_table_block.entity = "table";
                        Deductee_table_block.header = new List<string>();
                        // The headers come from Tables[4], but the rows are literal twelve-value
                        // lists. Tables[4] therefore needs twelve Colname rows for labels and
                        // values to line up. The null entries stay in the output, because
                        // NullValueHandling affects object properties, not list elements.
                        for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                            Deductee_table_block.header.Add(ds.Tables[4].Rows[i]["Colname"].ToString());
                        Deductee_table_block.rows = new List<List<object>>();
                        Deductee_table_block.rows = new List<List<object>>
                        {
                                new List<object>
                                    {
                                        1,"16392","0510002","payout_to_employees",175000.00, 1704888000000,18000.00,0.00,0.00,1754524200000,null,null

                                    },
                                    new List<object>
                                    {
                                        2,"45282","0510022","payout_to_employees",175000.00,1704888000000,18000.00,0.00,0.00,1757116800000,null,null

                                    },
                                    new List<object>
                                    {
                                        3,"33234","0510022","payout_to_employees",175000.00, 1704888000000,18000.00,0.00,0.00, 1759795200000,null,null

                                    }
                        };
                        Salarydetail_sheet.blocks.Add(Deductee_table_block);
                        req.sheets.Add(Salarydetail_sheet);
                    }
                    else
                    {
                        Sheet Salarydetail_sheet = new Sheet();
                        Salarydetail_sheet.name = "salary_detail_sheet";
                        Salarydetail_sheet.entity = "sheet";
                        Salarydetail_sheet.blocks = new List<Block>();

                        Block Deductee_table_block = new Block();
                        Deductee_table_block.name = "salary_detail_table";
                        Deductee_table_block.entity = "table";
                        Deductee_table_block.header = new List<string>();
                        for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                            Deductee_table_block.header.Add(ds.Tables[4].Rows[i]["Colname"].ToString());
                        Deductee_table_block.rows = new List<List<object>>();
                        Deductee_table_block.rows = new List<List<object>>();
                        Deductee_table_block.rows = new List<List<object>>
                        {
                              new List<object>
                                    {
                                        1,"16392","0510002","payout_to_employees",175000.00,1704888000000,17500.00,0.00,0.00,1754524200000,null,null

                                    },
                                    new List<object>
                                    {
                                        2,"45282","0510022","payout_to_employees",175000.00, 1704888000000,17500.00,0.00,0.00,1757116800000,null,null

                                    },
                                    new List<object>
                                    {
                                        3,"33234","0510022","payout_to_employees",175000.00,1704888000000,17500.00, 0.00,0.00,1759795200000,null,null

                                    }
                        };
                        Salarydetail_sheet.blocks.Add(Deductee_table_block);
                        req.sheets.Add(Salarydetail_sheet);
                    }
                }
            }
            // Ignoring nulls removes every unset Item property and, after an identity mismatch,
            // the unset name and sheets. Nulls inside row lists are kept.
            string jsonData = JsonConvert.SerializeObject(req, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // The status is 200 in every path, including an identity mismatch or a null data set.
            HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.OK);
            // The JSON is already a string, so it goes out as StringContent. Passing it to
            // CreateResponse as a value would make the formatter serialize it again as a quoted
            // string.
            resp.Content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
        
            return resp;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CreateTXTFile")]
        public HttpResponseMessage CreateTXTFile(MyClass myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> Roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet ds = new DataSet();
            TDSSheet_req req = new TDSSheet_req();
            // With a mismatched Userid nothing is generated, yet the response below is still OK.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // #131: using dummy data

                DataTable challans = new DataTable();
                // These column names and types are exactly what Generate24Q reads. It converts
                // ChallanDate with Convert.ToDateTime and ChallanAmount with Convert.ToDecimal, so
                // other types work only if they convert.
                challans.Columns.AddRange(new[]
                {
                    new DataColumn("ChallanNo", typeof(string)),
                    new DataColumn("ChallanDate", typeof(DateTime)),
                    new DataColumn("BSRCode", typeof(string)),
                    new DataColumn("ChallanAmount", typeof(decimal))
                });

                // Values are given in column order: challan number, date, BSR code, amount.
                challans.Rows.Add("16392", new DateTime(2025, 8, 7), "0510002", 18000.00m);
                challans.Rows.Add("45282", new DateTime(2025, 9, 6), "0510022", 18000.00m);
                challans.Rows.Add("33234", new DateTime(2025, 10, 7), "0510022", 18000.00m);

                DataTable deductees = new DataTable();
                // Deductees are linked to challans only by equal ChallanNo text. Here each challan
                // has exactly one match, so the generator writes one deductee record after each
                // challan record.
                deductees.Columns.AddRange(new[]
                {
                    new DataColumn("ChallanNo", typeof(string)),
                    new DataColumn("PAN", typeof(string)),
                    new DataColumn("Name", typeof(string)),
                    new DataColumn("TDSAmount", typeof(decimal)),
                    new DataColumn("IncomeAmount", typeof(decimal))
                });

                deductees.Rows.Add("16392", "ABCPE1234F", "SAMPLE EMPLOYEE", 18000.00m, 17500.00m);
                deductees.Rows.Add("45282", "ABCPE1234F", "SAMPLE EMPLOYEE", 18000.00m, 17500.00m);
                deductees.Rows.Add("33234", "ABCPE1234F", "SAMPLE EMPLOYEE", 18000.00m, 17500.00m);

                // #131: Call the generator
                TDSFVUGenerator.Generate24Q(challans, deductees, "ABCD12345E", "Q2FY25", "Q2", System.Configuration.ConfigurationManager.AppSettings["TDSFilesPath"]);

            }
            // OK is returned whether or not generation ran. Generator exceptions propagate
            // instead: for example, a missing TDSFilesPath setting passes a null path, which
            // Directory.CreateDirectory rejects.
            string response = "OK";
            HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.OK);
            resp.Content = new System.Net.Http.StringContent(response, System.Text.Encoding.UTF8, "application/json");
            return resp;
        }

        /// <summary>
        /// Returns the job id and status of a text-report job, either one newly started or one
        /// already recorded for the same TAN, form, quarter and year. Unlike the routed actions, it
        /// has no identity check; myclass.Userid is only passed on when the response is stored.
        /// </summary>
        public tdsjobresp getchallanjson(CommonCls myclass)
        {
            DataSet ds = new DataSet();
            TDSSheet_req req = new TDSSheet_req();
            UserAuthentication ua = new UserAuthentication();
            // Same data call and table layout as CreateTDSSheet. The workbook below is assembled
            // the same way, except for the salary-detail rule.
            ds = ua.Get_Data_TDSSheet(myclass.InputType, myclass.Company);
            string jsonData = "";
            TDStxtreq treq = new TDStxtreq();
            string tokn = "", apikey = "", URL = "";

            // #131: call SP and build TDS sheet

            if (ds != null)
            {
                DataTable dtPayer = new DataTable();
                dtPayer = ds.Tables[0];
                req.entity = "workbook";
                if (myclass.CalcType.ToUpper() == "24Q")
                    req.name = "form24q_workbook";
                else if (myclass.CalcType.ToUpper() == "26Q")
                    req.name = "form26q_workbook";
                req.sheets = new List<Sheet>();
                Sheet payer_sheet = new Sheet();
                payer_sheet.name = "payer_sheet";
                payer_sheet.entity = "sheet";
                payer_sheet.blocks = new List<Block>();
                Block list_of_payer_block = new Block();
                list_of_payer_block.entity = "list";
                list_of_payer_block.name = "payer_list";
                list_of_payer_block.items = new List<Item>();
                Item payer_item = new Item();
                payer_item.name = dtPayer.Rows[0]["Company"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.tan = dtPayer.Rows[0]["TAN"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.pan = dtPayer.Rows[0]["pan"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.branch = dtPayer.Rows[0]["branch"].ToString();
                list_of_payer_block.items.Add(payer_item);
                if (dtPayer.Rows[0]["gstnumber"].ToString().Length == 15)
                {
                    payer_item = new Item();
                    payer_item.gstin = dtPayer.Rows[0]["gstnumber"].ToString();
                    list_of_payer_block.items.Add(payer_item);
                }
                payer_item = new Item();
                payer_item.street = dtPayer.Rows[0]["street"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.area = dtPayer.Rows[0]["area"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.city = dtPayer.Rows[0]["city"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.state = dtPayer.Rows[0]["state"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.postal_code = dtPayer.Rows[0]["pincode"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.email = dtPayer.Rows[0]["email"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.mobile = dtPayer.Rows[0]["mobile"].ToString();
                list_of_payer_block.items.Add(payer_item);
                payer_sheet.blocks.Add(list_of_payer_block);
                Block responsible_person_list_block = new Block();
                responsible_person_list_block.entity = "list";
                responsible_person_list_block.name = "responsible_person_list";
                responsible_person_list_block.items = new List<Item>();
                payer_item = new Item();
                payer_item.name = dtPayer.Rows[0]["TDSPersonName"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.designation = "ACCOUNTANT";
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.pan = "ABCPR5678K";
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.street = dtPayer.Rows[0]["street"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.area = dtPayer.Rows[0]["area"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.city = dtPayer.Rows[0]["city"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.state = dtPayer.Rows[0]["state"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.postal_code = dtPayer.Rows[0]["pincode"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.email = dtPayer.Rows[0]["email"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_item = new Item();
                payer_item.mobile = dtPayer.Rows[0]["mobile"].ToString();
                responsible_person_list_block.items.Add(payer_item);
                payer_sheet.blocks.Add(responsible_person_list_block);
                req.sheets.Add(payer_sheet);
                Sheet Deductee_sheet = new Sheet();
                Deductee_sheet.name = "payee_sheet";
                Deductee_sheet.entity = "sheet";
                Deductee_sheet.blocks = new List<Block>();
                Block Deductee_challan_block = new Block();
                Deductee_challan_block.name = "payee_table";
                Deductee_challan_block.entity = "table";
                Deductee_challan_block.header = new List<string>();

                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                    Deductee_challan_block.header.Add(ds.Tables[1].Rows[i]["Colname"].ToString());
                Deductee_challan_block.rows = new List<List<object>>();
                if (myclass.InputType.ToUpper() == "SALARY")
                {
                    Deductee_challan_block.rows = new List<List<object>>
                        {
                                new List<object>
                                    {
                                        1,"ABCPE1234F","SAMPLE EMPLOYEE",false,"general"
                                    }
                        };
                }
                else
                {
                    DataTable dtdeductee = ds.Tables[5];
                    List<List<object>> row1 = new List<List<object>>();
                    foreach (DataRow dr in dtdeductee.Rows)
                    {
                        List<object> lstdata = new List<object>();
                        foreach (object obj in dr.ItemArray)
                        {
                            lstdata.Add(obj);
                        }
                        row1.Add(lstdata);
                    }

                    Deductee_challan_block.rows = row1;
                }
                Deductee_sheet.blocks.Add(Deductee_challan_block);
                req.sheets.Add(Deductee_sheet);
                Sheet challan_sheet = new Sheet();
                challan_sheet.name = "challan_sheet";
                challan_sheet.entity = "sheet";
                challan_sheet.blocks = new List<Block>();
                Block challan_block = new Block();
                challan_block.name = "challan_table";
                challan_block.entity = "table";
                challan_block.header = new List<string>();

                for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                    challan_block.header.Add(ds.Tables[2].Rows[i]["Colname"].ToString());
                challan_block.rows = new List<List<object>>();
                DataTable dtchallan = ds.Tables[6];
                List<List<object>> challanrows = new List<List<object>>();
                foreach (DataRow dr in dtchallan.Rows)
                {
                    List<object> lstdata = new List<object>();
                    foreach (object obj in dr.ItemArray)
                    {
                        lstdata.Add(obj);

                    }
                    challanrows.Add(lstdata);
                }

                challan_block.rows = challanrows;
                challan_sheet.blocks.Add(challan_block);
                req.sheets.Add(challan_sheet);
                Sheet Salarypayment_sheet = new Sheet();
                Salarypayment_sheet.name = "payment_sheet";
                Salarypayment_sheet.entity = "sheet";
                Salarypayment_sheet.blocks = new List<Block>();
                Block payment_challan_block = new Block();
                payment_challan_block.name = "payment_table";
                payment_challan_block.entity = "table";
                payment_challan_block.header = new List<string>();
                for (int i = 0; i < ds.Tables[3].Rows.Count; i++)
                    payment_challan_block.header.Add(ds.Tables[3].Rows[i]["Colname"].ToString());
                payment_challan_block.rows = new List<List<object>>();
                DataTable dtpayment = ds.Tables[7];
                List<List<object>> paymentrows = new List<List<object>>();
                foreach (DataRow dr in dtpayment.Rows)
                {
                    List<object> lstdata = new List<object>();
                    foreach (object obj in dr.ItemArray)
                    {
                        lstdata.Add(obj);

                    }
                    paymentrows.Add(lstdata);
                }

                payment_challan_block.rows = paymentrows;
                Salarypayment_sheet.blocks.Add(payment_challan_block);
                req.sheets.Add(Salarypayment_sheet);
                // Here the salary-detail sheet exists only for SALARY input with CalcType exactly
                // Q4. In every other case the workbook ends with the payment sheet.
                if (myclass.InputType.ToUpper() == "SALARY" && myclass.CalcType == "Q4")
                {
                    Sheet Salarydetail_sheet = new Sheet();
                    Salarydetail_sheet.name = "salary_detail_sheet";
                    Salarydetail_sheet.entity = "sheet";
                    Salarydetail_sheet.blocks = new List<Block>();

                    Block Deductee_table_block = new Block();
                    Deductee_table_block.name = "salary_detail_table";
                    Deductee_table_block.entity = "table";
                    Deductee_table_block.header = new List<string>();
                    for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                        Deductee_table_block.header.Add(ds.Tables[4].Rows[i]["Colname"].ToString());
                    Deductee_table_block.rows = new List<List<object>>();
                    Deductee_table_block.rows = new List<List<object>>
                        {
                                new List<object>
                                    {
                                        1,"16392","0510002","payout_to_employees",175000, 1704888000000,18000,0,0,1754524200000,null,null

                                    },
                                    new List<object>
                                    {
                                        2,"45282","0510022","payout_to_employees",175000,1704888000000,18000,0,0,1757116800000,null,null

                                    },
                                    new List<object>
                                    {
                                        3,"33234","0510022","payout_to_employees",175000, 1704888000000,18000,0,0, 1759795200000,null,null

                                    }
                        };
                    Salarydetail_sheet.blocks.Add(Deductee_table_block);
                    req.sheets.Add(Salarydetail_sheet);
                }
            }
            // The full workbook JSON is kept for the file written and uploaded in the new-job
            // branch. The POST body carries only the small TDStxtreq built next.
            jsonData = JsonConvert.SerializeObject(req, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // financial_year and quarter are fixed literals, form is CalcType as given, and tan
            // comes from the payer row. Together these four values are the key for the status
            // lookup below.
            treq.financial_year = "FY 2025-26";
            treq.form = myclass.CalcType;
            treq.quarter = "Q3";
            // The earlier code reads "TAN" and this line reads "tan". DataRow lookup by column
            // name falls back to a case-insensitive match, so both reach the same column.
            treq.tan = ds.Tables[0].Rows[0]["tan"].ToString();
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore // Skip null values
            };
            string jsonDatatxt = JsonConvert.SerializeObject(treq, jsonSettings);
            GSTController gst = new GSTController();

            // The token is sent unchanged as the Authorization header value by HitAPI and
            // HitAPIGET.
            tokn = gst.GenerateToken();
            apikey = ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();

            URL = ConfigurationManager.AppSettings["tdstxturl"].ToString();

            // Each value is embedded as a quoted literal after SqlEscape doubles its single
            // quotes. GetDataFromQuery receives empty strings for its other two arguments.
            string sqlquery = "select * from CommonDB_For_UI.dbo.TDS_TXTReportstatus where tannum='" + SqlEscape(treq.tan) + "' and form='" + SqlEscape(treq.form) + "' and quarter='" + SqlEscape(treq.quarter) + "' and financial_year='" + SqlEscape(treq.financial_year) + "'";
            DataTable dtresult = new DataTable();
            UserAuthentication gstagr = new UserAuthentication();
            dtresult = gstagr.GetDataFromQuery(sqlquery, "", "");
            int exist = 0;
            // Any matching row counts as an existing job, and only Rows[0] is used. The branch
            // below therefore polls that job instead of starting a new one.
            if (dtresult.Rows.Count > 0)
                exist = 1;
            tdsjobresp response1 = new tdsjobresp();
            string jobstatus = "";
            if (exist == 0)
            {
                // New-job path: POST the request, read status and upload URL, store the response,
                // write the workbook to disk, then PUT it to that URL.
                string res1 = HitAPI(tokn, apikey, URL, jsonDatatxt);
                txtreportresp queryresp = new txtreportresp();

                // The body must deserialize to a txtreportresp with a data object. transaction_id
                // names the local file and data.json_url is the upload target.
                queryresp = (txtreportresp)JsonConvert.DeserializeObject(res1, (typeof(txtreportresp)));
                jobstatus = queryresp.data.status;

                UserAuthentication authenticate = new UserAuthentication();
                authenticate.updatetxtuploadurl(queryresp, myclass.Userid);
                string url = queryresp.data.json_url;

                //Open file stream to save the Json file in local
                var filepath1 = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanel\\LIVETDS\\" + queryresp.transaction_id + ".json";
                // HostingPath is joined by plain concatenation, so it must end in a separator. For
                // example, "D:\\site\\" + "AdminPanel\\LIVETDS\\" + id + ".json".
                // File.WriteAllText does not create the folder, so LIVETDS must already exist.
                System.IO.File.WriteAllText(filepath1, jsonData);

                // ServicePointManager is process-wide, so this setting also applies to every later
                // outbound connection in the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                //Upload the json file using HTTP PUT call
                using (WebClient client = new WebClient())
                {
                    // UploadFile reads from a path, which is why the workbook was written to disk
                    // first. The disposed client is not reused.
                    client.UploadFile(url, "PUT", filepath1);
                }
                response1.JobID = queryresp.data.job_id;
                response1.Status = queryresp.data.status;
            }
            else
            {
                // The poll result is saved under the stored job_id with a _txtstatus.txt suffix,
                // so each poll of the same job overwrites the previous file.
                var filepath1 = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanel\\LIVETDS\\" + dtresult.Rows[0]["job_id"].ToString() + "_txtstatus.txt";
                // The GET goes to the same tdstxturl as the POST, with the stored job_id added as
                // a query parameter.
                URL = URL + "?job_id=" + dtresult.Rows[0]["job_id"].ToString();
                string res1 = HitAPIGET(tokn, apikey, URL);
                // The raw body is written before it is parsed, so it is on disk even if
                // deserialization fails afterwards.
                System.IO.File.WriteAllText(filepath1, res1);
                txtreportresp queryresp = new txtreportresp();

                queryresp = (txtreportresp)JsonConvert.DeserializeObject(res1, (typeof(txtreportresp)));
                jobstatus = queryresp.data.status;

                UserAuthentication authenticate = new UserAuthentication();
                // The poll result is stored the same way as a new job, and the returned JobID and
                // Status reflect this latest poll.
                authenticate.updatetxtuploadurl(queryresp, myclass.Userid);
                response1.JobID = queryresp.data.job_id;
                response1.Status = queryresp.data.status;
            }

            return response1;
        }

        /// <summary>
        /// Requests generation for a job recorded in the status table, fetches the txt and csi
        /// files, and PUTs them to the returned upload URLs. It returns Uploaded, or Upload failed
        /// with the WebException message. JobID must match a status row; with none, Rows[0] throws.
        /// </summary>
        public string GenerateFVU(string JobID)
        {
            GSTController gst = new GSTController();
            string tokn = "", apikey = "", URL = "";
            tokn = gst.GenerateToken();
            apikey = ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();

            URL = ConfigurationManager.AppSettings["tdsfvugenurl"].ToString();

            // JobID is passed to getdatafromquery as its own argument for @value, not spliced into
            // the SQL text.
            string sqlquery = "select  * from CommonDB_For_UI.dbo.TDS_TXTReportstatus where job_id=@value";
            DataTable dtresult = new DataTable();
            UserAuthentication gstagr = new UserAuthentication();
            dtresult = gstagr.getdatafromquery(sqlquery, JobID, "");
            FVUGeneratereq fvureq = new FVUGeneratereq();
            // entity and filing_type are fixed. The other four fields are copied from the stored
            // row, so generation uses exactly the key the text job was created under.
            fvureq.entity = "in.co.sandbox.tds.compliance.fvu.generate.request";
            fvureq.filing_type = "regular";
            fvureq.financial_year = dtresult.Rows[0]["financial_year"].ToString();
            fvureq.form = dtresult.Rows[0]["form"].ToString();
            fvureq.quarter = dtresult.Rows[0]["quarter"].ToString();
            fvureq.tan = dtresult.Rows[0]["tannum"].ToString();
            // No settings are passed here, so any null field is written as null instead of being
            // dropped.
            string jsonDatatxt = JsonConvert.SerializeObject(fvureq).ToString();
            string res1 = HitAPI(tokn, apikey, URL, jsonDatatxt);
            FVUResp queryresp = new FVUResp();
            queryresp = (FVUResp)JsonConvert.DeserializeObject(res1, (typeof(FVUResp)));
            string jobid = "";
            // jobid keeps the id the generation call returned, while data.job_id is replaced by
            // the original JobID. updatefvuurl thus gets the original id inside the object and the
            // new id separately, and the local file names below use the original JobID.
            jobid = queryresp.data.job_id;
            queryresp.data.job_id = JobID;

            UserAuthentication authenticate = new UserAuthentication();
            DataSet dsfvustatus = new DataSet();
            dsfvustatus = authenticate.updatefvuurl(queryresp, "", jobid);
            string filepath1 = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanel\\LIVETDS\\";
            string txtpath = "";
            string csipath = "";
            // The files are downloaded only when updatefvuurl returns at least one row in its
            // first table. The URLs come from that row's txt_url and csiurl columns.
            if (dsfvustatus.Tables[0].Rows.Count > 0)
            {
                txtpath = filepath1 + queryresp.data.job_id + "_txtfile.txt";
                csipath = filepath1 + queryresp.data.job_id + "_csifile.csi";
                string txturl = dsfvustatus.Tables[0].Rows[0]["txt_url"].ToString();
                string csiurl = dsfvustatus.Tables[0].Rows[0]["csiurl"].ToString();
                using (WebClient client = new WebClient())
                {
                    // DownloadFile overwrites any existing file at the path. The two downloads run
                    // one after the other on separate clients.
                    client.DownloadFile(txturl, txtpath);
                }
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(csiurl, csipath);
                }
            }
            string txt_file_upload_url = "", csi_file_upload_url = "";
            txt_file_upload_url = queryresp.data.txt_file_upload_url;
            csi_file_upload_url = queryresp.data.csi_file_upload_url;
            var url = txt_file_upload_url;
            var curl = csi_file_upload_url;


            // Only WebException is turned into a returned message; any other exception leaves the
            // method. Callers tell the outcomes apart by the returned text.
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                //Upload the TXT and CSI files using HTTP PUT calls
                using (WebClient client = new WebClient())
                {
                    // The TXT file is uploaded before the CSI file. If the first PUT fails, the
                    // catch returns at once and the CSI file is not sent.
                    client.UploadFile(url, "PUT", txtpath);
                }

                using (WebClient client = new WebClient())
                {
                    client.UploadFile(curl, "PUT", csipath);
                }
            }
            catch (WebException ex)
            {
                return "Upload failed: " + ex.Message;
            }

            return "Uploaded";
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value stays null, and concatenating null into the query
        /// adds nothing, which leaves an empty literal ''.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// POSTs Json to URL with the token, API key and fixed version and source headers, and
        /// returns the response body as text. On any exception it returns an empty string.
        /// </summary>
        protected string HitAPI(string Token, string ApiKey, string URL, string Json)
        {
            string response = "";
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                // A timeout of -1 sets no client-side limit, so the call waits as long as the
                // server keeps the connection open.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", ApiKey);
                request.AddHeader("x-api-version", "1.0");
                request.AddHeader("x-source", "primary");
                request.AddParameter("application/json", Json, ParameterType.RequestBody);
                // Execute does not throw on HTTP error statuses, so an error response's body is
                // returned like a success. Only transport or client faults reach the catch.
                IRestResponse RestResp = client.Execute(request);
                response = RestResp.Content.ToString();
            }
            catch (Exception e1)
            {

            }
            return response;
        }

        /// <summary>
        /// Same headers as HitAPI, but sent as a GET with no body. It also returns an empty string
        /// on any exception.
        /// </summary>
        protected string HitAPIGET(string Token, string ApiKey, string URL)
        {
            string response = "";
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", ApiKey);
                request.AddHeader("x-api-version", "1.0");
                request.AddHeader("x-source", "primary");
                IRestResponse RestResp = client.Execute(request);
                response = RestResp.Content.ToString();
            }
            catch (Exception e1)
            {

            }
            return response;
        }
        /// <summary>
        /// Holds the local file generator that CreateTXTFile calls.
        /// </summary>
        private class TDSFVUGenerator
        {
            /// <summary>
            /// Writes a caret-delimited txt file and a matching csi file to basePath, overwriting
            /// any earlier files of the same name. tan goes into the header records and the csi
            /// file, quarter into the batch header, and formNo only names the files.
            /// </summary>
            public static void Generate24Q(DataTable challans, DataTable deductees, string tan, string formNo, string quarter, string basePath)
            {
                // CreateDirectory does nothing if the folder already exists, and creates any
                // missing parent folders.
                Directory.CreateDirectory(basePath);
                // For example, formNo Q2FY25 gives Q2FY25_24Q_FVU.txt and Q2FY25_24Q_FVU.csi in
                // basePath.
                string txtPath = Path.Combine(basePath, $"{formNo}_24Q_FVU.txt");
                string csiPath = Path.Combine(basePath, $"{formNo}_24Q_FVU.csi");

                // --- Build TXT ---
                StringBuilder txt = new StringBuilder();
                // FH header – minimal required fields
                txt.AppendLine($"1^FH^NS1^R^{DateTime.Now:ddMMyyyy}^1^D^{tan}^1^NSDL RPU 3.2^^^^^");

                // BH – must include all 104 fields, even if empty
                txt.AppendLine($"2^BH^1^1^24Q^^^^^^^^{tan}^^AAACS1234K^202526^202627^{quarter}^SAMPLE TRADERS LTD^IT^A-1^SECTOR-1^SAMPLE NAGAR^DELHI^DELHI^^110001"
                             + "^deductor@mail.example^022^9876543^N^F^Manager^HR^12 MG Road^Andheri^Mumbai^19^400093^hr@company.com"
                             + "^^022^9876544^N^100000.00^^^^N^N^^^^^^^^^^^^^^^^^^^^");

                // line numbers the challan records from 1. sn counts deductee records across the
                // whole file. seq, set per challan, restarts at 1 for each challan.
                int sn = 1, line = 1;
                foreach (DataRow ch in challans.Rows)
                {
                    string challanNo = ch["ChallanNo"].ToString();
                    // The challan date is written as ddMMyyyy and reused for both date fields of
                    // each deductee record under this challan.
                    string date = Convert.ToDateTime(ch["ChallanDate"]).ToString("ddMMyyyy");
                    string bsr = ch["BSRCode"].ToString();
                    decimal amount = Convert.ToDecimal(ch["ChallanAmount"]);

                    // F2 formats with the current culture, so 18000 becomes 18000.00 under a
                    // culture that uses a dot and 18000,00 under one that uses a comma.
                    txt.AppendLine($"3^CD^1^1^{line}^N^^^^^^{bsr}^^^^{challanNo}^^{date}^^^194^{amount:F2}^0.00^0.00^0.00^0.00^{amount:F2}^^100.00^100.00^0.00" +
                        $"^0.00^100.00^0.00^0.00^{challanNo}^N^^^^");

                    // Deductees are found by comparing ChallanNo as text, which scans the whole
                    // deductee table once per challan. A deductee whose ChallanNo matches no
                    // challan is never written.
                    var deducteeRows = deductees.AsEnumerable().Where(d => d["ChallanNo"].ToString() == challanNo);
                    int seq = 1;
                    foreach (DataRow d in deducteeRows)
                    {
                        string pan = d["PAN"].ToString();
                        string name = d["Name"].ToString();
                        decimal tdsAmt = Convert.ToDecimal(d["TDSAmount"]);
                        decimal income = Convert.ToDecimal(d["IncomeAmount"]);

                        txt.AppendLine($"4^DD^1^1^{sn}^O^^{seq}^^{pan}^^^{name}^{tdsAmt:F2}^0.00^0.00^{tdsAmt:F2}^^{tdsAmt:F2}^^^{income:F2}^{date}^{date}^^10.0000^^N^^^^^^^^^^^^^^^^^^^^^^^^^^");
                        sn++; seq++;
                    }
                    line++;
                }

                // ASCII encoding replaces any non-ASCII character, such as an accented letter in a
                // name, with a question mark.
                File.WriteAllText(txtPath, txt.ToString(), Encoding.ASCII);

                // --- Build CSI ---
                StringBuilder csi = new StringBuilder();
                // The csi file is one TAN line followed by four lines per challan (BSR, DATE,
                // CHALLANNO, AMOUNT), in the order of the challan table.
                csi.AppendLine($"TAN:{tan}");
                foreach (DataRow ch in challans.Rows)
                {
                    csi.AppendLine($"BSR:{ch["BSRCode"]}");
                    csi.AppendLine($"DATE:{Convert.ToDateTime(ch["ChallanDate"]):ddMMyyyy}");
                    csi.AppendLine($"CHALLANNO:{ch["ChallanNo"]}");
                    csi.AppendLine($"AMOUNT:{Convert.ToDecimal(ch["ChallanAmount"]):F2}");
                }

                File.WriteAllText(csiPath, csi.ToString(), Encoding.ASCII);
                Console.WriteLine($"✅ Generated successfully:\n{txtPath}\n{csiPath}");
            }
        }
    }

}
