/*
 * Probes an address with one UDP datagram and reports success when any reply arrives before the
 * timeout. Once the address resolves, OnAddressResolved builds the payload from the Message
 * option, sends it through the transfer chosen by LocalPort and starts a stopwatch. Callback turns
 * the reply or error into OnSucceeded or OnError, and Tick fails the scan with a timeout error and
 * cancels the packet. The packet field, guarded by locker, marks the request as open: whichever of
 * Callback and Tick clears it first reports, and the other returns.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public class UdpScanner : SocketScanner
    {
        public UdpScanner(string address, UdpOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
        }

        public new UdpOptions Options
        {
            get { return (UdpOptions)base.Options; }
        }

        private volatile Stopwatch stopwatch = null;
        private volatile UdpPacket packet = null;
        private volatile IPAddress ip = null;
        private readonly object locker = new object();

        /// <summary>
        /// Expands macros, then turns each % followed by two uppercase hex digits into that
        /// character, so "A%41" becomes "AA"; "%4a" and a % without two digits after it stay as
        /// they are. The result is UTF-8 encoded, so a decoded code above 7F, such as %FF, becomes
        /// two bytes.
        /// </summary>
        private byte[] CalcSendBuffer()
        {
            var message = ScannerUtils.ReplaceMacros(Options.Message, Address);

            int len = message.Length;
            var sb = new StringBuilder(len);

            for (int i = 0; i < len; i++) {
                char c = message[i];
                if (c == '%' && i < len - 2) {
                    char c1 = message[i + 1];
                    char c2 = message[i + 2];
                    if (IsHex(c1) && IsHex(c2)) {
                        string hex = message.Substring(i + 1, 2);
                        c = (char)int.Parse(hex, NumberStyles.AllowHexSpecifier);
                        i += 2;
                    }
                }
                sb.Append(c);
            }

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F');
        }

        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            // The lock is held across Send, so a reply callback that comes at once waits until
            // packet and stopwatch are set.
            lock (locker) {
                try {
                    // Only the first resolved address is probed.
                    ip = ipAddresses[0];

                    var transfer = UdpTransferFactory.GetTransfer(Options.LocalPort);

                    var sendBuffer = CalcSendBuffer();
                    // false: the reply's source port is not checked.
                    packet = transfer.Send(sendBuffer, ip, Port, false, Callback);

                    stopwatch = new Stopwatch();
                    stopwatch.Start();
                } catch (SocketException ex) {
                    // Socket errors map to a specific code, and anything else becomes
                    // UnknownError.
                    int code = GetSocketErrorCode(ex.SocketErrorCode);
                    base.OnError(code, ex);
                } catch (Exception ex) {
                    base.OnError(UnknownError, ex);
                }
            }
        }

        private void Callback(byte[] buffer, int len, int port, Exception ex)
        {
            lock (locker) {
                // Null when Tick already timed the request out or an earlier callback reported it,
                // so this outcome is dropped.
                if (packet == null) {
                    return;
                }
                packet = null;

                if (ex != null) {
                    var socketError = ex as SocketException;
                    if (socketError != null) {
                        // MessageSize counts as a reply, because a datagram too large for the
                        // buffer still shows that the host answered; the reported port is then 0,
                        // as the error callbacks pass it.
                        if (socketError.SocketErrorCode != SocketError.MessageSize) {
                            int code = GetSocketErrorCode(socketError.SocketErrorCode);
                            base.OnError(code, ex);
                            return;
                        }
                    } else {
                        base.OnError(UnknownError, ex);
                        return;
                    }
                }

                long ms = 0;
                if (stopwatch != null) {
                    stopwatch.Stop();
                    ms = stopwatch.ElapsedMilliseconds;
                }

                // ip is the address that was probed, not one read from the reply.
                string info = string.Format("Response received from {0}:{1} in {2} ms", ip, port, ms);
                base.OnSucceeded(ms, info);
            }
        }

        public override void Tick()
        {
            UdpPacket timedOut = null;
            lock (locker) {
                // TimeoutSec is in seconds, so a value of 5 gives a limit of 5000 ms, and the
                // elapsed time must exceed the limit, not just reach it.
                if (packet != null && stopwatch != null && stopwatch.ElapsedMilliseconds > Options.TimeoutSec * 1000) {
                    // Clearing packet makes a late Callback return without reporting.
                    stopwatch = null;
                    timedOut = packet;
                    packet = null;
                    base.OnError(TimeoutError, "");
                }
            }
            // Cancelled outside locker: a shared socket's receive callback holds the socket table's
            // lock while it waits for locker, and Cancel takes that table lock.
            if (timedOut != null) {
                timedOut.Cancel();
            }
        }
    }
}
