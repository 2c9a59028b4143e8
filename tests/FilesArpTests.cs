/*
 * Runs FilesPlugin on a temporary folder tree, counting the matching files, summing their sizes or
 * timing reads of them, and checks its error codes and an editor round trip. Also runs ArpPlugin
 * on a neighbour entry that the test adds and then removes with the ip tool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// A folder of a.cs (10 bytes), b.txt (5), sub/c.cs (20) and sub/old.cs (7, written 10 days ago).
	/// </summary>
	public class FilesTests : IDisposable {
		readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FilesTests() {
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "a.cs"), new string('a', 10));
			File.WriteAllText(Path.Combine(dir, "b.txt"), new string('b', 5));
			File.WriteAllText(Path.Combine(dir, "sub", "c.cs"), new string('c', 20));
			File.WriteAllText(Path.Combine(dir, "sub", "old.cs"), new string('o', 7));
			// Dating old.cs back ten days puts it outside NotOlderDays=2 but inside the default.
			File.SetLastWriteTime(Path.Combine(dir, "sub", "old.cs"), DateTime.Now.AddDays(-10));
		}

		public void Dispose() {
			Directory.Delete(dir, true);
		}

		ScanResult Scan(string address, params string[] pairs) {
			return TestHost.Scan("FilesPlugin", address, pairs);
		}

		[Fact]
		public void CountsMatchingFilesThroughSubfoldersSkippingOldOnes() {
			// Subfolders are searched: all four files by default, three with *.cs, and two once
			// old.cs is too old.
			Assert.Equal(4, Scan(dir).LongValue);
			Assert.Equal(3, Scan(dir, "Mask=*.cs").LongValue);
			Assert.Equal(2, Scan(dir, "Mask=*.cs", "NotOlderDays=2").LongValue);
		}

		[Fact]
		public void SumsSizeOfFolderOrSingleFile() {
			var r = Scan(dir, "Measure=size", "Mask=*.cs");
			// 37 is 10 + 20 + 7, the three .cs files, with old.cs counted because no age limit is
			// set.
			Assert.Equal(37, r.LongValue);
			Assert.Equal("37 bytes in 3 files.", r.Details);
			// A file path measures only that file.
			Assert.Equal("10 bytes in 1 files.", Scan(Path.Combine(dir, "a.cs"), "Measure=size").Details);
		}

		[Fact]
		public void MeasuresReadSpeed() {
			var r = Scan(dir, "Measure=speed", "Mask=*.cs");
			Assert.True(r.LongValue > 0);
			Assert.StartsWith("37 bytes read from 3 files in ", r.Details);
		}

		[Theory]
		[InlineData("missing", "", 50002)]
		[InlineData(null, "", 21)]
		[InlineData("", "Measure=speed Mask=*.none", 50003)]
		public void ReportsErrors(string path, string pairs, int code) {
			// Path.Combine(dir, "") is dir itself, and "".Split gives a single empty pair. An
			// empty pair list is sent as that one empty string.
			var r = Scan(path == null ? "" : Path.Combine(dir, path), pairs.Split(' '));
			Assert.Equal(ResultState.Inactive, r.State);
			Assert.Equal(code, r.ErrorCode);
		}
	}

	[Collection("Editors")]
	public class FilesEditorTests {
		/// <summary>
		/// Init from the given options, Apply onto options that hold other values: Save must give the
		/// given values back (defaults are not written).
		/// </summary>
		[Theory]
		[InlineData("Mask=*.cs Measure=speed NotOlderDays=3")]
		[InlineData("")]
		public void InitThenApplyKeepsOptions(string pairs) {
			// The target options hold other values so that Apply must overwrite them. The filter
			// keeps only this plugin's keys, and empty strings are dropped from "".Split.
			var saved = TestHost.Edit("FilesPlugin", pairs.Split(' '), null, "Measure=size", "Mask=x", "NotOlderDays=9");
			Assert.Equal(pairs.Split(' ').Where(p => p.Length > 0), saved.Where(p => p.StartsWith("M") || p.StartsWith("NotOlderDays")));
		}
	}

	public class ArpTests {
		/// <summary>
		/// Starts the ip tool and waits for it. The exit code is not checked.
		/// </summary>
		static void Ip(string args) {
			using (var p = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false }))
				p.WaitForExit();
		}

		/// <summary>
		/// A permanent neighbour entry for 127.0.0.1 on the machine's own interface sends nothing.
		/// </summary>
		[Fact]
		public void CachedAddressGivesItsMac() {
			// Picks the first interface that is up and not loopback, so the entry sits on a real
			// device.
			var dev = NetworkInterface.GetAllNetworkInterfaces().First(n => n.OperationalStatus == OperationalStatus.Up
				&& n.NetworkInterfaceType != NetworkInterfaceType.Loopback).Name;
			// Replace adds the entry or overwrites an existing one.
			Ip("neigh replace 127.0.0.1 lladdr 02:00:5e:10:20:30 dev " + dev + " nud permanent");
			try {
				var r = TestHost.Scan("ArpPlugin", "127.0.0.1");
				Assert.Equal(ResultState.Active, r.State);
				// The MAC is shown as uppercase hex pairs joined by dashes.
				Assert.Equal("MAC: 02-00-5E-10-20-30", r.Details);
			} finally {
				// The entry is removed even when an assertion fails.
				Ip("neigh del 127.0.0.1 dev " + dev);
			}
		}

		/// <summary>
		/// An address with no cache entry gives 20, and an IPv6 address gives 50001.
		/// </summary>
		[Theory]
		[InlineData("127.0.0.2", 20)]
		[InlineData("[::1]", 50001)]
		public void UncachedOrIPv6OnlyAddressFails(string address, int code) {
			Assert.Equal(code, TestHost.Scan("ArpPlugin", address).ErrorCode);
		}
	}
}
