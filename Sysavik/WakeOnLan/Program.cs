/*
 * Sends a Wake-on-LAN magic packet as one UDP datagram. Main reads the command-line arguments:
 * TryGetIP resolves the host option and TryParseMacAddress decodes the MAC. If no MAC is given,
 * usage is printed and nothing is sent. Otherwise the port defaults to 9 and the address to the
 * IPv4 broadcast. Send then has GetBuffer build the 102-byte packet and sends it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

/* Send WOL magick packet

	-p:<port>
	-h:<xxx.xxx.xxx>
	-m:<xx:xx:xx:xx:xx:xx|xx-xx-xx-xx-xx-xx|xxxxxxxxxxxx|xxx.xxx.xxx>
*/

namespace WakeOnLan {
	class Program {
		/// <summary>
		/// Keeps only hexadecimal digits and drops every other character, so separators and a
		/// prefix such as "-m:" disappear. For example, "-m:01-23-45-67-89-AB" becomes
		/// "0123456789AB", whose twelve digits are parsed in pairs into bytes 0x01 to 0xAB. Any
		/// other digit count fails and leaves mac null.
		/// </summary>
		static bool TryParseMacAddress(string s, out byte[] mac) {
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				if ('a' <= c && c <= 'f' ||
					'A' <= c && c <= 'F' ||
					'0' <= c && c <= '9') {
					sb.Append(c);
				}
			}
			if (sb.Length != 12) {
				mac = null;
				return false;
			}
			s = sb.ToString();
			mac = new byte[6];
			for (int i = 0; i < 6; ++i) {
				mac[i] = byte.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber);
			}

			return true;
		}

		static void Main(string[] args) {

			// -1 marks the port as not given, so the default of 9 can be applied after parsing.
			// Valid ports are 0 through 65535.
			int port = -1;
			IPAddress ip = null;
			byte[] mac = null;
			if (args != null) {
				foreach (string arg in args) {
					if (arg.StartsWith("-p:", StringComparison.InvariantCultureIgnoreCase) && arg.Length > 3) {
						string s = arg.Substring(3);
						if (!Int32.TryParse(s, out port) || port < 0 || port >= 0x10000) {
							Console.Out.WriteLine("Wrong port number: " + s);
							return;
						}
					} else if ((arg.StartsWith("-i:", StringComparison.InvariantCultureIgnoreCase) ||
						arg.StartsWith("-h:", StringComparison.InvariantCultureIgnoreCase)) && arg.Length > 3) {
						string s = arg.Substring(3);
						if (!TryGetIP(s, out ip)) {
							Console.Out.WriteLine("Unable to resolve address: " + s);
							return;
						}
					} else if (!TryParseMacAddress(arg, out mac)) {
						Console.Out.WriteLine("Wrong MAC address: " + arg);
						return;
					}
				}
			}

			// Without a MAC there is no target to wake, so only the usage text is printed.
			if (mac == null) {
				Console.Out.WriteLine("Sysavik Wake On Lan (WOL) utility");
				Console.Out.WriteLine("Usage: wol.exe -p:<port> -h:<host> -m:<mac>");
				Console.Out.WriteLine("Where:");
				Console.Out.WriteLine("   <port>: number of UDP port, optional, default - 9");
				Console.Out.WriteLine("   <ip>: host name or IP address of router, optional, default - broadcast");
				Console.Out.WriteLine("   <mac>: MAC address of destination computer, required");
				Console.Out.WriteLine("Copyright © 2013 Sysavik Software. All Rights Reserved.");
				Console.Out.WriteLine("http://www.sysavik.example");
				return;
			}

			if (port < 0) {
				port = 9;
			}
			if (ip == null) {
				ip = IPAddress.Broadcast;
			}
			Send(mac, ip, port);
		}

		static bool TryGetIP(string s, out IPAddress ip) {
			IPAddress[] ips;
			try {
				ips = Dns.GetHostAddresses(s);
			} catch {
				ip = IPAddress.Any;
				return false;
			}
			// Prefers the first IPv4 result; otherwise the first address of any family is used, and
			// Send opens a UdpClient of that family.
			foreach (IPAddress address in ips) {
				if (address.AddressFamily == AddressFamily.InterNetwork) {
					ip = address;
					return true;
				}
			}
			if (ips.Length > 0) {
				ip = ips[0];
				return true;
			}
			ip = IPAddress.Any;
			return false;
		}

		/// <summary>
		/// The packet is six 0xFF bytes followed by sixteen copies of the six MAC bytes, 6 + 96 =
		/// 102 bytes in all. Only the first six bytes of mac are read.
		/// </summary>
		static byte[] GetBuffer(byte[] mac) {
			/*
			102 bytes magic packet
			- 6 bytes: FF FF FF FF FF FF
			- 96 bytes: 16 times of MAC address
			*/
			List<byte> bytes = new List<byte>(6 + 16*6);
			for (int i = 0; i < 6; ++i) {
				bytes.Add(0xFF);
			}
			for (int i = 0; i < 16; ++i) {
				for (int j = 0; j < 6; ++j) {
					bytes.Add(mac[j]);
				}
			}
			return bytes.ToArray();
		}

		static void Send(byte[] mac, IPAddress ip, int port) {
			byte[] bytes = GetBuffer(mac);
			// The socket family follows the target address, so an IPv6 result from TryGetIP can
			// still be sent to.
			using (UdpClient client = new UdpClient(ip.AddressFamily)) {
				client.Send(bytes, bytes.Length, new IPEndPoint(ip, port));
			}
			// This is reached only when Send returned without throwing.
			Console.Out.WriteLine("Wake On Lan packet sent successfully.");
		}
	}
}
