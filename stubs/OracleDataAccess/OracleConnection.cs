// Stand-in for Oracle.DataAccess.Client.OracleConnection (no Oracle client or server can be had):
// it reads HOST, PORT and SERVICE_NAME from the descriptor in Data Source and runs on the PostgreSQL
// server at that host and port, in the database named by the service name, through Npgsql.
using System.Text.RegularExpressions;
using Npgsql;
using Stubs;

namespace Oracle.DataAccess.Client
{
    public class OracleConnection : ForwardingConnection
    {
        public OracleConnection(string connectionString)
        {
            var cb = new OracleConnectionStringBuilder { ConnectionString = connectionString };
            Inner = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = Part(cb.DataSource, "HOST"),
                Port = int.Parse(Part(cb.DataSource, "PORT")),
                Database = Part(cb.DataSource, "SERVICE_NAME"),
                Username = cb.UserID,
                Password = cb.Password,
                Timeout = cb.ConnectionTimeout,
            }.ConnectionString);
        }

        private static string Part(string descriptor, string key)
        {
            return Regex.Match(descriptor, @"\(" + key + @"=([^)]*)\)", RegexOptions.IgnoreCase).Groups[1].Value;
        }
    }
}
