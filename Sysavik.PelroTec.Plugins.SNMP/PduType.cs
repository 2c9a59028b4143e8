namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// SNMP packet type.
    /// </summary>
    public enum PduType : byte
    {
        /// <summary>
        /// Standard SNMP Get
        /// </summary>
        Get = 0xA0,

        /// <summary>
        /// Standard SNMP GET-NEXT
        /// </summary>
        GetNext = 0xA1,

        /// <summary>
        /// Standard SNMP Response
        /// </summary>
        Response = 0xA2,

        /// <summary>
        /// Standard SNMP SET
        /// </summary>
        Set = 0xA3,

        /// <summary>
        /// SNMP V1 TRAP
        /// </summary>
        Trap = 0xA4,

        /// <summary>
        /// SNMP V2
        /// </summary>
        GetBulk = 0xA5,

        /// <summary>
        /// SNMP V2
        /// </summary>
        Inform = 0xA6,

        /// <summary>
        /// SNMP V2
        /// </summary>
        V2Trap = 0xA7,

        /// <summary>
        /// SNMP V3
        /// </summary>
        Report = 0xA8
    }
}
