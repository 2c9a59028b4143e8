/*
 * Tests the drive free space, temperature and WMI query plug-ins against instance files that each
 * test writes into a fresh temporary repository. The constructor builds the repository and points
 * the process-wide WMI_REPOSITORY variable at it, and Dispose deletes it afterwards. Each instance
 * file is tab-separated, with a header of property names and then one row per instance. The editor
 * tests share the "Editors" collection and check that options survive editing and that the WMI
 * browser edits the namespace and query.
 */
using System;
using System.IO;
using System.Linq;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// Scans through the WMI plug-ins over instance files in a repository that the tests write.
	/// </summary>
	public class WmiTests : IDisposable {
		readonly string repository = Path.Combine(Path.GetTempPath(), "sysavik-wmi-" + Guid.NewGuid().ToString("N"));

		public WmiTests() {
			Directory.CreateDirectory(Path.Combine(repository, "root", "cimv2"));
			Directory.CreateDirectory(Path.Combine(repository, "root", "WMI"));
			// The free space values are 10240, 512, 100 and 1 MB; the row with no drive letter and
			// F:, whose DriveType is 5, never appear in the expected details.
			File.WriteAllText(Path.Combine(repository, "root", "cimv2", "Win32_Volume.txt"),
				"DriveLetter\tFreeSpace\tDriveType\nC:\t10737418240\t3\nD:\t536870912\t3\nE:\t104857600\t3\n\t1048576\t3\nF:\t0\t5\n");
			// 3032 tenths of a Kelvin is 303.2 K, which is 30 °C or 86 °F after rounding.
			File.WriteAllText(Path.Combine(repository, "root", "WMI", "MSAcpi_ThermalZoneTemperature.txt"),
				"CurrentTemperature\n3032\n");
			Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);
		}

		public void Dispose() {
			Directory.Delete(repository, true);
		}

		[Theory]
		[InlineData("Drives=d: C", 512, "C: 10240 Mb\nD: 512 Mb")]
		[InlineData("Drives=", 100, "C: 10240 Mb\nD: 512 Mb\nE: 100 Mb")]
		public void DriveFreeSpaceReportsTheSmallestDrive(string drives, long value, string details) {
			var r = TestHost.Scan("DriveFreeSpacePlugin", "127.0.0.1", drives);
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal(value, r.LongValue);
			Assert.Equal(details, r.Details);
		}

		[Theory]
		[InlineData("Unit=Celsius", 30)]
		[InlineData("Unit=Fahrenheit", 86)]
		public void TemperatureConvertsTenthsOfKelvin(string unit, long value) {
			var r = TestHost.Scan("TemperaturePlugin", "127.0.0.1", unit);
			Assert.Equal(value, r.LongValue);
			Assert.Equal("Sensor1: " + value + "°", r.Details);
		}

		[Fact]
		public void WmiQueryReportsTheLargestValue() {
			// 'c:' in the WHERE clause matches the stored "C:", and the larger of the two
			// FreeSpace values, 10737418240, becomes the result.
			var query = "SELECT DriveLetter, FreeSpace FROM Win32_Volume WHERE DriveLetter = 'c:' OR DriveLetter = 'E:'";
			var r = TestHost.Scan("WmiPlugin", "127.0.0.1", "Namespace=root\\cimv2", "Query=" + query);
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal(10737418240, r.LongValue);
			var nl = Environment.NewLine;
			Assert.Equal(query + nl + "DriveLetter: C:" + nl + "FreeSpace: 10737418240" + nl
				+ "DriveLetter: E:" + nl + "FreeSpace: 104857600" + nl, r.Details);
		}

		[Theory]
		[InlineData("SELECT FreeSpace FROM Win32_Volume", 50001)]
		[InlineData("SELECT DriveLetter FROM Win32_Volume", 50003)]
		[InlineData("SELECT * FROM Win32_Nothing", 50004)]
		public void WmiQueryErrors(string query, int code) {
			var r = TestHost.Scan("WmiPlugin", "127.0.0.1", "Namespace=root\\cimv2", "Query=" + query,
				"InactiveByValue=True", "InactiveMinValue=-1", "InactiveMaxValue=1");
			Assert.Equal(ResultState.Inactive, r.State);
			Assert.Equal(code, r.ErrorCode);
		}
	}

	[Collection("Editors")]
	public class WmiEditorTests {
		[Fact]
		public void BrowserEditsNamespaceAndQuery() {
			string[] pairs = { "CheckCount=2", "InactiveByValue=True", "InactiveMaxValue=7", "InactiveMinValue=-3",
				"Namespace=root\\CIMv2", "Query=SELECT * FROM Win32_Volume", "Store=Delta", "Timeout=9", "Unit=KBytes" };
			string[] shown = null;
			var saved = TestHost.Edit("WmiPlugin", pairs, form => {
				// The first browse is passed false, and its namespace and query must not reach the
				// saved options.
				TestHost.Browse(form, "btWmiBrowser", false, "root\\x", "SELECT x FROM y");
				shown = TestHost.Browse(form, "btWmiBrowser", true, "root\\WMI", "SELECT * FROM MSAcpi_ThermalZoneTemperature");
			});
			// Both browses open on the original namespace and query, since the first browse
			// changed nothing.
			Assert.Equal(new[] { "root\\CIMv2", "SELECT * FROM Win32_Volume" }, shown);
			// Only the Namespace and Query entries may change; all other pairs must come back in
			// the same order.
			pairs[4] = "Namespace=root\\WMI";
			pairs[5] = "Query=SELECT * FROM MSAcpi_ThermalZoneTemperature";
			Assert.Equal(pairs, saved);
		}

		[Fact]
		public void WizardHidesTheBrowser() {
			var plugin = Program.FindPlugin("WmiPlugin");
			var options = plugin.LoadOptions(new KeyValueOptions(new string[0]));
			options.IsWizard = true;
			using (var form = Program.CreateEditForm(plugin, options)) {
				form.Show();
				Assert.False(form.Controls.Find("btWmiBrowser", true)[0].Visible);
			}
		}

		[Theory]
		[InlineData("DriveFreeSpacePlugin", "Drives=E:", "Timeout=9")]
		[InlineData("TemperaturePlugin", "Timeout=9", "Unit=Fahrenheit")]
		public void EditorsKeepTheOptions(string pluginClass, params string[] pairs) {
			Assert.Equal(pairs, TestHost.Edit(pluginClass, pairs));
		}
	}
}
