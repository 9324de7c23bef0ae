/*
 * Helpers of PanelController for side tasks around a record. They store notification counts for a
 * user, move a GST invoice or approval row to a filing month, draw and record forex bill numbers,
 * and send mail and SMS alerts for a module. They also post a hold request to a third-party URL,
 * turn a DataTable into JSON and look up the FLT_HeaderPK of a header row. Most database work goes
 * through UserAuthentication. UpdateNotification, CreateDatefy and SendEmailSMS catch and drop
 * every exception, so their callers get no sign of a failure; the other helpers let exceptions
 * reach the caller.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// These two wrappers hand off to TestController's static methods of the same names, so
        /// both controllers share one implementation.
        /// </summary>
        private static string UsingGuid()
        {
            return TestController.UsingGuid();
        }

        private static string RNGCharacterMask()
        {
            return TestController.RNGCharacterMask();
        }

        /// <summary>
        /// Reads the first table from CalcNotification and stores each row's count against
        /// myclass.Userid, under that row's NotificationType and Category. A cnt that does not
        /// parse as an integer is stored as 0.
        /// </summary>
        public void UpdateNotification(CommonCls myclass)
        {
            try
            {
                UserAuthentication UA = new UserAuthentication();
                DataSet ds = UA.CalcNotification();
                if (ds.Tables.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        int cnt = 0;
                        int.TryParse(ds.Tables[0].Rows[i]["cnt"].ToString(), out cnt);
                        UA.InsertNotifications(myclass.Userid, ds.Tables[0].Rows[i]["NotificationType"].ToString(), ds.Tables[0].Rows[i]["Category"].ToString(), cnt);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        // fyperiod is MMYYYY; the GT or AP record is moved to that month.
        protected void CreateDatefy(string fyperiod, string id, string type)
        {
            try
            {
                // Example: "032024" gives periodfrom 1 March 2024. Adding a month and going back a
                // day then gives periodto 31 March 2024, which also gets February and leap years
                // right. A shorter string, or a month outside 1 to 12, throws, and the catch
                // leaves the row unchanged.
                DateTime periodfrom = new DateTime(int.Parse(fyperiod.Substring(2, 4)), int.Parse(fyperiod.Substring(0, 2)), 1);
                DateTime periodto = periodfrom.AddMonths(1).AddDays(-1);
                string query = "";
                // The type is matched in any case. Any type other than GT or AP returns before a
                // connection is opened.
                if (type.ToUpper() == "GT")
                    query = "update PTS_B2B.DBO.agent_gst_entry set InvPeriodFrom=@PeriodFrom,InvPeriodTo=@PeriodTo where invoice_id=@ID";
                else if (type.ToUpper() == "AP")
                    query = "update INSURANCE.DBO.ApprovalsGST set FilePeriodFrom=@PeriodFrom,FilePeriodTo=@PeriodTo where app_id=@ID";
                else
                    return;
                string connStr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection con = new SqlConnection(connStr))
                {
                    using (SqlCommand cmd = new SqlCommand(query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        // Both dates go as yyyy-MM-dd text, which SQL Server converts to the
                        // column's type.
                        cmd.Parameters.AddWithValue("@PeriodFrom", periodfrom.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@PeriodTo", periodto.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@ID", id);
                        con.Open();
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds a JSON array with one object per row and writes every value as a string.
        /// JsonConvert.ToString quotes and escapes both names and values, and a DBNull cell becomes
        /// "". Example: a row with Id 5 and Name O"Neil gives [{"Id":"5","Name":"O\"Neil"}]. A
        /// table with no rows gives [].
        /// </summary>
        protected string DataTableToJSONWithStringBuilder(DataTable table)
        {
            StringBuilder JSONString = new StringBuilder();
            JSONString.Append("[");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                JSONString.Append("{");
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    JSONString.Append(JsonConvert.ToString(table.Columns[j].ColumnName) + ":" + JsonConvert.ToString(table.Rows[i][j].ToString()));
                    if (j < table.Columns.Count - 1)
                        JSONString.Append(",");
                }
                JSONString.Append("}");
                if (i < table.Rows.Count - 1)
                    JSONString.Append(",");
            }
            JSONString.Append("]");
            return JSONString.ToString();
        }

        /// <summary>
        /// Serialises a holdpayconfirm with EnquiryNo set to mainid and IsHold set to "YES", and
        /// posts it to URL through Hitthirdpartyapi. Whatever that call returns is returned
        /// unchanged.
        /// </summary>
        protected string HoldPayment(string mainid, string URL)
        {
            holdpayconfirm req = new holdpayconfirm();
            req.EnquiryNo = mainid;
            req.IsHold = "YES";
            string Json = JsonConvert.SerializeObject(req).ToString();
            return Hitthirdpartyapi(Json, URL);
        }

        // A forex bill number (SALE/PURCHASE) is drawn from the series of the posted dbname and FM_DATE.
        protected string InsertInAldevex(UpdateDynamicFieldNewReq myclass, string mainid, string type)
        {
            string billno = "";
            string dbname = "";
            string billdate = "";
            // DBNAME and FM_DATE are matched in any case and null entries are skipped. If a name
            // occurs twice, the last value wins. A field that is missing stays empty.
            foreach (FieldsDataNew d in myclass.fieldsDatanew)
            {
                if (d == null) continue;
                if (d.Colname.ToUpper() == "DBNAME")
                    dbname = d.FieldValue;
                else if (d.Colname.ToUpper() == "FM_DATE")
                    billdate = d.FieldValue;
            }
            // An empty type skips numbering. The row is still recorded with an empty bill number,
            // and that empty string is also what the method returns.
            if (type.Length > 0)
                billno = Getblivno(billdate, dbname, "FOREX", "", type);
            UserAuthentication UA = new UserAuthentication();
            UA.InsertInAldevex(myclass.ModuleID.ToString(), mainid, type, billno, dbname, myclass.Userid);
            return billno;
        }

        /// <summary>
        /// Each field set up for alerts on the module sends msg to the value the user posted in
        /// that field, matched by FieldID. A field with no posted value, or an empty one, is
        /// skipped. EMAIL or SMS, in any case, picks the channel; any other type sends nothing.
        /// </summary>
        protected void SendEmailSMS(UpdateDynamicFieldNewReq myclass, string msg)
        {
            try
            {
                UserAuthentication UA = new UserAuthentication();
                DataTable dtfields = UA.GetFieldsForSMSEmail(myclass.ModuleID);
                for (int i = 0; i < dtfields.Rows.Count; i++)
                {
                    string sendto = "";
                    foreach (FieldsDataNew d in myclass.fieldsDatanew)
                    {
                        if (d != null && d.FieldID.ToString() == dtfields.Rows[i]["FieldID"].ToString())
                        {
                            sendto = d.FieldValue;
                            break;
                        }
                    }
                    if (sendto.Length == 0) continue;
                    string templatetype = dtfields.Rows[i]["TemplateType"].ToString();
                    if (dtfields.Rows[i]["Type"].ToString().ToUpper() == "EMAIL")
                    {
                        // TemplateType selects the mail account row, and only the first match is
                        // used. That row's EmailTemplate gets {{TABLE}} replaced by msg, and its
                        // subject, sender, password and SMTP settings go to SendEmail.
                        DataTable maildt = UA.getdatafromquery("select * from MailCredentials where Type=@value", templatetype, "");
                        if (maildt.Rows.Count > 0)
                        {
                            string bodyemail = maildt.Rows[0]["EmailTemplate"].ToString().Replace("{{TABLE}}", msg);
                            // bool.Parse accepts only "True" or "False", in any case. Any other
                            // isssl value throws, and the outer catch then skips every remaining
                            // alert.
                            bool isssl = bool.Parse(maildt.Rows[0]["isssl"].ToString());
                            SendEmail(bodyemail, sendto, maildt.Rows[0]["ccmail"].ToString(), maildt.Rows[0]["Subject"].ToString(), maildt.Rows[0]["sender"].ToString(), maildt.Rows[0]["pass"].ToString(), maildt.Rows[0]["smtpserver"].ToString(), maildt.Rows[0]["smtpport"].ToString(), isssl);
                        }
                    }
                    else if (dtfields.Rows[i]["Type"].ToString().ToUpper() == "SMS")
                    {
                        send_sms(sendto, templatetype, msg);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected string getrownum(string mainid)
        {
            string rownum = "";
            UserAuthentication UA = new UserAuthentication();
            DataTable dt = UA.getdatafromquery("select FLT_HeaderPK from PTS_B2B.DBO.T_FLT_Header where FLT_HeaderID=@value", mainid, "");
            if (dt.Rows.Count > 0)
                rownum = dt.Rows[0]["FLT_HeaderPK"].ToString();
            return rownum;
        }
    }
}
