/*
 * Runs one configured SQL query against a database and reports its single scalar result through
 * the base scanner's success or error callbacks. BeginScan queues RunScan on the thread pool, so
 * the caller returns at once and the outcome arrives later. RunScan gets a provider-specific
 * connection from CreateConnection, which builds it from the scanner's Host, the options and the
 * account. JoinConnectionString then appends any extra connection-string text from the options.
 * The connection and command exist only for the duration of one RunScan call.
 */
using System;
using System.Threading;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlClient;
using Sysavik.PelroTec.Plugins.API;
using Oracle.DataAccess.Client;
using Devart.Data.MySql;
using System.Security;
using Npgsql;

namespace Sysavik.PelroTec.Plugins.SQL
{
    public enum DatabaseType
    {
        SQLite,
        MSSQL,
        Oracle,
        MySQL,
        PostgreSQL,
        ODBC,
    }

    public class SqlScanner
        : Scanner
    {
        /// <summary>
        /// Reported when the query yields null, DBNull or a value whose text form is empty, as
        /// distinct from UnknownError for exceptions.
        /// </summary>
        private const int ValueNotFoundError = 50003;

        private readonly Account account;
        /// <summary>
        /// Kept locally as the SQL-specific options type, although the same object is also passed
        /// to the base constructor.
        /// </summary>
        private readonly SqlOptions options;

        public SqlScanner(string address, Account account, SqlOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
            this.account = account;
            this.options = options;
        }

        // ==================================================

        public override void BeginScan()
        {
            try
            {
                // Exceptions thrown while queuing are reported here, while failures during the
                // query itself are caught inside RunScan.
                ThreadPool.QueueUserWorkItem(this.RunScan);
            }
            catch (Exception ex)
            {
                OnError(UnknownError, ex);
            }
        }

        /// <summary>
        /// Every exception is caught and reported through OnError, because an unhandled exception
        /// on a thread-pool thread would terminate the process.
        /// </summary>
        private void RunScan(object threadObject)
        {
            try
            {
                // The using blocks dispose the command and connection on every exit path,
                // including the early returns after OnSucceeded.
                using (var connection = this.CreateConnection())
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        // Macros in the query text are expanded against this scanner's address
                        // before execution.
                        command.CommandText = ScannerUtils.ReplaceMacros(options.Query, Address);
                        // The same TimeoutSec value also bounds the connection attempt, so one
                        // scan can wait up to roughly twice this long.
                        command.CommandTimeout = options.TimeoutSec;
                        object result = command.ExecuteScalar(); // Возвращает значение первого столбца первой строки запроса.
                        if (result != null && result != DBNull.Value)
                        {
                            try
                            {
                                // Integer-convertible values are reported as numbers; anything
                                // Convert.ToInt64 rejects (non-numeric text, out-of-range values)
                                // or would round (a fraction) is reported as its string form
                                // instead.
                                var convertedValue = Convert.ToInt64(result);
                                // Convert.ToInt64 rounds fractions, so 3.7 becomes 4; comparing
                                // against the decimal value 3.7 forces the text path, which
                                // reports "3.7", while 5.0 still reports 5.
                                if ((result is double || result is float || result is decimal) && Convert.ToDecimal(result) != convertedValue)
                                    throw new InvalidCastException();
                                OnSucceeded(convertedValue, "");
                                return;
                            }
                            catch (Exception)
                            {
                                string textValue = result.ToString();
                                if (!string.IsNullOrEmpty(textValue))
                                {
                                    OnSucceeded(textValue, "");
                                    return;
                                }
                                
                            }
                        }
                        // Reached when the result is null or DBNull, or when the conversion failed
                        // and the text form was empty.
                        OnError(ValueNotFoundError, "");
                    }
                }
            }
            catch (Exception ex)
            {
                OnError(UnknownError, ex);
            }
        }

        /// <summary>
        /// Each branch puts the builder's fields first and then appends options.ConnectionString,
        /// so extra settings can be added without repeating host or credentials.
        /// </summary>
        private DbConnection CreateConnection()
        {
            switch (options.DBType)
            {
                case DatabaseType.MSSQL:
                    {
                        var cb = new SqlConnectionStringBuilder();
                        cb.ConnectTimeout = options.TimeoutSec;

                        string host = Host;
                        string dataSource = options.DataSource;
                        // With host "db1" and DataSource "SQLEXPRESS" the result is
                        // "db1\SQLEXPRESS". A DataSource that already contains a backslash is used
                        // unchanged, and an empty one falls back to the host alone.
                        if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(dataSource) && dataSource.IndexOf('\\') < 0)
                        {
                            dataSource = host + "\\" + dataSource;
                        }
                        else if (string.IsNullOrEmpty(dataSource))
                        {
                            dataSource = host;
                        }

                        cb.DataSource = dataSource;
                        cb.InitialCatalog = options.Database;

                        // Without an account user, Windows integrated authentication is requested
                        // instead of a SQL login.
                        if (string.IsNullOrEmpty(account.User))
                        {
                            cb.IntegratedSecurity = true;
                        }
                        else
                        {
                            cb.UserID = account.GetFinalUser(Address);
                            cb.Password = ScannerUtils.SecureStringToString(account.Password);
                        }

                        string connectionString = JoinConnectionString(
                            cb.ConnectionString, options.ConnectionString
                            );

                        return new SqlConnection(connectionString);
                    }
                case DatabaseType.MySQL:
                    {
                        var cb = new MySqlConnectionStringBuilder();
                        cb.ConnectionTimeout = options.TimeoutSec;
                        cb.Server = Host;
                        cb.Database = options.Database;
                        cb.Port = options.Port;
                        // Unlike the other providers, MySQL sets no credentials at all when the
                        // account has no user.
                        if (!string.IsNullOrEmpty(account.User))
                        {
                            cb.UserId = account.GetFinalUser(Address);
                            cb.Password = ScannerUtils.SecureStringToString(account.Password);
                        }

                        string connectionString = JoinConnectionString(
                            cb.ConnectionString, options.ConnectionString
                            );

                        return new MySqlConnection(connectionString);
                    }
                case DatabaseType.Oracle:
                    {
                        // The data source is a full TCP connect descriptor built from Host, Port
                        // and ServiceName, so options.Database is not used for Oracle.
                        var cb = new OracleConnectionStringBuilder();
                        cb.ConnectionTimeout = options.TimeoutSec;

                        // Описание формата строки подключения - http://download.oracle.com/docs/cd/E11882_01/win.112/e17730/targeting.htm#ODPNT258

                        cb.DataSource = string.Format("(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SERVICE_NAME={2})))", Host, options.Port, options.ServiceName);

                        // В качестве User ID нужно использовать "/" Иначе будет ошибка соединения.
                        // The "/" user id requests OS-authenticated login when no account user is
                        // set.
                        if (string.IsNullOrEmpty(account.User))
                        {
                            cb.UserID = "/";
                        }
                        else
                        {
                            cb.UserID = account.GetFinalUser(Address);
                            cb.Password = ScannerUtils.SecureStringToString(account.Password);
                        }

                        string connectionString = JoinConnectionString(
                            cb.ConnectionString, options.ConnectionString
                            );

                        return new OracleConnection(connectionString);
                    }
                case DatabaseType.PostgreSQL:
                    {
                        var cb = new NpgsqlConnectionStringBuilder();
                        cb.Timeout = options.TimeoutSec;
                        cb.Host = Host;
                        cb.Database = options.Database;
                        cb.Port = options.Port;
                        // As with MSSQL, an empty account user switches to integrated security
                        // instead of a username and password.
                        if (string.IsNullOrEmpty(account.User))
                        {
                            cb.IntegratedSecurity = true;
                        }
                        else
                        {
                            cb.Username = account.GetFinalUser(Address);
                            cb.Password = ScannerUtils.SecureStringToString(account.Password);
                        }

                        string connectionString = JoinConnectionString(
                            cb.ConnectionString, options.ConnectionString
                            );

                        return new NpgsqlConnection(connectionString);
                    }
                // Every unmatched type, including SQLite, lands here. Its connection string is
                // used verbatim, with no timeout, host or account applied.
                default: // ODBC
                    return new OdbcConnection(options.ConnectionString);
            }
        }

        /// <summary>
        /// s1 is the builder-generated string and s2 is user-supplied text. For example,
        /// "Server=h;Database=d" and "Pooling=false" join as "Server=h;Database=d;Pooling=false".
        /// If s1 is blank, s2 is returned as given, even when s2 is itself null or blank.
        /// </summary>
        private string JoinConnectionString(string s1, string s2)
        {
            if (!string.IsNullOrWhiteSpace(s1))
            {
                if (!string.IsNullOrWhiteSpace(s2))
                {
                    // s1 точкой с запятой уже заканчивается
                    if (s1.EndsWith(";"))
                        return s1 + s2;

                    // Добавляем разделитель
                    return s1 + ";" + s2;
                }
                return s1;
            }
            else
                return s2;
        }
    }
}
