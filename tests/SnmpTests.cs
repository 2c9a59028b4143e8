/*
 * Runs SnmpPlugin against a local snmpd with v1, v2c and v3 gets and checks the value, the details
 * and the error code. Option values are passed as key=value pairs, using the numeric keys below.
 * The editor test opens the options form, uses the MIB browser twice and compares the saved pairs.
 */
using System;
using System.Linq;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// SnmpPlugin against the snmpd that .ci/run starts on udp:127.0.0.1:161 with tests/snmpd.conf.
	/// Option keys are the numbers the StringResolver stand-in returns.
	/// </summary>
	public class SnmpTests {
		/// <summary>
		/// Each key constant ends in "=" so that a test appends the value. Community already
		/// carries public.
		/// </summary>
		const string Oid = "2031761226=", Version = "2031761256=", Community = "2031761274=public", User = "2031761559=";
		const string UpTime = "1.3.6.1.2.1.1.3.0", Name = "1.3.6.1.2.1.1.5.0", Missing = "1.3.6.1.2.1.1.99.0";
		const string Auth = "2031761574=", AuthPassword = "2031761417=", Privacy = "2031761595=", PrivacyPassword = "2031761436=";
		const string MD5 = "2031761462", SHA = "2031761468";

		static ScanResult Snmp(params string[] pairs) {
			return TestHost.Scan("SnmpPlugin", "127.0.0.1", pairs);
		}

		/// <summary>
		/// The details must end in " - OID: value" with the same number as LongValue. Dropping "\r"
		/// lets either line ending pass.
		/// </summary>
		static void AssertUpTime(ScanResult r) {
			Assert.Equal(ResultState.Active, r.State);
			Assert.True(r.LongValue > 0);
			Assert.EndsWith("\n - " + UpTime + ": " + r.LongValue, r.Details.Replace("\r", ""));
		}

		[Theory]
		[InlineData("0")]
		[InlineData("1")]
		public void GetGivesTicksForV1AndV2c(string version) {
			AssertUpTime(Snmp(Oid + UpTime, Version + version, Community));
		}

		[Fact]
		public void RepliesThatAreNotUp() {
			// A text value with no number gives 50003 and still lists the varbind in the details.
			var r = Snmp(Oid + Name, Community);
			Assert.Equal(50003, r.ErrorCode);
			Assert.Contains(" - " + Name + ": ", r.Details);
			// The inactive range holds the ticks.
			Assert.Equal(50001, Snmp(Oid + UpTime, Community, "2031761605=True", "2031761654=2000000000").ErrorCode);
			// snmpd ignores a wrong community, so the request times out.
			Assert.Equal(20, Snmp(Oid + UpTime, "2031761274=wrong", "Timeout=1").ErrorCode);
			// v1 reports noSuchName in the error status; v2c puts noSuchObject in the varbind.
			Assert.Equal(60002, Snmp(Oid + Missing, Version + "0", Community).ErrorCode);
			r = Snmp(Oid + Missing, Community);
			Assert.Equal(50003, r.ErrorCode);
			Assert.Contains(Missing + ": noSuchObject", r.Details);
		}

		[Fact]
		public void TimeTextsGiveValues() {
			// Texts at these objects are read as time values and give 3000 and 5.
			Assert.Equal(3000, Snmp(Oid + "1.3.6.1.2.1.1.6.0", Community).LongValue);
			Assert.Equal(5, Snmp(Oid + "1.3.6.1.2.1.1.4.0", Community).LongValue);
		}

		[Fact]
		public void WizardPrintsEveryVarbind() {
			// Wizard mode is set on loaded options, with a second OID added. It gives an active
			// result with value 0 that lists every OID.
			var plugin = Program.FindPlugin("SnmpPlugin");
			var options = (SNMP.SnmpOptions)plugin.LoadOptions(new KeyValueOptions(new[] { Oid + UpTime, Community }));
			options.OidList.Add(Name);
			options.IsWizard = true;
			var r = Program.Scan(plugin, "127.0.0.1", options, Account.Empty);
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal(0, r.LongValue);
			Assert.Contains(UpTime + ": ", r.Details);
			Assert.Contains(Name + ": ", r.Details);
		}

		[Theory]
		[InlineData("plainuser", "", "", "", "")]
		[InlineData("shauser", SHA, "shaauthpass", "", "")]
		[InlineData("md5des", MD5, "md5authpass", "2031761483", "desprivpass")]
		[InlineData("shaaes", SHA, "shaauthpass", "2031761489", "aesprivpass")]
		[InlineData("shaaes192", SHA, "shaauthpass", "2031761506", "aesprivpass")]
		public void V3GetForEachSecurityLevel(string user, string auth, string authPassword, string privacy, string privacyPassword) {
			// The rows cover no authentication, authentication only, and authentication with
			// privacy. Empty values leave those options unset.
			AssertUpTime(Snmp(Oid + UpTime, Version + "3", User + user, Auth + auth, AuthPassword + authPassword,
				Privacy + privacy, PrivacyPassword + privacyPassword));
		}

		[Fact]
		public void V3ReportsMapToErrors() {
			// A wrong authentication password gives 50011, and an unknown user gives 50010.
			Assert.Equal(50011, Snmp(Oid + UpTime, Version + "3", User + "shauser", Auth + SHA, AuthPassword + "wrongpass1").ErrorCode);
			Assert.Equal(50010, Snmp(Oid + UpTime, Version + "3", User + "nobody").ErrorCode);
		}
	}

	[Collection("Editors")]
	public class SnmpEditorTests {
		[Theory]
		[InlineData("2031761226=1.3.6.1.2.1.1.5.0", "2031761256=1", "2031761274=secret", "2031761605=True", "2031761631=-5", "2031761654=7")]
		[InlineData("2031761226=1.3.6.1.2.1.1.3.0", "2031761256=3", "2031761559=shaaes", "2031761574=2031761468", "2031761595=2031761519",
			"2031761417=shaauthpass", "2031761436=aesprivpass", "Unit=DeciBit")]
		public void InitThenApplyKeepsEveryFieldAndTheBrowsedOid(params string[] pairs) {
			string[] shown = null;
			var saved = TestHost.Edit("SnmpPlugin", pairs, form => {
				// The browse called with false leaves the OID as it was. The one with true returns
				// the OIDs shown and replaces the OID.
				TestHost.Browse(form, "btMibBrowser", false, "1.3.6.1.2.1.1.4.0");
				shown = TestHost.Browse(form, "btMibBrowser", true, "1.3.6.1.2.1.1.6.0");
			});
			// Substring(11) drops the 10-digit key and its "=", so the browser showed the loaded
			// OID.
			Assert.Equal(new[] { pairs[0].Substring(11) }, shown);
			pairs[0] = "2031761226=1.3.6.1.2.1.1.6.0";
			// Saved pairs come back in ordinal order with Timeout=5 added.
			Assert.Equal(pairs.Concat(new[] { "Timeout=5" }).OrderBy(p => p, StringComparer.Ordinal), saved);
		}
	}
}
