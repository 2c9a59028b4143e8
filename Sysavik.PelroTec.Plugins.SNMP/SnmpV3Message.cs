/*
 * Builds and parses SNMPv3 messages under the User-based Security Model. A caller picks a security
 * level with NoAuthNoPriv, AuthNoPriv or AuthPriv, fills the PDU and calls Encode. DecodeBody
 * parses a reply into the same object and stores the agent's engine ID, boots, time and user in
 * its SecurityParameters, so a discovery reply leaves the values that the next secured message
 * needs. Before any key or encryption step, SetEngineClock copies the engine clock into the
 * privacy engine.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Sysavik.PelroTec.Plugins.SNMP.Security;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// SNMPv3 message (RFC 3412) with the User-based Security Model (RFC 3414): global data,
    /// USM security parameters and the scoped PDU, which privacy encrypts. Authentication signs the
    /// whole message; a reply that says it is authenticated is checked, and decrypted when it says
    /// it is encrypted.
    /// </summary>
    public class SnmpV3Message : SnmpMessage
    {
        /// <summary>
        /// Bits of the msgFlags octet. The flags are never below 4, because Reportable is always
        /// set; they are 5 with authentication and 7 with privacy as well.
        /// </summary>
        private const byte AuthFlag = 1;
        private const byte PrivFlag = 2;
        private const byte ReportableFlag = 4;
        /// <summary>
        /// Shared across messages and seeded randomly; Encode takes the next value for each msgID.
        /// </summary>
        private static int lastMessageId = new Random().Next();

        private readonly SecurityParameters securityParameters = new SecurityParameters();
        private byte[] contextEngineId = new byte[0];
        private byte[] contextName = new byte[0];
        private ICryptoProvider authentication;
        private PrivacyEngine privacy;
        private byte[] authPassword;
        private byte[] privacyPassword;

        public SnmpV3Message()
            : base(SnmpVersion.SNMPv3)
        {
        }

        /// <summary>
        /// The engine ID discovery of RFC 3414 4: an unauthenticated Get with no user and no
        /// varbinds, which the agent answers with a Report carrying its engine ID, boots and time.
        /// </summary>
        public static SnmpV3Message BuildSnmpDiscoveryMessage()
        {
            var message = new SnmpV3Message();
            message.NoAuthNoPriv();
            return message;
        }

        public void NoAuthNoPriv()
        {
            NoAuthNoPriv(new byte[0]);
        }

        /// <summary>
        /// Clearing both providers makes Encode send the message unsigned and unencrypted, and
        /// makes DecodeBody skip verification; stored passwords then go unused.
        /// </summary>
        public void NoAuthNoPriv(byte[] user)
        {
            securityParameters.SetUserName(user);
            authentication = null;
            privacy = null;
        }

        public void AuthNoPriv(byte[] user, byte[] authPassword, AuthenticationMethod authentication)
        {
            AuthPriv(user, authPassword, authentication, null, PrivacyProtocol.None);
        }

        /// <summary>
        /// Encode consults the privacy engine whenever authentication is set, so both are set here
        /// together; SupportsPrivacy then decides whether the scoped PDU is encrypted.
        /// </summary>
        public void AuthPriv(byte[] user, byte[] authPassword, AuthenticationMethod authentication, byte[] privacyPassword, PrivacyProtocol privacy)
        {
            securityParameters.SetUserName(user);
            this.authentication = new AuthenticationProvider(authentication);
            this.privacy = PrivacyEngine.Create(privacy);
            this.authPassword = authPassword;
            this.privacyPassword = privacyPassword;
        }

        public SecurityParameters GetSecurityParameters()
        {
            return securityParameters;
        }

        public byte[] GetContextEngineId()
        {
            return contextEngineId;
        }

        public void SetContextEngineId(byte[] contextEngineId)
        {
            this.contextEngineId = contextEngineId;
        }

        public override byte[] Encode()
        {
            byte[] engineId = securityParameters.GetAuthoritativeEngineId();
            byte flags = ReportableFlag;
            // The scoped PDU is built separately first, because privacy encrypts exactly these
            // bytes before the outer message is assembled.
            var scopedPdu = new ByteWriter();
            scopedPdu.WriteTlv(0x04, contextEngineId);
            scopedPdu.WriteTlv(0x04, contextName);
            GetPdu().Encode(scopedPdu);
            scopedPdu.Wrap(0x30, 0);

            byte[] privacyParameters = new byte[0];
            if (authentication != null)
            {
                flags |= AuthFlag;
                if (privacy.SupportsPrivacy())
                {
                    flags |= PrivFlag;
                    // Boots and time go to the privacy engine before the key and encryption steps,
                    // which use them.
                    SetEngineClock(securityParameters);
                    byte[] key = privacy.LocalizeKey(privacyPassword, engineId, authentication);
                    byte[] plain = scopedPdu.ToArray();
                    // Encryption also produces the privacy parameters, which are written into the
                    // USM field below so the agent can decrypt.
                    byte[] encrypted = privacy.EncryptPacket(plain, 0, plain.Length, key, 0, key.Length, out privacyParameters, authentication);
                    scopedPdu = new ByteWriter();
                    // The encrypted scoped PDU is sent as an OCTET STRING in place of the plain
                    // SEQUENCE.
                    scopedPdu.WriteTlv(0x04, encrypted);
                }
            }

            var writer = new ByteWriter();
            writer.WriteInteger((int)GetVersion());
            int globalData = writer.Length;
            // The msgID, kept non-negative by the same mask used for request IDs.
            writer.WriteInteger(Interlocked.Increment(ref lastMessageId) & 0x7FFFFFFF);
            // This is msgMaxSize; it is followed by the flags octet and by msgSecurityModel 3,
            // which is USM.
            writer.WriteInteger(65507);
            writer.WriteTlv(0x04, new[] { flags });
            writer.WriteInteger(3);
            writer.Wrap(0x30, globalData);
            int usm = writer.Length;
            writer.WriteTlv(0x04, engineId);
            writer.WriteInteger(securityParameters.GetEngineBoots());
            writer.WriteInteger(securityParameters.GetEngineTime());
            writer.WriteTlv(0x04, securityParameters.GetUserName());
            // With authentication, the MAC field is written as zeros of the digest length, because
            // the MAC is computed over the message with that field zeroed.
            writer.WriteTlv(0x04, new byte[authentication != null ? privacy.GetDigestLength() : 0]);
            // At this point the offset marks the first digest byte: with a 12-byte digest and 80
            // bytes written, it is 68; without authentication it is the current length.
            writer.MacOffset = writer.Length - (authentication != null ? privacy.GetDigestLength() : 0);
            writer.WriteTlv(0x04, privacyParameters);
            writer.Wrap(0x30, usm);
            // The USM parameters travel as a SEQUENCE inside an OCTET STRING, and DecodeBody
            // unwraps them in that order.
            writer.Wrap(0x04, usm);
            writer.Write(scopedPdu.ToArray());
            writer.Wrap(0x30, 0);

            if (authentication != null)
            {
                byte[] key = authentication.ComputeKey(authPassword, engineId);
                // Signing happens last, over the finished message, and the MAC replaces the zeroed
                // field at MacOffset.
                writer.Put(writer.MacOffset, privacy.ComputeMac(key, engineId, writer.ToArray(), authentication));
            }
            return writer.ToArray();
        }

        internal override void DecodeBody(BerReader reader, byte[] message)
        {
            // A reply of any other version leaves the PDU and the security parameters unparsed.
            if (GetVersion() != SnmpVersion.SNMPv3)
                return;
            BerReader globalData = reader.ReadSequence(0x30);
            // msgID and msgMaxSize are read only to move past them.
            globalData.ReadInteger();
            globalData.ReadInteger();
            byte[] flags = globalData.ReadBytes(0x04);
            // An empty flags octet string counts as no flags.
            byte flag = flags.Length > 0 ? flags[0] : (byte)0;

            BerReader usm = reader.ReadSequence(0x04).ReadSequence(0x30);
            byte[] engineId = usm.ReadBytes(0x04);
            // The reply's engine values overwrite this message's parameters, so the decryption
            // below uses them.
            securityParameters.SetAuthoritativeEngineId(engineId);
            securityParameters.SetEngineBoots((int)usm.ReadInteger());
            securityParameters.SetEngineTime((int)usm.ReadInteger());
            securityParameters.SetUserName(usm.ReadBytes(0x04));
            byte[] mac = usm.ReadBytes(0x04);
            int macOffset = usm.Position - mac.Length;
            byte[] privacyParameters = usm.ReadBytes(0x04);

            // Verification runs only when the reply claims authentication and this message has an
            // authentication provider; an unauthenticated reply is judged at the end, once the PDU
            // type is known.
            if ((flag & AuthFlag) != 0 && authentication != null)
            {
                byte[] key = authentication.ComputeKey(authPassword, engineId);
                if (!authentication.VerifyKey(key, message, new ByteWriter { MacOffset = macOffset }))
                    throw new CryptographicException("The reply's authentication parameters do not match");
            }

            BerReader scopedPdu;
            if ((flag & PrivFlag) != 0)
            {
                if (privacy == null || !privacy.SupportsPrivacy())
                    throw new CryptographicException("The reply is encrypted, but no privacy protocol is set");
                // Loads the boots and time just read from this reply, so the key and the
                // decryption use the agent's clock.
                SetEngineClock(securityParameters);
                byte[] key = privacy.LocalizeKey(privacyPassword, engineId, authentication);
                byte[] encrypted = reader.ReadBytes(0x04);
                byte[] plain = privacy.DecryptPacket(encrypted, 0, encrypted.Length, key, 0, key.Length, privacyParameters);
                scopedPdu = new BerReader(plain, 0, plain.Length).ReadSequence(0x30);
            }
            else
            {
                scopedPdu = reader.ReadSequence(0x30);
            }
            contextEngineId = scopedPdu.ReadBytes(0x04);
            contextName = scopedPdu.ReadBytes(0x04);
            GetPdu().Decode(scopedPdu);
            // Only a Report may come back below the request's security level (RFC 3412 7.2).
            if (authentication != null && GetPdu().GetPduType() != PduType.Report && (flag & AuthFlag) == 0)
                throw new CryptographicException("The reply is not authenticated");
        }

        /// <summary>
        /// Copies boots and time into the privacy engine; both callers run it only after
        /// SupportsPrivacy has returned true.
        /// </summary>
        private void SetEngineClock(SecurityParameters parameters)
        {
            privacy.EngineBoots = parameters.GetEngineBoots();
            privacy.EngineTime = parameters.GetEngineTime();
        }
    }

    /// <summary>
    /// The USM security parameters: the authoritative engine's ID, boots and time, and the user.
    /// </summary>
    public class SecurityParameters
    {
        /// <summary>
        /// These start empty and zero, which is what a discovery message sends before any reply has
        /// filled them.
        /// </summary>
        private byte[] authoritativeEngineId = new byte[0];
        private int engineBoots;
        private int engineTime;
        private byte[] userName = new byte[0];

        public byte[] GetAuthoritativeEngineId()
        {
            return authoritativeEngineId;
        }

        public void SetAuthoritativeEngineId(byte[] authoritativeEngineId)
        {
            this.authoritativeEngineId = authoritativeEngineId;
        }

        public int GetEngineBoots()
        {
            return engineBoots;
        }

        public void SetEngineBoots(int engineBoots)
        {
            this.engineBoots = engineBoots;
        }

        public int GetEngineTime()
        {
            return engineTime;
        }

        public void SetEngineTime(int engineTime)
        {
            this.engineTime = engineTime;
        }

        public byte[] GetUserName()
        {
            return userName;
        }

        public void SetUserName(byte[] userName)
        {
            this.userName = userName;
        }
    }
}
