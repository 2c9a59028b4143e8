/*
 * Drives MailPlugin against scripted TCP peers on loopback that speak POP3, IMAP or SMTP. Each
 * test checks the commands the plugin sent, the value and details it reported, and the error codes
 * of failures. MailPeer serves connections on a background thread and appends every received line
 * to Got, which a test reads after the scan returns. The editor tests open the options form,
 * change controls through a name lookup and check what Apply saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// Scripted mail peer on 127.0.0.1: sends the greeting (none if null), then answers each line it
	/// reads with the reply paired with the first script key the line starts with (null: no reply).
	/// With a certificate it first takes the TLS handshake. One connection at a time.
	/// </summary>
	public class MailPeer {
		/// <summary>
		/// Lines from every connection append in order, so two scans on one peer leave both
		/// sessions in Got.
		/// </summary>
		public readonly List<string> Got = new List<string>();
		public readonly int Port;

		public MailPeer(string greeting, X509Certificate2 cert, params string[] script) {
			// Port 0 lets the OS pick a free port, which is then read back into Port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			// The accept loop never ends. As a background thread it does not keep the test process
			// alive.
			new Thread(() => {
				while (true)
					using (var client = listener.AcceptTcpClient())
						try {
							Stream s = client.GetStream();
							if (cert != null) {
								var ssl = new SslStream(s);
								// If the client rejects the certificate the handshake throws, the
								// catch below swallows it and the connection closes.
								ssl.AuthenticateAsServer(cert);
								s = ssl;
							}
							// Replies end in CRLF as the mail protocols expect, and AutoFlush
							// sends each reply at once.
							var w = new StreamWriter(s) { AutoFlush = true, NewLine = "\r\n" };
							var r = new StreamReader(s);
							if (greeting != null) w.WriteLine(greeting);
							for (string line; (line = r.ReadLine()) != null; ) {
								Got.Add(line);
								// The script is pairs of prefix and reply, and i steps over the
								// prefixes. With Pop3, "STAT" skips "USER u" and "PASS p", stops
								// at i=4 and gets "+OK 3 300". A final "" key matches any line.
								// Without it, an unmatched line runs past the array and the
								// exception ends the connection.
								int i = 0;
								while (!line.StartsWith(script[i])) i += 2;
								// A null reply sends nothing, which suits the lines of a DATA
								// body.
								if (script[i + 1] != null) w.WriteLine(script[i + 1]);
							}
						} catch (Exception) {
						}
			}) { IsBackground = true }.Start();
		}
	}

	public class MailTests {
		static readonly string[] Pop3 = { "USER u", "+OK", "PASS p", "+OK", "STAT", "+OK 3 300", "QUIT", "+OK bye", "", "-ERR what" };

		static ScanResult Scan(MailPeer peer, params string[] pairs) {
			// The account's user u and password p are what the scripts expect.
			return TestHost.ScanAs("MailPlugin", "127.0.0.1", Program.CreateAccount("u", "p"),
				new[] { "Port=" + peer.Port, "UseSSL=false" }.Concat(pairs).ToArray());
		}

		static string Commands(MailPeer peer) {
			// Keeping only each line's first word compares the command sequence without its
			// arguments.
			return string.Join(" ", peer.Got.Select(l => l.Split(' ')[0]));
		}

		[Fact]
		public void Pop3UserPassStat() {
			var peer = new MailPeer("+OK ready", null, Pop3);
			var r = Scan(peer);
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal("USER PASS STAT QUIT", Commands(peer));
			// A second scan on the same peer, this time with Unit=Pieces, turns the 3 from the
			// STAT reply into the value.
			r = Scan(peer, "Unit=Pieces");
			Assert.Equal(3, r.LongValue);
			Assert.Equal("Number of incoming messages: 3", r.Details);
		}

		[Fact]
		public void Pop3Apop() {
			// The APOP digest is the lowercase hex MD5 of the greeting's angle-bracket stamp
			// followed by the password.
			const string stamp = "<1896.697170952@dbc.mailcom.org>";
			var hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(stamp + "p"));
			string digest = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
			var peer = new MailPeer("+OK POP3 " + stamp, null, new[] { "APOP u " + digest, "+OK" }.Concat(Pop3).ToArray());
			var r = Scan(peer, "Unit=Pieces");
			Assert.Equal(3, r.LongValue);
			// A stamp in the greeting makes the plugin send APOP instead of USER and PASS.
			Assert.Equal("APOP STAT QUIT", Commands(peer));
		}

		[Fact]
		public void ImapStatusCountAndTaggedNo() {
			// LOGIN quotes both names and escapes the quote with a backslash, so the password p "w
			// is sent as "p \"w". Tags count up a1 to a4, one per command, and MESSAGES 4 from
			// STATUS becomes the value.
			var peer = new MailPeer("* OK IMAP ready", null, "a1 LOGIN \"u\" \"p \\\"w\"", "a1 OK in", "a2 select INBOX", "* 4 EXISTS\r\na2 OK sel",
				"a3 STATUS INBOX (MESSAGES)", "* STATUS INBOX (MESSAGES 4)\r\na3 OK st", "a4 LOGOUT", "* BYE\r\na4 OK out", "", "x BAD");
			var r = TestHost.ScanAs("MailPlugin", "127.0.0.1", Program.CreateAccount("u", "p \"w"),
				"Port=" + peer.Port, "UseSSL=false", "Protocol=IMAP", "Unit=Pieces");
			Assert.Equal(4, r.LongValue);
			Assert.Equal("Number of incoming messages: 4", r.Details);
			// The LOGIN line matches "a1" and gets a tagged NO. The scan is inactive and shows the
			// reply.
			r = Scan(new MailPeer("* OK ready", null, "a1", "a1 NO wrong password"), "Protocol=IMAP");
			Assert.Equal(ResultState.Inactive, r.State);
			Assert.Contains("a1 NO wrong password", r.Details);
		}

		[Fact]
		public void SmtpSendsAndChecksDelivery() {
			// EHLO is refused with 502, so the plugin falls back to HELO with the local address.
			// After AUTH LOGIN the credentials go as separate base64 lines, and the DATA header
			// and body lines get no reply until ".".
			var smtp = new MailPeer("220 hi", null, "EHLO", "502 no", "HELO 127.0.0.1", "250 hi", "AUTH LOGIN", "334 VXNlcm5hbWU6",
				"dQ==", "334 UGFzc3dvcmQ6", "cA==", "235 ok", "MAIL From: <a@x.org>", "250 ok", "RCPT To: <b@x.org>", "250 ok",
				"DATA", "354 go", "Subject: Test message", null, "Test message", null, ".", "250 queued", "QUIT", "221 bye", "", "500 what");
			// For the delivery check, LIST shows two messages and TOP 2 0 fetches the headers of
			// the last one, where the subject is found.
			var pop = new MailPeer("+OK", null, "USER d", "+OK", "PASS dp", "+OK", "LIST", "+OK 2\r\n1 90\r\n2 120\r\n.", "TOP 2 0",
				"+OK\r\nSubject: Test message\r\n\r\n.", "QUIT", "+OK bye", "", "-ERR what");
			var r = Scan(smtp, "Protocol=SMTP", "SendEMail=true", "FromEMail=a@x.org", "FromName=A", "DestEMail=b@x.org", "DestName=B",
				"CheckDelivery=true", "DestHost=127.0.0.1", "DestPort=" + pop.Port, "DestUseSSL=false", "DestUser=d", "DestPassword=dp");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Equal("EHLO HELO AUTH dQ== cA== MAIL RCPT DATA Subject: Test . QUIT", Commands(smtp));
			Assert.Equal("USER PASS LIST TOP QUIT", Commands(pop));
			Assert.Contains("Subject: Test message", r.Details);
		}

		[Fact]
		public void ErrorsAreReported() {
			// A -ERR greeting gives an inactive result with code 0 and the greeting in the
			// details.
			var r = Scan(new MailPeer("-ERR locked", null, "", null));
			Assert.Equal(ResultState.Inactive, r.State);
			Assert.Equal(0, r.ErrorCode);
			Assert.Contains("-ERR locked", r.Details);
			// EHLO falls to the catch-all "250 ok". AUTH then gets a 334 prompt the plugin does
			// not continue, which gives 50002.
			var smtp = new MailPeer("220 hi", null, "AUTH", "334 ?", "QUIT", "221 bye", "", "250 ok");
			Assert.Equal(50002, Scan(smtp, "Protocol=SMTP", "Unit=Pieces").ErrorCode);
			var cert = new X509Certificate2(Convert.FromBase64String(Pfx), "");
			// A TLS peer using the self-signed certificate gives 50001.
			Assert.Equal(50001, Scan(new MailPeer("+OK", cert, Pop3), "UseSSL=true").ErrorCode);
			// A peer that never sends anything runs into Timeout=1 and gives code 20.
			Assert.Equal(20, Scan(new MailPeer(null, null, "", null), "UseSSL=true", "Timeout=1").ErrorCode);
			// The server closes the connection before the reply ends.
			Assert.Equal(ResultState.Inactive, Scan(new MailPeer("* OK ready", null, "x", null), "Protocol=IMAP").State);
			Assert.Equal(ResultState.Inactive, Scan(new MailPeer("220 hi", null, "x", null), "Protocol=SMTP").State);
		}

		// A self-signed certificate for CN=localhost with its RSA key, as a PFX with an empty password.
		const string Pfx = 
			"MIIFxwIBAzCCBY0GCSqGSIb3DQEHAaCCBX4EggV6MIIFdjCCAnUGCSqGSIb3DQEHAaCCAmYEggJiMIICXjCCAloGCyqGSIb3DQEMCgEDoIICIjCCAh4GCiqGSIb3DQEJFgGgggIOBIICCjCCAgYwggFvoAMCAQICFFKYWKPckpI63QxfX1qw4OGYqYN5MA0GCSqGSIb3DQEBCwUAMBQxEjAQBgNVBAMMCWxvY2FsaG9zdDAgFw0yNjEyMTQxODA3MzRaGA8yMTI2MTEyMDE4MDczNFowFDESMBAGA1UEAwwJbG9jYWxob3N0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDG8QNlid9HvxrwTDzjJs/7PHjkfkzTVCp3+K5vcLWh6N9BTnSea0OMQ8MYo+VxBdyc7xX9OGuND9ouSLt2GjNxb0IrGxmR3ubncL61osjtfNFKFwOVWuNsdcoLMz0wM5Lba/hv1Yv+aKaTXmRX9oP0wkBT5Y2fuWSH+5ZxLXpftwIDAQABo1MwUTAdBgNVHQ4EFgQUhPkeWKbxUGLbOf+KqMbOrGI82DkwHwYDVR0jBBgwFoAUhPkeWKbxUGLbOf+KqMbOrGI82DkwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQAsBXf6dLHZms6psF952jtTJfjnySc5OFYo9u5a/Brizq7yhALRhfEVBL2xNaffsr/o96zhps2wg8Wy880LqBipC9/8+IBJ7GlcXX3u10WOHuBbb1PyDfqxKBromMdN2uuTWQpdZSs64oWcJlf6UeiK149vSRVkKbYb/RA35dPnKjElMCMGCSqGSIb3DQEJFTEWBBTcARJ9jWw15idW4Tcxvw6My8xQ3TCCAvkGCSqGSIb3DQEHAaCCAuoEggLmMIIC4jCCAt4GCyqGSIb3DQEMCgECoIICpjCCAqIwHAYKKoZIhvcNAQwBAzAOBAhdWxsDCA6fWQICCAAEggKA+7t8KUY2FjPZp3c2YtU4WdTJ0GwLzn7iDKGpmAioC05MQEuAXcM2C6vZnKCTqOKJML6BtZc0DDM5qAze6X4ScwQqT/QVtlPlFQP6Zky6vDqVo7qDpNPU2+5OZjTRUVpw6a3sWO2OmDV+DBuxXgAuOM0bUxjRDBlMr3xGxl8Q1K3M0gMKrkWX6r8clfCqzbKqIo1aHwArehdNfGVcWytkfgV/UsHYXx/i3kKn/po/5gm4QzcHILL/qbsfVwdNBWr5Flrjt6saE1Y6YaPBzJEtRXRwSRsQsOm2/EdSZ7qUtrxqgqkSW/WS+6DrONrUFkrNCGHTIK6DtkYMANEb7xKeGPhrwoZlUPMibpWvw4NwFv/5dCT+8l+zNRL9AidfF9i1TyMnw2OGuG+ccmoxZ8CsKr7buqyzBmw3zL5/LOLgUBmrfAtYNA2aH3002VRJXmJpk+IZzCaAccwePwN2UPY8Henxy0Ysuv/OgH7Q/8uyaGfan5/mZIHGKWdG4qL08nj3AEzrfQjDUdBpCFLKkRXG318XpHUgzVfDj4Yr+aCk0iannn/78z7/56qPcEeuycr2S6htvRyhwhzOEwKIe9q5sq4HGveZfOGyK6aF4UJsCVDB1kyDkvW6DFgVPUSMuoI/WJI0vmn7CzTAWdE/TaXCHZENxbzMcWQD1Xo2KxBZ7gBjdmYJmjZAG3/T37GzkzbeM0omeUFjGrdQXRwTtzavMKSy0K508JK6DcX2LuUdT+E6VOAWxMjl+d1Is4Uts+x3JMjw7NSbLVPiGbrAx3UsZUoNlcOn62WbhGBKF6kE8RKfN/82X9kt6MoY5qNmQWyBLUymBUK+z6qnzK7trHYNcTElMCMGCSqGSIb3DQEJFTEWBBTcARJ9jWw15idW4Tcxvw6My8xQ3TAxMCEwCQYFKw4DAhoFAAQUiDslFC+jDRR0wk0zQ5+TGYHd+3QECA0bM3wiLY+zAgIIAA==";
	}

	/// <summary>
	/// All classes in the Editors collection run one after another, never in parallel with each
	/// other.
	/// </summary>
	[Collection("Editors")]
	public class MailEditorTests {
		static string Edit(string[] pairs, Action<Func<string, Control>> change, params string[] targetPairs) {
			// The lookup searches the whole form by name. The saved pairs are joined with spaces
			// for a one-string comparison.
			return string.Join(" ", TestHost.Edit("MailPlugin", pairs, form => change(name => form.Controls.Find(name, true)[0]), targetPairs));
		}

		[Fact]
		public void InitThenApplyKeepsOptions() {
			const string all = "DestPort=110 Port=1143 Protocol=IMAP Store=NumberOfNewMessages Timeout=7 Unit=Pieces UseSSL=False";
			// IMAP with NumberOfNewMessages loads as edMeasure index 2. The saved string equals
			// the input exactly, so Apply replaced what the target held.
			Assert.Equal(all, Edit(all.Split(' '), c => Assert.Equal(2, ((ComboBox)c("edMeasure")).SelectedIndex), "DestPort=110"));
		}

		[Fact]
		public void ProtocolAndSslMoveDefaultPort() {
			// The default port follows protocol and SSL: POP3 110, IMAP 143 or 993 with SSL, SMTP
			// 465 with SSL or 587 without. Switching to SMTP also resets edMeasure to 0.
			string saved = Edit(new[] { "Unit=Pieces" }, c => {
				var port = (NumericUpDown)c("edPort");
				var protocol = (ComboBox)c("edProtocol");
				var ssl = (CheckBox)c("cbUseSSL");
				ssl.Checked = false;
				Assert.Equal(110, port.Value);
				protocol.SelectedIndex = 1;
				Assert.Equal(143, port.Value);
				ssl.Checked = true;
				Assert.Equal(993, port.Value);
				protocol.SelectedIndex = 2;
				Assert.Equal(465, port.Value);
				ssl.Checked = false;
				Assert.Equal(587, port.Value);
				Assert.Equal(0, ((ComboBox)c("edMeasure")).SelectedIndex);
				// A port set by hand is kept when the protocol changes again.
				port.Value = 2525;
				protocol.SelectedIndex = 0;
				Assert.Equal(2525, port.Value);
			});
			// Unit=Pieces from the input is not in the saved result.
			Assert.Equal("Port=2525 Protocol=POP3 Timeout=5 UseSSL=False", saved);
		}
	}
}
