// Stand-in for Microsoft SQL Server over MariaDB: one client connection. Answers PRELOGIN and LOGIN7,
// then runs each SQL batch and RPC on its own MariaDB connection and sends the results back as TDS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class TdsSession
    {
        private const string ServerName = "SQLSTANDIN";
        private const ushort CurCmdSelect = 0xC1, CurCmdOther = 0x00;

        private readonly TcpClient client;
        private readonly string mysqlConnectionString;
        private readonly ushort spid;
        private TdsMessageReader reader;
        private TdsResponse response;
        private MySqlConnection db;
        private string loginDatabase = "";
        private string currentDatabase = "";

        public TdsSession(TcpClient client, string mysqlConnectionString, ushort spid)
        {
            this.client = client;
            this.mysqlConnectionString = mysqlConnectionString;
            this.spid = spid;
        }

        public void Run()
        {
            try
            {
                NetworkStream stream = client.GetStream();
                reader = new TdsMessageReader(stream);
                response = new TdsResponse(stream, spid);
                if (Handshake()) Serve();
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine($"spid {spid}: {e}"); }
            finally
            {
                db?.Dispose();
                client.Dispose();
            }
        }

        private bool Handshake()
        {
            TdsMessage message = reader.Read();
            if (message != null && message.Type == PacketType.PreLogin)
            {
                SendPreLogin();
                message = reader.Read();
            }
            return message != null && message.Type == PacketType.Login7 && Login(message.Payload);
        }

        // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS = off.
        private void SendPreLogin()
        {
            // ENCRYPTION is fixed at NOT_SUP and VERSION at one fixed value, whereas SQL Server
            // offers TLS and reports its own build.
            byte[][] options =
            {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                BitConverter.GetBytes((int)spid),
                new byte[] { 0x00 },
            };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                response.Byte((byte)i);
                response.Byte((byte)(offset >> 8));
                response.Byte((byte)offset);
                response.Byte(0);
                response.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            response.Byte(0xFF);
            foreach (byte[] option in options) response.Bytes(option);
            response.EndMessage();
        }

        /// <summary>
        /// No password is read or checked, so any user name is accepted once MariaDB opens, unlike
        /// SQL Server, which authenticates the login.
        /// </summary>
        private bool Login(byte[] login)
        {
            string user = "";
            int packetSize;
            byte[] tdsVersion;
            try
            {
                if (login.Length < 94) throw new InvalidDataException("short LOGIN7");
                tdsVersion = new[] { login[7], login[6], login[5], login[4] };
                packetSize = BitConverter.ToInt32(login, 8);
                user = LoginField(login, 40);
                loginDatabase = LoginField(login, 68);
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException)
            {
                LoginFailed(null, user);
                return false;
            }

            try
            {
                db = new MySqlConnection(mysqlConnectionString);
                db.Open();
            }
            catch (Exception e)
            {
                LoginFailed(null, user, " " + e.Message);
                return false;
            }
            if (loginDatabase != "")
            {
                try { db.ChangeDatabase(loginDatabase); }
                catch (MySqlException)
                {
                    LoginFailed($"Cannot open database \"{loginDatabase}\" requested by the login. The login failed.", user);
                    return false;
                }
            }
            currentDatabase = loginDatabase;

            if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
            response.EnvChange(1, loginDatabase, "");
            response.EnvChangeCollation(ResultSetWriter.Collation);
            response.EnvChange(2, "us_english", "");
            // The client's own TDS version is echoed back, whereas SQL Server answers with the
            // version it will speak, which may be lower.
            response.LoginAck("Microsoft SQL Server", tdsVersion, new byte[] { 15, 0, 0x07, 0xD0 });
            response.EnvChange(4, packetSize.ToString(), response.PacketSize.ToString());
            response.Done(Token.Done, DoneStatus.Final, 0, 0);
            response.EndMessage();
            response.PacketSize = packetSize;
            return true;
        }

        // Offset and length (in characters) at position, then the UCS-2 text.
        private static string LoginField(byte[] login, int position)
        {
            int offset = BitConverter.ToUInt16(login, position), length = BitConverter.ToUInt16(login, position + 2);
            if (offset + length * 2 > login.Length) throw new InvalidDataException("LOGIN7 field out of range");
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private void LoginFailed(string databaseMessage, string user, string detail = "")
        {
            if (databaseMessage != null) response.Error(4060, 1, 11, databaseMessage, ServerName, "", 1);
            response.Error(18456, 1, 14, $"Login failed for user '{user}'.{detail}", ServerName, "", 1);
            response.Done(Token.Done, DoneStatus.Error, 0, 0);
            response.EndMessage();
        }

        private void Serve()
        {
            TdsMessage message;
            while ((message = reader.Read()) != null)
            {
                bool request = message.Type == PacketType.SqlBatch || message.Type == PacketType.Rpc;
                if (request && message.ResetConnection) ResetConnection();
                switch (message.Type)
                {
                    case PacketType.SqlBatch:
                        RunBatch(message.Payload);
                        break;
                    case PacketType.Rpc:
                        RunRpc(message.Payload);
                        break;
                    case PacketType.Attention:
                        response.Done(Token.Done, DoneStatus.Attention, 0, 0);
                        break;
                    // Transaction manager requests get a bare DONE and begin, commit or roll back
                    // nothing, whereas SQL Server carries them out and reports the transaction
                    // with ENVCHANGE.
                    case PacketType.TransactionManager:
                        response.Done(Token.Done, DoneStatus.Final, 0, 0);
                        break;
                    default:
                        SendError(50000, $"TDS message type {message.Type} is not supported by the SQL Server stand-in", "");
                        response.Done(Token.Done, DoneStatus.Error, 0, 0);
                        break;
                }
                response.EndMessage();
            }
        }

        // A pooled connection taken again: back to the login database.
        private void ResetConnection()
        {
            if (loginDatabase == "") return;
            try
            {
                db.ChangeDatabase(loginDatabase);
                currentDatabase = loginDatabase;
            }
            catch (MySqlException e) { Console.Error.WriteLine($"spid {spid}: reset: {e.Message}"); }
        }

        private void RunBatch(byte[] payload)
        {
            int start = RpcRequest.SkipAllHeaders(payload);
            string sql = SqlRewriter.Rewrite(Encoding.Unicode.GetString(payload, start, payload.Length - start), out bool changesDatabase);
            using var command = new MySqlCommand(sql, db);
            long affected = Execute(command, Token.Done, "", changesDatabase);
            // Statements without results share this one DONE and their combined row count, where
            // SQL Server sends a DONE per statement.
            if (affected == Failed) response.Done(Token.Done, DoneStatus.Error, 0, 0);
            else if (affected >= 0) response.Done(Token.Done, DoneStatus.Count, CurCmdOther, affected);
            else response.Done(Token.Done, DoneStatus.Final, 0, 0);
        }

        private void RunRpc(byte[] payload)
        {
            List<RpcCall> calls;
            try { calls = RpcRequest.Parse(payload); }
            catch (Exception e) when (e is NotSupportedException || e is InvalidDataException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                SendError(50000, "Bad RPC request: " + e.Message, "");
                response.Done(Token.DoneProc, DoneStatus.Error, 0, 0);
                return;
            }
            for (int i = 0; i < calls.Count; i++)
            {
                ushort more = i < calls.Count - 1 ? DoneStatus.More : (ushort)0;
                if (RunCall(calls[i])) response.Done(Token.DoneProc, more, 0, 0);
                else response.Done(Token.DoneProc, (ushort)(more | DoneStatus.Error), 0, 0);
            }
        }

        // Writes the call's results and RETURNSTATUS; the caller writes DONEPROC. False on error.
        private bool RunCall(RpcCall call)
        {
            MySqlCommand command;
            bool changesDatabase = false;
            if (string.Equals(call.ProcedureName, "sp_executesql", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(call.ProcedureName, "sys.sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (call.Parameters.Count == 0 || !(call.Parameters[0].Value is string statement))
                {
                    SendError(50000, "sp_executesql needs the statement as its first parameter", call.ProcedureName);
                    return false;
                }
                command = new MySqlCommand(SqlRewriter.Rewrite(statement, out changesDatabase), db);
                for (int i = 2; i < call.Parameters.Count; i++)
                {
                    string name = call.Parameters[i].Name.StartsWith('@') ? call.Parameters[i].Name : "@" + call.Parameters[i].Name;
                    command.Parameters.AddWithValue(name, call.Parameters[i].Value);
                }
            }
            else if (call.ProcId != 0)
            {
                SendError(50000, $"RPC {call.ProcedureName} is not supported by the SQL Server stand-in", "");
                return false;
            }
            else
            {
                var (database, procedure) = ProcedureCatalog.SplitName(call.ProcedureName, currentDatabase);
                ProcedureInfo info;
                try { info = ProcedureCatalog.Find(db, database, procedure); }
                catch (MySqlException e)
                {
                    SendError(e.Number != 0 ? e.Number : 50000, e.Message, call.ProcedureName);
                    return false;
                }
                if (info == null)
                {
                    SendError(2812, $"Could not find stored procedure '{call.ProcedureName}'.", "");
                    return false;
                }
                command = ProcedureCatalog.BuildCall(info, call.Parameters, db);
            }

            using (command)
            {
                long affected = Execute(command, Token.DoneInProc, call.ProcedureName, changesDatabase);
                if (affected == Failed) return false;
                if (affected >= 0) response.Done(Token.DoneInProc, (ushort)(DoneStatus.More | DoneStatus.Count), CurCmdOther, affected);
                // The return status is always 0, unlike SQL Server, which sends the procedure's
                // RETURN value.
                response.ReturnStatus(0);
                return true;
            }
        }

        private const long Failed = long.MinValue;

        // Runs the command and writes each result set followed by doneToken. Returns the rows affected by
        // statements without results (-1 when none), or Failed after writing an ERROR token.
        private long Execute(MySqlCommand command, byte doneToken, string procedureName, bool changesDatabase)
        {
            long affected = Failed;
            try
            {
                using MySqlDataReader results = command.ExecuteReader();
                do
                {
                    if (results.FieldCount == 0) continue;
                    long rows = ResultSetWriter.Write(results, response);
                    response.Done(doneToken, (ushort)(DoneStatus.More | DoneStatus.Count), CurCmdSelect, rows);
                } while (results.NextResult());
                affected = results.RecordsAffected;
            }
            catch (MySqlException e)
            {
                SendError(e.Number != 0 ? e.Number : 50000, e.Message, procedureName);
            }
            catch (Exception e) when (!(e is IOException || e is SocketException))
            {
                SendError(50000, e.Message, procedureName);
            }
            if (changesDatabase) NoteDatabaseChange();
            return affected;
        }

        // After a USE: tell the client the new database, as SQL Server does.
        private void NoteDatabaseChange()
        {
            using var command = new MySqlCommand("SELECT DATABASE()", db);
            string database;
            try { database = command.ExecuteScalar() as string ?? ""; }
            catch (MySqlException) { return; }
            if (string.Equals(database, loginDatabase, StringComparison.OrdinalIgnoreCase)) database = loginDatabase;
            if (string.Equals(database, currentDatabase, StringComparison.OrdinalIgnoreCase)) return;
            response.EnvChange(1, database, currentDatabase);
            currentDatabase = database;
        }

        private void SendError(int number, string message, string procedureName)
        {
            // State and line are fixed at 1 and severity at 16, where SQL Server reports each
            // error's own values.
            response.Error(number, 1, 16, message, ServerName, procedureName, 1);
        }
    }
}
