/*
 * Every public method goes through Run, which builds a fresh DataSet and its own connection for
 * each call. Arguments become named parameters, and their SQL types are inferred from the .NET
 * values. SaveChatMessage is the one method that changes its input first: it decodes a base64 file
 * into bytes. getmembers hands back only the first result set. The two void methods drop the
 * result.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace AdminPanelAPI
{
    // The chat app's data layer: each method runs the stored procedure of its own name on InsuranceCon
    // and answers its result sets (empty when the call fails).
    public class ChatDB
    {
        /// <summary>
        /// The connection is never opened here: Fill opens a closed connection itself and closes it
        /// again. The using block then disposes it.
        /// </summary>
        private static DataSet Run(string procedure, params (string Name, object Value)[] args)
        {
            DataSet ds = new DataSet();
            string Dbname = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dbname))
            {
                try
                {
                    using (SqlCommand command = new SqlCommand(procedure))
                    {
                        command.Connection = con;
                        command.CommandType = CommandType.StoredProcedure;
                        // Each (Name, Value) tuple becomes one parameter, in the order given.
                        // AddWithValue sends a bool as bit and a byte[] as varbinary. A null value
                        // goes with no value at all, which SQL Server reports as not supplied
                        // unless the procedure gives that parameter a default; the caught
                        // exception then leaves the DataSet empty.
                        foreach (var (name, value) in args)
                            command.Parameters.AddWithValue(name, value);
                        // A CommandTimeout of 0 lets the procedure run with no time limit.
                        command.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            // Fill adds one DataTable per result set, named Table, Table1 and so
                            // on. A procedure that returns no result set leaves the DataSet with
                            // no tables.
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

        public void UpdateDeviceToken(string Userid, string DeviceToken) =>
            Run("UpdateDeviceToken", ("@Userid", Userid), ("@DeviceToken", DeviceToken));

        public void SyncAppUser(string Userid, string Mobile, string Name) =>
            Run("SyncAppUser", ("@Userid", Userid), ("@Mobile", Mobile), ("@Name", Name));

        public DataSet GetAPPUsers(string Userid) => Run("GetAPPUsers", ("@Userid", Userid));

        public DataSet GetChatHistory(string Userid, string RecID) => Run("GetChatHistory", ("@Userid", Userid), ("@RecID", RecID));

        public DataSet GetChatdata(string Userid, string RecID) => Run("GetChatdata", ("@Userid", Userid), ("@RecID", RecID));

        public DataSet GetGroupData(string GroupID) => Run("GetGroupData", ("@GroupID", GroupID));

        public DataSet GetMemberData(string ProfID) => Run("GetMemberData", ("@ProfID", ProfID));

        /// <summary>
        /// Expects the procedure to return at least one result set. With none, including when Run
        /// caught a failure, indexing Tables[0] throws instead of returning an empty table.
        /// </summary>
        public DataTable getmembers(string Recid, string Senderid) => Run("getmembers", ("@Recid", Recid), ("@Senderid", Senderid)).Tables[0];

        /// <summary>
        /// The procedure receives the file as raw bytes, not as the base64 text. A FileBasestring
        /// that is null or not valid base64 returns an empty DataSet, and the database is never
        /// called.
        /// </summary>
        public DataSet SaveChatMessage(string ChatID, string SenderID, string RecID, string MessageType, string Caption, string TextMessage, string FileBasestring, bool IsGroup, string GroupID = "")
        {
            byte[] file;
            try
            {
                file = Convert.FromBase64String(FileBasestring);
            }
            catch (Exception)
            {
                return new DataSet();
            }
            return Run("SaveChatMessage", ("@ChatID", ChatID), ("@SenderID", SenderID), ("@RecID", RecID), ("@MessageType", MessageType),
                ("@Caption", Caption), ("@TextMessage", TextMessage), ("@FileBasestring", file), ("@IsGroup", IsGroup), ("@GroupID", GroupID));
        }

        public DataSet ManageGroups(string GroupID, string GroupName, string Userid, string Groupimage, string GroupDescription, string ReqType) =>
            Run("ManageGroups", ("@GroupID", GroupID), ("@GroupName", GroupName), ("@Userid", Userid), ("@Groupimage", Groupimage),
                ("@GroupDescription", GroupDescription), ("@ReqType", ReqType));

        /// <summary>
        /// The three flags each go to the procedure as a bit, exactly as given. Which combinations
        /// mean what is decided inside ManageGroupsMembers.
        /// </summary>
        public DataSet ManageGroupsMembers(string GroupID, string MemberID, bool IsAdmin, bool IsRemove, bool IsAdd, string Userid) =>
            Run("ManageGroupsMembers", ("@GroupID", GroupID), ("@MemberID", MemberID), ("@IsAdmin", IsAdmin), ("@IsRemove", IsRemove),
                ("@IsAdd", IsAdd), ("@Userid", Userid));

        public DataSet DeleteChatList(string Userid, string ChatListID) => Run("DeleteChatList", ("@Userid", Userid), ("@ChatListID", ChatListID));

        public DataSet DeleteChats(string Userid, string ChatID) => Run("DeleteChats", ("@Userid", Userid), ("@ChatID", ChatID));

        public DataSet StarredChats(string Userid, string ChatID, bool IsStarred) =>
            Run("StarredChats", ("@Userid", Userid), ("@ChatID", ChatID), ("@IsStarred", IsStarred));

        public DataSet Block_unblock(string MemberID, string Userid, bool IsBlock) =>
            Run("Block_unblock", ("@MemberID", MemberID), ("@Userid", Userid), ("@IsBlock", IsBlock));

        public DataSet reportbug(string Name, string Userid, string EmailID, string Remarks) =>
            Run("reportbug", ("@Name", Name), ("@Userid", Userid), ("@EmailID", EmailID), ("@Remarks", Remarks));
    }
}
