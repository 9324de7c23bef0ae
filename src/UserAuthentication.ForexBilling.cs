/*
 * Wraps SQL Server access for the partial UserAuthentication class: every method reads one named
 * connection string (CommonDB_For_UI, Fino, Forex or InsuranceCon), builds its own SqlConnection
 * and SqlCommand, runs one stored procedure or text query, and returns a DataTable, a DataSet or
 * nothing. No fields or other state are shared, so the methods can be called in any order and each
 * call opens and disposes its own connection. Most methods swallow exceptions and return whatever
 * the DataSet holds. Create_UpdateTxnID and the two forex bill inserts rethrow instead. The Fino
 * methods decrypt and encrypt columns inside SQL with DecryptByPassPhrase and EncryptByPassPhrase,
 * using a passphrase that is concatenated into the query text.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.ChatApp;
using AdminPanelAPI.Models.Fino;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Returns every GSTBillSeries row whose type column equals Type. Type is sent as a
        /// parameter, so its value never becomes part of the SQL text.
        /// </summary>
        public DataTable getgstblivseries(string Type)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string Query = "SELECT * FROM GSTBillSeries where type=@type";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@type", Type);
                        // The connection is never opened here; SqlDataAdapter.Fill opens a closed
                        // connection itself and closes it again when it finishes.
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            // When Fill fails, the catch leaves the DataSet with no tables, so this indexer throws
            // here, outside the try, instead of returning an empty table.
            return ds.Tables[0];
        }

        /// <summary>
        /// Calls the UpdateReportcolvisbile procedure to store whether column Colname is shown for
        /// a module, button and user. It returns nothing, and any exception is swallowed, so a
        /// caller cannot tell a failed update from one that succeeded.
        /// </summary>
        public void UpdateReportcolvisbile(int ModuleID, string Colname, int ButtonID, bool IsDisplay, string Userid)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("UpdateReportcolvisbile"))
                    {
                        command.Connection = con;
                        command.Parameters.AddWithValue("@ModuleID", ModuleID);
                        command.Parameters.AddWithValue("@Colname", Colname);
                        command.Parameters.AddWithValue("@ButtonID", ButtonID);
                        command.Parameters.AddWithValue("@IsDisplay", IsDisplay);
                        command.Parameters.AddWithValue("@Userid", Userid); 
                        // The timestamp is local server time, sent as text in the sortable form
                        // yyyy-MM-dd HH:mm:ss, so the database converts it according to the
                        // parameter's type.
                        command.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        command.CommandType = CommandType.StoredProcedure;
                        // ExecuteNonQuery needs an open connection, unlike Fill, so this explicit
                        // Open is required before the call.
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                }
                // Calling Close on a connection that is already closed does nothing, and the using
                // block disposes the connection in any case.
                con.Close();
            }
        }

        /// <summary>
        /// Returns the Credentials rows for Type with their endpoint URLs as stored and seven
        /// secret columns decrypted in SQL, so callers receive plain text under the original column
        /// names.
        /// </summary>
        public DataTable GetCredFino(string Type)
        {

            // Create_UpdateTxnID uses this same literal to encrypt Transactions columns.
            // DecryptByPassPhrase returns NULL when the passphrase does not match the one used to
            // encrypt.
            string encryptedkey = "YOUR_SQL_PASSPHRASE";
            string Dbname = ConfigurationManager.ConnectionStrings["Fino"].ConnectionString;
            // Each secret column is cast to VARBINARY(MAX), which is the input DecryptByPassPhrase
            // expects. CONVERT to VARCHAR(max) then turns the decrypted bytes back into text, and
            // each result is aliased to the original column name, so callers read it as, for
            // example, row["clientid"]. Only @type is a parameter; the passphrase is part of the
            // query text.
            string Query = "SELECT TransOTPURL,NeftURL,FetchbalURL,TokenURL," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(clientid AS VARBINARY(MAX)))) as clientid," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(password AS VARBINARY(MAX)))) as password," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(username AS VARBINARY(MAX)))) as username," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(AuthClientID AS VARBINARY(MAX)))) as AuthClientID," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(AuthKey AS VARBINARY(MAX)))) as AuthKey," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(ReqEncKey AS VARBINARY(MAX)))) as ReqEncKey," + "CONVERT(VARCHAR(max), DecryptByPassPhrase('" + encryptedkey + "', cast(HeaderEncKey AS VARBINARY(MAX)))) as HeaderEncKey" + " FROM Credentials where type=@type";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@type", Type);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            // If the query fails, the DataSet has no tables and this line throws, as in
            // getgstblivseries.
            return ds.Tables[0];
        }

        /// <summary>
        /// Makes a value safe to place inside a single-quoted T-SQL literal by doubling each
        /// apostrophe, so O'Neil becomes O''Neil and the literal does not end early.
        /// Convert.ToString turns null into an empty string, so a null field is sent as '' and not
        /// as SQL NULL.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return (Convert.ToString(value) ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Writes one Fino transaction row. Operation "INSERT" builds an INSERT of all 25 columns,
        /// and "UPDATE" rewrites the OTP, result and amount columns of the row matching
        /// ClientUniqueID. Text fields are encrypted in SQL with the shared passphrase. Numeric,
        /// date and key fields go through parameters. Any database error is rethrown to the caller.
        /// </summary>
        public void Create_UpdateTxnID(string Operation, Savefinoresp fresp)
        {
            string EncryptedKey = "YOUR_SQL_PASSPHRASE";
            string Qry = "";
            string Dbname = "";
            Dbname = ConfigurationManager.ConnectionStrings["Fino"].ConnectionString;
            // The comparison is exact and case-sensitive, so "insert" or "Insert" matches neither
            // branch and Qry stays empty.
            if (Operation == "INSERT")
            {
                // The column list and the VALUES list must keep the same order, because SQL pairs
                // them by position. There are 25 columns: 16 are encrypted inline and 9 are
                // parameters (@ClientUniqueID, @Amount, @Createdon, @UserID, @ActCode,
                // @RequestedAmount, @Charges, @TotalAmount, @TransDate).
                Qry = "INSERT INTO Transactions(ClientUniqueID,CustomerMobileNo,CustomerName,BeneIFSCCode,BeneAccountNo,BeneName,Amount,OtpRefrenceId,OtpPin,MerchantMobileNo,Remarks,Createdon,UserID,TransType,ActCode,Txnid,RequestedAmount,Charges,TotalAmount,Benefnamepost,Rfu1,Rfu2,Rfu3,TransDate,TransMode) ";
                // Each encrypted value is placed in the SQL text as an escaped quoted literal
                // inside EncryptByPassPhrase. Because EscapeSqlLiteral turns null into an empty
                // string, a null field is stored as the encryption of '' rather than as NULL.
                Qry = Qry + "VALUES(@ClientUniqueID,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.CustomerMobileNo) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.CustomerName) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.BeneIFSCCode) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.BeneAccountNo) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.BeneName) + "'),@Amount,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.OtpRefrenceId) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.OtpPin) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.MerchantMobileNo) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Remarks) + "'),@Createdon,@UserID,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.TransType) + "'),@ActCode,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Txnid) + "'),@RequestedAmount,@Charges,@TotalAmount,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Benefnamepost) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu1) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu2) + "'),EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu3) + "'),@TransDate,EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.TransMode) + "'))";
                                
            }
            else if (Operation == "UPDATE")
            {
                // The customer, beneficiary, merchant, remarks and TransType columns are not in
                // the SET list, so they keep their inserted values. If no row has this
                // ClientUniqueID, the statement changes zero rows and raises no error.
                Qry = "Update Transactions set OtpRefrenceId=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.OtpRefrenceId) + "'),OtpPin=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.OtpPin) + "'),ActCode=@ActCode,Txnid=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Txnid) + "'),RequestedAmount=@RequestedAmount,Charges=@Charges,TotalAmount=@TotalAmount,Benefnamepost=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Benefnamepost) + "'),Rfu1=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu1) + "'),Rfu2=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu2) + "'),Rfu3=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.Rfu3) + "'),TransDate=@TransDate,TransMode=EncryptByPassPhrase('" + EncryptedKey + "','" + EscapeSqlLiteral(fresp.TransMode) + "') where ClientUniqueID=@ClientUniqueID";
            }
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    // When Operation matched neither branch, Qry is empty and ExecuteNonQuery
                    // throws InvalidOperationException because CommandText is not set; the catch
                    // below rethrows it.
                    using (SqlCommand command = new SqlCommand(Qry))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        // Both statements share this parameter list. The server reads only the @
                        // names that appear in whichever statement was built.
                        command.Parameters.AddWithValue("@ClientUniqueID", fresp.ClientUniqueID);
                        command.Parameters.AddWithValue("@CustomerMobileNo", fresp.CustomerMobileNo);
                        command.Parameters.AddWithValue("@CustomerName", fresp.CustomerName);
                        command.Parameters.AddWithValue("@BeneIFSCCode", fresp.BeneIFSCCode);
                        command.Parameters.AddWithValue("@BeneAccountNo", fresp.BeneAccountNo);
                        command.Parameters.AddWithValue("@BeneName", fresp.BeneName);
                        command.Parameters.AddWithValue("@Amount", fresp.Amount);
                        command.Parameters.AddWithValue("@OtpRefrenceId", fresp.OtpRefrenceId);
                        command.Parameters.AddWithValue("@OtpPin", fresp.OtpPin);
                        command.Parameters.AddWithValue("@MerchantMobileNo", fresp.MerchantMobileNo);
                        command.Parameters.AddWithValue("@Remarks", fresp.Remarks);
                        command.Parameters.AddWithValue("@Createdon", fresp.Createdon);
                        command.Parameters.AddWithValue("@UserID", fresp.UserID);
                        command.Parameters.AddWithValue("@TransType", fresp.TransType);
                        command.Parameters.AddWithValue("@ActCode", fresp.ActCode);
                        command.Parameters.AddWithValue("@Txnid", fresp.Txnid);
                        command.Parameters.AddWithValue("@RequestedAmount", fresp.RequestedAmount);
                        command.Parameters.AddWithValue("@Charges", fresp.Charges);
                        command.Parameters.AddWithValue("@TotalAmount", fresp.TotalAmount);
                        command.Parameters.AddWithValue("@Benefnamepost", fresp.Benefnamepost);
                        command.Parameters.AddWithValue("@Rfu1", fresp.Rfu1);
                        command.Parameters.AddWithValue("@Rfu2", fresp.Rfu2);
                        command.Parameters.AddWithValue("@Rfu3", fresp.Rfu3);
                        command.Parameters.AddWithValue("@TransDate", fresp.TransDate);
                        command.Parameters.AddWithValue("@TransMode", fresp.TransMode);
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    // A bare throw keeps the original stack trace, so the caller sees the
                    // SqlException or InvalidOperationException exactly as it was raised.
                    throw;
                }
                con.Close();
            }
        }

        #region****************CHAT APP********************
        /// <summary>
        /// Runs GetChatPageData for a product and page name and returns every result set as a
        /// separate table in the DataSet. On any error the exception is swallowed and an empty
        /// DataSet with no tables is returned, so callers must check Tables.Count before indexing.
        /// </summary>
        public DataSet GetChatPageData(string Product, string Pagename)
        {
            DataSet dsprod = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString; 
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetChatPageData"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Product", Product);
                        command.Parameters.AddWithValue("@PageName", Pagename);
                        // A CommandTimeout of 0 means the command waits with no time limit.
                        command.CommandTimeout = 0;
                        using (var da = new SqlDataAdapter(command))
                        {
                            da.Fill(dsprod);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dsprod;
        } 

        /// <summary>
        /// Registers or verifies a user through the SignUp procedure on the InsuranceCon database.
        /// It splits Fullname into first and last name and passes the OTP, the current local time
        /// and the IsVerify flag. Any error, including a null Fullname, is swallowed and an empty
        /// DataSet is returned.
        /// </summary>
        public DataSet SignUp(SignUpReq req, string OTP, bool IsVerify)
        {
            DataSet dsprod = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    string Firstname = "";
                    string LastName = "";
                    // The name is split at single spaces. The first piece becomes Firstname and
                    // the rest are rejoined as LastName. For example, "a b c" gives Firstname "a"
                    // and LastName "b c", and "a  b" splits into "a", "" and "b", giving LastName
                    // "b" after trimming. A leading space makes Firstname empty.
                    if (req.Fullname.Contains(" "))
                    {
                        String[] Str = req.Fullname.Split(' ');
                       Firstname = Str[0].ToString();
                        for (int i = 1; i < Str.Length; i++)
                        {
                            LastName = LastName + Str[i].ToString() + " ";
                        }
                        // Trim removes the trailing space added after the last piece and any space
                        // left by empty pieces at either end.
                        LastName = LastName.Trim().TrimEnd();
                    }
                    else
                    {
                        // With no space in the name, the whole name is the first name and LastName
                        // stays as an empty string rather than null.
                        Firstname = req.Fullname;
                    }
                    using (SqlCommand command = new SqlCommand("SignUp"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Firstname", Firstname);
                        command.Parameters.AddWithValue("@LastName", LastName);
                        command.Parameters.AddWithValue("@EmailID", req.EmailID);
                        command.Parameters.AddWithValue("@Phone", req.PhoneNumber);
                        command.Parameters.AddWithValue("@Pass", req.Pass);
                        command.Parameters.AddWithValue("@OTP", OTP);
                        // OTPTime is local time as text, the moment this OTP was issued.
                        command.Parameters.AddWithValue("@OTPTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        command.Parameters.AddWithValue("@IsVerify", IsVerify);
                        command.CommandTimeout = 0;
                        using (var da = new SqlDataAdapter(command))
                        {
                            da.Fill(dsprod);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dsprod;
        }
        /// <summary>
        /// Returns all result sets of GetEnquiryData on the Forex database for one enquiry number.
        /// Unlike the methods that return Tables[0], a failure here yields an empty DataSet instead
        /// of an exception.
        /// </summary>
        public DataSet GetForexSaleEntry(string Enquiryno)
        {
            string ForexDbname = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(ForexDbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetEnquiryData", con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }

        public DataSet GetReportcolsforsearch(string Moduleid, string Userid)
        {
            string CommonDB = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CommonDB))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetReportcolsforsearch", con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@ModuleID", Moduleid);
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }
        /// <summary>
        /// Inserts a forex bill master record through InsertForexMasterbillEntry. Before the call
        /// it shortens several text fields on savereq in place, so the caller's object keeps the
        /// shortened values afterwards. Database errors are rethrown.
        /// </summary>
        public void InsertForexMasterbillEntry(Forexmastbillsavereq savereq)
        {
            string CommonDB = "";
            string Qry = "InsertForexMasterbillEntry";
            CommonDB = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CommonDB))
            {
                // These length checks run before the try and read .Length directly, so a null
                // FM_PUR_VIS, FM_PHONE, FM_ADDRESS, FM_CITY, FM_STATE, FM_PROC_TO or FM_I_PLACE
                // throws NullReferenceException before the database is reached.
                if (savereq.FM_PUR_VIS.Length > 10)
                    savereq.FM_PUR_VIS = savereq.FM_PUR_VIS.Substring(0, 9);
                // Spaces are removed before the length test, so only non-space characters count.
                // For example, "12 34" becomes "1234" with a length of 4.
                savereq.FM_PHONE = savereq.FM_PHONE.Replace(" ", "");
                if (savereq.FM_PHONE.Length > 10)
                    savereq.FM_PHONE = savereq.FM_PHONE.Substring(0, 9);
                if (savereq.FM_ADDRESS.Length > 50)
                    savereq.FM_ADDRESS = savereq.FM_ADDRESS.Substring(0, 49);
                if (savereq.FM_CITY.Length > 20)
                    savereq.FM_CITY = savereq.FM_CITY.Substring(0, 19);
                if (savereq.FM_STATE.Length > 10)
                    savereq.FM_STATE = savereq.FM_STATE.Substring(0, 9);
                if (savereq.FM_PROC_TO.Length > 15)
                    savereq.FM_PROC_TO = savereq.FM_PROC_TO.Substring(0, 14);
                if (savereq.FM_I_PLACE.Length > 10)
                    savereq.FM_I_PLACE = savereq.FM_I_PLACE.Substring(0, 9);
                try
                {
                    using (SqlCommand command = new SqlCommand(Qry))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@FM_SERIAL", savereq.FM_SERIAL);
                        command.Parameters.AddWithValue("@FM_DATE", savereq.FM_DATE);
                        command.Parameters.AddWithValue("@FM_NAME", savereq.FM_NAME);
                        command.Parameters.AddWithValue("@FM_PASSPOR", savereq.FM_PASSPOR);
                        command.Parameters.AddWithValue("@FM_NATION", savereq.FM_NATION);
                        command.Parameters.AddWithValue("@FM_PUR_SOL", savereq.FM_PUR_SOL);
                        command.Parameters.AddWithValue("@FM_PU_SL_T", savereq.FM_PU_SL_T);
                        command.Parameters.AddWithValue("@FM_PUR_VIS", savereq.FM_PUR_VIS);
                        command.Parameters.AddWithValue("@FM_MEM_DTE", savereq.FM_MEM_DTE);
                        command.Parameters.AddWithValue("@FM_REMARKS", savereq.FM_REMARKS);
                        command.Parameters.AddWithValue("@FM_I_PLACE", savereq.FM_I_PLACE);
                        command.Parameters.AddWithValue("@FM_DTE_ISU", savereq.FM_DTE_ISU);
                        command.Parameters.AddWithValue("@FM_TKT_NO", savereq.FM_TKT_NO);
                        command.Parameters.AddWithValue("@FM_ADDRESS", savereq.FM_ADDRESS);
                        command.Parameters.AddWithValue("@FM_STREET", savereq.FM_STREET);
                        command.Parameters.AddWithValue("@FM_CITY", savereq.FM_CITY);
                        command.Parameters.AddWithValue("@FM_STATE", savereq.FM_STATE);
                        command.Parameters.AddWithValue("@FM_BTQ_LER", savereq.FM_BTQ_LER);
                        command.Parameters.AddWithValue("@FM_PHONE", savereq.FM_PHONE);
                        command.Parameters.AddWithValue("@FM_AIRLINE", savereq.FM_AIRLINE);
                        command.Parameters.AddWithValue("@FM_TRVL_DT", savereq.FM_TRVL_DT);
                        command.Parameters.AddWithValue("@FM_CSH_BNK", savereq.FM_CSH_BNK);
                        command.Parameters.AddWithValue("@FM_CB_CODE", savereq.FM_CB_CODE);
                        command.Parameters.AddWithValue("@FM_VOC_TYP", savereq.FM_VOC_TYP);
                        command.Parameters.AddWithValue("@FM_CUR_PVG", savereq.FM_CUR_PVG);
                        command.Parameters.AddWithValue("@FM_CUR_COD", savereq.FM_CUR_COD);
                        command.Parameters.AddWithValue("@FM_TITLE", savereq.FM_TITLE);
                        command.Parameters.AddWithValue("@FM_SUR_NME", savereq.FM_SUR_NME);
                        command.Parameters.AddWithValue("@FM_OREF_NO", savereq.FM_OREF_NO);
                        command.Parameters.AddWithValue("@FM_FILE_NO", savereq.FM_FILE_NO);
                        command.Parameters.AddWithValue("@FM_PROC_TO", savereq.FM_PROC_TO);
                        command.Parameters.AddWithValue("@FM_NO_DAYS", savereq.FM_NO_DAYS);
                        // FM_STAX_AMT is the last of 33 parameters; each name must match a
                        // parameter declared by the procedure.
                        command.Parameters.AddWithValue("@FM_STAX_AMT", savereq.FM_STAX_AMT);
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    throw;
                }
                con.Close();
            }
        }
        /// <summary>
        /// Inserts one forex bill line through InsertForextransbillEntry. Unlike the master insert,
        /// it does no trimming and no null checks, and database errors are rethrown.
        /// </summary>
        public void InsertForextransbillEntry(Forextranssavereq savereq)
        {
            string CommonDB = "";
            string Qry = "InsertForextransbillEntry";
            CommonDB = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CommonDB))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Qry))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@FT_TYPE", savereq.FT_TYPE);
                        command.Parameters.AddWithValue("@FT_SERIAL", savereq.FT_SERIAL);
                        command.Parameters.AddWithValue("@FT_DATE", savereq.FT_DATE);
                        command.Parameters.AddWithValue("@FT_CURENCY", savereq.FT_CURENCY);
                        command.Parameters.AddWithValue("@FT_AMOUNT", savereq.FT_AMOUNT);
                        command.Parameters.AddWithValue("@FT_RATE", savereq.FT_RATE);
                        command.Parameters.AddWithValue("@FT_RS_EQUL", savereq.FT_RS_EQUL);
                        command.Parameters.AddWithValue("@FT_PUR_SOL", savereq.FT_PUR_SOL);
                        command.Parameters.AddWithValue("@FT_PU_SL_T", savereq.FT_PU_SL_T);
                        command.Parameters.AddWithValue("@FT_CARD_REFNO", savereq.FT_CARD_REFNO);
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    throw;
                }
                con.Close();
            }
        }
        #endregion

        /// <summary>
        /// Calls UpdatePrepaidCardStatus on the CommonDB_For_UI database with the card number,
        /// currency, amount as text and the current local time. It returns the procedure's result
        /// sets, or an empty DataSet if the call fails.
        /// </summary>
        public DataSet UpdatePrepaidCardStatus(string cardno, string currencytype, string Amount)
        {
            string ForexDbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(ForexDbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("UpdatePrepaidCardStatus", con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@cardno", cardno);
                        command.Parameters.AddWithValue("@currencytype", currencytype);
                        command.Parameters.AddWithValue("@Amount", Amount);
                        command.Parameters.AddWithValue("@RequestDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }

        public DataTable GetFLM8Data(string PeriodFrm, string PeriodTo, string Query)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@Periodfrm", PeriodFrm);
                        command.Parameters.AddWithValue("@Periodto", PeriodTo);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Reads CS_TERITOR for one party code from the PARTY table of the database named by
        /// Dbname, using a three-part name over the CommonDB_For_UI connection.
        /// </summary>
        public DataTable GETPARTYSTATUS(string partycode, string Dbname)
        {
            string Databasename = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            // The database name is wrapped in brackets and each ] is doubled, so "A]B" becomes
            // [A]]B] and stays one identifier. A null Dbname gives [], which the server rejects;
            // the catch then leaves no table and Tables[0] throws.
            string Query = "select CS_TERITOR from [" + (Dbname ?? "").Replace("]", "]]") + "].dbo.PARTY where CODE=@Code";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Databasename))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@Code", partycode);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Reads VN_GRP_CD for one vendor code from the VENDOR table of the database named by
        /// Dbname. It quotes the name and behaves on failure the same way as GETPARTYSTATUS.
        /// </summary>
        public DataTable GETVENDORSTATUS(string Vendorcode, string Dbname)
        {
            string Databasename = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string Query = "select VN_GRP_CD from [" + (Dbname ?? "").Replace("]", "]]") + "].dbo.VENDOR where VN_VEN_COD=@Code";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Databasename))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@Code", Vendorcode);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];

        }

        /// <summary>
        /// Marks an enquiry's documents as approved on the Forex database. It always sends the
        /// status "APPROVED" with the approver and the current local time, and returns the first
        /// result set. A failure makes Tables[0] throw.
        /// </summary>
        public DataTable UpdateForexDocStatus(string Enquiryno, string Approveby)
        {
            string ForexDbname = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            string Query = "UpdateForexDocStatus";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(ForexDbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        command.Parameters.AddWithValue("@Approveby", Approveby);
                        command.Parameters.AddWithValue("@ApproveDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        command.Parameters.AddWithValue("@DocStatus", "APPROVED");
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns the forex queue report for a module and button from GetForexQueueReport on the
        /// Forex database, despite the local variable being named CommonDB. An error gives an empty
        /// DataSet.
        /// </summary>
        public DataSet GetForexQueueReport(string Moduleid, string buttonID)
        {
            string CommonDB = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            string Qry = "GetForexQueueReport";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CommonDB))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Qry, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Moduleid", Moduleid);
                        command.Parameters.AddWithValue("@buttonID", buttonID);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }

        public DataTable GetBillwiseoutstanding(string dbname, string subled, string payid)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string Query = "GetBillwiseOutstanding";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(Query, con))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@DBName", dbname);
                        command.Parameters.AddWithValue("@Subled", subled);
                        command.Parameters.AddWithValue("@PAYID", payid);
                        SqlDataAdapter da = new SqlDataAdapter(command);
                        da.Fill(ds);
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];
        }
    }
}
