/*
 * Builds three dynamic-form responses for the panel: a staff pending report that colours and
 * labels calendar entries, a supplier-person lookup, and an account ledger. Each method scans the
 * posted field list for the field IDs it needs and fetches data through UserAuthentication. It
 * then packs the result into a DynamicPostResp whose FieldID names the target field. The pending
 * report matches calendar rows against work records in memory with DataTable.Select, picks a
 * colour per row, then maps that colour through a configuration table to a DONE or PENDING status.
 * Any exception becomes a Fail response whose Message holds the exception text.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Builds the staff pending report. It reads the date range and company, loads calendar
        /// rows and matching work records, decides a colour per calendar row, and derives Status
        /// and WorkRemarks from that colour. It returns the rows grouped in the order given by the
        /// calendar type list. A posted date that DateTime.Parse rejects throws and ends in the
        /// Fail response built in the catch.
        /// </summary>
        protected DynamicPostResp staffpendingreport(PostDynamicRequest myclass)
        {
            DynamicPostResp DynamicPostResp = new DynamicPostResp();

            try
            {
                TestController TestController = new TestController();
                string GetIP = TestController.getIpAddress();
                DataTable dt = new DataTable();
                UserAuthentication mysqldt = new UserAuthentication();
                string fromdate = "";
                string todate = "";
                string company = "";

                // Field 2745 gives the from date, 2746 the to date and 2747 the company; dates are
                // normalised to yyyy-MM-dd. If a field ID repeats, the last value wins; a missing
                // field leaves an empty string.
                foreach (PostedJson Postedjson in myclass.PostedJson)
                {
                    if (Postedjson.FieldID == "2745")
                    {
                        fromdate = DateTime.Parse(Postedjson.FieldValue).ToString("yyyy-MM-dd");
                    }
                    if (Postedjson.FieldID == "2746")
                    {
                        todate = DateTime.Parse(Postedjson.FieldValue).ToString("yyyy-MM-dd");
                    }
                    if (Postedjson.FieldID == "2747")
                    {
                        company = Postedjson.FieldValue;
                    }
                }


                DataSet maindt = new DataSet();
                // Tables used from this DataSet: 0 holds the calendar rows, 2 lists calendar types
                // in display order, and 3 maps a calendar type and colour code to a colour name
                // and condition name.
                maindt = mysqldt.GetCalenderData(fromdate, todate, company);

                // The two columns are added before the loop so every row can be given a Status and
                // WorkRemarks below.
                maindt.Tables[0].Columns.Add("Status", typeof(string));
                maindt.Tables[0].Columns.Add("WorkRemarks", typeof(string));


                DataSet csrdt = new DataSet();
                // Work records for the same range, filtered by the requesting user. As the filters
                // below read them, table 0 holds report uploads, 1 payments, 2 airline
                // reconciliations and 3 bank reconciliations.
                csrdt = mysqldt.GetDetailsforCalender(fromdate, todate, myclass.Userid);
                for (int i = 0; i < maindt.Tables[0].Rows.Count; i++)
                {
                    // Starts from the row's stored colour; only COMPLIANCE and Reconciliation rows
                    // replace it, so other calendar types keep what the query returned.
                    string colorcode = maindt.Tables[0].Rows[i]["colorcode"].ToString();

                    if (maindt.Tables[0].Rows[i]["CalenderType"].ToString().ToUpper() == "COMPLIANCE")
                    {
                        string Types = maindt.Tables[0].Rows[i]["Type"].ToString();
                        string Subtypes = maindt.Tables[0].Rows[i]["Subtype"].ToString();
                        // dateflag is reformatted to yyyy-MM-dd so it matches the text form used
                        // in the Select filters against the work tables.
                        string dateflags = DateTime.Parse(maindt.Tables[0].Rows[i]["dateflag"].ToString()).ToString("yyyy-MM-dd");


                        string companys = maindt.Tables[0].Rows[i]["company_name"].ToString();

                        if (Types.ToUpper() == "RBI")
                        {
                            DataTable newdt1 = csrdt.Tables[0].Clone();
                            // Matches uploads for the same day and report subtype; only the first
                            // matching row is judged below.
                            foreach (DataRow dtrow1 in csrdt.Tables[0].Select("Uploaddate='" + dateflags + "' and ReportType='" + Subtypes + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {
                                int ss = 0;
                                int rp = 0;

                                // TryParse leaves 0 for blank or non-numeric counts, so such
                                // values count as no upload and no screenshot.
                                int.TryParse(newdt1.Rows[0]["ReportUpload"].ToString(), out rp);
                                int.TryParse(newdt1.Rows[0]["Screenshot"].ToString(), out ss);

                                // The order of tests matters. An upload with a screenshot gives
                                // #0ea41c, and an upload alone gives #f0df13 whatever the date.
                                // Only then is a future due date checked, so rp=0, ss=2 yields
                                // #f08c13 before the due date and #f0df13 after it. rp=0, ss=0 on
                                // a past date gives #f01313. The final else is reached only when a
                                // count parsed as negative.
                                if (rp > 0 && ss > 0)
                                {
                                    colorcode = "#0ea41c";
                                }
                                else if (rp > 0)
                                {
                                    colorcode = "#f0df13";
                                }
                                else if (DateTime.Parse(maindt.Tables[0].Rows[i]["dateflag"].ToString()) > DateTime.Now)
                                {
                                    colorcode = "#f08c13";
                                }
                                else if (rp == 0 && ss == 0)
                                {
                                    colorcode = "#f01313";
                                }
                                else if (ss > 0)
                                {
                                    colorcode = "#f0df13";
                                }
                                else
                                {
                                    colorcode = "#BF40BF";
                                }



                            }
                            else
                            {
                                // With no upload record at all, the row is #f08c13 while its due
                                // date is still ahead and #f01313 once it has passed.
                                if (DateTime.Parse(maindt.Tables[0].Rows[i]["dateflag"].ToString()) > DateTime.Now)
                                {
                                    colorcode = "#f08c13";
                                }
                                else
                                {
                                    colorcode = "#f01313";
                                }
                            }

                        }
                        else if (Types.ToUpper() == "TDS")
                        {
                            DataTable newdt1 = csrdt.Tables[1].Clone();
                            // TDS payments are matched on due date, the literal type as company,
                            // the Govt. Tax payment type, and the row's company as account_of.
                            // Single quotes are doubled so the filter literals stay well formed.
                            foreach (DataRow dtrow1 in csrdt.Tables[1].Select("due_date='" + dateflags + "' and company='" + Types.ToUpper().Replace("'", "''") + "' and payment_type='Govt. Tax' and account_of='" + companys.Replace("'", "''") + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {

                                // The first matching payment's status decides: APPROVED gives
                                // #0ea41c, VERIFIED #f0df13, NA #f08c13, anything else #BF40BF. No
                                // matching payment gives #f01313, without the due-date check the
                                // RBI branch makes.
                                if (newdt1.Rows[0]["status"].ToString().ToUpper() == "APPROVED")

                                {
                                    colorcode = "#0ea41c";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "VERIFIED")
                                {
                                    colorcode = "#f0df13";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "NA")
                                {
                                    colorcode = "#f08c13";
                                }

                                else
                                {
                                    colorcode = "#BF40BF";
                                }



                            }
                            else
                            {
                                colorcode = "#f01313";
                            }
                        }
                        else if (Types.ToUpper() == "ESIC")
                        {
                            DataTable newdt1 = csrdt.Tables[1].Clone();
                            // ESIC follows the TDS rules, with ESIC as the company value.
                            foreach (DataRow dtrow1 in csrdt.Tables[1].Select("due_date='" + dateflags + "' and company='" + Types.ToUpper() + "' and payment_type='Govt. Tax' and account_of='" + companys + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {

                                if (newdt1.Rows[0]["status"].ToString().ToUpper() == "APPROVED")

                                {
                                    colorcode = "#0ea41c";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "VERIFIED")
                                {
                                    colorcode = "#f0df13";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "NA")
                                {
                                    colorcode = "#f08c13";
                                }

                                else
                                {
                                    colorcode = "#BF40BF";
                                }



                            }
                            else
                            {
                                colorcode = "#f01313";
                            }
                        }
                        else if (Types.ToUpper() == "EPF")
                        {
                            DataTable newdt1 = csrdt.Tables[1].Clone();
                            // EPF follows the TDS rules, with EPF as the company value.
                            foreach (DataRow dtrow1 in csrdt.Tables[1].Select("due_date='" + dateflags + "' and company='" + Types.ToUpper() + "' and payment_type='Govt. Tax' and account_of='" + companys + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {

                                if (newdt1.Rows[0]["status"].ToString().ToUpper() == "APPROVED")

                                {
                                    colorcode = "#0ea41c";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "VERIFIED")
                                {
                                    colorcode = "#f0df13";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "NA")
                                {
                                    colorcode = "#f08c13";
                                }

                                else
                                {
                                    colorcode = "#BF40BF";
                                }



                            }
                            else
                            {
                                colorcode = "#f01313";
                            }
                        }


                        else if (Types.ToUpper() == "IATA")
                        {
                            DataTable newdt1 = csrdt.Tables[1].Clone();
                            // IATA payments are matched on a fixed company and payment type
                            // instead of the row's type, but account_of still comes from the row's
                            // company.
                            foreach (DataRow dtrow1 in csrdt.Tables[1].Select("due_date='" + dateflags + "' and company='IATA ANNUAL FEE' and payment_type='Fees And Subscription' and account_of='" + companys + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {

                                if (newdt1.Rows[0]["status"].ToString().ToUpper() == "APPROVED")

                                {
                                    colorcode = "#0ea41c";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "VERIFIED")
                                {
                                    colorcode = "#f0df13";
                                }
                                else if (newdt1.Rows[0]["status"].ToString().ToUpper() == "NA")
                                {
                                    colorcode = "#f08c13";
                                }

                                else
                                {
                                    colorcode = "#BF40BF";
                                }

                            }
                            else
                            {
                                colorcode = "#f01313";
                            }
                        }

                        else
                        {
                            // A compliance type other than RBI, TDS, ESIC, EPF and IATA gets
                            // #BF40BF.
                            colorcode = "#BF40BF";
                        }




                    }


                    else if (maindt.Tables[0].Rows[i]["CalenderType"].ToString().ToUpper() == "Reconciliation".ToUpper())
                    {
                        string Types = maindt.Tables[0].Rows[i]["Type"].ToString();
                        string Subtypes = maindt.Tables[0].Rows[i]["Subtype"].ToString();
                        string dateflags = DateTime.Parse(maindt.Tables[0].Rows[i]["dateflag"].ToString()).ToString("yyyy-MM-dd");

                        string companys = maindt.Tables[0].Rows[i]["company_name"].ToString();

                        DataTable newdt1 = csrdt.Tables[2].Clone();
                        // For reconciliation rows, Type is matched as the airline and Subtype as
                        // the login ID, trying the airline table first.
                        foreach (DataRow dtrow1 in csrdt.Tables[2].Select("Transaction_date='" + dateflags + "' and Airline='" + Types + "' and Login_id='" + Subtypes + "'"))
                        {
                            newdt1.ImportRow(dtrow1);
                        }

                        if (newdt1.Rows.Count > 0)
                        {
                            // Both DONE branches give #0ea41c, so Ticket_Type does not change the
                            // result; a status other than DONE gives #f08c13.
                            if (newdt1.Rows[0]["Status"].ToString().ToUpper() == "DONE" && newdt1.Rows[0]["Ticket_Type"].ToString().ToUpper() != "No Transactions".ToUpper())

                            {
                                colorcode = "#0ea41c";
                            }
                            else if (newdt1.Rows[0]["Status"].ToString().ToUpper() == "DONE" && newdt1.Rows[0]["Ticket_Type"].ToString().ToUpper() == "No Transactions".ToUpper())

                            {
                                colorcode = "#0ea41c";
                            }
                            else if (newdt1.Rows[0]["Status"].ToString().ToUpper() != "DONE")
                            {
                                colorcode = "#f08c13";
                            }

                            else
                            {
                                colorcode = "#BF40BF";
                            }
                        }
                        else
                        {
                            // Only when no airline record matches does the row fall back to the
                            // bank table, with Type as bank name and Subtype as account number.
                            newdt1.Reset();

                            newdt1 = csrdt.Tables[3].Clone();
                            foreach (DataRow dtrow1 in csrdt.Tables[3].Select("bank_date='" + dateflags + "' and bank_name='" + Types + "' and acc_no='" + Subtypes + "'"))
                            {
                                newdt1.ImportRow(dtrow1);
                            }

                            if (newdt1.Rows.Count > 0)
                            {
                                // DONE gives #0ea41c and any other status #f08c13; no bank record
                                // gives #f01313.
                                if (newdt1.Rows[0]["Status"].ToString().ToUpper() == "DONE")

                                {
                                    colorcode = "#0ea41c";
                                }

                                else if (newdt1.Rows[0]["Status"].ToString().ToUpper() != "DONE")
                                {
                                    colorcode = "#f08c13";
                                }

                                else
                                {
                                    colorcode = "#BF40BF";
                                }

                            }
                            else
                            {
                                colorcode = "#f01313";
                            }
                        }
                    }
                    // An empty stored colour on a row that no branch above recoloured is replaced
                    // here.
                    if (colorcode.Length == 0)
                    {
                        colorcode = "#BF40BF";
                    }



                    // The column is read as "colorcode" and written as "Colorcode". DataTable
                    // falls back to a case-insensitive column lookup when no exact name matches,
                    // so both address the same column.
                    maindt.Tables[0].Rows[i]["Colorcode"] = colorcode;

                    DataTable dcc = maindt.Tables[3].Clone();
                    // The colour is looked up together with the calendar type, so the same colour
                    // code can carry a different meaning for each type.
                    foreach (DataRow dtrow1 in maindt.Tables[3].Select("CalenderType='" + maindt.Tables[0].Rows[i]["CalenderType"].ToString() + "' and colorcode='" + colorcode + "'"))
                    {
                        dcc.ImportRow(dtrow1);
                    }

                    if (dcc.Rows.Count > 0)
                    {
                        // Only a configured colour name of GREEN marks the row DONE; WorkRemarks
                        // takes the condition name from the first matching configuration row.
                        if (dcc.Rows[0]["colorname"].ToString().ToUpper() == "GREEN")
                        {
                            maindt.Tables[0].Rows[i]["Status"] = "DONE";
                        }
                        else
                        {
                            maindt.Tables[0].Rows[i]["Status"] = "PENDING";
                        }
                        maindt.Tables[0].Rows[i]["WorkRemarks"] = dcc.Rows[0]["condname"].ToString();
                    }

                    else
                    {
                        // A colour with no configuration entry for its type is reported as
                        // pending.
                        maindt.Tables[0].Rows[i]["Status"] = "PENDING";
                        maindt.Tables[0].Rows[i]["WorkRemarks"] = "No Configuration";
                    }

                }

             
                // dt starts as an empty copy of the calendar table's schema and is filled type by
                // type.
                dt = maindt.Tables[0].Clone();

                // Rows are appended in the order of the calendar type list, so the output is
                // grouped by type. Calendar rows whose type is absent from that list are left out.
                for (int i = 0; i < maindt.Tables[2].Rows.Count; i++)
                {
                    DataTable dt2 = maindt.Tables[0].Clone();
                    foreach (DataRow row in maindt.Tables[0].Select("CalenderType='" + maindt.Tables[2].Rows[i]["CalenderType"].ToString() + "'"))
                    {
                        dt2.ImportRow(row);
                    }

                    if (dt2.Rows.Count > 0)
                        dt.Merge(dt2);
                }

                // An empty result, including one where every row was left out above, returns Fail
                // without a Table.
                if (dt.Rows.Count > 0)
                {

                    DynamicPostResp.Table = dt;
                    DynamicPostResp.remarks = "Success";
                    DynamicPostResp.Message = "Success";
                    DynamicPostResp.fields = new List<RespFields>();
                    // On success the response targets field 2748.
                    DynamicPostResp.FieldID = 2748;
                    DynamicPostResp.TabVisibility = true;
                }
                else
                {
                    DynamicPostResp.remarks = "Fail";
                    DynamicPostResp.Message = "Fail";
                    DynamicPostResp.fields = new List<RespFields>();
                    DynamicPostResp.FieldID = 0;
                    DynamicPostResp.TabVisibility = true;
                }

            }
            catch (Exception ex)
            {
                DynamicPostResp.remarks = "Fail";
                DynamicPostResp.Message = ex.ToString();
                DynamicPostResp.fields = new List<RespFields>();
                DynamicPostResp.FieldID = 0;
                DynamicPostResp.TabVisibility = true;
            }


            return DynamicPostResp;
        }

        protected DynamicPostResp getsupperson(PostDynamicRequest myclass)
        {

            DynamicPostResp DynamicPostResp = new DynamicPostResp();

            try
            {

                string supid = "";
                foreach (PostedJson Postedjson in myclass.PostedJson)
                {
                    if (Postedjson.FieldID == "1122")
                    {
                        supid = Postedjson.FieldValue;
                    }
                }

                string suppsql = "select * from insurance.dbo.supplierpersons where supid=@value";
                DataTable dtssup = new DataTable();
                UserAuthentication UserAuthentication = new UserAuthentication();
                dtssup = UserAuthentication.getdatafromquery(suppsql, supid, "");
                // When the supplier has no persons, one row holding only supid is added, so the
                // response always carries at least one row. This relies on the query result having
                // a supid column even when it is empty.
                if (dtssup.Rows.Count == 0)
                {
                    DataRow dr = dtssup.NewRow();
                    dr["supid"] = supid;
                    dtssup.Rows.Add(dr);

                }

                DynamicPostResp.remarks = "Success";
                DynamicPostResp.Table = dtssup;
                DynamicPostResp.Message = "Success";
                DynamicPostResp.fields = new List<RespFields>();
                // The success response targets field 2760 and sets IscheckBoxReq.
                DynamicPostResp.FieldID = 2760;
                DynamicPostResp.IscheckBoxReq = true;
                DynamicPostResp.TabVisibility = true;



            }
            catch (Exception ex)
            {
                DynamicPostResp.remarks = "Fail";
                DynamicPostResp.Message = ex.ToString();
                DynamicPostResp.fields = new List<RespFields>();
                DynamicPostResp.FieldID = 0;
                DynamicPostResp.TabVisibility = true;
            }

            return DynamicPostResp;
        }
        /// <summary>
        /// Builds a ledger for one sub-ledger code over a date range. It derives a year-specific
        /// database name from the from date and assembles SQL that lists each voucher line plus a
        /// totals row. It then runs the SQL with the record ID and returns the table.
        /// </summary>
        protected DynamicPostResp getledger(PostDynamicRequest myclass)
        {

            DynamicPostResp DynamicPostResp = new DynamicPostResp();

            try
            {
                string recid = "";
                string dbname = "";
                string fromdate = "";
                string todate = "";
                // Two field IDs are accepted for each of from date, to date and record ID, so one
                // method serves two forms; field 2670 names the database.
                foreach (PostedJson Postedjson in myclass.PostedJson)
                {
                    if (Postedjson.FieldID == "2762" || Postedjson.FieldID == "2811")
                    {
                        fromdate = Postedjson.FieldValue;
                    }
                    else if (Postedjson.FieldID == "2763" || Postedjson.FieldID == "2812")
                    {
                        todate = Postedjson.FieldValue;
                    }
                    else if (Postedjson.FieldID == "1134" || Postedjson.FieldID == "2817")
                    {
                        recid = Postedjson.FieldValue;
                    }
                    else if (Postedjson.FieldID == "2670")
                    {
                        dbname = Postedjson.FieldValue;
                    }
                }
                // Module 354 always reads the VELTAZA databases, whatever value field 2670
                // carried. The same module check picks the response field further down.
                if (myclass.ModuleID == "354")
                {
                    dbname = "VELTAZA";
                }
                // Every character except letters, digits and underscores is removed from dbname
                // before it is placed in the SQL text; a null becomes an empty string.
                dbname = Regex.Replace(dbname ?? "", "[^A-Za-z0-9_]", "");




                string link2 = "";
                string linkyear = "";
                // The year suffix comes from the from date, with years starting in April, so
                // January to March belong to the year before. A from date in February of year Y
                // gives dbname + (Y-1), one in April of year Y gives dbname + Y. An empty or
                // unparsable from date throws here and ends in the Fail response.
                DateTime fd = DateTime.Parse(fromdate);
                if (fd.Month < 4)
                {
                    fd = DateTime.Parse(fromdate);
                    fd = fd.AddYears(-1);
                    link2 = fd.Year.ToString();
                }
                else
                {
                    fd = DateTime.Parse(fromdate);
                    link2 = fd.Year.ToString();
                }
                linkyear = dbname + link2;
                // Both dates are written as yyyyMMdd with the invariant culture for the BETWEEN
                // literals.
                fromdate = DateTime.Parse(fromdate).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                DateTime td;
                // Unlike the from date, a to date that fails to parse does not throw; it becomes
                // an empty string, which is placed in each BETWEEN clause.
                todate = DateTime.TryParse(todate, out td) ? td.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "";
                // Head comes from the party table for code 162010, the vendor table for 250010,
                // and otherwise the GL master, matched on its three code parts joined together.
                // PARTY and VENDOR are read from dbname, while Voucher and GLMST are read from the
                // year database.
                string sql = "select vc_type, VC_VOUCHNO as Vouchno,convert(date, VC_VOUCHDT,103) as Date,VC_SUB_LED as Code,(case when vc.VC_CODE='162010' then";
                sql = sql + " (select top(1)name from " + dbname + ".dbo.PARTY where code=vc.VC_SUB_LED) ";
                sql = sql + " when vc_code='250010' then";
                sql = sql + "(select top(1)VN_COMPANY from " + dbname + ".dbo.VENDOR where VN_VEN_COD=vc.VC_SUB_LED) else ";
                sql = sql + "(select top(1) gl_descrip from " + linkyear + ".dbo.GLMST where GL_MAIN+GL_SUBHEAD+GL_MINOR=vc.VC_CODE) end) as Head";
                // Debit amounts go to DR as text; credit amounts are negated into CR, so a stored
                // credit of -500 shows as 500. Each voucher line fills only one of the two
                // columns.
                sql = sql + " ,VC_DESCRIP as Descrip,(case when VC_DR_CR='d' then cast(VC_AMOUNT as nvarchar) else ''end) as DR";
                sql = sql + ",(case when VC_DR_CR='C' then cast(VC_AMOUNT*-1 as nvarchar) else ''end) as CR from " + linkyear + ".dbo.Voucher vc where VC_SUB_LED=@RecordID and len(VC_SUB_LED)>0";
                sql = sql + " and vc_vouchdt between '" + fromdate + "' and '" + todate + "'";
                sql = sql + " Union all ";
                // The second half of the UNION ALL adds one row labelled Total, for the same code
                // and range. Its DR holds the summed debits and its CR the negated summed credits;
                // a sum is null when no lines match.
                sql = sql + "select '' as vc_type, '' as Vouchno,'' as Date,'' as Code,'' as Head,'Total ' as Descrip ,";
                sql = sql + "(select CAST(sum(vc_amount) as nvarchar) from " + linkyear + ".dbo.Voucher vc where VC_SUB_LED=@RecordID and VC_DR_CR='d' and len(VC_SUB_LED)>0 ";
                sql = sql + "and vc_vouchdt between '" + fromdate + "' and '" + todate + "') as DebitTotal,";
                sql = sql + "(select CAST(sum(vc_amount)*-1 as nvarchar) from " + linkyear + ".dbo.Voucher vc where VC_SUB_LED=@RecordID and VC_DR_CR='c' and len(VC_SUB_LED)>0 ";
                sql = sql + "and vc_vouchdt between '" + fromdate + "' and '" + todate + "' ) as CreditTotal ";
                sql = sql + "ORDER BY Date,VOUCHNO";

                DataTable dt = new DataTable();
                UserAuthentication UserAuthentication = new UserAuthentication();
                // The query text refers to @RecordID, and recid is the value passed alongside it.
                dt = UserAuthentication.getledger(sql, recid);

                // Module 354 sends the ledger to field 2813 and every other module to 2764,
                // matching the database override above.
                int fieldid = 0;
                if (myclass.ModuleID == "354")
                {
                    fieldid = 2813;
                }
                else {
					fieldid = 2764;
				}
                    DynamicPostResp.remarks = "Success";
					DynamicPostResp.Table = dt;
					DynamicPostResp.Message = "Success";
					DynamicPostResp.fields = new List<RespFields>();
					DynamicPostResp.FieldID = fieldid;
					DynamicPostResp.TabVisibility = true;




			}
			catch (Exception ex)
            {
                // The exception text is returned as the Message, and FieldID 0 signals that no
                // field receives data.
                DynamicPostResp.remarks = "Fail";
                DynamicPostResp.Message = ex.ToString();
                DynamicPostResp.fields = new List<RespFields>();
                DynamicPostResp.FieldID = 0;
                DynamicPostResp.TabVisibility = true;
            }

            return DynamicPostResp;
        }


    }
}
