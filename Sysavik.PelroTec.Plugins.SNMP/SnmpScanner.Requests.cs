namespace Sysavik.PelroTec.Plugins.SNMP
{
    public partial class SnmpScanner
    {
        /// <summary>
        /// What SendUdpMessage sends: the request itself, or the SNMPv3 discovery that comes first.
        /// </summary>
        private enum RequestKind
        {
            Request,
            Discovery
        }
    }
}
