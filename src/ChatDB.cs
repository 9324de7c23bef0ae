using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace AdminPanelAPI
{
    public class ChatDB
    {
        public void UpdateDeviceToken(string Userid, string DeviceToken)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("UpdateDeviceToken"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@DeviceToken", DeviceToken);
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
        }

        public void SyncAppUser(string Userid, string Mobile, string Name)
        {
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("SyncAppUser"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@Mobile", Mobile);
                        command.Parameters.AddWithValue("@Name", Name);
                        con.Open();
                        command.ExecuteNonQuery();
                        con.Close();
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
        }

        public DataSet GetAPPUsers(string Userid)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetAPPUsers"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet GetChatHistory(string Userid, string RecID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetChatHistory"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@RecID", RecID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                con.Close();
            }
            return ds;
        }

        public DataSet GetChatdata(string Userid, string RecID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetChatdata"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@RecID", RecID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet GetGroupData(string GroupID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetGroupData"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@GroupID", GroupID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                con.Close();
            }
            return ds;
        }

        public DataSet GetMemberData(string ProfID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("GetMemberData"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@ProfID", ProfID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataTable getmembers(string Recid, string Senderid)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("getmembers"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Recid", Recid);
                        command.Parameters.AddWithValue("@Senderid", Senderid);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds.Tables[0];
        }

        public DataSet SaveChatMessage(string ChatID, string SenderID, string RecID, string MessageType, string Caption, string TextMessage, string FileBasestring, bool IsGroup, string GroupID = "")
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("SaveChatMessage"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@ChatID", ChatID);
                        command.Parameters.AddWithValue("@SenderID", SenderID);
                        command.Parameters.AddWithValue("@RecID", RecID);
                        command.Parameters.AddWithValue("@MessageType", MessageType);
                        command.Parameters.AddWithValue("@Caption", Caption);
                        command.Parameters.AddWithValue("@TextMessage", TextMessage);
                        command.Parameters.AddWithValue("@FileBasestring", Convert.FromBase64String(FileBasestring));
                        command.Parameters.AddWithValue("@IsGroup", IsGroup);
                        command.Parameters.AddWithValue("@GroupID", GroupID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet ManageGroups(string GroupID, string GroupName, string Userid, string Groupimage, string GroupDescription, string ReqType)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("ManageGroups"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@GroupID", GroupID);
                        command.Parameters.AddWithValue("@GroupName", GroupName);
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@Groupimage", Groupimage);
                        command.Parameters.AddWithValue("@GroupDescription", GroupDescription);
                        command.Parameters.AddWithValue("@ReqType", ReqType);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                con.Close();
            }
            return ds;
        }

        public DataSet ManageGroupsMembers(string GroupID, string MemberID, bool IsAdmin, bool IsRemove, bool IsAdd, string Userid)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("ManageGroupsMembers"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@GroupID", GroupID);
                        command.Parameters.AddWithValue("@MemberID", MemberID);
                        command.Parameters.AddWithValue("@IsAdmin", IsAdmin);
                        command.Parameters.AddWithValue("@IsRemove", IsRemove);
                        command.Parameters.AddWithValue("@IsAdd", IsAdd);
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet DeleteChatList(string Userid, string ChatListID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("DeleteChatList"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@ChatListID", ChatListID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet DeleteChats(string Userid, string ChatID)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("DeleteChats"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@ChatID", ChatID);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet StarredChats(string Userid, string ChatID, bool IsStarred)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("StarredChats"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@ChatID", ChatID);
                        command.Parameters.AddWithValue("@IsStarred", IsStarred);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet Block_unblock(string MemberID, string Userid, bool IsBlock)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("Block_unblock"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@MemberID", MemberID);
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@IsBlock", IsBlock);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }

        public DataSet reportbug(string Name, string Userid, string EmailID, string Remarks)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand("reportbug"))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("@Name", Name);
                        command.Parameters.AddWithValue("@Userid", Userid);
                        command.Parameters.AddWithValue("@EmailID", EmailID);
                        command.Parameters.AddWithValue("@Remarks", Remarks);
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return ds;
        }
    }
}
