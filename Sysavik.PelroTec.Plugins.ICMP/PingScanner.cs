/*
 * Sends one ICMP echo once the base scanner has resolved the host, then reports either a success
 * with round-trip time or an error code and message. OnAddressResolved starts the asynchronous
 * send, and PingCompleted interprets its result. Both the completion and a failed send end in
 * Close, which disposes the shared Ping and clears the field.
 */
using Sysavik.PelroTec.Plugins.API;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Sysavik.PelroTec.Plugins.ICMP
{
    public class PingScanner : DnsScanner
    {
        private static readonly byte[] Buffer = Encoding.UTF8.GetBytes("ICMP echo by Sysavik PelroTec");

        private volatile Ping ping;

        public PingScanner(string address, ResponseTimeOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
        }

        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            try
            {
                ping = new Ping();
                ping.PingCompleted += PingCompleted;
                // Only the first resolved address is pinged. The timeout is converted from seconds
                // to milliseconds, so 5 s becomes 5000 ms.
                ping.SendAsync(ipAddresses[0], Options.TimeoutSec * 1000, Buffer, null);
            }
            catch (Exception exception)
            {
                OnException(exception);
                // Close releases the Ping created above even when SendAsync itself threw.
                Close();
            }
        }

        private void PingCompleted(object sender, PingCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // A cancelled request is reported as TimeoutError with an empty message.
                OnError(TimeoutError, "");
            }
            else if (e.Error != null)
            {
                OnException(e.Error);
            }
            else
            {
                var reply = e.Reply;
                if (reply != null)
                {
                    if (reply.Status == IPStatus.Success)
                    {
                        var time = reply.RoundtripTime;
                        var message = string.Format("Reply from {0}: bytes={1}, time={2}, TTL={3}",
                                                    reply.Address, reply.Buffer != null ? reply.Buffer.Length : 0,
                                                    time, reply.Options != null ? reply.Options.Ttl : 0);
                        OnSucceeded(time, message);
                    }
                    else
                    {
                        // Any non-success status, such as TimedOut, maps to a plugin error code.
                        // The address appears in the message only when the reply carries one.
                        var code = GetIPStatusErrorCode(reply.Status);
                        var message = reply.Address != null
                                          ? string.Format("Reply from {0}: {1}", reply.Address, reply.Status)
                                          : reply.Status.ToString();
                        OnError(code, message);
                    }
                }
                else
                {
                    OnError(UnknownError, "");
                }
            }
            // Close runs after every outcome, so the Ping is disposed once the result has been
            // reported.
            Close();
        }

        private void OnException(Exception cause)
        {
            // Walks the inner-exception chain so that a SocketException wrapped in another
            // exception still yields a socket-specific code. The outermost exception is the one
            // reported.
            for (var current = cause; current != null; current = current.InnerException)
            {
                var socketException = current as SocketException;

                if (socketException != null)
                {
                    var code = GetSocketErrorCode(socketException.SocketErrorCode);
                    OnError(code, cause);
                    return;
                }
            }

            // UnknownError is used when no SocketException appears anywhere in the chain.
            OnError(UnknownError, cause);
        }

        private void Close()
        {
            // The null check and reset make repeated calls harmless, and errors during disposal
            // are swallowed.
            if (ping != null)
            {
                try
                {
                    ((IDisposable)ping).Dispose();
                    ping.Dispose();
                    ping = null;
                }
                catch
                {
                }
            }
        }
    }
}
