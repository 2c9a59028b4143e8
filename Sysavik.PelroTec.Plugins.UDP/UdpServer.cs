/*
 * Sends UDP requests from one socket per local wildcard endpoint, shared by every request with the
 * same local port and address family. The static localSockets table maps that endpoint to a
 * SocketPackets holding the socket and its waiting packets; Send binds the socket for the first
 * request and reuses it afterwards. Each packet posts its own receive, and the receive that
 * completes hands the datagram to every waiting packet from that address. Cancel removes a packet,
 * and removing the last one closes the socket and drops the table entry, all under the lock on
 * localSockets.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public class UdpServer : UdpTransfer
    {
        private class SocketPackets
        {
            /// <summary>
            /// Requests still waiting for a reply on this socket; once Cancel empties the set, the
            /// socket is closed.
            /// </summary>
            public readonly HashSet<UdpServerPacket> Packets = new HashSet<UdpServerPacket>();

            /// <summary>
            /// Null once the socket is closed; the packets' callbacks test it and return.
            /// </summary>
            public volatile Socket Socket;

            public SocketPackets(Socket socket)
            {
                Socket = socket;
            }
        }

        /// <summary>
        /// Static, so separate UdpServer instances with the same local port and family share one
        /// socket.
        /// </summary>
        private static readonly Dictionary<EndPoint, SocketPackets> localSockets = new Dictionary<EndPoint, SocketPackets>();

        private readonly int localPort;

        public UdpServer(int localPort)
        {
            this.localPort = localPort;
        }

        public override UdpPacket Send(byte[] sendBuffer, IPAddress ip, int remotePort, bool checkRemotePort, UdpCallbackDelegate callback)
        {
            // The bind port is localPort, not remotePort. IPv4 and IPv6 targets get
            // separate wildcard keys.
            EndPoint endPoint = new IPEndPoint(ip.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, localPort);

            // The lock is held until the packet is in Packets, so a completion on this socket,
            // which takes the same lock, cannot look for a packet that is not yet added.
            lock (localSockets) {
                SocketPackets packets;
                UdpServerPacket packet;
                if (!localSockets.TryGetValue(endPoint, out packets)) {
                    var socket = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                    try {
                        // The table entry is added only after the bind and the first send and
                        // receive succeed; on failure the socket is disposed and the exception
                        // reaches the caller with nothing registered.
                        socket.Bind(endPoint);
                        packets = new SocketPackets(socket);
                        packet = new UdpServerPacket(packets, ip, remotePort, checkRemotePort, callback);
                        packet.Send(sendBuffer);
                    } catch {
                        socket.Dispose();
                        throw;
                    }
                    localSockets.Add(endPoint, packets);
                } else {
                    packet = new UdpServerPacket(packets, ip, remotePort, checkRemotePort, callback);
                    packet.Send(sendBuffer);
                }
                packets.Packets.Add(packet);
                return packet;
            }
        }

        private class UdpServerPacket : UdpPacket
        {
            public readonly SocketPackets Owner;
            private readonly IPAddress ip;
            private readonly int remotePort;
            private readonly bool checkRemotePort;
            private readonly UdpCallbackDelegate callback;
            /// <summary>
            /// Each packet has its own buffer because each posts its own receive on the shared
            /// socket; 65536 bytes hold the largest IPv4 UDP payload.
            /// </summary>
            private readonly byte[] recvBuffer = new byte[0x10000];

            public UdpServerPacket(SocketPackets owner, IPAddress ip, int remotePort, bool checkRemotePort, UdpCallbackDelegate callback)
            {
                Owner = owner;
                this.ip = ip;
                this.remotePort = remotePort;
                this.checkRemotePort = checkRemotePort;
                this.callback = callback;
            }

            public void Send(byte[] sendBuffer)
            {
                // The receive endpoint is only a ref placeholder; the sender is read back in
                // RecvCallback.
                EndPoint receiveEndpoint = new IPEndPoint(ip, remotePort);
                EndPoint sendEndpoint = new IPEndPoint(ip, remotePort);

                var socket = Owner.Socket;
                socket.BeginReceiveFrom(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, ref receiveEndpoint, RecvCallback, null);
                socket.BeginSendTo(sendBuffer, 0, sendBuffer.Length, SocketFlags.None, sendEndpoint, SendCallback, null);
            }

            private void SendCallback(IAsyncResult res)
            {
                lock (localSockets) {
                    if (Owner.Socket == null) {
                        return;
                    }
                    try {
                        Owner.Socket.EndSendTo(res);
                    } catch (Exception ex) {
                        // Cancel removes this packet and closes the socket only if it was the last
                        // one, so the others keep waiting.
                        Cancel();
                        callback(null, 0, 0, ex);
                    }
                }
            }

            private void RecvCallback(IAsyncResult res)
            {
                lock (localSockets) {
                    if (Owner.Socket == null) {
                        return;
                    }
                    try {
                        EndPoint endPoint = new IPEndPoint(ip, remotePort);
                        // The datagram lands in this packet's recvBuffer, whichever request it
                        // answers.
                        int len = Owner.Socket.EndReceiveFrom(res, ref endPoint);
                        var remote = (IPEndPoint)endPoint;

                        // Copy, because Cancel removes entries from Owner.Packets during the
                        // loop.
                        var waiting = new List<UdpServerPacket>(Owner.Packets);

                        bool found = false;
                        // Every match is completed with the same buffer. For example, with two
                        // packets waiting on one host, one checking port 161 and one not, a reply
                        // from port 162 completes only the second.
                        foreach (var packet in waiting) {
                            if (!Equals(remote.Address, packet.ip)) {
                                continue;
                            }
                            if (!packet.checkRemotePort || remote.Port == packet.remotePort) {
                                packet.Cancel();
                                packet.callback(recvBuffer, len, remote.Port, null);
                                found = true;
                            }
                        }

                        // With no match the datagram is dropped and this receive is posted again.
                        if (!found) {
                            endPoint = new IPEndPoint(ip, remotePort);
                            Owner.Socket.BeginReceiveFrom(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, ref endPoint, RecvCallback, null);
                        }
                    } catch (Exception ex) {
                        // A receive error ends only this packet's request, with port 0.
                        Cancel();
                        callback(null, 0, 0, ex);
                    }
                }
            }

            public override void Cancel()
            {
                lock (localSockets) {
                    // The socket is nulled only after its last packet was removed, so there is
                    // nothing left to cancel.
                    if (Owner.Socket == null) {
                        return;
                    }
                    // Remove returns false for a packet that was already cancelled, so a second
                    // Cancel neither counts again nor closes the socket early.
                    if (Owner.Packets.Remove(this) && Owner.Packets.Count == 0) {
                        // After the bind, LocalEndPoint equals the wildcard key that Send used,
                        // which is any address with localPort.
                        localSockets.Remove(Owner.Socket.LocalEndPoint);

                        try {
                            Owner.Socket.Close();
                        } catch {
                            //ignore
                        }
                        try {
                            Owner.Socket.Dispose();
                        } catch {
                            //ignore
                        }

                        // Cleared after the close, so callbacks that complete on the closed socket
                        // return at their null check.
                        Owner.Socket = null;
                    }
                }
            }
        }
    }
}
