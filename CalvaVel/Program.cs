/*
 * Reads a command, a recipient, a line count and that many message lines from standard input,
 * attaches to the Skype client through COM, then sends an SMS or chat message or prints friends.
 * It exits with 0 on success, or writes the error text and exits with 1.
 */
using System;
using System.Text;
using SKYPE4COMLib;

namespace CalvaVel {
	class Program {
		[STAThread]
		static void Main(string[] args) {
			try {
				Console.InputEncoding = Encoding.UTF8;
				Console.OutputEncoding = Encoding.UTF8;
				var cmd = Console.ReadLine();
				var phoneNumber = Console.ReadLine();
				var lineCountText = Console.ReadLine();
				// A non-numeric count throws here and ends in the catch with exit code 1.
				var lineCount = int.Parse(lineCountText);
				var msg = new StringBuilder();
				int i;
				for (i = 0; i < lineCount; i++) {
					var line = Console.ReadLine();
					// If input ends early, the message keeps only the lines already read.
					if (line == null)
						break;
					msg.Append(line);
					// Every line, the last included, ends in CRLF: lines "a" and "b" give
					// "a\r\nb\r\n".
					msg.Append("\r\n");
				}
				var message = msg.ToString();
				var skype = new Skype();
				// make shure that Skype COM is ready
				skype.Attach(5, true);
				if (cmd == "SEND_SMS") {
					var sms = skype.CreateSms(TSmsMessageType.smsMessageTypeOutgoing, phoneNumber);
					sms.Body = message;
					sms.Send(); // Skype Message sent here
				}
				else if (cmd == "SEND_MSG") {
					skype.SendMessage(phoneNumber, message); // Skype Message sent here
				}
				else if (cmd == "GET_USERS") {
					PrintOutUsers(skype);
				}
				else {
					throw new ApplicationException("Wrong Format.");
				}
				Environment.Exit(0);
			}
			catch (Exception ex) {
				Console.Write(ex.Message);
				Environment.Exit(1);
			}
		}

		static void PrintOutUsers(Skype skype) {
			var sb = new StringBuilder();
			foreach (User user in skype.Friends) {
				// Each friend prints as two lines, handle first and then full name.
				sb.AppendLine(user.Handle);
				sb.AppendLine(user.FullName);
			}
			Console.Write(sb.ToString());
		}
	}
}
