// Stand-in for Devart.Data.MySql.MySqlConnectionStringBuilder: only the keys SqlScanner sets, under
// names that MySqlConnector also reads.
using System.Data.Common;

namespace Devart.Data.MySql
{
    public class MySqlConnectionStringBuilder : DbConnectionStringBuilder
    {
        public int ConnectionTimeout { set { this["Connection Timeout"] = value; } }
        public string Server { set { this["Server"] = value; } }
        public string Database { set { this["Database"] = value; } }
        public int Port { set { this["Port"] = value; } }
        public string UserId { set { this["User Id"] = value; } }
        public string Password { set { this["Password"] = value; } }
    }
}
