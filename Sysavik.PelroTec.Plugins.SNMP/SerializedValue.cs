/*
 * Represents SNMP varbind values as a BER tag plus contents and converts them both ways. Decoding
 * passes a tag and its raw contents to Create, which picks the subclass. Encoding calls Encode,
 * which hands the stored tag and the subclass's GetContent to ByteWriter.WriteTlv. The integer
 * kinds share IntegerValue's shortest two's complement writer and its ToLong reader, and
 * ObjectIdentifier converts base-128 OID arcs in both directions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// A value of a varbind as SNMP carries it: a BER tag and its contents.
    /// </summary>
    public abstract class SerializedValue
    {
        private readonly byte tag;

        protected SerializedValue(byte tag)
        {
            this.tag = tag;
        }

        public byte GetTag()
        {
            return tag;
        }

        internal abstract byte[] GetContent();

        internal void Encode(ByteWriter writer)
        {
            // The tag stored at construction decides the type on the wire, so an IntegerValue
            // built with 0x41 is written as Counter32 with the same contents bytes.
            writer.WriteTlv(tag, GetContent());
        }

        /// <summary>
        /// Makes the value for a decoded tag: INTEGER (0x02), OCTET STRING (0x04), NULL (0x05),
        /// OBJECT IDENTIFIER (0x06), IpAddress (0x40), Counter32 (0x41), Gauge32/Unsigned32 (0x42),
        /// TimeTicks (0x43), Opaque (0x44), Counter64 (0x46), noSuchObject (0x80), noSuchInstance
        /// (0x81) and endOfMibView (0x82). Any other tag is kept as bytes.
        /// </summary>
        internal static SerializedValue Create(byte tag, byte[] content)
        {
            switch (tag)
            {
                case 0x02:
                case 0x41:
                case 0x42:
                    // Only INTEGER is sign-extended: contents FF give -1 for tag 0x02 but 255 for
                    // Counter32 or Gauge32.
                    return new IntegerValue(tag, IntegerValue.ToLong(content, tag != 0x02));
                case 0x43:
                    return new TimeTicksValue(IntegerValue.ToLong(content, true));
                case 0x46:
                    return new Counter64Value(IntegerValue.ToLong(content, true));
                case 0x05:
                case 0x80:
                case 0x81:
                case 0x82:
                    return new NullValue(tag);
                case 0x06:
                    return new ObjectIdentifier(content);
                case 0x40:
                    return new IpAddressValue(content);
                default:
                    return new BytesValue(tag, content);
            }
        }
    }

    /// <summary>
    /// INTEGER, and the unsigned 32-bit kinds Counter32, Gauge32 and Unsigned32.
    /// </summary>
    public class IntegerValue : SerializedValue
    {
        private readonly long value;

        public IntegerValue(byte tag, long value)
            : base(tag)
        {
            this.value = value;
        }

        public long GetValue()
        {
            return value;
        }

        internal override byte[] GetContent()
        {
            var writer = new ByteWriter();
            writer.WriteInteger(value);
            // WriteInteger produces at most 9 contents bytes, so its header is always a tag and a
            // one-byte length, and skipping 2 leaves the contents. For 128 the TLV 02 02 00 80
            // becomes 00 80, where the leading zero keeps the value positive.
            return writer.ToArray().Skip(2).ToArray();
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Big-endian contents; a signed value takes the sign of its first bit.
        /// </summary>
        internal static long ToLong(byte[] content, bool unsigned)
        {
            // Starting from -1 fills the high bits with ones, so contents FF 38 give -200 when
            // signed and 65336 when unsigned. Empty contents give 0, and bytes beyond eight shift
            // the oldest ones out.
            long result = !unsigned && content.Length > 0 && (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
                result = (result << 8) | b;
            return result;
        }
    }

    public class Counter64Value : IntegerValue
    {
        public Counter64Value(long value)
            : base(0x46, value)
        {
        }

        public override string ToString()
        {
            // A Counter64 above long.MaxValue is read into a negative long, and the cast prints
            // its unsigned value.
            return ((ulong)GetValue()).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// TimeTicks: hundredths of a second.
    /// </summary>
    public class TimeTicksValue : SerializedValue
    {
        private readonly long ticks;

        public TimeTicksValue(long ticks)
            : base(0x43)
        {
            this.ticks = ticks;
        }

        public long GetTicks()
        {
            return ticks;
        }

        internal override byte[] GetContent()
        {
            // TimeTicks contents are encoded exactly like an INTEGER's; only the tag differs.
            return new IntegerValue(0x43, ticks).GetContent();
        }

        public override string ToString()
        {
            return ticks.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// OCTET STRING (and Opaque); ToString gives its text.
    /// </summary>
    public class BytesValue : SerializedValue
    {
        private readonly byte[] bytes;

        public BytesValue(byte tag, byte[] bytes)
            : base(tag)
        {
            this.bytes = bytes;
        }

        internal override byte[] GetContent()
        {
            return bytes;
        }

        public override string ToString()
        {
            // Bytes that are not valid UTF-8 come out as replacement characters instead of
            // throwing.
            return Encoding.UTF8.GetString(bytes);
        }
    }

    public class IpAddressValue : SerializedValue
    {
        private readonly byte[] address;

        public IpAddressValue(byte[] address)
            : base(0x40)
        {
            this.address = address;
        }

        internal override byte[] GetContent()
        {
            return address;
        }

        public override string ToString()
        {
            return string.Join(".", address);
        }
    }

    /// <summary>
    /// NULL, and the SNMPv2 exceptions noSuchObject, noSuchInstance and endOfMibView.
    /// </summary>
    public class NullValue : SerializedValue
    {
        public NullValue(byte tag)
            : base(tag)
        {
        }

        internal override byte[] GetContent()
        {
            // NULL and the three exceptions have zero-length contents, so Encode writes for
            // example 05 00.
            return new byte[0];
        }

        public override string ToString()
        {
            switch (GetTag())
            {
                case 0x80: return "noSuchObject";
                case 0x81: return "noSuchInstance";
                case 0x82: return "endOfMibView";
            }
            return "Null";
        }
    }

    /// <summary>
    /// OBJECT IDENTIFIER, written as dotted text.
    /// </summary>
    public class ObjectIdentifier : SerializedValue
    {
        private readonly uint[] parts;

        public ObjectIdentifier(string oid)
            : base(0x06)
        {
            // A leading dot is allowed, as in ".1.3.6.1", but an empty or non-numeric arc makes
            // uint.Parse throw.
            parts = oid.Trim().TrimStart('.').Split('.').Select(p => uint.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            // At least two arcs are needed because GetContent packs the first two into one
            // subidentifier.
            if (parts.Length < 2 || parts[0] > 2)
                throw new FormatException("Invalid OID: " + oid);
        }

        internal ObjectIdentifier(byte[] content)
            : base(0x06)
        {
            var list = new System.Collections.Generic.List<uint>();
            uint part = 0;
            foreach (byte b in content)
            {
                // Each byte adds seven bits, and a set high bit means more bytes follow, so 81 00
                // gives 128. A last byte that still has the high bit set is dropped.
                part = (part << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0)
                    continue;
                if (list.Count == 0)
                {
                    // The first subidentifier holds X*40+Y with X capped at 2, so 0x2B (43) gives
                    // 1.3, and 180 gives 2.100.
                    uint first = Math.Min(part / 40, 2);
                    list.Add(first);
                    part -= first * 40;
                }
                list.Add(part);
                part = 0;
            }
            parts = list.ToArray();
        }

        /// <summary>
        /// True for this OID and for any OID under it, such as an instance ending in .0.
        /// </summary>
        public bool Is(ObjectIdentifier oid)
        {
            // Only the leading arcs are compared, so 1.3.6.1.2.1.1.3.0 is under 1.3.6.1.2.1.1.3,
            // but not the other way round.
            return parts.Length >= oid.parts.Length && oid.parts.SequenceEqual(parts.Take(oid.parts.Length));
        }

        internal override byte[] GetContent()
        {
            var bytes = new System.Collections.Generic.List<byte>();
            for (int i = 1; i < parts.Length; i++)
            {
                uint part = i == 1 ? parts[0] * 40 + parts[1] : parts[i];
                int start = bytes.Count;
                // Each group is inserted at the part's start, so the higher 7-bit groups come
                // first and carry the continuation bit; 300 becomes 82 2C.
                bytes.Insert(start, (byte)(part & 0x7F));
                while ((part >>= 7) != 0)
                    bytes.Insert(start, (byte)(0x80 | (part & 0x7F)));
            }
            return bytes.ToArray();
        }

        public override string ToString()
        {
            return string.Join(".", parts);
        }
    }
}
