/*
 * Holds the fixed object identifiers of the SNMPv3 Report counters as shared read-only instances,
 * so a Report's varbind OID can be compared against them.
 */
namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// The counters an SNMPv3 Report names: usmStats (RFC 3414) and snmpMPDStats (RFC 3412).
    /// </summary>
    public static class ReportOids
    {
        /// <summary>
        /// The six usmStats counters share one prefix and differ only in the last arc, 1 to 6.
        /// </summary>
        public static readonly ObjectIdentifier usmStatsUnsupportedSecLevels = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.1");
        public static readonly ObjectIdentifier usmStatsNotInTimeWindows = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.2");
        public static readonly ObjectIdentifier usmStatsUnknownUserNames = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.3");
        public static readonly ObjectIdentifier usmStatsUnknownEngineIDs = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.4");
        public static readonly ObjectIdentifier usmStatsWrongDigests = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.5");
        public static readonly ObjectIdentifier usmStatsDecryptionErrors = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.6");
        /// <summary>
        /// The three snmpMPDStats counters share a separate prefix, with last arcs 1 to 3.
        /// </summary>
        public static readonly ObjectIdentifier snmpUnknownSecurityModels = new ObjectIdentifier("1.3.6.1.6.3.11.2.1.1");
        public static readonly ObjectIdentifier snmpInvalidMsgs = new ObjectIdentifier("1.3.6.1.6.3.11.2.1.2");
        public static readonly ObjectIdentifier snmpUnknownPduHandlers = new ObjectIdentifier("1.3.6.1.6.3.11.2.1.3");
    }
}
