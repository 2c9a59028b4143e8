/*
 * Runs SqlPlugin queries against live PostgreSQL and MariaDB servers and through other client
 * types, and reduces each result to one string for comparison. The editor tests check which rows
 * and port the options page shows for each database type, and that typed or loaded values survive
 * Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// SqlPlugin against the PostgreSQL and MariaDB servers that .ci/run starts; the SQL_TEST_*
	/// variables point elsewhere on this machine (defaults: 127.0.0.1, 5432, 3306, sysavik).
	/// </summary>
	public class SqlTests {
		static string Env(string name, string def) {
			return Environment.GetEnvironmentVariable("SQL_TEST_" + name) ?? def;
		}

		/// <summary>
		/// Read once, when the class is first used.
		/// </summary>
		static readonly string Host = Env("HOST", "127.0.0.1"), PgPort = Env("PG_PORT", "5432"),
			MyPort = Env("MYSQL_PORT", "3306"), Db = Env("DB", "sysavik"), User = Env("USER", "sysavik"),
			Password = Env("PASSWORD", "sysavik");

		/// <summary>
		/// The password is passed separately so that a test can supply a wrong one.
		/// </summary>
		static ScanResult Scan(string password, params string[] pairs) {
			return TestHost.ScanAs("SqlPlugin", Host, Program.CreateAccount(User, password), pairs);
		}

		// "42", "text" or "error 50003"
		static string Outcome(ScanResult r) {
			if (r.State != ResultState.Active) return "error " + r.ErrorCode;
			// Text wins over the number, so only results without text show LongValue.
			return r.StringValue ?? r.LongValue.ToString();
		}

		/// <summary>
		/// 2.5 comes back as text. An empty result gives 50003, and %ADDRESS% is replaced by the
		/// scanned host.
		/// </summary>
		[Theory]
		[InlineData("SELECT 42", "42")]
		[InlineData("SELECT 'up'", "up")]
		[InlineData("SELECT 2.5", "2.5")]
		[InlineData("SELECT 1 WHERE false", "error 50003")]
		[InlineData("SELECT 'at %ADDRESS%'", "at ADDRESS")]
		public void PostgreSqlQueryGivesValue(string query, string expected) {
			var r = Scan(Password, "DbType=PostgreSQL", "Port=" + PgPort, "Database=" + Db, "Query=" + query);
			Assert.Equal(expected.Replace("ADDRESS", Host), Outcome(r));
		}

		[Theory]
		[InlineData("MySQL")]
		[InlineData("Oracle")]
		[InlineData("ODBC")]
		public void OtherTypesGiveNumber(string type) {
			var odbc = "ConnectionString=Driver={PostgreSQL Unicode};Server=" + Host + ";Port=" + PgPort + ";Database=" + Db
				+ ";Uid=" + User + ";Pwd=" + Password;
			// Every type except MySQL gets the PostgreSQL port. A non-ODBC type gets an empty pair
			// in place of the connection string.
			var r = Scan(Password, "DbType=" + type, "Port=" + (type == "MySQL" ? MyPort : PgPort), "Database=" + Db,
				"ServiceName=" + Db, type == "ODBC" ? odbc : "", "Query=SELECT 6*7");
			Assert.Equal("42", Outcome(r));
		}

		[Fact]
		public void FailuresGiveErrorZero() {
			// A refused login gives code 0 with the server's message in the details.
			var r = Scan("wrong", "DbType=PostgreSQL", "Port=" + PgPort, "Database=" + Db, "Query=SELECT 1");
			Assert.Equal("error 0", Outcome(r));
			Assert.Contains("password authentication failed", r.Details);

			// No SQL Server here: the MS-SQL client's connection failure is reported with its message.
			r = Scan(Password, "DbType=MSSQL", "Database=" + Db, "Query=SELECT 1", "Timeout=1");
			Assert.Equal("error 0", Outcome(r));
			Assert.NotEmpty(r.Details);
		}
	}

	[Collection("Editors")]
	public class SqlEditorTests {
		// Runs the SQL page as the host shows it, lets change act on it, then applies and saves.
		static string[] Edit(Action<Control> change, params string[] pairs) {
			// The first control of the first control is the SQL page whose named controls the
			// tests use.
			return TestHost.Edit("SqlPlugin", pairs, form => change(form.Controls[0].Controls[0]));
		}

		[Fact]
		public void TypeShowsItsRowsAndPort() {
			Edit(ed => {
				Assert.True(ed.Controls["edDataSource"].Visible);
				Assert.False(ed.Controls["edPort"].Visible);
				// Indices 1 to 4 of edDBType pair with these rows and default ports. A port of 0
				// means the port row is hidden.
				var rows = new[] { "edServiceName", "edDatabase", "edDatabase", "edConnectionString" };
				var ports = new[] { 1521, 3306, 5432, 0 };
				for (int i = 0; i < rows.Length; i++) {
					((ComboBox)ed.Controls["edDBType"]).SelectedIndex = i + 1;
					Assert.True(ed.Controls[rows[i]].Visible, rows[i]);
					Assert.Equal(ports[i] > 0, ed.Controls["edPort"].Visible);
					if (ports[i] > 0) Assert.Equal(ports[i], ((NumericUpDown)ed.Controls["edPort"]).Value);
				}
				// After the loop index 4 is selected, and the additional connection string row is
				// hidden there.
				Assert.False(ed.Controls["edAdditionalConnectionString"].Visible);
			}, "DbType=MSSQL");
		}

		[Fact]
		public void OdbcConnectionStringUsesDropDown() {
			var saved = Edit(ed => {
				// A loaded ConnectionString appears in edConnectionString, and text typed there is
				// saved.
				Assert.Equal("DSN=a", ed.Controls["edConnectionString"].Text);
				ed.Controls["edConnectionString"].Text = "Driver={PostgreSQL Unicode};Server=127.0.0.1";
			}, "DbType=ODBC", "ConnectionString=DSN=a");
			Assert.Contains("ConnectionString=Driver={PostgreSQL Unicode};Server=127.0.0.1", saved);
		}

		[Fact]
		public void NonDefaultPortSurvivesInitAndApply() {
			// A port other than the type's default survives Init and Apply.
			Assert.Contains("Port=5433", Edit(ed => { }, "DbType=PostgreSQL", "Port=5433"));
		}
	}
}
