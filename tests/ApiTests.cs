/*
 * Checks the shared API helpers: splitting an address into host and port, reading a number from
 * text with an optional regex and multiplier, saving and loading options, and building an error
 * result. Each test calls a static helper or an options class directly, with no plugin or network
 * involved.
 */
using System;
using System.Linq;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	public class ApiTests {
		/// <summary>
		/// Host and port come from one parse: a bracketed IPv6 address loses its brackets, while a
		/// bare "fe80::1" is taken whole. A missing or non-numeric port, and a UNC path, all fall
		/// back to the given default 7.
		/// </summary>
		[Theory]
		[InlineData("http://example.test:8080/page", "example.test", 8080)]
		[InlineData("host.test:21", "host.test", 21)]
		[InlineData("[::1]:80", "::1", 80)]
		[InlineData("[::1]", "::1", 7)]
		[InlineData(@"\\server\share:1", "server", 7)]
		[InlineData("fe80::1", "fe80::1", 7)]
		[InlineData("host.test:abc", "host.test", 7)]
		public void ParsesHostAndPort(string address, string host, int port) {
			Assert.Equal(host, ScannerUtils.GetHostFromAddress(address));
			Assert.Equal(port, ScannerUtils.GetPortFromAddressDef(address, 7));
		}

		/// <summary>
		/// The number is multiplied by k, so "2.7" with 10 gives 27 and "1,5%" with 10 gives 15.
		/// The apostrophe in "12'345" groups digits. Text that is not a number returns false and
		/// gives the text, or the regex group, as stringValue. A regex that does not match gives
		/// false and null.
		/// </summary>
		[Theory]
		[InlineData("value=42;", @"value=(\d+)", 1.0, true, 42L, null)]
		[InlineData("2.7", "", 10.0, true, 27L, null)]
		[InlineData("12'345 ms", "", 1.0, true, 12345L, null)]
		[InlineData("1,5%", "", 10.0, true, 15L, null)]
		[InlineData("up", "", 1.0, false, 0L, "up")]
		[InlineData("state: up", @"state: (\w+)", 1.0, false, 0L, "up")]
		[InlineData("none", @"(\d+)", 1.0, false, 0L, null)]
		public void ParsesNumbers(string s, string regex, double k, bool parsed, long value, string text) {
			long longValue;
			string stringValue;
			Assert.Equal(parsed, ScannerUtils.TryParseLong(s, regex, k, out longValue, out stringValue));
			Assert.Equal(value, longValue);
			Assert.Equal(text, stringValue);
		}

		/// <summary>
		/// Saving into an empty KeyValueOptions shows exactly which keys Save writes.
		/// </summary>
		private static KeyValueOptions SaveOf(ScannerOptions options) {
			var writer = new KeyValueOptions(new string[0]);
			options.Save(writer);
			return writer;
		}

		[Fact]
		public void OptionsWriteNoDefaultsAndLoadHundredMkSec() {
			var empty = new KeyValueOptions(new string[0]);
			// Options loaded from nothing save only Timeout, so every value left at its default is
			// omitted.
			Assert.Equal(new[] { "Timeout" }, SaveOf(new ValueOptions(empty)).Values.Keys.ToArray());
			Assert.Equal(new[] { "Timeout" }, SaveOf(new ResponseTimeOptions(empty)).Values.Keys.ToArray());

			// HundredMkSec loads as unit MkSec with multiplier 100 and saves back as plain MkSec.
			var hundred = new ValueOptions(new KeyValueOptions(new[] { "Unit=HundredMkSec" }));
			Assert.Equal(MeasurementUnit.MkSec, hundred.Unit);
			Assert.Equal(100.0, hundred.Multiplier);
			Assert.Equal("MkSec", SaveOf(hundred).Values["Unit"]);
		}

		[Fact]
		public void ErrorJoinsInnerMessages() {
			// Error joins each inner exception's message after "\n Cause: ", keeps the code and
			// leaves LongValue at 0.
			var r = ScanResult.Error(5, new Exception("A", new Exception("B")));
			Assert.Equal("A\n Cause: B", r.Details);
			Assert.Equal(5, r.ErrorCode);
			Assert.Equal(0, r.LongValue);
		}
	}
}
