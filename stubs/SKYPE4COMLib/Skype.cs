// Stand-in for SKYPE4COMLib.Skype, the COM class of the Skype client, which cannot be had here (and
// there is no COM). The client is a folder named by the SKYPE4COM_DIR environment variable (default:
// the current folder): each sent SMS and chat message is appended to outbox.txt there, and the friends
// are read from friends.txt there (one a line: handle, a tab, full name).
using System;
using System.IO;
using System.Linq;

namespace SKYPE4COMLib {
	public class Skype {
		string dir = Environment.GetEnvironmentVariable("SKYPE4COM_DIR") ?? ".";

		public void Attach(int protocol, bool wait) {
			if (!Directory.Exists(dir))
				throw new InvalidOperationException("Skype client not found: folder " + dir + " does not exist.");
		}

		public SmsMessage CreateSms(TSmsMessageType messageType, string targetNumbers) {
			return new SmsMessage(this, messageType, targetNumbers);
		}

		public void SendMessage(string username, string text) {
			Append("MSG " + username, text);
		}

		public User[] Friends {
			get {
				return File.ReadAllLines(Path.Combine(dir, "friends.txt")).Where(l => l.Length > 0)
					.Select(l => l.Split(new[] { '\t' }, 2))
					.Select(p => new User { Handle = p[0], FullName = p.Length > 1 ? p[1] : "" }).ToArray();
			}
		}

		// Outbox entry: a header line, then the text as it was sent.
		internal void Append(string header, string text) {
			File.AppendAllText(Path.Combine(dir, "outbox.txt"), header + "\r\n" + text);
		}
	}

	public class SmsMessage {
		readonly Skype skype;
		readonly TSmsMessageType type;
		readonly string targetNumbers;

		internal SmsMessage(Skype skype, TSmsMessageType type, string targetNumbers) {
			this.skype = skype;
			this.type = type;
			this.targetNumbers = targetNumbers;
		}

		public string Body { get; set; }

		public void Send() {
			skype.Append("SMS " + type + " " + targetNumbers, Body);
		}
	}

	public class User {
		public string Handle { get; set; }
		public string FullName { get; set; }
	}
}
