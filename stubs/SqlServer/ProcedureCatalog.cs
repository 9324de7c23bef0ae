// Stand-in for Microsoft SQL Server over MariaDB: finds a MariaDB stored procedure and the names of its
// parameters in information_schema, so that an RPC call by name can become CALL db.proc(...).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class ProcedureInfo
    {
        public string Schema;
        public string Name;
        public string[] ParameterNames; // in order, without @
    }

    public static class ProcedureCatalog
    {
        private static readonly ConcurrentDictionary<string, ProcedureInfo> Cache = new ConcurrentDictionary<string, ProcedureInfo>();

        // Splits "proc", "dbo.proc", "db.dbo.proc", "db..proc" or "[db].[dbo].[proc]" into database and procedure.
        public static (string Database, string Procedure) SplitName(string name, string currentDatabase)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim().Trim('[', ']', '`', '"');
            string database = parts.Length >= 3 && parts[^3] != "" ? parts[^3] : currentDatabase;
            return (database, parts[^1]);
        }

        // null when there is no such procedure (misses are not cached, so a new procedure is found later).
        public static ProcedureInfo Find(MySqlConnection connection, string database, string procedure)
        {
            string key = (database + "." + procedure).ToLowerInvariant();
            if (Cache.TryGetValue(key, out ProcedureInfo known)) return known;

            var info = new ProcedureInfo();
            using (var command = new MySqlCommand(
                "SELECT ROUTINE_SCHEMA, ROUTINE_NAME FROM information_schema.ROUTINES " +
                "WHERE ROUTINE_SCHEMA = @db AND ROUTINE_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE'", connection))
            {
                command.Parameters.AddWithValue("@db", database);
                command.Parameters.AddWithValue("@name", procedure);
                using var reader = command.ExecuteReader();
                if (!reader.Read()) return null;
                info.Schema = reader.GetString(0);
                info.Name = reader.GetString(1);
            }

            var names = new List<string>();
            using (var command = new MySqlCommand(
                "SELECT PARAMETER_NAME FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = @db AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 " +
                "ORDER BY ORDINAL_POSITION", connection))
            {
                command.Parameters.AddWithValue("@db", info.Schema);
                command.Parameters.AddWithValue("@name", info.Name);
                using var reader = command.ExecuteReader();
                while (reader.Read()) names.Add(reader.GetString(0));
            }
            info.ParameterNames = names.ToArray();
            Cache[key] = info;
            return info;
        }

        // CALL `db`.`proc`(@__p0, ...) with the RPC's arguments matched by name; absent ones are NULL.
        public static MySqlCommand BuildCall(ProcedureInfo info, List<RpcParameter> arguments, MySqlConnection connection)
        {
            var command = new MySqlCommand { Connection = connection };
            var placeholders = new List<string>();
            for (int i = 0; i < info.ParameterNames.Length; i++)
            {
                object value = DBNull.Value;
                foreach (RpcParameter argument in arguments)
                {
                    if (string.Equals(argument.Name.TrimStart('@'), info.ParameterNames[i], StringComparison.OrdinalIgnoreCase))
                        value = argument.Value;
                }
                placeholders.Add("@__p" + i);
                command.Parameters.AddWithValue("@__p" + i, value);
            }
            command.CommandText = $"CALL {Quote(info.Schema)}.{Quote(info.Name)}({string.Join(", ", placeholders)})";
            return command;
        }

        private static string Quote(string name) => "`" + name.Replace("`", "``") + "`";
    }
}
