using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Sysavik.PelroTec.Plugins.UDP
{
    /// <summary>
    /// Sockets live in a static table keyed by local endpoint, so concurrent requests on the same
    /// port share one socket. It closes when its last request is cancelled.
    /// </summary>
    public class UdpServer : UdpTransfer
    {
        private class SocketPackages
        {
            public readonly HashSet<UdpServerPacket> Packages = new HashSet<UdpServerPacket>();

            public volatile Socket Socket;

            public SocketPackages(Socket socket)
            {
                Socket = socket;
            }
        }

        private static readonly Dictionary<EndPoint, SocketPackages> localSockets = new Dictionary<EndPoint, SocketPackages>();

        private readonly int localPort;

        public UdpServer(int localPort)
        {
            this.localPort = localPort;
        }

        public override UdpPacket Send(byte[] sendBuffer, IPAddress ip, int port, bool checkRemotePort, UdpCallbackDelegate callback)
        {
            // The bind port is localPort; port is the destination port. IPv4 and IPv6 targets get
            // separate wildcard keys.
            EndPoint endPoint = new IPEndPoint(ip.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, localPort);

            // One static lock covers the table, every packet set and all callbacks, so a
            // completion on another thread waits until the packet is registered below.
            lock (localSockets) {
                SocketPackages packages;
                UdpServerPacket packet;
                if (!localSockets.TryGetValue(endPoint, out packages)) {
                    var socket = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                    try {
                        socket.Bind(endPoint);
                        packages = new SocketPackages(socket);
                        packet = new UdpServerPacket(packages, ip, port, checkRemotePort, callback);
                        packet.Send(sendBuffer);
                    } catch {
                        socket.Dispose();
                        throw;
                    }
                    // Added only after the first send has started, so a failed bind or send leaves
                    // no entry.
                    localSockets.Add(endPoint, packages);
                } else {
                    packet = new UdpServerPacket(packages, ip, port, checkRemotePort, callback);
                    packet.Send(sendBuffer);
                }
                packages.Packages.Add(packet);
                return packet;
            }
        }

        private class UdpServerPacket : UdpPacket
        {
            public readonly SocketPackages Owner;
            private readonly IPAddress ip;
            private readonly int port;
            private readonly bool checkRemotePort;
            private readonly UdpCallbackDelegate callback;
            private readonly byte[] recvBuffer = new byte[0x10000];

            public UdpServerPacket(SocketPackages owner, IPAddress ip, int port, bool checkRemotePort, UdpCallbackDelegate callback)
            {
                Owner = owner;
                this.ip = ip;
                this.port = port;
                this.checkRemotePort = checkRemotePort;
                this.callback = callback;
            }

            public void Send(byte[] sendBuffer)
            {
                EndPoint receiveEndpoint = new IPEndPoint(ip, port);
                EndPoint sendEndpoint = new IPEndPoint(ip, port);

                var socket = Owner.Socket;
                // Each request posts its own receive on the shared socket before sending.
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
                        EndPoint endPoint = new IPEndPoint(ip, port);
                        int len = Owner.Socket.EndReceiveFrom(res, ref endPoint);
                        var remote = (IPEndPoint)endPoint;

                        // Copy, because Cancel removes entries from Owner.Packages during the
                        // loop.
                        var packages = new List<UdpServerPacket>(Owner.Packages);

                        bool found = false;
                        foreach (var pkg in packages) {
                            if (!Equals(remote.Address, pkg.ip)) {
                                continue;
                            }
                            // One datagram completes every request waiting on that host, and any
                            // remote port matches when checkRemotePort is false.
                            if (!pkg.checkRemotePort || Equals(remote.Port, pkg.port)) {
                                pkg.Cancel();
                                pkg.callback(recvBuffer, len, remote.Port, null);
                                found = true;
                            }
                        }

                        // Datagrams from unrelated senders re-arm the receive and keep waiting.
                        if (!found) {
                            endPoint = new IPEndPoint(ip, port);
                            Owner.Socket.BeginReceiveFrom(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, ref endPoint, RecvCallback, null);
                        }
                    } catch (Exception ex) {
                        Cancel();
                        callback(null, 0, 0, ex);
                    }
                }
            }

            public override void Cancel()
            {
                lock (localSockets) {
                    if (Owner.Socket == null) {
                        return;
                    }
                    if (Owner.Packages.Remove(this) && Owner.Packages.Count == 0) {
                        // LocalEndPoint equals the wildcard key built in Send, since IPEndPoint
                        // compares by value.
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

                        // A null Socket makes pending callbacks of sibling requests return without
                        // reporting.
                        Owner.Socket = null;
                    }
                }
            }
        }
    }
}
