/*
 * Defines the send both transfers implement and the callback that receives a reply buffer with its
 * length and source port, or an exception.
 */
using System;
using System.Net;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public delegate void UdpCallbackDelegate(byte[] buffer, int len, int port, Exception ex);

    public abstract class UdpTransfer
    {
        public abstract UdpPacket Send(byte[] sendBuffer, IPAddress ip, int remotePort, bool checkRemotePort, UdpCallbackDelegate callback);
    }
}
