/*
 * Builds report tables for the admin panel from the FLM_MAST and FLM_TRAN tables. Each method
 * takes its inputs from the posted fields of a PostDynamicRequest and returns a DynamicPostResp.
 * Every method finds its input values by field ID in PostedJson, builds SQL text, runs it through
 * a new UserAuthentication instance, and puts the resulting DataTable in the response with a fixed
 * response field ID. FLM1 and FLM2 run one query per purchase or sale category and pivot the
 * stacked results into a grid with one column per currency, while FLM4, FLM6 and FLM7 return a
 * single query's rows with at most a placeholder row added. GetUploadedFiles lists the
 * UtilityFiles rows for one utility ID. Each method catches every exception and returns whatever
 * the response held at that point.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

using AdminPanelAPI.Providers;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using Google.Apis.Util.Store;
using Newtonsoft.Json.Linq;

using RestSharp;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Download;
using Google.Apis.Upload;
using Google.Apis.Http;
using Google.Apis.Requests;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Produces a grid whose rows are, in order: Opening, a purchase heading, the purchase
        /// category rows, Total Purchase, a sale heading, the sale category rows, Total Sale and
        /// Closing Balance. Its columns are Type, Description and one per currency found in
        /// FLM_TRAN. Opening and closing figures come from signed sums over all earlier
        /// transactions. Category figures come from six queries whose rows are stacked in dtRtr and
        /// then spread into the currency columns.
        /// </summary>
        protected DynamicPostResp FLM1(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();
            try
            {
                string query = "";
                string PostDt = "";
                string Location = "";
                UserAuthentication con = new UserAuthentication();

                // If several posted fields have ID 2152, the last one wins. If none is present,
                // PostDt stays empty, DateTime.Parse below throws, and the catch returns a
                // response with nothing set.
                foreach (PostedJson pd in myclass.PostedJson)
                {
                    if (pd.FieldID == "2152")
                        PostDt = pd.FieldValue;
                }
                // Location gets the same date string, so both string arguments passed to
                // GetFLM8Data in this method carry the posted date.
                Location = PostDt;

                DataTable dtcols = new DataTable();
                dtcols.Columns.Add("Type", typeof(string));
                dtcols.Columns.Add("Description", typeof(string));

                // This prebuilt schema matters only when the dealer-purchase query returns no
                // rows. Otherwise dtRtr is replaced by that query's table at the first category
                // step.
                DataTable dtRtr = new DataTable();
                dtRtr.Columns.Add("FT_CURENCY", typeof(string));
                dtRtr.Columns.Add("Currency", typeof(decimal)); 
                dtRtr.Columns.Add("Descrip", typeof(string));
                dtRtr.Columns.Add("Type", typeof(string));

                DataTable dtCurrency = new DataTable();

                string Db = "GARNETO";
                string conDBSR = "";
                // DateTime.Parse uses the current culture, so the date formats it accepts depend
                // on the server's settings.
                DateTime PDate = DateTime.Parse(PostDt);
                // Months before April map to the previous year's database. For example, a posting
                // date in month 2 of year Y gives GARNETO followed by Y-1, while month 4 of year Y
                // gives GARNETO followed by Y.
                if (PDate.Month < 4)
                {
                    conDBSR = Db + Convert.ToString(PDate.AddYears(-1).Year);
                }
                else
                {
                    conDBSR = Db + Convert.ToString(PDate.Year);
                }
                // The year-based name is used only as the database part of this three-part table
                // name. Every query after this one reads the fixed GARNETO database.
                query = "SELECT PAR_NAME FROM " + conDBSR + ".dbo.HPPARAM " +
                "where PAR_TYPE='co' and PAR_ID like 'c0%' and len(par_name)>1 order by PAR_ID";
                // The @Periodfrm and @Periodto parameters used by the queries are never set in
                // this method. The only inputs handed to GetFLM8Data are the two strings and the
                // query text.
                dtCurrency = con.GetFLM8Data(PostDt,Location, query);

                DataTable dtClosingBal = new DataTable();
                DataTable dtOpening = new DataTable();
                DataTable dtcurrncy = new DataTable();

                // Rows with FT_PUR_SOL 'S' are negated and all other rows count as positive, so
                // each currency's sum is a net balance. The strict less-than gives the balance
                // before @Periodfrm.
                query = "SELECT DISTINCT(FT_CURENCY) as Currency,"+
                " SUM(CASE WHEN FT_PUR_SOL='S' THEN FT_AMOUNT*-1 ELSE FT_AMOUNT END) AS Opening FROM " +
                "GARNETO.DBO.FLM_TRAN WHERE FT_DATE<@Periodfrm GROUP BY FT_CURENCY";

                dtOpening = con.GetFLM8Data(PostDt, Location, query);

                // This is the same net sum as the opening query, but with less-than-or-equal, so
                // transactions dated exactly on @Periodfrm are included.
                query = "SELECT DISTINCT(FT_CURENCY) as Currency," +
               " SUM(CASE WHEN FT_PUR_SOL='S' THEN FT_AMOUNT*-1 ELSE FT_AMOUNT END) AS Closing FROM " +
               "GARNETO.DBO.FLM_TRAN WHERE FT_DATE<=@Periodfrm GROUP BY FT_CURENCY";

                dtClosingBal = con.GetFLM8Data(PostDt, Location, query);

                query = "SELECT DISTINCT(FT_CURENCY) as Currency FROM " +
                "GARNETO.DBO.FLM_TRAN";

                dtcurrncy = con.GetFLM8Data(PostDt, Location, query);

                // Adds one string column per distinct currency in FLM_TRAN. The Opening, category
                // and Closing rows later index these columns by currency name, so every currency
                // written below must appear here.
                for (int i = 0; i < dtcurrncy.Rows.Count; i++)
                {
                    dtcols.Columns.Add(dtcurrncy.Rows[i]["Currency"].ToString(), typeof(string));
                }

                //PURCHASE FROM DEALER
                DataTable dtDBPurchase = new DataTable();
                dtDBPurchase.Reset();
                // Every category query returns the same four columns: FT_CURENCY, Currency (the
                // summed amount), Descrip and Type, with the last two as literals, so the results
                // can be stacked with Merge. Master and transaction rows are joined on serial and
                // on a matching purchase/sale flag, and only master rows dated between @Periodfrm
                // and @Periodto are counted.
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Dealer' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto "+
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='D' " +
                 " GROUP BY TR.FT_CURENCY";
                dtDBPurchase = con.GetFLM8Data(PostDt, Location, query);
                // If the query returns rows, dtRtr becomes that table and later categories merge
                // into it. If it returns none, a zero row labelled USD is added so the category
                // still produces a row in the grid.
                if (dtDBPurchase.Rows.Count > 0)
                {
                    dtRtr = dtDBPurchase;
                }
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Purchase From Dealer";
                    dr["Type"] = "PURCHASE";
                    dtRtr.Rows.Add(dr);
                }

                //PURCHASE FROM PUBLIC
                DataTable dtPPurchase = new DataTable();
                // Has the same shape as the dealer query and differs only in the FM_PU_SL_T code
                // and the literal label. An empty result gets a zero USD row in the same way.
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Public' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='P' " +
                 " GROUP BY TR.FT_CURENCY";
                dtPPurchase = con.GetFLM8Data(PostDt, Location, query);
                // Merge appends these rows to dtRtr, matching columns by name.
                if (dtPPurchase.Rows.Count > 0)
                    dtRtr.Merge(dtPPurchase);
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Purchase From Public";
                    dr["Type"] = "PURCHASE";
                    dtRtr.Rows.Add(dr);
                }

                DataTable dtFPurchase = new DataTable();
                // FM_PUR_SOL 'P' with FM_PU_SL_T 'S' is labelled Purchase From FFMC.
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From FFMC' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='S' " +
                 " GROUP BY TR.FT_CURENCY";
                dtFPurchase = con.GetFLM8Data(PostDt, Location, query);
                if (dtFPurchase.Rows.Count > 0)
                    dtRtr.Merge(dtFPurchase);
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Purchase From FFMC";
                    dr["Type"] = "PURCHASE";
                    dtRtr.Rows.Add(dr);
                }

                DataTable dtDSale = new DataTable();
                // The three sale categories use FM_PUR_SOL 'S' with the same three FM_PU_SL_T
                // codes as the purchases. They are tagged Type SALE so that only the second loop
                // below picks them up.
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Dealer' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='D' " +
                 " GROUP BY TR.FT_CURENCY";
                dtDSale = con.GetFLM8Data(PostDt, Location, query);
                if (dtDSale.Rows.Count > 0)
                    dtRtr.Merge(dtDSale);
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Sale to Dealer";
                    dr["Type"] = "SALE";
                    dtRtr.Rows.Add(dr);
                }

                DataTable dtPSale = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Public' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='P' " +
                 " GROUP BY TR.FT_CURENCY";
                dtPSale = con.GetFLM8Data(PostDt, Location, query);
                if (dtPSale.Rows.Count > 0)
                    dtRtr.Merge(dtPSale);
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Sale to Public";
                    dr["Type"] = "SALE";
                    dtRtr.Rows.Add(dr);
                }

                DataTable dtSSale = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Surrender Sale' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='S' " +
                 " GROUP BY TR.FT_CURENCY";
                dtSSale = con.GetFLM8Data(PostDt, Location, query);
                if (dtSSale.Rows.Count > 0)
                    dtRtr.Merge(dtSSale);
                else
                {
                    DataRow dr = dtRtr.NewRow();
                    dr["FT_CURENCY"] = "USD";
                    dr["Currency"] = 0;
                    dr["Descrip"] = "Surrender Sale";
                    dr["Type"] = "SALE";
                    dtRtr.Rows.Add(dr);
                }

                // TableFormatting gets a new instance with no properties assigned in this method.
                respclass.TableFormatting = new TableHeaderFormatting();

                // In the Opening row, each currency's net balance before @Periodfrm goes under
                // that currency's column. A currency with no earlier transactions gets no value,
                // so its cell stays null.
                DataRow dr1 = dtcols.NewRow();
                dr1["Type"] = "";
                dr1["Description"] = "Opening";
                for (int j = 0; j < dtOpening.Rows.Count; j++)
                {
                    dr1[dtOpening.Rows[j]["Currency"].ToString()] = dtOpening.Rows[j]["Opening"].ToString();
                }
                dtcols.Rows.Add(dr1);

                // This is a heading row and carries only a description.
                DataRow dr2 = dtcols.NewRow();
                dr2["Type"] = "";
                dr2["Description"] = "Purchase of Currency Notes";
                dtcols.Rows.Add(dr2);

                // Walks dtRtr in stacked order, so purchase rows appear dealer first, then public,
                // then FFMC, with one row per currency each query returned. Each row fills only
                // its own currency column: for example, a public purchase summing to 500 in USD
                // puts "500" in the USD cell and leaves the others null. If FT_CURENCY is not a
                // dtcols column, as with a USD placeholder when USD never occurs in FLM_TRAN, the
                // indexer throws and the catch returns a response without a table.
                for (int i = 0; i < dtRtr.Rows.Count; i++)
                {
                    // The comparison is made in upper case, so the Type literal matches regardless
                    // of how its case is returned.
                    if (dtRtr.Rows[i]["Type"].ToString().ToUpper() == "PURCHASE")
                    {
                        DataRow dr5 = dtcols.NewRow();
                        dr5["Type"] = dtRtr.Rows[i]["Type"].ToString();
                        dr5["Description"] = dtRtr.Rows[i]["Descrip"].ToString();
                        dr5[dtRtr.Rows[i]["FT_CURENCY"].ToString()] = dtRtr.Rows[i]["Currency"].ToString();
                        dtcols.Rows.Add(dr5);
                    }
                }

                // This label row follows the last purchase row; no amounts are written into it
                // here.
                DataRow dr6 = dtcols.NewRow();
                dr6["Type"] = "";
                dr6["Description"] = "Total Purchase";
                dtcols.Rows.Add(dr6);
                
                DataRow dr7 = dtcols.NewRow();
                dr7["Type"] = "";
                dr7["Description"] = "Sale of Currency Notes";
                dtcols.Rows.Add(dr7);
                
                // A second pass over the same stacked rows picks out the sale categories in the
                // order dealer, public, surrender, filling cells the same way as the purchase
                // loop.
                for (int i = 0; i < dtRtr.Rows.Count; i++)
                {
                    if (dtRtr.Rows[i]["Type"].ToString().ToUpper() == "SALE")
                    {
                        DataRow dr8 = dtcols.NewRow();
                        dr8["Type"] = dtRtr.Rows[i]["Type"].ToString();
                        dr8["Description"] = dtRtr.Rows[i]["Descrip"].ToString();
                        dr8[dtRtr.Rows[i]["FT_CURENCY"].ToString()] = dtRtr.Rows[i]["Currency"].ToString();
                        dtcols.Rows.Add(dr8);
                    }
                }
                
                DataRow dr11 = dtcols.NewRow();
                dr11["Type"] = "";
                dr11["Description"] = "Total Sale";
                dtcols.Rows.Add(dr11);
                
                // The Closing row writes the net balance up to and including @Periodfrm under each
                // currency column. Currencies absent from that query stay null.
                DataRow dr13 = dtcols.NewRow();
                dr13["Type"] = "";
                dr13["Description"] = "Closing Balance (Purchase-Sale)";
                for (int j = 0; j < dtClosingBal.Rows.Count; j++)
                {
                    dr13[dtClosingBal.Rows[j]["Currency"].ToString()] = dtClosingBal.Rows[j]["Closing"].ToString();
                }
                dtcols.Rows.Add(dr13);

                // The table, the response field ID 2154 and the "Success" message are set only
                // after every row has been built, so an exception above leaves them all unset.
                respclass.fields = new List<RespFields>();
                respclass.Table = dtcols;
                respclass.FieldID = 2154;
                respclass.TabVisibility = true;
                respclass.Message = "Success";
                respclass.tableproperty = new List<TabledataProperty>();
                
                // These row indices and spans are fixed, while the number of purchase and sale
                // rows grows with the number of currency rows each category returns. The blocks
                // they cover therefore shift whenever a category returns more than one row.
                TabledataProperty fromdate = new TabledataProperty();
                fromdate.colindex = 1;
                fromdate.colspan = 1;
                fromdate.rowindex = 3;
                fromdate.rowspan = 4;
                fromdate.Align = "TOPCENTER";
                respclass.tableproperty.Add(fromdate);
                
                TabledataProperty Todate = new TabledataProperty();
                Todate.colindex = 1;
                Todate.colspan = 1;
                Todate.rowindex = 8;
                Todate.rowspan = 3;
                Todate.Align = "CENTER";
                respclass.tableproperty.Add(Todate);
                
                // The header cell at column 2, row 1 gets a row height of 30 and centred
                // alignment.
                TabledataProperty Header = new TabledataProperty();
                Header.colindex = 2;
                Header.colspan = 1;
                Header.rowindex = 1;
                Header.rowspan = 1;
                Header.RowHeight = "30";
                Header.Align = "CENTER";
                respclass.tableproperty.Add(Header);
            }
            catch (Exception)
            {
            }

            // This return is reached both on success and after a caught exception. Message is
            // assigned only at the end of the try block, which tells the two cases apart.
            return respclass;
        }
        /// <summary>
        /// Builds the same grid layout as FLM1, but only from transaction rows with FT_TYPE 'T'.
        /// Its currency columns come from the currencies the six category queries actually
        /// returned, not from all of FLM_TRAN. The Opening and Closing rows carry only their
        /// labels, no placeholder rows are added for empty categories, and no cell spans are
        /// attached.
        /// </summary>
        protected DynamicPostResp FLM2(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();

            try
            {
                string query = "";
                string PostDt = "";
                string Location = "";
                UserAuthentication con = new UserAuthentication();

                foreach (PostedJson pd in myclass.PostedJson)
                {
                    // If field 2155 is absent, PostDt stays empty and is passed to GetFLM8Data as
                    // it is, because this method never parses it.
                    if (pd.FieldID == "2155")
                        PostDt = pd.FieldValue;
                }
                Location = PostDt;

                DataTable dtcols = new DataTable();
                dtcols.Columns.Add("Type", typeof(string));
                dtcols.Columns.Add("Description", typeof(string));

                DataTable dtRtr = new DataTable();

                //PURCHASE FROM DEALER
                DataTable dtDBPurchase = new DataTable();
                dtDBPurchase.Reset();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Dealer' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto "+
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='D' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtDBPurchase = con.GetFLM8Data(PostDt, Location, query);
                // dtRtr takes the dealer table directly, so its schema comes from the first query
                // and the later results are merged into it.
                dtRtr = dtDBPurchase;

                //PURCHASE FROM PUBLIC
                DataTable dtPPurchase = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Public' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='P' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtPPurchase = con.GetFLM8Data(PostDt, Location, query);
                // Each category's rows are appended with no zero placeholder, so a category with
                // no matching rows is left out of the grid.
                dtRtr.Merge(dtPPurchase);

                DataTable dtFPurchase = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From FFMC' as Descrip,'PURCHASE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='S' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtFPurchase = con.GetFLM8Data(PostDt, Location, query);
                dtRtr.Merge(dtFPurchase);

                DataTable dtDSale = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Dealer' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='D' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtDSale = con.GetFLM8Data(PostDt, Location, query);
                dtRtr.Merge(dtDSale);

                DataTable dtPSale = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Public' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
               "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='P' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtPSale = con.GetFLM8Data(PostDt, Location, query);
                dtRtr.Merge(dtPSale);

                DataTable dtSSale = new DataTable();
                query = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Surrender Sale' as Descrip,'SALE' as Type " +
                 "from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='S' AND TR.FT_TYPE='T' " +
                 "GROUP BY TR.FT_CURENCY";
                dtSSale = con.GetFLM8Data(PostDt, Location, query);
                dtRtr.Merge(dtSSale);

                // ToTable with distinct set to true keeps one row per FT_CURENCY value, so stacked
                // rows USD, EUR, USD give the columns USD and EUR. Because the columns come from
                // dtRtr itself, every currency the loops below write has a column. If all six
                // queries are empty, no currency columns are added and only the label rows remain.
                DataView view = new DataView(dtRtr);
                DataTable dtDistinct = view.ToTable(true, "FT_CURENCY");

                for (int i = 0; i < dtDistinct.Rows.Count; i++)
                {
                    dtcols.Columns.Add(dtDistinct.Rows[i]["FT_CURENCY"].ToString(), typeof(string));
                }

                DataRow dr1 = dtcols.NewRow();
                dr1["Type"] = "";
                dr1["Description"] = "Opening";
                dtcols.Rows.Add(dr1);

                DataRow dr2 = dtcols.NewRow();
                dr2["Type"] = "";
                dr2["Description"] = "Purchase of Currency Notes";
                dtcols.Rows.Add(dr2);

                // Each purchase row fills the column for its own currency and leaves the other
                // currency cells null, just as in FLM1.
                for (int i = 0; i < dtRtr.Rows.Count; i++)
                {
                    if (dtRtr.Rows[i]["Type"].ToString().ToUpper() == "PURCHASE")
                    {
                        DataRow dr3 = dtcols.NewRow();
                        dr3["Type"] = dtRtr.Rows[i]["Type"].ToString();
                        dr3["Description"] = dtRtr.Rows[i]["Descrip"].ToString();
                        dr3[dtRtr.Rows[i]["FT_CURENCY"].ToString()] = dtRtr.Rows[i]["Currency"].ToString();
                        dtcols.Rows.Add(dr3);
                    }
                }

                DataRow dr4 = dtcols.NewRow();
                // Unlike FLM1, the total rows here are tagged with Type PURCHASE and SALE rather
                // than left blank.
                dr4["Type"] = "PURCHASE";
                dr4["Description"] = "Total Purchase";
                dtcols.Rows.Add(dr4);

                DataRow dr5 = dtcols.NewRow();
                dr5["Type"] = "";
                dr5["Description"] = "Sale of Currency Notes";
                dtcols.Rows.Add(dr5);

                for (int i = 0; i < dtRtr.Rows.Count; i++)
                {
                    if (dtRtr.Rows[i]["Type"].ToString().ToUpper() == "SALE")
                    {
                        DataRow dr6 = dtcols.NewRow();
                        dr6["Type"] = dtRtr.Rows[i]["Type"].ToString();
                        dr6["Description"] = dtRtr.Rows[i]["Descrip"].ToString();
                        dr6[dtRtr.Rows[i]["FT_CURENCY"].ToString()] = dtRtr.Rows[i]["Currency"].ToString();
                        dtcols.Rows.Add(dr6);
                    }
                }

                DataRow dr7 = dtcols.NewRow();
                dr7["Type"] = "SALE";
                dr7["Description"] = "Total Sale";
                dtcols.Rows.Add(dr7);

                DataRow dr8 = dtcols.NewRow();
                dr8["Type"] = "";
                dr8["Description"] = "Closing Balance (Purchase-Sale)";
                dtcols.Rows.Add(dr8);

                respclass.fields = new List<RespFields>();
                respclass.Table = dtcols;
                // The response uses field ID 2157 and, unlike FLM1, sets no tableproperty list.
                respclass.FieldID = 2157;
                respclass.TabVisibility = true;
                respclass.Message = "Success";
            }
            catch (Exception)
            {
            }
            return respclass;
        }

        /// <summary>
        /// Returns the purchase register rows as the query shapes them, for purchases with
        /// FM_PU_SL_T 'D' or 'S'. There is one row per combination of currency, date, party code,
        /// rate and serial, so a serial carrying one currency at two rates gives two rows.
        /// </summary>
        protected DynamicPostResp FLM4(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();

            try
            {
                string query = "";
                string ToDate = "";
                string PostDt = "";
                UserAuthentication con = new UserAuthentication();

                // ToDate comes from field 2162 and PostDt from field 2163. They are passed to
                // GetFLM8Data in that order, and either stays empty if its field is missing.
                foreach (PostedJson pd in myclass.PostedJson)
                {
                    if (pd.FieldID == "2162")
                        ToDate = pd.FieldValue;
                    if (pd.FieldID == "2163")
                        PostDt = pd.FieldValue;
                }

                //PURCHASE FROM DEALER
                DataTable dtDBPurchase = new DataTable();
                // SQL Server convert style 3 renders the date as dd/mm/yy text. The name and
                // address column is a correlated subquery that joins the company, location and
                // street of the first VENDOR row matching FM_CB_CODE. It is NULL when no vendor
                // matches, and under SQL Server's default setting any NULL part also makes the
                // joined text NULL. Remarks is the same literal for both FM_PU_SL_T codes.
                query = "select distinct(convert(varchar, MS.fm_date, 3)) as Date,FM_SERIAL as Serial, " +
                 "(SELECT TOP(1)VN_COMPANY+' '+VN_LOCATION+' '+VN_STREET FROM GARNETO.DBO.VENDOR WHERE VN_VEN_COD=MS.FM_CB_CODE) as 'Name And Address of Authorised Dealer or Authorised Money Changer to Whom Purchase',"+
                 "TR.FT_CURENCY as Currency,SUM(TR.FT_AMOUNT) AS Amount,TR.FT_RATE AS Rate,SUM(TR.FT_RS_EQUL) AS [Rupees Equivalent Recieved]," +
                 "'Purchase From Dealer' as Remarks " +
                 " from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='P' AND (MS.FM_PU_SL_T='D' OR MS.FM_PU_SL_T='S') "+
                 "GROUP BY TR.FT_CURENCY,ms.FM_DATE,MS.FM_CB_CODE,TR.FT_RATE,MS.FM_SERIAL ORDER BY DATE";
                dtDBPurchase = con.GetFLM8Data(ToDate, PostDt, query);

                respclass.fields = new List<RespFields>();
                // The query result goes into the response unchanged, with field ID 2165 and an
                // outside border.
                respclass.Table = dtDBPurchase;
                respclass.FieldID = 2165;
                respclass.TabVisibility = true;
                respclass.OutsideBorder = true;
                respclass.Message = "Success";
            }
            catch (Exception)
            {
            }
            return respclass;
        }

        /// <summary>
        /// Returns the sales register rows for sales with FM_PU_SL_T 'D' or 'S', grouped as in
        /// FLM4. The party name and address come from the PARTY table instead of VENDOR.
        /// </summary>
        protected DynamicPostResp FLM6(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();

            try
            {
                string query = "";
                string ToDate = "";
                string PostDt = "";
                UserAuthentication con = new UserAuthentication();

                foreach (PostedJson pd in myclass.PostedJson)
                {
                    // ToDate is read from field 2170 and PostDt from field 2171, and they are
                    // passed to GetFLM8Data in that order.
                    if (pd.FieldID == "2170")
                        ToDate = pd.FieldValue;
                    if (pd.FieldID == "2171")
                        PostDt = pd.FieldValue;
                }

                DataTable dtDBSales = new DataTable();
                query = "select distinct(convert(varchar, MS.fm_date, 3)) as Date,FM_SERIAL as Serial, "+
                 "(SELECT TOP(1)NAME+' '+ADDRESS+' '+CS_STREET FROM GARNETO.DBO.PARTY WHERE CODE=MS.FM_CB_CODE) as 'Name And Address of Authorised Dealer or Authorised Money Changer to Whom Sold'," +
                 "TR.FT_CURENCY as Currency,SUM(TR.FT_AMOUNT) AS Amount,TR.FT_RATE AS Rate,SUM(TR.FT_RS_EQUL) AS [Rupees Equivalent Recieved]," +
                 "'Sale To Dealer/FFMC' as Remarks " +
                 " from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND (MS.FM_PU_SL_T='D' OR MS.FM_PU_SL_T='S') "+
                 "GROUP BY TR.FT_CURENCY,ms.FM_DATE,MS.FM_CB_CODE,TR.FT_RATE,MS.FM_SERIAL ORDER BY Date";
                dtDBSales = con.GetFLM8Data(ToDate, PostDt, query);

                // When no sales fall in the range, one row holding 1 through 8 across the eight
                // columns is added, so the table always has at least one row. The column names
                // used here must match the query aliases exactly; if one does not, the indexer
                // throws and the catch returns a response with no table.
                if (dtDBSales.Rows.Count == 0)
                {
                    DataRow dr4 = dtDBSales.NewRow();
                    dr4["Date"] = "1";
                    dr4["Serial"] = "2";
                    dr4["Name And Address of Authorised Dealer or Authorised Money Changer to Whom Sold"] = "3";
                    dr4["Currency"] = "4";
                    dr4["Amount"] = "5";
                    dr4["Rate"] = "6";
                    dr4["Rupees Equivalent Recieved"] = "7";
                    dr4["Remarks"] = "8";
                    dtDBSales.Rows.Add(dr4);
                }

                respclass.fields = new List<RespFields>();
                respclass.Table = dtDBSales;
                respclass.FieldID = 2173;
                respclass.TabVisibility = true;
                respclass.OutsideBorder = true;
                respclass.Message = "Success";
            }
            catch (Exception)
            {
            }

            return respclass;
        }
        /// <summary>
        /// Works like FLM6 but keeps only transaction rows with FT_TYPE 'T'. It replaces the
        /// currency column with an empty "Travellers cheque No.(s)" column and leaves Remarks
        /// empty.
        /// </summary>
        protected DynamicPostResp FLM7(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();

            try
            {
                string query = "";
                string ToDate = "";
                string PostDt = "";
                UserAuthentication con = new UserAuthentication();

                foreach (PostedJson pd in myclass.PostedJson)
                {
                    // ToDate is read from field 2658 and PostDt from field 2659, and they are
                    // passed to GetFLM8Data in that order.
                    if (pd.FieldID == "2658")
                        ToDate = pd.FieldValue;
                    if (pd.FieldID == "2659")
                        PostDt = pd.FieldValue;
                }

                DataTable dtDBSales = new DataTable();
                // FT_CURENCY stays in GROUP BY even though it is not selected. Two currencies on
                // one serial at the same rate therefore still give separate rows, with no column
                // telling them apart.
                query = "select distinct(convert(varchar, MS.fm_date, 3)) as Date,FM_SERIAL as Serial, "+
                 "(SELECT TOP(1)NAME+' '+ADDRESS+' '+CS_STREET FROM GARNETO.DBO.PARTY WHERE CODE=MS.FM_CB_CODE) as 'Name and address of the Authorised dealer/authorised money changer/TC Issuer/authorised agent to whom sold'," +
                 "'' as 'Travellers cheque No.(s)',SUM(TR.FT_AMOUNT) AS Amount,TR.FT_RATE AS Rate,SUM(TR.FT_RS_EQUL) AS [Rupees Equivalent Recieved]," +
                 "'' as Remarks " +
                 " from GARNETO.dbo.FLM_MAST MS,GARNETO.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL " +
                 "AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto " +
                 "AND MS.FM_PUR_SOL='S' AND (MS.FM_PU_SL_T='D' OR MS.FM_PU_SL_T='S') AND TR.FT_TYPE='T' "+
                 "GROUP BY TR.FT_CURENCY,ms.FM_DATE,MS.FM_CB_CODE,TR.FT_RATE,MS.FM_SERIAL ORDER BY Date";
                dtDBSales = con.GetFLM8Data(ToDate, PostDt, query);

                // The same numbered placeholder row as in FLM6 is added when the result is empty,
                // keyed by this query's column names.
                if (dtDBSales.Rows.Count == 0)
                {
                    DataRow dr4 = dtDBSales.NewRow();
                    dr4["Date"] = "1";
                    dr4["Serial"] = "2";
                    dr4["Name and address of the Authorised dealer/authorised money changer/TC Issuer/authorised agent to whom sold"] = "3";
                    dr4["Travellers cheque No.(s)"] = "4";
                    dr4["Amount"] = "5";
                    dr4["Rate"] = "6";
                    dr4["Rupees Equivalent Recieved"] = "7";
                    dr4["Remarks"] = "8";
                    dtDBSales.Rows.Add(dr4);
                }

                respclass.fields = new List<RespFields>();
                respclass.Table = dtDBSales;
                respclass.FieldID = 2661;
                respclass.TabVisibility = true;
                respclass.OutsideBorder = true;
                respclass.Message = "Success";
            }
            catch (Exception)
            {
            }

            return respclass;
        }
        /// <summary>
        /// Returns every column of the UtilityFiles rows whose UtilityID matches posted field 2174.
        /// The rows are read through GetDalvitro rather than GetFLM8Data.
        /// </summary>
        protected DynamicPostResp GetUploadedFiles(PostDynamicRequest myclass)
        {
            DynamicPostResp respclass = new DynamicPostResp();

            try
            {
                string query = "";
                string UtilityID = "";
                UserAuthentication con = new UserAuthentication();

                foreach (PostedJson pd in myclass.PostedJson)
                {
                    if (pd.FieldID == "2174")
                        UtilityID = pd.FieldValue;
                }

                DataTable dtDBPurchase = new DataTable();
                // A null value becomes an empty string, and each single quote is doubled before
                // the value goes inside the SQL literal. For example, a'b becomes 'a''b' in the
                // query text. If field 2174 is absent, the query matches UtilityID equal to an
                // empty string.
                query = "select * from CommonDB_For_UI.dbo.UtilityFiles where UtilityID='" + (UtilityID ?? "").Replace("'", "''") + "'";
                dtDBPurchase = con.GetDalvitro(query);

                // The rows go out as response field 2251 with an outside border.
                respclass.fields = new List<RespFields>();
                respclass.Table = dtDBPurchase;
                respclass.FieldID = 2251;
                respclass.TabVisibility = true;
                respclass.OutsideBorder = true;
                respclass.Message = "Success";
            }
            catch (Exception)
            {
            }

            return respclass;
        }
    }
}
