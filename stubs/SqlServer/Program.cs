// Stand-in for Microsoft SQL Server over MariaDB: entry point. Reads --port / --mysql (or TDS_PORT /
// TDS_MYSQL), listens on 127.0.0.1 and runs one TdsSession (with its own MariaDB connection) per client.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The default port is 11433, not SQL Server's 1433.
            string port = Environment.GetEnvironmentVariable("TDS_PORT") ?? "11433";
            string mysql = Environment.GetEnvironmentVariable("TDS_MYSQL");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--mysql") mysql = args[i + 1];
                else return Usage("unknown argument " + args[i]);
            }
            if (args.Length % 2 != 0) return Usage("missing value after " + args[^1]);
            if (string.IsNullOrEmpty(mysql)) return Usage("no MariaDB connection string");
            if (!int.TryParse(port, out int portNumber)) return Usage("bad port " + port);

            var settings = new MySqlConnectionStringBuilder(mysql)
            {
                Database = "",
                AllowUserVariables = true,
                Pooling = false,
                ConvertZeroDateTime = true,
                GuidFormat = MySqlGuidFormat.None,
                DefaultCommandTimeout = 0,
            };

            Builtins.Install(settings.ConnectionString);
            // Only clients on this machine can connect, whatever the settings, while SQL Server
            // can be set to listen on other addresses.
            var listener = new TcpListener(IPAddress.Loopback, portNumber);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{portNumber} (MariaDB at {settings.Server})");

            int spid = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var session = new TdsSession(client, settings.ConnectionString, (ushort)Interlocked.Increment(ref spid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        private static int Usage(string problem)
        {
            Console.Error.WriteLine(problem);
            Console.Error.WriteLine("usage: SqlServerStandIn --port 11433 --mysql \"Server=127.0.0.1;Port=3306;User ID=root\"");
            return 2;
        }
    }
}
