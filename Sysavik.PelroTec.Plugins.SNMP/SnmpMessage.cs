using System;
using System.Text;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// An SNMP message: a SEQUENCE that starts with the version; the rest depends on the version.
    /// </summary>
    public abstract class SnmpMessage
    {
        private readonly SnmpPdu pdu = new SnmpPdu();
        private SnmpVersion version;

        protected SnmpMessage(SnmpVersion version)
        {
            this.version = version;
        }

        public SnmpPdu GetPdu()
        {
            return pdu;
        }

        /// <summary>
        /// The version this message was built with, or after Decode the version it carried.
        /// </summary>
        public SnmpVersion GetVersion()
        {
            return version;
        }

        public abstract byte[] Encode();

        public void Decode(byte[] buffer, int count)
        {
            BerReader reader = new BerReader(buffer, 0, count).ReadSequence(0x30);
            version = (SnmpVersion)reader.ReadInteger();
            DecodeBody(reader, ByteWriter.Slice(buffer, 0, count));
        }

        /// <summary>
        /// Decodes what follows the version; message holds the whole message.
        /// </summary>
        internal abstract void DecodeBody(BerReader reader, byte[] message);
    }

    /// <summary>
    /// SNMPv1 message: version, community and PDU.
    /// </summary>
    public class SnmpV1Message : SnmpMessage
    {
        private string community;

        public SnmpV1Message(string community)
            : this(SnmpVersion.SNMPv1, community)
        {
        }

        protected SnmpV1Message(SnmpVersion version, string community)
            : base(version)
        {
            this.community = community;
        }

        public override byte[] Encode()
        {
            var writer = new ByteWriter();
            writer.WriteInteger((int)GetVersion());
            writer.WriteTlv(0x04, Encoding.UTF8.GetBytes(community));
            GetPdu().Encode(writer);
            writer.Wrap(0x30, 0);
            return writer.ToArray();
        }

        internal override void DecodeBody(BerReader reader, byte[] message)
        {
            if (GetVersion() == SnmpVersion.SNMPv3)
                throw new FormatException("An SNMPv3 message came for a community request");
            community = Encoding.UTF8.GetString(reader.ReadBytes(0x04));
            GetPdu().Decode(reader);
        }
    }

    /// <summary>
    /// SNMPv2c message: laid out as SNMPv1's, with version 1 on the wire.
    /// </summary>
    public class SnmpV2Message : SnmpV1Message
    {
        public SnmpV2Message(string community)
            : base(SnmpVersion.SNMPv2, community)
        {
        }
    }
}
