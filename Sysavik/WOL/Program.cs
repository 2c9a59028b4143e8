/*
 * Sends a Wake-on-LAN magic packet from the command line. Main reads the arguments into a port, a
 * host and a MAC address, fills in defaults, and passes them to Send. Send builds the payload with
 * GetBuffer and sends it once over UDP. The MAC parser ignores separators, and the host is
 * resolved through DNS, preferring an IPv4 address.
 */
using System;

namespace Sysavik.WOL {
    internal class Program {
        /// <summary>
        /// Tries to parse MAC address from the string value.
        /// </summary>
        /// <param name="s">Input string value to parse.</param>
        /// <param name="mac">Parsed memory buffer, contains 6 bytes of MAC address on success</param>
        /// <returns>
        /// True on success
        /// </returns>
        private static bool TryParseMacAddress(String s, out byte[] mac) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Every non-hex character is dropped, so "AA:BB:CC:DD:EE:FF", "aa-bb-cc-dd-ee-ff" and
            // "-m:AABBCCDDEEFF" all reduce to the same 12 digits.
            foreach (var c in s) {
                if ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F') || (c >= '0' && c <= '9')) {
                    sb.Append(c);
                }
            }
            // Exactly 12 digits are required; 11 or 13 fail and leave mac null.
            if (sb.Length != 12) {
                mac = null;
                return false;
            }
            s = sb.ToString();
            mac = new byte[6];
            // Each pair of digits becomes one byte: "AABBCCDDEEFF" gives 0xAA at index 0 and 0xFF
            // at index 5. Parse cannot fail here because only hex digits remain.
            for (int i = 0; i < 6; i++) {
                mac[i] = byte.Parse(s.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return true;
        }

        /// <summary>
        /// Main programm entry point
        /// </summary>
        private static void Main(string[] args) {
            int port = -1;
            System.Net.IPAddress host = null;
            byte[] mac = null;
            // Arguments are handled in order. Any argument that is not a port or host option is
            // parsed as a MAC, so a later MAC replaces an earlier one, and the first bad argument
            // ends the program.
            if (args != null) {
                foreach (var arg in args) {
                    if (arg.StartsWith("-p:", StringComparison.OrdinalIgnoreCase) && arg.Length > 3) {
                        string v = arg.Substring(3);
                        // Ports 0 to 65535 are accepted, and -1 means no port was given.
                        if (int.TryParse(v, out port) && port >= 0 && port < 65536) {
                            continue;
                        }
                        Console.Out.WriteLine("Wrong port number: " + v);
                        return;
                    }
                    if (arg.StartsWith("-i:", StringComparison.OrdinalIgnoreCase) || arg.StartsWith("-h:", StringComparison.OrdinalIgnoreCase)) {
                        if (arg.Length > 3) {
                            var v = arg.Substring(3);
                            if (TryGetIP(v, out host)) {
                                continue;
                            }
                            Console.Out.WriteLine("Unable to resolve address: " + v);
                            return;
                        }
                    }
                    if (!TryParseMacAddress(arg, out mac)) {
                        Console.Out.WriteLine("Wrong MAC address: " + arg);
                        return;
                    }
                }
            }
            // Without a MAC there is nothing to wake, so usage is printed instead.
            if (mac == null) {
                Console.Out.WriteLine("Sysavik Wake On Lan (WOL) utility");
                Console.Out.WriteLine("Usage: wol.exe -p:<port> -h:<host> -m:<mac>");
                Console.Out.WriteLine("Where:");
                Console.Out.WriteLine("   <port>: number of UDP port, optional, default - 9");
                Console.Out.WriteLine("   <host>: host name or IP address of router, optional, default - broadcast");
                Console.Out.WriteLine("   <mac>: MAC address of destination computer, required");
                Console.Out.WriteLine("Copyright © 2017 Sysavik Software. All Rights Reserved.");
                Console.Out.WriteLine("https://www.sysavik.example");
                return;
            }
            // The defaults are UDP port 9 and the limited broadcast address 255.255.255.255.
            if (port < 0) {
                port = 9;
            }
            if (host == null) {
                host = System.Net.IPAddress.Broadcast;
            }
            Send(mac, host, port);
        }

        private static bool TryGetIP(string s, out System.Net.IPAddress ip) {
            System.Net.IPAddress[] addresses = null;
            try {
                // A literal IP string is returned as is. Any exception, such as an unknown name,
                // counts as failure.
                addresses = System.Net.Dns.GetHostAddresses(s);
            }catch {
                ip = System.Net.IPAddress.Any;
                return false;
            }
            // An IPv4 address is preferred; otherwise the first address returned is used, which
            // may be IPv6.
            foreach (var address in addresses) {
                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                    ip = address;
                    return true;
                }
            }
            if (addresses.Length > 0) {
                ip = addresses[0];
                return true;
            }
            ip = System.Net.IPAddress.Any;
            return false;
        }

        private static byte[] GetBuffer(byte[] mac) {
            // Six 0xFF bytes followed by the MAC repeated 16 times give 6 + 16 × 6 = 102 bytes,
            // the list's initial capacity.
            var payload = new System.Collections.Generic.List<byte>(102);
            for (int i = 0; i < 6; i++) {
                payload.Add(0xFF);
            }
            for (int i = 0; i < 16; i++) {
                payload.AddRange(mac);
            }
            return payload.ToArray();
        }

        private static void Send(byte[] mac, System.Net.IPAddress ip, int port) {
            byte[] payload = GetBuffer(mac);
            using (System.Net.Sockets.UdpClient client = new System.Net.Sockets.UdpClient(ip.AddressFamily)) {
                client.EnableBroadcast = true;
                // The IPv4 header flag; an IPv6 socket has no such option.
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                    client.DontFragment = true;
                }
                client.Send(payload, payload.Length, new System.Net.IPEndPoint(ip, port));
                System.Threading.Thread.Sleep(300);
            }
            // This is reached only after the 300 ms pause and the socket's disposal; an exception
            // from Send skips it.
            Console.Out.WriteLine("Wake On Lan packet sent successfully.");
        }
    }
}
