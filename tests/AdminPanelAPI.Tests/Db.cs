using System;
using MySqlConnector;

namespace AdminPanelAPI.Tests
{
    // Rows a test needs, put straight into the MariaDB that run.sh started behind the SQL Server stand-in.
    public static class Db
    {
        private const string Server = "Server=127.0.0.1;Port=13306;User ID=root;Password=;SslMode=None;";

        public static object Scalar(string database, string sql, params (string Name, object Value)[] args)
        {
            using (var connection = new MySqlConnection(Server + "Database=" + database))
            using (var command = new MySqlCommand(sql, connection))
            {
                foreach (var (name, value) in args)
                    command.Parameters.AddWithValue(name, value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        // A new active staff member with a user id of its own, so that tests don't share sessions.
        public static string NewStaff(string password, string usertype = "ADMINISTRATOR", int maxSessions = 3)
        {
            string userid = "u" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
            Scalar("INSURANCE", "INSERT INTO staff (userid, password, usertype, Firstname, LastName, Mobile, EmailID, MaxSessions, Bgcolor) " +
                "VALUES (@userid, @password, @usertype, 'Asha', 'Rao', '9876543210', @userid, @max, '#f4f4f4')",
                ("@userid", userid), ("@password", password), ("@usertype", usertype), ("@max", maxSessions));
            return userid;
        }
    }
}
