using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	public class WakeOnLanTests {
		/// <summary>
		/// Runs the Wake-on-LAN program under Mono; always with -h:127.0.0.1 when it may send.
		/// </summary>
		static string Run(string arguments) {
			var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sysavik.exe") + "\" " + arguments) {
				UseShellExecute = false, RedirectStandardOutput = true
			};
			using (var process = Process.Start(info)) {
				// Standard output is read to the end before waiting, so a full pipe cannot stall
				// the child.
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void SendsTheMagicPacket() {
			using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
				int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
				Assert.Contains("sent successfully", Run("-h:127.0.0.1 -p:" + port + " -m:00:1a:2b:3c:4d:5e"));
				// Receive throws after five seconds instead of blocking the test forever if no
				// packet arrives.
				listener.Client.ReceiveTimeout = 5000;
				var from = new IPEndPoint(IPAddress.Any, 0);
				var packet = listener.Receive(ref from);
				// The magic packet has 102 bytes: six 0xFF bytes, then the six MAC bytes repeated
				// sixteen times.
				var expected = Enumerable.Repeat((byte)0xFF, 6)
					.Concat(Enumerable.Repeat(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, 16).SelectMany(b => b));
				Assert.Equal(expected, packet);
			}
		}

		[Fact]
		public void RejectsABadMacAndPrintsUsageWithoutOne() {
			using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
				int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
				Assert.StartsWith("Wrong MAC address", Run("-h:127.0.0.1 -p:" + port + " 00-1A-2B"));
				// Nothing may have reached the listener for a rejected MAC address.
				Assert.Equal(0, listener.Available);
			}
			Assert.Contains("Usage:", Run(""));
		}
	}
}
