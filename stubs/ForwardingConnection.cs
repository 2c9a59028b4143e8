// Stand-in helper shared by the stand-ins in stubs/DevartMySql and stubs/OracleDataAccess (linked
// into both): a DbConnection that hands every call on to the served provider's connection.
using System.Data;
using System.Data.Common;

namespace Stubs
{
    /// <summary>
    /// Forwards calls to Inner, which derived constructors set; unlike a provider's connection it
    /// never raises StateChange, and ConnectionTimeout stays DbConnection's default 15.
    /// </summary>
    public abstract class ForwardingConnection : DbConnection
    {
        protected DbConnection Inner;

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Close() { Inner.Close(); }
        public override void Open() { Inner.Open(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return Inner.CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
