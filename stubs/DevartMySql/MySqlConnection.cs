// Stand-in for Devart.Data.MySql.MySqlConnection (Devart's provider is not served): the
// connection string is handed as it is to a MySqlConnector connection, which does the work.
using Stubs;

namespace Devart.Data.MySql
{
    public class MySqlConnection : ForwardingConnection
    {
        public MySqlConnection(string connectionString)
        {
            Inner = new MySqlConnector.MySqlConnection(connectionString);
        }
    }
}
