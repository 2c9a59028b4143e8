namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// SNMP version.
    /// </summary>
    public enum SnmpVersion
    {
        /// <summary>
        /// Version 1.
        /// </summary>
        SNMPv1 = 0,

        /// <summary>
        /// Version 2.
        /// </summary>
        SNMPv2 = 1,

        /// <summary>
        /// Version 3.
        /// </summary>
        SNMPv3 = 3
    }
}
