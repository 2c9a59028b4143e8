/*
 * Runs CalvaVel.exe under mono as a child process and feeds it, on standard input, a command, a
 * target, a line count and the lines. Each test checks the exit code, standard output and the
 * outbox.txt written in a fresh temp folder, which reaches the child as SKYPE4COM_DIR. Each test
 * instance creates its own folder and removes it in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>Runs CalvaVel.exe (copied beside the tests) under Mono against the Skype stand-in's folder.</summary>
	public class CalvaVelTests : IDisposable {
		/// <summary>
		/// The GUID gives each test instance its own folder, so concurrent tests never share
		/// outbox.txt or friends.txt.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "calvavel-" + Guid.NewGuid().ToString("N"));

		public CalvaVelTests() {
			Directory.CreateDirectory(dir);
		}

		public void Dispose() {
			Directory.Delete(dir, true);
		}

		int Run(string input, out string output) {
			var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvaVel.exe") + "\"") {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.UTF8
			};
			psi.EnvironmentVariables["SKYPE4COM_DIR"] = dir;
			using (var p = Process.Start(psi)) {
				// Closing input after writing gives the child end of input, so a count larger than
				// the lines supplied ends the read instead of waiting.
				p.StandardInput.Write(input);
				p.StandardInput.Close();
				// Output is read to the end before WaitForExit, so a child that fills the pipe
				// cannot block both processes.
				output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		/// <summary>
		/// Reading throws if the child wrote no outbox.
		/// </summary>
		string Outbox => File.ReadAllText(Path.Combine(dir, "outbox.txt"));

		[Theory]
		[InlineData("SEND_SMS\n+15550100\n2\nline1\nline2\n", "SMS smsMessageTypeOutgoing +15550100\r\nline1\r\nline2\r\n")]
		// A count beyond the input keeps only the lines read.
		[InlineData("SEND_MSG\necho123\n3\nline1\nline2\n", "MSG echo123\r\nline1\r\nline2\r\n")]
		public void SendsThroughSkype(string input, string outbox) {
			string output;
			Assert.Equal(0, Run(input, out output));
			Assert.Equal("", output);
			Assert.Equal(outbox, Outbox);
		}

		[Fact]
		public void GetUsersPrintsHandleAndFullName() {
			File.WriteAllText(Path.Combine(dir, "friends.txt"), "echo123\tEcho Sound Service\nalice.b\tAlice B\n");
			string output;
			// GET_USERS still reads a target and a count, here empty and 0. It prints each handle
			// and full name from the tab-separated friends.txt on separate lines.
			Assert.Equal(0, Run("GET_USERS\n\n0\n", out output));
			Assert.Equal("echo123\nEcho Sound Service\nalice.b\nAlice B\n".Replace("\n", Environment.NewLine), output);
		}

		[Theory]
		[InlineData("SEND_FAX\n+15550100\n1\nline1\n", "Wrong Format.")]
		// A count that is no number fails with int.Parse's message.
		[InlineData("SEND_SMS\n+15550100\ntwo\nline1\n", null)]
		public void FailureExitsOneWithMessageOnly(string input, string message) {
			string output;
			Assert.Equal(1, Run(input, out output));
			// The expected text is taken from int.Parse itself, so it matches the runtime's
			// message. Output is that message alone, with no newline.
			Assert.Equal(message ?? Assert.Throws<FormatException>(() => int.Parse("two")).Message, output);
			Assert.False(File.Exists(Path.Combine(dir, "outbox.txt")));
		}
	}
}
