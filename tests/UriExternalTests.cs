/*
 * Tests for the URI and external-command scanning plug-ins and their editors, run through TestHost
 * against live local peers. URI scans hit an in-process HttpPeer that records every request head
 * and can either answer or stay silent, which drives the status, value, authorization and timeout
 * cases. External scans run small /bin/sh scripts whose output, exit code or duration become the
 * result. The editor tests share the "Editors" collection and check that the value editor follows
 * the chosen measure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// HTTP peer on 127.0.0.1: records each request head and answers it with the body given, or
	/// never answers when the body is null.
	/// </summary>
	sealed class HttpPeer : IDisposable {
		/// <summary>
		/// Port 0 lets the system pick a free loopback port; Url reads the real port back after
		/// Start.
		/// </summary>
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// Holds every accepted connection, including the ones left open when no body is given, so
		/// Dispose can close them.
		/// </summary>
		readonly List<TcpClient> clients = new List<TcpClient>();
		readonly string body;
		public readonly List<string> Requests = new List<string>();

		/// <summary>
		/// The listener is started before the accept thread, so a scan may connect as soon as the
		/// constructor returns.
		/// </summary>
		public HttpPeer(string body) {
			this.body = body;
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

		/// <summary>
		/// Serves one connection at a time until Dispose stops the listener, at which point the
		/// blocked accept throws and the empty catch ends the thread.
		/// </summary>
		void Serve() {
			try {
				while (true) {
					var client = listener.AcceptTcpClient();
					clients.Add(client);
					var stream = client.GetStream();
					var head = new StringBuilder();
					var buffer = new byte[4096];
					int n;
					// Reads only until the blank line that ends the head; a request body is never
					// read, and a closed stream (n of 0) stops the loop early.
					while (!head.ToString().Contains("\r\n\r\n") && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
						head.Append(Encoding.ASCII.GetString(buffer, 0, n));
					lock (Requests) Requests.Add(head.ToString());
					// A null body leaves the connection open and unanswered, so the scanner waits
					// until its own timeout.
					if (body == null)
						continue;
					// Content-Length counts UTF-8 bytes, so "hello" gives 5, which the
					// content-length measure must report.
					var bytes = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " +
						Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
					stream.Write(bytes, 0, bytes.Length);
					client.Close();
				}
			} catch (Exception) {
			}
		}

		public void Dispose() {
			listener.Stop();
			foreach (var client in clients.ToArray())
				client.Close();
		}
	}

	public class UriTests {
		[Fact]
		public void ConnectionTimeStatusCodeAndContentLength() {
			using (var peer = new HttpPeer("hello")) {
				var r = TestHost.Scan("UriPlugin", peer.Url);
				Assert.Equal(ResultState.Active, r.State);
				Assert.StartsWith("Connection established in", r.Details);
				Assert.Contains("StatusCode: OK", r.Details);
				// Each measure is a separate scan, and each opens a new connection to the same
				// peer.
				Assert.Equal(200, TestHost.Scan("UriPlugin", peer.Url, "Measure=status-code").LongValue);
				Assert.Equal(5, TestHost.Scan("UriPlugin", peer.Url, "Measure=content-length").LongValue);
			}
		}

		[Theory]
		[InlineData("ValuePrefix=Load on %HOST%:", 42, 0)]
		[InlineData("ValuePrefix=Temp:|Regex=([0-9.]+) C|Multiplier=10", 25, 0)]
		[InlineData("ValuePrefix=Load on %HOST%:|InactiveByValue=true|InactiveMinValue=50|InactiveMaxValue=40", 0, 30)]
		[InlineData("ValuePrefix=Missing:", 0, 50002)]
		public void ValueFromContent(string pairs, long value, int error) {
			// %HOST% in a prefix is expanded to the scanned host, so "Load on %HOST%:" matches the
			// first line and yields 42; the regex case captures 2.5, and Multiplier=10 turns it
			// into 25.
			using (var peer = new HttpPeer("Load on 127.0.0.1: 42%\nTemp: 2.5 C\n")) {
				var r = TestHost.Scan("UriPlugin", peer.Url, ("Measure=value|" + pairs).Split('|'));
				Assert.Equal(error, r.ErrorCode);
				Assert.Equal(value, r.LongValue);
			}
		}

		[Fact]
		public void BasicAuthorizationOnFirstRequest() {
			using (var peer = new HttpPeer("ok")) {
				TestHost.ScanAs("UriPlugin", peer.Url, Program.CreateAccount("user", "pass"), "Authorization=basic");
				// The peer never sends a 401 challenge, so the credentials must already be in the
				// first request head.
				Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")), peer.Requests[0]);
			}
		}

		[Fact]
		public void SilentServerTimesOutAndMalformedAddressIsReported() {
			using (var peer = new HttpPeer(null))
				Assert.Equal(20, TestHost.Scan("UriPlugin", peer.Url, "Timeout=1").ErrorCode);
			// An address without a scheme is expected to fail with error 26 before any connection
			// is made.
			Assert.Equal(26, TestHost.Scan("UriPlugin", "127.0.0.1").ErrorCode);
		}
	}

	public class ExternalTests {
		/// <summary>
		/// Runs the script through "/bin/sh -c" and appends the given pairs to the options.
		/// </summary>
		static ScanResult Shell(string address, string script, params string[] pairs) {
			return TestHost.Scan("ExternalPlugin", address, new[] { "File=/bin/sh", "Arguments=-c \"" + script + "\"" }.Concat(pairs).ToArray());
		}

		[Fact]
		public void DurationMode() {
			var r = Shell("127.0.0.1", "exit 0");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Matches(@"^Command completed in \d+ ms, exit code: 0$", r.Details);
		}

		[Theory]
		[InlineData("echo CPU: 2.5 load", "ValuePrefix=CPU:|Multiplier=10", 25, null, 0)]
		[InlineData("echo CPU: 2.5 load", "Regex=CPU: ([0-9.]+)|Multiplier=10", 25, null, 0)]
		[InlineData("echo CPU: 2.5 load", "Regex=(l[a-z]+)", 0, "load", 0)]
		[InlineData("echo CPU: 1,5", "ValuePrefix=CPU:|Multiplier=10", 15, null, 0)]
		[InlineData("yes | head -c 200000; echo CPU: 3", "ValuePrefix=CPU:", 3, null, 0)]
		[InlineData("echo no digits", "ValuePrefix=no", 0, null, 31)]
		[InlineData("echo 1", "Encoding=no-such-encoding", 0, null, 50004)]
		public void ExtractValue(string script, string pairs, long value, string text, int error) {
			var r = Shell("127.0.0.1", script, ("ExtractValue=true|" + pairs).Split('|'));
			Assert.Equal(error, r.ErrorCode);
			Assert.Equal(value, r.LongValue);
			Assert.Equal(text, r.StringValue);
		}

		[Fact]
		public void InactiveExitCodeRange() {
			var range = new[] { "InactiveByExitCode=true", "InactiveMinExitCode=5", "InactiveMaxExitCode=1" };
			// With InactiveMinExitCode 5 and InactiveMaxExitCode 1, exit code 3 is expected to
			// give error 50001, while 7 leaves the result active.
			Assert.Equal(50001, Shell("127.0.0.1", "exit 3", range).ErrorCode);
			Assert.Equal(ResultState.Active, Shell("127.0.0.1", "exit 7", range).State);
		}

		[Fact]
		public void HostMacroIsFilledAfterResolving() {
			// %HOST% must carry the name as given, while %IP% must carry the address, checked here
			// with ::1.
			var r = Shell("localhost", "echo at %HOST%", "ExtractValue=true", "Regex=at (.+)");
			Assert.Equal("localhost", r.StringValue);
			r = Shell("::1", "echo at %IP%", "ExtractValue=true", "Regex=at (.+)");
			Assert.Equal("::1", r.StringValue);
		}

		[Fact]
		public void CommandOutlivingTimeoutIsKilled() {
			var pidFile = Path.GetTempFileName();
			// The script writes its own PID before exec replaces the shell with sleep, so the PID
			// file names the process that must be killed.
			Assert.Equal(20, Shell("127.0.0.1", "echo $$ > " + pidFile + "; exec sleep 5", "Timeout=1").ErrorCode);
			// Killed: gone, or a zombie (empty command line) until it is reaped.
			var cmdline = "/proc/" + File.ReadAllText(pidFile).Trim() + "/cmdline";
			File.Delete(pidFile);
			Assert.True(SpinWait.SpinUntil(() => !File.Exists(cmdline) || File.ReadAllText(cmdline) == "", 2000));
		}
	}

	[Collection("Editors")]
	public class UriExternalEditorTests {
		[Fact]
		public void UriEditorKeepsOptionsAndDrivesValueEditor() {
			var given = new[] { "Authorization=basic", "Measure=value", "ValuePrefix=Load:" };
			// Saving may add options, but every given pair must survive unchanged.
			Assert.Subset(new HashSet<string>(TestHost.Edit("UriPlugin", given)), new HashSet<string>(given));

			TestHost.Edit("UriPlugin", given, form => {
				var editors = form.Controls[0].Controls;
				var value = editors.OfType<ValuePluginEditor>().Single();
				value.Multiplier = 7;
				((ComboBox)editors[0].Controls["edMeasure"]).SelectedIndex = 2;
				Assert.Equal(MeasurementUnit.Bytes, value.Unit);
				Assert.Equal(1, value.Multiplier);
			});
		}

		[Fact]
		public void ExternalEditorDrivesValueEditor() {
			var plugin = Program.FindPlugin("ExternalPlugin");
			using (var form = Program.CreateEditForm(plugin, plugin.LoadOptions(new KeyValueOptions(new string[0])))) {
				var editors = form.Controls[0].Controls;
				var value = editors.OfType<ValuePluginEditor>().Single();
				var measure = (ComboBox)editors[0].Controls["edMeasure"];
				Assert.False(value.Enabled);
				// Index 1 is the value measure, which enables the value editor with no unit; index
				// 0 goes back to timing in milliseconds and disables it.
				measure.SelectedIndex = 1;
				Assert.Equal(MeasurementUnit.None, value.Unit);
				Assert.True(value.Enabled);
				measure.SelectedIndex = 0;
				Assert.Equal(MeasurementUnit.MSec, value.Unit);
				Assert.False(value.Enabled);
			}
		}
	}
}
