// Stand-in for Oracle.DataAccess.Client.OracleConnectionStringBuilder: only the keys SqlScanner sets,
// read back by the stand-in OracleConnection.
using System;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public int ConnectionTimeout { get { return Convert.ToInt32(Get("Connection Timeout")); } set { this["Connection Timeout"] = value; } }
        public string DataSource { get { return Get("Data Source"); } set { this["Data Source"] = value; } }
        public string UserID { get { return Get("User Id"); } set { this["User Id"] = value; } }
        public string Password { get { return Get("Password"); } set { this["Password"] = value; } }

        // A key that the connection string lacks reads as null (a timeout as 0).
        private string Get(string key)
        {
            object value;
            return TryGetValue(key, out value) ? Convert.ToString(value) : null;
        }
    }
}
