/*
 * Sends one UDP request from a private socket bound to a system-chosen local port and reports the
 * first accepted reply, or a failure, through a callback. Send on the transfer builds a
 * UdpClientPacket that owns the socket, posts an asynchronous receive and then the send, and
 * returns the packet so the caller can Cancel it. A reply, a send or receive error, or Cancel
 * closes the socket, which first sets the socket field to null. Each callback tests that field, so
 * completions that arrive after the close return without reporting.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public class UdpClient : UdpTransfer
    {
        public override UdpPacket Send(byte[] sendBuffer, IPAddress ip, int remotePort, bool checkRemotePort, UdpCallbackDelegate callback)
        {
            var packet = new UdpClientPacket(ip, remotePort, checkRemotePort, callback);
            packet.Send(sendBuffer);
            return packet;
        }

        private class UdpClientPacket : UdpPacket
        {
            /// <summary>
            /// Set in Send and cleared by Close; volatile because the socket's completion callbacks
            /// read it on other threads.
            /// </summary>
            private volatile Socket socket = null;
            private volatile byte[] recvBuffer = null;
            private readonly IPAddress ip;
            private readonly int remotePort;
            private readonly bool checkRemotePort;
            private readonly UdpCallbackDelegate callback;

            public UdpClientPacket(IPAddress ip, int remotePort, bool checkRemotePort, UdpCallbackDelegate callback)
            {
                this.ip = ip;
                this.remotePort = remotePort;
                this.checkRemotePort = checkRemotePort;
                this.callback = callback;
            }

            public void Send(byte[] sendBuffer)
            {
                // Port 0 lets the system choose the local port, and the wildcard address matches
                // the target's family because the socket below is created in that family; for
                // example, an IPv4 target binds to IPAddress.Any.
                EndPoint endPoint = new IPEndPoint(ip.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                socket = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                try {
                    socket.Bind(endPoint);

                    // Only a ref placeholder for BeginReceiveFrom; the real sender is read back in
                    // RecvCallback.
                    EndPoint receiveEndpoint = new IPEndPoint(ip, remotePort);
                    endPoint = new IPEndPoint(ip, remotePort);

                    // 65536 bytes, enough for the largest IPv4 UDP payload of 65507 bytes.
                    recvBuffer = new byte[0x10000];

                    // The receive is posted before the send, so a receive is already pending when
                    // the datagram goes out.
                    socket.BeginReceiveFrom(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, ref receiveEndpoint, RecvCallback, null);
                    socket.BeginSendTo(sendBuffer, 0, sendBuffer.Length, SocketFlags.None, endPoint, SendCallback, null);
                } catch {
                    // A failed bind or post closes the socket before the exception reaches the
                    // caller, so no packet is returned, and any completion that follows sees a
                    // null socket and stays silent.
                    Close();
                    throw;
                }
            }

            private void SendCallback(IAsyncResult res)
            {
                // Null means Close already ran, after a reply, an error or Cancel.
                if (socket == null) {
                    return;
                }
                try {
                    socket.EndSendTo(res);
                } catch (Exception ex) {
                    // The reply may have closed the socket before this send completed.
                    if (socket == null) {
                        return;
                    }
                    Close();
                    callback(null, 0, 0, ex);
                }
            }

            private void RecvCallback(IAsyncResult res)
            {
                if (socket == null) {
                    return;
                }
                try {
                    EndPoint endPoint = new IPEndPoint(ip, remotePort);
                    // Any datagram on this socket completes the request; the sender address is not
                    // compared with ip. With checkRemotePort, one from another port is passed over
                    // and the receive is posted again.
                    int len = socket.EndReceiveFrom(res, ref endPoint);
                    var remote = (IPEndPoint)endPoint;
                    // The scanner passes checkRemotePort as false, so there a reply from any
                    // source port is accepted.
                    if (checkRemotePort && remote.Port != remotePort) {
                        endPoint = new IPEndPoint(ip, remotePort);
                        socket.BeginReceiveFrom(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, ref endPoint, RecvCallback, null);
                        return;
                    }
                    // Close sets socket to null first, so a send that completes on the closed
                    // socket returns at its null check without reporting.
                    Close();
                    // The callback gets recvBuffer itself, and len tells how many of its bytes are
                    // valid.
                    callback(recvBuffer, len, remote.Port, null);
                } catch (Exception ex) {
                    // A Cancel that ran after the check above has already ended the request.
                    if (socket == null) {
                        return;
                    }
                    Close();
                    callback(null, 0, 0, ex);
                }
            }

            /// <summary>
            /// Both calls are wrapped because the socket may already be closed; socket is null
            /// before the close, so a callback failing on the closed socket sees it.
            /// </summary>
            private void Close()
            {
                var s = socket;
                socket = null;
                if (s != null) {
                    try {
                        s.Close();
                    } catch {
                        //ignore
                    }
                    try {
                        s.Dispose();
                    } catch {
                        //ignore
                    }
                }
            }

            /// <summary>
            /// Cancel only closes the socket and never invokes the callback, so the caller reports
            /// the outcome itself, as the scanner's Tick does for a timeout.
            /// </summary>
            public override void Cancel()
            {
                Close();
            }
        }
    }
}
