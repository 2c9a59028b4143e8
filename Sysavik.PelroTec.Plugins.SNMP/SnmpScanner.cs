/*
 * Probes one host over SNMP on UDP port 161 and turns the reply into a scan result. After the
 * address resolves, v1 and v2 send the configured request at once. v3 first sends a discovery
 * message and builds the real request only after the reply is stored in reportMessage, which
 * supplies the engine id, boots and time. ReceiveMessageCompletedCallback decodes each reply, maps
 * report PDUs and error statuses to error codes, and otherwise derives a value from the numeric
 * varbinds. The locker object serializes resolution, reply handling and Tick, and a non-null
 * receiveUdpPacket marks an outstanding request, so only the first of a reply or a timeout is
 * acted on.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.SNMP.Security;
using Sysavik.PelroTec.Plugins.UDP;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// SNMP scanner.
    /// </summary>
    public partial class SnmpScanner : DnsScanner
    {
        private readonly SnmpOptions options;
        /// <summary>
        /// Guards OnAddressResolved, the receive callback and Tick, so that request state is never
        /// changed by two of them at once.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Restarted by each send, so for v3 the reported time covers only the real request and not
        /// the discovery round trip.
        /// </summary>
        private volatile Stopwatch stopWatch;
        /// <summary>
        /// Non-null while a request awaits its reply; the callback and the timeout in Tick each set
        /// it to null, so whichever runs second does nothing.
        /// </summary>
        private volatile UdpPacket receiveUdpPacket;
        private volatile IPAddress destinationIp;
        /// <summary>
        /// Stays null until the first v3 reply is decoded; its presence marks discovery as done,
        /// and BuildRealSnmpPacket reads the engine values from it.
        /// </summary>
        private volatile SnmpV3Message reportMessage;

        /// <summary>
        /// Constructs a new SNMP scanner.
        /// </summary>
        public SnmpScanner(string address, SnmpOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
            this.options = options;
        }

        /// <summary>
        /// Called when the address is resolved.
        /// </summary>
        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            // Holding the lock while sending means a fast reply's callback waits until
            // destinationIp and the request state are set; only the first resolved address is
            // used.
            lock (locker)
            {
                // Store the destination IP address
                this.destinationIp = ipAddresses[0];

                // SNMP v3 need a Report message
                if (this.options.Version == SnmpVersion.SNMPv3)
                {
                    // The discovery reply supplies the engine id, boots and time that the real v3
                    // request must carry.
                    SendUdpMessage(RequestKind.Discovery);
                }
                else
                {
                    SendUdpMessage(RequestKind.Request);
                }
            }
        }

        /// <summary>
        /// Sends a UDP SNMP message.
        /// </summary>
        private void SendUdpMessage(RequestKind kind)
        {
            // Build the SNMP packet to send
            byte[] snmpPacket;
            try
            {
                // A failure while building the packet is reported as 50004 and nothing is sent, so
                // no timeout is started.
                snmpPacket = BuildSnmpPacket(kind);
            }
            catch (Exception ex)
            {
                OnError(50004, ex);
                return;
            }

            // receiveUdpPacket is assigned before the stopwatch starts, and both happen under the
            // caller's lock, so Tick sees a consistent pair.
            try
            {
                // Send the packet
                var udpTransfer = UdpTransferFactory.GetTransfer(0);
                // Wait for asynchronous completion
                receiveUdpPacket = udpTransfer.Send(snmpPacket, destinationIp, 161,
                    true, new UdpCallbackDelegate(ReceiveMessageCompletedCallback));
                // Start timeout counter
                this.stopWatch = Stopwatch.StartNew();
            }
            catch (SocketException se)
            {
                // Socket failures are translated to the scanner's error codes by
                // GetSocketErrorCode; other failures become UnknownError.
                int errorCode = GetSocketErrorCode(se.SocketErrorCode);
                OnError(errorCode, se);
            }
            catch (Exception ex)
            {
                OnError(UnknownError, ex);
            }
        }

        /// <summary>
        /// Returns an SNMP packet.
        /// </summary>
        private byte[] BuildSnmpPacket(RequestKind kind)
        {
            SnmpMessage snmpPacket;
            // The discovery message is sent as built, with no OIDs and no PDU type from the
            // options.
            if (kind == RequestKind.Discovery)
            {
                // Report messages are just an SNMP discovery message
                snmpPacket = SnmpV3Message.BuildSnmpDiscoveryMessage();
            }
            else
            {
                // Build SNMP packet
                snmpPacket = BuildRealSnmpPacket();
                // Add OIDs
                foreach (string oid in options.OidList)
                {
                    // Each configured OID becomes one varbind in the request, in list order.
                    snmpPacket.GetPdu().GetVarBindList().Add(oid);
                }
                // The PDU type is taken from the options, so the same OID list can be sent as Get,
                // GetNext or another type.
                snmpPacket.GetPdu().SetPduType(options.PduType);
            }

            // Return the encoded packet
            return snmpPacket.Encode();
        }

        /// <summary>
        /// Builds a "real" (non-report) SNMP packet.
        /// </summary>
        private SnmpMessage BuildRealSnmpPacket()
        {
            switch (this.options.Version)
            {
                case SnmpVersion.SNMPv1:
                    return new SnmpV1Message(options.Community);

                case SnmpVersion.SNMPv2:
                    return new SnmpV2Message(options.Community);

                case SnmpVersion.SNMPv3:
                    var v3 = new SnmpV3Message();
                    // Selects the security level: privacy is applied only together with
                    // authentication, and without authentication a non-empty user name still
                    // selects the user-only form.
                    if (options.Authentication != AuthenticationMethod.None)
                    {
                        if (options.Privacy != PrivacyProtocol.None)
                        {
                            v3.AuthPriv(
                                Encoding.UTF8.GetBytes(options.UserName),
                                Encoding.UTF8.GetBytes(options.AuthPassword),
                                options.Authentication,
                                Encoding.UTF8.GetBytes(options.PrivacyPassword),
                                options.Privacy);
                        }
                        else
                        {
                            v3.AuthNoPriv(
                                Encoding.UTF8.GetBytes(options.UserName),
                                Encoding.UTF8.GetBytes(options.AuthPassword),
                                options.Authentication);
                        }
                    }
                    else if (!string.IsNullOrEmpty(options.UserName))
                    {
                        v3.NoAuthNoPriv(Encoding.UTF8.GetBytes(options.UserName));
                    }
                    else
                    {
                        v3.NoAuthNoPriv();
                    }
                    // Copies the discovered engine values into the request; reportMessage must
                    // already be set, which holds whenever this runs for v3 after discovery.
                    v3.GetSecurityParameters().SetAuthoritativeEngineId(reportMessage.GetSecurityParameters().GetAuthoritativeEngineId());
                    v3.GetSecurityParameters().SetEngineBoots(reportMessage.GetSecurityParameters().GetEngineBoots());
                    v3.GetSecurityParameters().SetEngineTime(reportMessage.GetSecurityParameters().GetEngineTime());
                    v3.SetContextEngineId(reportMessage.GetContextEngineId());
                    return v3;

                default:
                    // Any other version throws; SendUdpMessage reports this as 50004 and the
                    // receive callback as UnknownError.
                    throw new ApplicationException("Unsupported SNMP version: " + options.Version + StringResolver.ResolveString(2031762451));
            }
        }

        /// <summary>
        /// Called when a SNMP message has been received.
        /// </summary>
        private void ReceiveMessageCompletedCallback(byte[] buffer, int count, int port, Exception exception)
        {
            lock (locker)
            {
                try
                {
                    // A null here means Tick already timed out this request or an earlier reply
                    // was handled, so a late reply is ignored.
                    if (this.receiveUdpPacket == null)
                    {
                        // Already received response or timed out
                        return;
                    }
                    // Free receiveUdpPacket to avoid memory leak
                    this.receiveUdpPacket = null;

                    // A SocketException with MessageSize does not stop processing; the received
                    // bytes up to count are still decoded below.
                    if (exception != null)
                    {
                        var se = exception as SocketException;
                        if (se == null)
                        {
                            OnError(UnknownError, exception);
                            return;
                        }
                        if (se.SocketErrorCode != SocketError.MessageSize)
                        {
                            int errorCode = GetSocketErrorCode(se.SocketErrorCode);
                            OnError(errorCode, exception);
                            return;
                        }
                    }

                    // Is it the snmp report message?
                    if (options.Version == SnmpVersion.SNMPv3 && this.reportMessage == null)
                    {
                        reportMessage = SnmpV3Message.BuildSnmpDiscoveryMessage();
                        reportMessage.Decode(buffer, count);
                        ProcessReportMessage();
                        return;
                    }

                    // Calculate elapsed time
                    long elapsedMs = 0;
                    if (stopWatch != null)
                    {
                        stopWatch.Stop();
                        elapsedMs = stopWatch.ElapsedMilliseconds;
                    }

                    // The reply is decoded into a message built with the same version and security
                    // settings as the request.
                    SnmpMessage recSnmpPacket = BuildRealSnmpPacket();
                    recSnmpPacket.Decode(buffer, count);
                    // HandleErrors has already reported the failure whenever it returns false.
                    if (!HandleErrors(recSnmpPacket))
                    {
                        return;
                    }

                    StringBuilder resultMessage = new StringBuilder();
                    // In wizard mode every varbind is listed and success is reported with value 0,
                    // with no inactive check.
                    if (Options.IsWizard)
                    {
                        foreach (NamedValue snmpVarBind in recSnmpPacket.GetPdu())
                        {
                            resultMessage.AppendLine();
                            resultMessage.Append(snmpVarBind.GetObjectIdentifier());
                            resultMessage.Append(": ");
                            resultMessage.Append(snmpVarBind.GetData());
                        }
                        OnSucceeded(0, resultMessage.ToString());
                    }
                    else
                    {
                        // The header line is followed below by one " - oid: data" line per
                        // varbind.
                        resultMessage.Append(string.Format(" from SNMP agent {0}, byte count: {1}, time: {2}",
                            this.destinationIp, count, elapsedMs));

                        // The two flags record whether any numeric varbind fell inside or outside
                        // the inactive range; non-numeric varbinds only appear in the text.
                        bool foundInactive = false;
                        bool foundActive = false;
                        long minValue = 0;

                        foreach (NamedValue snmpVarBind in recSnmpPacket.GetPdu())
                        {
                            long value;
                            if (TryGetValue(snmpVarBind.GetData(), out value))
                            {
                                // minValue holds the smallest numeric varbind. It is reported as
                                // the result value on success.
                                if (!foundInactive && !foundActive)
                                {
                                    // Initialize the value in the first time
                                    minValue = value;
                                }
                                else
                                {
                                    // Example: numeric varbinds 30, 12 and 50 leave minValue at
                                    // 12.
                                    minValue = Math.Min(minValue, value);
                                }

                                // Check where it is a inactive value (if needed)
                                if (options.InactiveByValue && ScannerUtils.Between(value, options.InactiveMinValue, options.InactiveMaxValue))
                                {
                                    foundInactive = true;
                                }
                                else
                                {
                                    foundActive = true;
                                }
                            }

                            resultMessage.AppendLine();
                            resultMessage.Append(" - ");
                            resultMessage.Append(snmpVarBind.GetObjectIdentifier());
                            resultMessage.Append(": ");
                            resultMessage.Append(snmpVarBind.GetData());
                        }

                        string details = resultMessage.ToString();
                        // Inactive outranks active: with values 10 and 200 and an inactive range
                        // covering only 10, the result is error 50001 even though 200 counts as
                        // active.
                        if (foundInactive)
                        {
                            OnError(50001, details);
                        }
                        else if (foundActive)
                        {
                            OnSucceeded(minValue, details);
                        }
                        else
                        {
                            // Reached when no varbind held a readable number, including a reply
                            // with no varbinds.
                            OnError(50003, details);
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(UnknownError, ex);
                }
            }
        }

        /// <summary>
        /// Processes the SNMP v3 report message.
        /// </summary>
        private void ProcessReportMessage()
        {
            // The checks run in order: version, then PDU type, then a non-empty varbind list,
            // since only the first varbind's OID names the report reason.
            if (reportMessage.GetVersion() != SnmpVersion.SNMPv3)
            {
                OnError(50005,
                    "Unexpected decoded SNMP version: " + reportMessage.GetVersion() + StringResolver.ResolveString(2031762830));
                return;
            }
            if (reportMessage.GetPdu().GetPduType() != PduType.Report)
            {
                OnError(50006,
                    "Expected PDU type: " + reportMessage.GetPdu().GetPduType() + StringResolver.ResolveString(2031762830));
                return;
            }
            if (reportMessage.GetPdu().GetVarBindList().GetCount() == 0)
            {
                OnError(50007, string.Empty);
                return;
            }
            // Get error type
            ObjectIdentifier error = reportMessage.GetPdu().GetVarBindList().GetItem(0).GetObjectIdentifier();
            // usmStatsUnknownEngineIDs is the expected answer to discovery; the real request now
            // goes out as a new send, which restarts the stopwatch.
            if (error.Is(ReportOids.usmStatsUnknownEngineIDs))
            {
                // The EngineID is discovered, send the real message
                SendUdpMessage(RequestKind.Request);
                return;
            }
            // Any other report reason is turned into its error code by HandleErrors.
            HandleErrors(reportMessage);
        }

        /// <summary>
        /// Handles SNMP error messages.
        /// </summary>
        private bool HandleErrors(SnmpMessage recSnmpPacket)
        {
            // A report PDU always ends the scan with an error: the first varbind's OID selects the
            // code, and an unlisted OID gives 50007 with the OID in the text.
            if (recSnmpPacket.GetPdu().GetPduType() == PduType.Report)
            {
                if (recSnmpPacket.GetPdu().GetVarBindList().GetCount() == 0)
                {
                    OnError(50007, string.Empty);
                    return false;
                }
                ObjectIdentifier error = recSnmpPacket.GetPdu().GetVarBindList().GetItem(0).GetObjectIdentifier();
                if (error.Is(ReportOids.usmStatsUnsupportedSecLevels))
                {
                    OnError(50008, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.usmStatsNotInTimeWindows))
                {
                    OnError(50009, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.usmStatsUnknownUserNames))
                {
                    OnError(50010, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.usmStatsWrongDigests))
                {
                    OnError(50011, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.usmStatsDecryptionErrors))
                {
                    OnError(50012, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.snmpUnknownSecurityModels))
                {
                    OnError(50013, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.snmpInvalidMsgs))
                {
                    OnError(50014, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.snmpUnknownPduHandlers))
                {
                    OnError(50015, string.Empty);
                    return false;
                }
                if (error.Is(ReportOids.usmStatsUnknownEngineIDs))
                {
                    OnError(50016, string.Empty);
                    return false;
                }
                OnError(50007, StringResolver.ResolveString(2031762921) + error + StringResolver.ResolveString(2031762451));
                return false;
            }
            // Error status 0 means success; status 1 to 18 maps to 60000 plus the status, so
            // status 2 gives 60002, and larger values give 50007 with the number in the text.
            if (recSnmpPacket.GetPdu().GetErrorStatus() >= 1)
            {
                if (recSnmpPacket.GetPdu().GetErrorStatus() <= 18)
                {
                    OnError(60000 + recSnmpPacket.GetPdu().GetErrorStatus(), string.Empty);
                }
                else
                {
                    OnError(50007, StringResolver.ResolveString(2031762940) + recSnmpPacket.GetPdu().GetErrorStatus() + StringResolver.ResolveString(2031762707));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tries the value types in order: Counter64, TimeTicks, Integer, then text with a time
        /// unit; the first match gives the number and true.
        /// </summary>
        private static bool TryGetValue(SerializedValue data, out long result)
        {
            var snmpInt64 = data as Counter64Value;
            if (snmpInt64 != null)
            {
                result = snmpInt64.GetValue();
                return true;
            }
            var snmpTicks = data as TimeTicksValue;
            if (snmpTicks != null)
            {
                result = snmpTicks.GetTicks();
                return true;
            }
            var snmpInt = data as IntegerValue;
            if (snmpInt != null)
            {
                result = snmpInt.GetValue();
                return true;
            }
            var snmpTime = data as BytesValue;
            if (snmpTime != null)
            {
                var timeText = snmpTime.ToString();
                // Text of two characters or fewer is not parsed and returns false.
                if (timeText.Length > 2)
                {
                    // These units return the number as written without unit conversion, so "2 min"
                    // gives 2, and "5 sec" gives 5 while "5 sec(s)" gives 5000.
                    if (timeText.EndsWith(" ms") ||
                        timeText.EndsWith(" sec") ||
                        timeText.EndsWith(" min") ||
                        timeText.EndsWith(" hour(s)") ||
                        timeText.EndsWith(" day(s)"))
                    {
                        // The unit is cut at its space, so "12 ms" becomes "12" and "5 sec"
                        // becomes "5". The invariant culture is tried before the current one.
                        timeText = timeText.Substring(0, timeText.LastIndexOf(' '));
                        double number;
                        if (Double.TryParse(timeText,
                                NumberStyles.Number,
                                CultureInfo.InvariantCulture,
                                out number) ||
                            Double.TryParse(timeText,
                                NumberStyles.Number,
                                CultureInfo.CurrentCulture,
                                out number))
                        {
                            // The cast truncates toward zero, so "12.7 ms" gives 12.
                            result = (long)number;
                            return true;
                        }
                    }
                    else if (timeText.EndsWith(" sec(s)") ||
                             timeText.EndsWith(" second(s)"))
                    {
                        // "3 sec(s)" is cut at the unit's space to "3".
                        timeText = timeText.Substring(0, timeText.LastIndexOf(' '));
                        double number;
                        if (Double.TryParse(timeText,
                                NumberStyles.Number,
                                CultureInfo.InvariantCulture,
                                out number) ||
                            Double.TryParse(timeText,
                                NumberStyles.Number,
                                CultureInfo.CurrentCulture,
                                out number))
                        {
                            // Seconds are scaled to milliseconds: "1.5 second(s)" gives 1500.
                            result = (long)(number*1000);
                            return true;
                        }
                    }
                }
            }
            // Other value types and text that does not parse give false, so the varbind is only
            // listed in the result text.
            result = 0;
            return false;
        }

        /// <summary>
        /// Ticks this scanner.
        /// </summary>
        public override void Tick()
        {
            lock (locker)
            {
                // The timeout applies only while a request is outstanding; TimeoutSec of 5 expires
                // once more than 5000 ms have elapsed.
                if (receiveUdpPacket != null)
                {
                    // Scanning
                    if (stopWatch != null && stopWatch.ElapsedMilliseconds > Options.TimeoutSec*1000)
                    {
                        // Timeout
                        stopWatch = null;
                        // The request is cancelled and the marker cleared, so a reply that still
                        // arrives returns early in the callback.
                        receiveUdpPacket.Cancel();
                        receiveUdpPacket = null;
                        OnError(TimeoutError, string.Empty);
                    }
                }
            }
        }
    }
}
