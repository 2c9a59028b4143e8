namespace Sysavik.PelroTec.Plugins.UDP
{
    public static class UdpTransferFactory
    {
        public static UdpTransfer GetTransfer(int localPort)
        {
            // Zero gives a private socket per request; otherwise the shared socket bound to
            // localPort is used.
            if (localPort == 0) {
                return new UdpClient();
            } else {
                return new UdpServer(localPort);
            }
        }
    }
}
