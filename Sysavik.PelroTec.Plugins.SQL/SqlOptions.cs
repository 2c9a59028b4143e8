/*
 * Holds the SQL scanner settings: the constructor reads them from an options loader with defaults,
 * and Save writes them back, skipping empty strings and any port that equals the default for the
 * database type. GetDefaultPort links the two, so a port is loaded or stored only for MySQL,
 * PostgreSQL and Oracle.
 */
using System;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.SQL
{
    public class SqlOptions : ResponseTimeOptions
    {
        public const int DeleteTimeoutSec = 3600;

        public DatabaseType DBType { get; set; }

        public string Database { get; set; }

        public string DataSource { get; set; }

        public string ServiceName { get; set; }

        public string ConnectionString { get; set; }

        public string Query { get; set; }

        public int Port { get; set; }

        public SqlOptions(IOptionsLoader loader)
            : base(loader)
        {
            string dbTypeName = loader.GetStringDef("DbType", "");
            DatabaseType dbType;
            // An empty, missing or unrecognised DbType name falls back to ODBC. Enum.TryParse also
            // accepts a numeric string, which is kept even if no member has that value.
            if (!string.IsNullOrEmpty(dbTypeName) && Enum.TryParse(dbTypeName, out dbType))
            {
                DBType = dbType;
            }
            else
            {
                DBType = DatabaseType.ODBC;
            }
            Database = loader.GetStringDef("Database", "");
            DataSource = loader.GetStringDef("DataSource", "");
            ServiceName = loader.GetStringDef("ServiceName", "");
            ConnectionString = loader.GetStringDef("ConnectionString", "");
            Query = loader.GetStringDef("Query", "");
            int defPort;
            // For a type without a default port, such as ODBC, Port is not read and stays 0.
            if (GetDefaultPort(DBType, out defPort))
            {
                Port = loader.GetIntDef("Port", defPort);
            }
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);

            string dbTypeName = Enum.GetName(typeof(DatabaseType), DBType);
            writer.SetString("DbType", dbTypeName);
            // Empty strings are left out, so loading falls back to the same empty default.
            if (!string.IsNullOrEmpty(Database))
            {
                writer.SetString("Database", Database);
            }
            if (!string.IsNullOrEmpty(DataSource))
            {
                writer.SetString("DataSource", DataSource);
            }
            if (!string.IsNullOrEmpty(ServiceName))
            {
                writer.SetString("ServiceName", ServiceName);
            }
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                writer.SetString("ConnectionString", ConnectionString);
            }
            if (!string.IsNullOrEmpty(Query))
            {
                writer.SetString("Query", Query);
            }
            int defPort;
            if (GetDefaultPort(DBType, out defPort))
            {
                // Only a non-default port is written. With MySQL and Port 3306 nothing is stored,
                // and loading yields 3306 again; with Port 3307 the value is saved.
                if (Port != defPort)
                {
                    writer.SetInt("Port", Port);
                }
            }
        }

        /// <summary>
        /// Any other type, ODBC included, yields port 0 and false, and callers then skip the port
        /// setting entirely.
        /// </summary>
        public static bool GetDefaultPort(DatabaseType dbType, out int port)
        {
            switch (dbType)
            {
                case DatabaseType.MySQL:
                    port = 3306;
                    return true;
                case DatabaseType.PostgreSQL:
                    port = 5432;
                    return true;
                case DatabaseType.Oracle:
                    port = 1521;
                    return true;
                default:
                    port = 0;
                    return false;
            }
        }
    }
}
