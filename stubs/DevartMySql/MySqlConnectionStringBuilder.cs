// Stand-in for Devart.Data.MySql.MySqlConnectionStringBuilder: only the keys SqlScanner sets, under
// names that MySqlConnector also reads.
using System;
using System.Data.Common;

namespace Devart.Data.MySql
{
    public class MySqlConnectionStringBuilder : DbConnectionStringBuilder
    {
        public int ConnectionTimeout { get { return Convert.ToInt32(this["Connection Timeout"]); } set { this["Connection Timeout"] = value; } }
        public string Server { get { return (string)this["Server"]; } set { this["Server"] = value; } }
        public string Database { get { return (string)this["Database"]; } set { this["Database"] = value; } }
        public int Port { get { return Convert.ToInt32(this["Port"]); } set { this["Port"] = value; } }
        public string UserId { get { return (string)this["User Id"]; } set { this["User Id"] = value; } }
        public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
    }
}
