/*
 * Builds the dashboard JSON for a user list and role. doTask starts 30 thread-pool tasks. Each
 * task passes a two-digit code to APIDashBoardMismatch, which switches to one per-status count
 * method and returns its DataTable. Each task writes its table into its own local variable, and
 * the tables are read only after Task.WaitAll. Each row of dtcategory then becomes one Category,
 * filled with items from the tables tied to its name and totalled into categoryCnt. The finished
 * DashBoardCls is serialized as indented JSON.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using System.Data;
using AdminPanelAPI.Models;
namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        #region Private Methods




        // DashBoard Methods
        private string doTask(string userlist,string role,DataTable dtcategory)
        {
            // One table per status query, all starting empty. Each is overwritten by exactly one
            // task below, so no two tasks write the same variable. After WaitAll, a table the
            // builder skips still counts as an empty item list.
            DataTable dtcallback = new DataTable();
            DataTable dtinfollowup = new DataTable();
            DataTable dtInprocess = new DataTable();
            DataTable dtnoanswer = new DataTable();
            DataTable dtnotinterest = new DataTable();
            DataTable dtnotmature = new DataTable();
            DataTable dtrejected = new DataTable();
            DataTable dtcrosssell = new DataTable();
            DataTable dtdispute = new DataTable();
            DataTable dtassigned = new DataTable();
            DataTable dtdialed = new DataTable();
            DataTable dtposverify = new DataTable();
            DataTable dtposregspend = new DataTable();
            DataTable dtposupdtmature = new DataTable();
            DataTable dtamc = new DataTable();
            DataTable dtreminders = new DataTable();
            DataTable dtholdpol = new DataTable();
            DataTable dtapprovals = new DataTable();
            DataTable dtgstapp = new DataTable();
            DataTable dtvendorcomm = new DataTable();
            DataTable dtnotrenew = new DataTable();
            DataTable dtleadcreated = new DataTable();
            DataTable dtpendingtkt = new DataTable();
            DataTable dtpendingbk = new DataTable();
            DataTable dtpendingpayment = new DataTable();
            DataTable dtmissdates = new DataTable();
            DataTable dtmissdatesbank = new DataTable();
            DataTable dtrefunds = new DataTable();
            DataTable dtbankreport = new DataTable();
            DataTable dtvendorreport = new DataTable();

            // Alias of the current controller that the task lambdas call through. All 30 queries
            // therefore run concurrently on this same instance and share any instance state the
            // per-status methods touch.
            TestController apicontroller = this;
            // One task per status code, started at once on the default scheduler. The code strings
            // must match the case labels in APIDashBoardMismatch exactly. An unmatched code falls
            // to its default and yields an empty table, so that status silently disappears from
            // the dashboard.
            var tasks = new[]
               {
         Task.Factory.StartNew(() => {
                // Codes 01 to 11 feed the CALLS category, in the order the CALLS branch below
                // reads them.
                dtcallback=apicontroller.APIDashBoardMismatch("01",userlist,role,"CALLBACK");
         }),
          Task.Factory.StartNew(() => {
                dtinfollowup=apicontroller.APIDashBoardMismatch("02",userlist,role,"IN FOLLOW UP");
         }),
          Task.Factory.StartNew(() => {
                dtInprocess=apicontroller.APIDashBoardMismatch("03",userlist,role,"IN PROCESS");
         }),
          Task.Factory.StartNew(() => {
                dtnoanswer=apicontroller.APIDashBoardMismatch("04",userlist,role,"NO ANSWER");
         }),
          Task.Factory.StartNew(() => {
                dtnotinterest=apicontroller.APIDashBoardMismatch("05",userlist,role,"NOT INTERESTED");
         }),
          Task.Factory.StartNew(() => {
                dtnotmature=apicontroller.APIDashBoardMismatch("06",userlist,role,"NOT MATURED");
         }),
          Task.Factory.StartNew(() => {
                dtrejected=apicontroller.APIDashBoardMismatch("07",userlist,role,"REJECTED");
         }),
          Task.Factory.StartNew(() => {
                dtcrosssell=apicontroller.APIDashBoardMismatch("08",userlist,role,"CROSSSELL");
         }),
          Task.Factory.StartNew(() => {
                dtdispute=apicontroller.APIDashBoardMismatch("09",userlist,role,"DISPUTE");
         }),
          Task.Factory.StartNew(() => {
                dtassigned=apicontroller.APIDashBoardMismatch("10",userlist,role,"ASSIGNED");
         }),
          Task.Factory.StartNew(() => {
                dtdialed=apicontroller.APIDashBoardMismatch("11",userlist,role,"DIALED");
         }),
          Task.Factory.StartNew(() => {
                // Codes 20 to 22 are read only by the POS branch.
                dtposverify=apicontroller.APIDashBoardMismatch("20",userlist,role,"POSVERIFY");
         }),
          Task.Factory.StartNew(() => {
                dtposregspend=apicontroller.APIDashBoardMismatch("21",userlist,role,"POSREGSPEND");
         }),
          Task.Factory.StartNew(() => {
                dtposupdtmature=apicontroller.APIDashBoardMismatch("22",userlist,role,"POSUPDTDTMATURE");
         }),
          Task.Factory.StartNew(() => {
                // Codes 30 to 32 are read only by the REMINDER branch.
                dtamc=apicontroller.APIDashBoardMismatch("30",userlist,role,"AMC");
         }),
          Task.Factory.StartNew(() => {
                dtreminders=apicontroller.APIDashBoardMismatch("31",userlist,role,"REMINDERS");
         }),
          Task.Factory.StartNew(() => {
                dtholdpol=apicontroller.APIDashBoardMismatch("32",userlist,role,"HOLDPOL");
         }),
         Task.Factory.StartNew(() => {
                // Codes 40 and 41 are read only by the APPROVALS branch.
                dtapprovals=apicontroller.APIDashBoardMismatch("40",userlist,role,"APPROVALS");
         }),
         Task.Factory.StartNew(() => {
                dtgstapp=apicontroller.APIDashBoardMismatch("41",userlist,role,"GSTAPP");
         }),
          Task.Factory.StartNew(() => {
                // Code 42 is read only by the VENDOR COMMISSION branch. That branch adds an item
                // even when this table has no rows.
                dtvendorcomm=apicontroller.APIDashBoardMismatch("42",userlist,role,"VENDOR COMMISSION");
         }),
         Task.Factory.StartNew(() => {
                // Code 50's table has no category of its own: the CALLS branch reads it after the
                // dialed table.
                dtnotrenew=apicontroller.APIDashBoardMismatch("50",userlist,role,"RENEW");
         }),
          Task.Factory.StartNew(() => {
                // Code 51's table is also read in the CALLS branch, as its last item.
                dtleadcreated=apicontroller.APIDashBoardMismatch("51",userlist,role,"LEAD CREATED");
         }),
          Task.Factory.StartNew(() => {
                // Codes 61 to 63 are read only by the RECONCILATION branch.
                dtpendingtkt=apicontroller.APIDashBoardMismatch("61",userlist,role,"TICKET");
         }),
          Task.Factory.StartNew(() => {
                dtpendingbk=apicontroller.APIDashBoardMismatch("62",userlist,role,"BOOKABLE");
         }),
          Task.Factory.StartNew(() => {
                dtpendingpayment=apicontroller.APIDashBoardMismatch("63",userlist,role,"PENDING PAYMENT");
         }),
          Task.Factory.StartNew(() => {
                // Codes 70, 71, 73 and 74 are read by the PENDING REPORTS branch. Code 72 belongs
                // to REFUNDS.
                dtmissdates=apicontroller.APIDashBoardMismatch("70",userlist,role,"MISSING DATES");
         }),
          Task.Factory.StartNew(() => {
                dtmissdatesbank=apicontroller.APIDashBoardMismatch("71",userlist,role,"BANK");
         }),
          Task.Factory.StartNew(() => {
                dtrefunds=apicontroller.APIDashBoardMismatch("72",userlist,role,"CANCELLED");
         }),
          Task.Factory.StartNew(() => {
                dtbankreport=apicontroller.APIDashBoardMismatch("73",userlist,role,"BANK REPORT");
         }),
          Task.Factory.StartNew(() => {
                dtvendorreport=apicontroller.APIDashBoardMismatch("74",userlist,role,"VENDOR REPORT");
         })
         };
            // Blocks the request thread until all 30 tasks finish, which makes the captured tables
            // safe to read below. If any task threw, WaitAll throws an AggregateException once
            // every task has ended. One failing query therefore fails the whole dashboard, and no
            // JSON is produced.
            Task.WaitAll(tasks);
            // Running sum of every box count added to the current category. It is reset for each
            // category row and copied into categoryCnt once that row's branch is done.
            int nCntg = 0;
            int i = 0;
            string s = "";
            int j = 0;
            // Root of the JSON tree. Each category holds a list of items, and each item holds the
            // boxes built from one status table.
            DashBoardCls objDashboard = new DashBoardCls();
            objDashboard.category = new List<Category>();
            // Categories come out in the same order as the rows of dtcategory. The row order
            // decides the accordion order, and also the sequence numbers given below.
            for (i = 0; i < dtcategory.Rows.Count; i++)
            {
                nCntg = 0;
                Category objcategory = new Category();
                // dtcategory must have an APIDashBoardCategory column, otherwise the indexer
                // throws. The display name keeps the row's original casing; only the comparisons
                // upper-case it.
                objcategory.categoryName = dtcategory.Rows[i]["APIDashBoardCategory"].ToString();
                // Sequence numbers are 1-based row positions: the third category row gets
                // categorySeqno 3, whether or not its name matched a branch.
                objcategory.categorySeqno = (i + 1);
                objcategory.categoryITEMS = new List<CategoryITEM>();
                // Only the row value is upper-cased, and the literals are already upper case. So
                // "Calls" matches here, but a value with extra spaces matches no branch. That row
                // still becomes a Category, with no items and a count of 0.
                if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "CALLS")
                {
                    // Each status block in this method follows one pattern. A table with rows
                    // becomes one CategoryITEM, and each of its rows becomes one CategoryBOX. The
                    // cnt, keyword and description columns fill Cnt, Keyword and Decription, and
                    // each Cnt is added to nCntg. Example: callback rows with cnt 3 and 5, plus
                    // one follow-up row with cnt 2, give two items and a categoryCnt of 10.
                    if (dtcallback.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        j = 0;
                        for (j = 0; j < dtcallback.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            // cnt is turned into text and then parsed. A DBNull value gives an
                            // empty string and a non-integer value gives bad text; either way
                            // int.Parse throws a FormatException, which aborts the whole response.
                            // Every status table must therefore return an integer in cnt.
                            objbox.Cnt = int.Parse(dtcallback.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtcallback.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtcallback.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        // The item is attached only after all its boxes are built. The table's
                        // order of rows becomes the order of boxes in the JSON.
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    // The tables are checked one after another in a fixed order, and that order is
                    // the order of items inside CALLS. Reordering these blocks changes the
                    // dashboard layout but not categoryCnt.
                    if (dtinfollowup.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtinfollowup.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtinfollowup.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtinfollowup.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtinfollowup.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtInprocess.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtInprocess.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtInprocess.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtInprocess.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtInprocess.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtnoanswer.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtnoanswer.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtnoanswer.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtnoanswer.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtnoanswer.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtnotinterest.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtnotinterest.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtnotinterest.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtnotinterest.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtnotinterest.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtnotmature.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtnotmature.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtnotmature.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtnotmature.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtnotmature.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtrejected.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtrejected.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtrejected.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtrejected.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtrejected.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    // Cross-sell, dispute, assigned and dialed tables are added only if their
                    // first or second row has a nonzero cnt. This keeps all-zero results of one or
                    // two rows off the dashboard.
                    if (dtcrosssell.Rows.Count > 0)
                    {
                        // Only rows 0 and 1 are tested. Rows with cnt 0 then 4 pass through the
                        // second test and add both boxes, for 4. Rows with cnt 0, 0, 7 fail both
                        // tests, so the whole table, including the 7, is left out of the item list
                        // and of categoryCnt. With a single row, the Count > 1 guard keeps Rows[1]
                        // from being read.
                        if (int.Parse(dtcrosssell.Rows[0]["cnt"].ToString()) != 0 || (dtcrosssell.Rows.Count > 1 && int.Parse(dtcrosssell.Rows[1]["cnt"].ToString()) != 0))
                        {
                            CategoryITEM objitem = new CategoryITEM();
                            objitem.categorybox = new List<CategoryBOX>();
                            for (j = 0; j < dtcrosssell.Rows.Count; j++)
                            {
                                CategoryBOX objbox = new CategoryBOX();
                                objbox.Cnt = int.Parse(dtcrosssell.Rows[j]["cnt"].ToString());
                                objbox.Keyword = dtcrosssell.Rows[j]["keyword"].ToString();
                                objbox.Decription = dtcrosssell.Rows[j]["description"].ToString();
                                objitem.categorybox.Add(objbox);
                                nCntg = nCntg + objbox.Cnt;
                            }
                            objcategory.categoryITEMS.Add(objitem);
                        }
                    }
                    if (dtdispute.Rows.Count > 0)
                    {
                        // Same first-two-rows test as cross-sell. A skipped dispute table adds
                        // nothing to nCntg.
                        if (int.Parse(dtdispute.Rows[0]["cnt"].ToString()) != 0 || (dtdispute.Rows.Count > 1 && int.Parse(dtdispute.Rows[1]["cnt"].ToString()) != 0))
                        {
                            CategoryITEM objitem = new CategoryITEM();
                            objitem.categorybox = new List<CategoryBOX>();
                            for (j = 0; j < dtdispute.Rows.Count; j++)
                            {
                                CategoryBOX objbox = new CategoryBOX();
                                objbox.Cnt = int.Parse(dtdispute.Rows[j]["cnt"].ToString());
                                objbox.Keyword = dtdispute.Rows[j]["keyword"].ToString();
                                objbox.Decription = dtdispute.Rows[j]["description"].ToString();
                                objitem.categorybox.Add(objbox);
                                nCntg = nCntg + objbox.Cnt;
                            }
                            objcategory.categoryITEMS.Add(objitem);
                        }
                    }

                    // Same first-two-rows test applied to the assigned counts.
                    if (dtassigned.Rows.Count > 0)
                    {
                        if (int.Parse(dtassigned.Rows[0]["cnt"].ToString()) != 0 || (dtassigned.Rows.Count > 1 && int.Parse(dtassigned.Rows[1]["cnt"].ToString()) != 0))
                        {
                            CategoryITEM objitem = new CategoryITEM();
                            objitem.categorybox = new List<CategoryBOX>();
                            for (j = 0; j < dtassigned.Rows.Count; j++)
                            {
                                CategoryBOX objbox = new CategoryBOX();
                                objbox.Cnt = int.Parse(dtassigned.Rows[j]["cnt"].ToString());
                                objbox.Keyword = dtassigned.Rows[j]["keyword"].ToString();
                                objbox.Decription = dtassigned.Rows[j]["description"].ToString();
                                objitem.categorybox.Add(objbox);
                                nCntg = nCntg + objbox.Cnt;
                            }
                            objcategory.categoryITEMS.Add(objitem);
                        }
                    }
                    // Same first-two-rows test applied to the dialed counts. This is the last
                    // CALLS block that filters out zero results.
                    if (dtdialed.Rows.Count > 0)
                    {
                        if (int.Parse(dtdialed.Rows[0]["cnt"].ToString()) != 0 || (dtdialed.Rows.Count > 1 && int.Parse(dtdialed.Rows[1]["cnt"].ToString()) != 0))
                        {
                            CategoryITEM objitem = new CategoryITEM();
                            objitem.categorybox = new List<CategoryBOX>();
                            for (j = 0; j < dtdialed.Rows.Count; j++)
                            {
                                CategoryBOX objbox = new CategoryBOX();
                                objbox.Cnt = int.Parse(dtdialed.Rows[j]["cnt"].ToString());
                                objbox.Keyword = dtdialed.Rows[j]["keyword"].ToString();
                                objbox.Decription = dtdialed.Rows[j]["description"].ToString();
                                objitem.categorybox.Add(objbox);
                                nCntg = nCntg + objbox.Cnt;
                            }
                            objcategory.categoryITEMS.Add(objitem);
                        }
                    }
                    // The code 50 results are added unconditionally when present, so rows with cnt
                    // 0 still appear as boxes here.
                    if (dtnotrenew.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtnotrenew.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtnotrenew.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtnotrenew.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtnotrenew.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    // The lead-created table comes last in CALLS. Its counts are part of the same
                    // total as the call statuses above.
                    if (dtleadcreated.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtleadcreated.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtleadcreated.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtleadcreated.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtleadcreated.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "RECONCILATION")
                {
                    // TICKET
                    if (dtpendingtkt.Rows.Count > 0)
                    {
                        // The literal in the branch above is RECONCILATION, exactly as spelled
                        // there. Only category text that upper-cases to that spelling reaches this
                        // block, which adds the ticket counts (code 61) first.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtpendingtkt.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtpendingtkt.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtpendingtkt.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtpendingtkt.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    //BOOKING
                    if (dtpendingbk.Rows.Count > 0)
                    {
                        // Booking counts from code 62 form the second reconciliation item.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtpendingbk.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtpendingbk.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtpendingbk.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtpendingbk.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtpendingpayment.Rows.Count > 0)
                    {
                        // Payment counts from code 63 form the third item. All three tables feed
                        // this category's single nCntg total.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtpendingpayment.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtpendingpayment.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtpendingpayment.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtpendingpayment.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }


                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "PENDING REPORTS")
                {
                    // PENDING REPORTS gathers four tables in this order: codes 70, 71, 73, 74.
                    // None has the zero-count filter, so zero rows still show as boxes.
                    if (dtmissdates.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtmissdates.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtmissdates.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtmissdates.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtmissdates.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtmissdatesbank.Rows.Count > 0)
                    {
                        // Bank missing-date counts (code 71) come second.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtmissdatesbank.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtmissdatesbank.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtmissdatesbank.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtmissdatesbank.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtbankreport.Rows.Count > 0)
                    {
                        // Code 73's table is placed third, after the two missing-date tables, even
                        // though the codes are not contiguous.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtbankreport.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtbankreport.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtbankreport.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtbankreport.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtvendorreport.Rows.Count > 0)
                    {
                        // Code 74's table ends the PENDING REPORTS item list.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtvendorreport.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtvendorreport.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtvendorreport.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtvendorreport.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }


                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "REFUNDS")
                {
                    // REFUNDS shows one table, requested with code 72. An empty result leaves this
                    // category with no items and a count of 0.
                    if (dtrefunds.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtrefunds.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtrefunds.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtrefunds.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtrefunds.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }

                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "POS")
                {
                    if (dtposverify.Rows.Count > 0)
                    {
                        // POS shows the code 20, 21 and 22 tables, each as its own item, in code
                        // order.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtposverify.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtposverify.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtposverify.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtposverify.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtposregspend.Rows.Count > 0)
                    {
                        // The code 21 counts form the second POS item and add into the same POS
                        // total.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtposregspend.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtposregspend.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtposregspend.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtposregspend.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtposupdtmature.Rows.Count > 0)
                    {
                        // The code 22 counts form the last POS item.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtposupdtmature.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtposupdtmature.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtposupdtmature.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtposupdtmature.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }


                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "REMINDER")
                {
                    // The branch name is the singular REMINDER, while the task label for code 31
                    // is REMINDERS. Only the category row text matters for this match. This block
                    // adds the code 30 counts first.
                    if (dtamc.Rows.Count > 0)
                    {
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtamc.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtamc.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtamc.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtamc.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtreminders.Rows.Count > 0)
                    {
                        // The code 31 counts form the second reminder item.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtreminders.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtreminders.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtreminders.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtreminders.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtholdpol.Rows.Count > 0)
                    {
                        // The code 32 counts end the REMINDER category.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtholdpol.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtholdpol.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtholdpol.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtholdpol.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }

                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "APPROVALS")
                {
                    if (dtapprovals.Rows.Count > 0)
                    {
                        // APPROVALS shows the code 40 table, then the code 41 table. Each is added
                        // only when it has rows.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtapprovals.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtapprovals.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtapprovals.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtapprovals.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }
                    if (dtgstapp.Rows.Count > 0)
                    {
                        // The code 41 counts form the second and last approvals item.
                        CategoryITEM objitem = new CategoryITEM();
                        objitem.categorybox = new List<CategoryBOX>();
                        for (j = 0; j < dtgstapp.Rows.Count; j++)
                        {
                            CategoryBOX objbox = new CategoryBOX();
                            objbox.Cnt = int.Parse(dtgstapp.Rows[j]["cnt"].ToString());
                            objbox.Keyword = dtgstapp.Rows[j]["keyword"].ToString();
                            objbox.Decription = dtgstapp.Rows[j]["description"].ToString();
                            objitem.categorybox.Add(objbox);
                            nCntg = nCntg + objbox.Cnt;
                        }
                        objcategory.categoryITEMS.Add(objitem);
                    }


                }
                else if (dtcategory.Rows[i]["APIDashBoardCategory"].ToString().ToUpper() == "VENDOR COMMISSION")
                {
                    // Unlike every other block, there is no Rows.Count guard here. An empty
                    // vendor-commission table still adds one item with an empty box list, so this
                    // category always has exactly one item, with count 0 in that case.
                    CategoryITEM objitem = new CategoryITEM();
                    objitem.categorybox = new List<CategoryBOX>();
                    for (j = 0; j < dtvendorcomm.Rows.Count; j++)
                    {
                        CategoryBOX objbox = new CategoryBOX();
                        objbox.Cnt = int.Parse(dtvendorcomm.Rows[j]["cnt"].ToString());
                        objbox.Keyword = dtvendorcomm.Rows[j]["keyword"].ToString();
                        objbox.Decription = dtvendorcomm.Rows[j]["description"].ToString();
                        objitem.categorybox.Add(objbox);
                        nCntg = nCntg + objbox.Cnt;
                    }
                    objcategory.categoryITEMS.Add(objitem);



                }
                // Set after whichever branch ran. A category row that matched no branch gets 0
                // here and an empty items list, but it is still added.
                objcategory.categoryCnt = nCntg;
                objDashboard.category.Add(objcategory);
            }
            // Set to empty on every path that reaches this line. Query or parse failures leave
            // doTask as exceptions and are never reported through this field.
            objDashboard.ErrorMessage = "";
            // Fixed display type, the same for every category and role.
            objDashboard.Displaytype = "ACCORDION";
            // Serializes the whole category, item and box tree with indentation and returns it as
            // a string. Callers receive JSON text, not the DashBoardCls object.
            s = JsonConvert.SerializeObject(objDashboard, Formatting.Indented);
            return s;
        }

        // Dashboard counts for one status code, from the per-status methods in TestController.FollowUpPaymentCounts, .CallOutcomeCounts and .ApprovalCountsMainMenu.
        protected DataTable APIDashBoardMismatch(string code, string userlist, string role, string label)
        {
            // The code is compared as an exact string, so "1" does not match "01". Each case
            // passes userlist and role straight through and returns that method's table unchanged.
            switch (code)
            {
                // Codes 01 to 11 map to the call-status methods that doTask places under CALLS.
                case "01": return Callback(userlist, role);
                case "02": return Infollowup(userlist, role);
                case "03": return Inprocess(userlist, role);
                case "04": return NoAnswer(userlist, role);
                case "05": return NotInterest(userlist, role);
                case "06": return NotMature(userlist, role);
                case "07": return Rejected(userlist, role);
                case "08": return CrossSelling(userlist, role);
                case "09": return Dispute(userlist, role);
                case "10": return Assigned(userlist, role);
                case "11": return TodayDialed(userlist, role);
                // The twenties select the POS methods, and the thirties select the methods whose
                // tables fill REMINDER.
                case "20": return POSVerification(userlist, role);
                case "21": return POS_REGIST_PENDING(userlist, role);
                case "22": return POS_UPDATE_MATURE(userlist, role);
                case "30": return SUPPORT_AMC(userlist, role);
                case "31": return Reminders(userlist, role);
                case "32": return HoldPolicy(userlist, role);
                // The forties select the two approvals methods and the vendor-commission method.
                case "40": return Approvals(userlist, role);
                case "41": return GST_Approvals(userlist, role);
                case "42": return VendorCom(userlist, role);
                // Codes 50 and 51 return tables that doTask shows inside CALLS, not in a category
                // of their own.
                case "50": return Not_renew(userlist, role);
                case "51": return LeadCreated(userlist, role);
                // The sixties return the three tables shown under RECONCILATION.
                case "61": return pendingtickets(userlist, role);
                case "62": return pendingbanking(userlist, role);
                case "63": return pendingagentpayment(userlist, role);
                // The seventies cover the missing-date and balance tables shown under PENDING
                // REPORTS. Code 72 is the exception: it feeds REFUNDS.
                case "70": return MissingDates(userlist, role);
                case "71": return MissingDatesBANK(userlist, role);
                case "72": return refunds(userlist, role);
                case "73": return MissingDatesBalanceBANK(userlist, role);
                case "74": return MissingDatesBalanceVENDOR(userlist, role);
                // An unknown code yields an empty table with no columns. doTask's Rows.Count
                // checks skip it, so at most an empty vendor-commission item results, and no
                // exception.
                default: return new DataTable();
            }
        }

        #endregion
    }
}
