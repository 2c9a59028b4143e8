using System;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// Runs a plug-in as the example host joins it: LoadOptions over Key=Value pairs, CreateScanner,
	/// BeginScan, Tick until the callback.
	/// </summary>
	public static class TestHost {
		public static ScanResult Scan(string pluginClass, string address, params string[] pairs) {
			return ScanAs(pluginClass, address, Account.Empty, pairs);
		}

		public static ScanResult ScanAs(string pluginClass, string address, Account account, params string[] pairs) {
			var plugin = Program.FindPlugin(pluginClass);
			return Program.Scan(plugin, address, plugin.LoadOptions(new KeyValueOptions(pairs)), account);
		}
	}

	public class DnsPingTests {
		[Fact]
		public void DnsResolvesLocalhost() {
			var r = TestHost.Scan("DnsPlugin", "localhost");
			Assert.Equal(ResultState.Active, r.State);
			Assert.StartsWith("Address resolved in", r.Details);
		}

		[Fact]
		public void DnsReversesAnAddressAndRejectsAnEmptyOne() {
			var r = TestHost.Scan("DnsPlugin", "127.0.0.1");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Contains(Environment.NewLine + "Host: ", r.Details);
			Assert.Equal(Scanner.EmptyAddressError, TestHost.Scan("DnsPlugin", "").ErrorCode);
		}

		[Fact]
		public void PingAnswersFromLoopback() {
			var r = TestHost.Scan("PingPlugin", "127.0.0.1");
			Assert.Equal(ResultState.Active, r.State);
			Assert.StartsWith("Reply from 127.0.0.1", r.Details);
		}
	}
}
