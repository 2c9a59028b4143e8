/*
 * Checks UdpPlugin against UdpPeer echo and silent peers: which port gets the datagram, how
 * message macros and escapes become bytes, and that a fixed local port is used and then freed.
 * Checks MultiPingPlugin's clamping of request count, response count and delay by counting reply
 * lines in its details. The editor tests check the saved options.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// A UDP peer on 127.0.0.1 that keeps the last datagram and its sender, and echoes it if asked.
	/// </summary>
	sealed class UdpPeer : IDisposable {
		/// <summary>
		/// Binding port 0 on loopback lets the OS pick a free port.
		/// </summary>
		readonly UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		/// <summary>
		/// Got and From are written by the receive thread and read by the test, hence volatile. Got
		/// stays null until a datagram arrives.
		/// </summary>
		public volatile byte[] Got;
		public volatile IPEndPoint From;

		public UdpPeer(bool echo) {
			// Dispose closes the socket, Receive then throws and the loop ends silently.
			new Thread(() => {
				try {
					while (true) {
						var from = new IPEndPoint(IPAddress.Any, 0);
						var data = socket.Receive(ref from);
						Got = data;
						From = from;
						if (echo) socket.Send(data, data.Length, from);
					}
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start();
		}

		public int Port { get { return ((IPEndPoint)socket.Client.LocalEndPoint).Port; } }

		public void Dispose() { socket.Close(); }
	}

	public class UdpTests {
		[Fact]
		public void ReplyFromPortInAddressOrOption() {
			using (var echo = new UdpPeer(true))
			using (var silent = new UdpPeer(false)) {
				// With no port in the address the Port option is used.
				var r = TestHost.Scan("UdpPlugin", "127.0.0.1", "Port=" + echo.Port);
				Assert.Equal(ResultState.Active, r.State);
				Assert.StartsWith("Response received from 127.0.0.1:" + echo.Port + " in ", r.Details);
				// The port in the address wins over the Port option.
				r = TestHost.Scan("UdpPlugin", "127.0.0.1:" + echo.Port, "Port=" + silent.Port);
				Assert.Equal(ResultState.Active, r.State);
				Assert.Null(silent.Got);
			}
		}

		[Fact]
		public void MessageMacrosAndEscapesReachThePeer() {
			using (var echo = new UdpPeer(true)) {
				var address = "127.0.0.1:" + echo.Port;
				// The macros give the IP, the host and the whole address with its port.
				var r = TestHost.Scan("UdpPlugin", address, "Message=%IP%|%HOST%|%ADDRESS%|%41%7e%FF%4");
				Assert.Equal(ResultState.Active, r.State);
				// Only uppercase hex is decoded, %FF goes as UTF-8, a trailing %4 stays.
				Assert.Equal(Encoding.UTF8.GetBytes("127.0.0.1|127.0.0.1|" + address + "|A%7e\u00FF%4"), echo.Got);
			}
		}

		[Fact]
		public void LocalPortIsTheSourcePortAndIsReleased() {
			using (var silent = new UdpPeer(false))
			using (var echo = new UdpPeer(true)) {
				int local;
				// Binding and closing a throwaway client yields a free port number for LocalPort.
				using (var free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
					local = ((IPEndPoint)free.Client.LocalEndPoint).Port;
				// The silent peer never answers, so the scan times out with 20. The peer's From
				// shows the datagram left from the given local port.
				var r = TestHost.Scan("UdpPlugin", "127.0.0.1:" + silent.Port, "LocalPort=" + local, "Timeout=3");
				Assert.Equal(20, r.ErrorCode);
				Assert.Equal(local, silent.From.Port);
				// The timed-out request closed the shared socket, so the port binds again.
				r = TestHost.Scan("UdpPlugin", "127.0.0.1:" + echo.Port, "LocalPort=" + local);
				Assert.Equal(ResultState.Active, r.State);
				Assert.Equal(local, echo.From.Port);
			}
		}
	}

	public class MultiPingTests {
		/// <summary>
		/// Each answered request adds one line that starts with this prefix.
		/// </summary>
		static string[] Replies(ScanResult r) {
			return r.Details.Split('\n').Where(l => l.StartsWith("Reply from 127.0.0.1: bytes=")).ToArray();
		}

		[Fact]
		public void ResponseCountIsHeldToTheRequestCount() {
			// ResponseCount 4 is held to the 3 requests, so 3 replies suffice.
			var r = TestHost.Scan("MultiPingPlugin", "127.0.0.1", "RequestCount=3", "ResponseCount=4", "RequestDelay=0");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal(3, Replies(r).Length);
		}

		[Theory]
		[InlineData("RequestCount=25", 10)]
		[InlineData("RequestCount=0", 1)]
		public void RequestCountAndDelayAreClamped(string count, int sent) {
			// An unclamped negative delay would make Thread.Sleep throw.
			var r = TestHost.Scan("MultiPingPlugin", "127.0.0.1", count, "RequestDelay=-5");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal(sent, Replies(r).Length);
		}
	}

	[Collection("Editors")]
	public class UdpMultiPingEditorTests {
		[Fact]
		public void UdpEditorKeepsPortLocalPortAndMessage() {
			// With no change, all three options come back after Init and Apply.
			var saved = TestHost.Edit("UdpPlugin", new[] { "Port=7", "LocalPort=4000", "Message=ping %HOST%" });
			Assert.Contains("Port=7", saved);
			Assert.Contains("LocalPort=4000", saved);
			Assert.Contains("Message=ping %HOST%", saved);
		}

		[Fact]
		public void MultiPingFewerRequestsLowerSufficientResponses() {
			// Lowering edCount to 2, below ResponseCount 4, pulls ResponseCount down to 2 as well.
			var saved = TestHost.Edit("MultiPingPlugin", new[] { "RequestCount=5", "ResponseCount=4" },
				f => ((NumericUpDown)f.Controls.Find("edCount", true)[0]).Value = 2);
			Assert.Contains("RequestCount=2", saved);
			Assert.Contains("ResponseCount=2", saved);
		}
	}
}
