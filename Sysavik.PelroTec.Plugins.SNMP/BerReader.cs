using System;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// Reads BER values from a part of a buffer. A constructed value is read as a new reader over
    /// its contents; positions are always offsets in the whole buffer.
    /// </summary>
    internal class BerReader
    {
        private readonly byte[] buffer;
        private readonly int end;
        private int position;

        public BerReader(byte[] buffer, int offset, int count)
        {
            this.buffer = buffer;
            this.position = offset;
            this.end = offset + count;
        }

        public int Position
        {
            get { return position; }
        }

        public bool AtEnd
        {
            get { return position >= end; }
        }

        /// <summary>
        /// Reads a tag and a length, leaving the position at the contents.
        /// </summary>
        public int ReadHeader(out byte tag)
        {
            tag = ReadByte();
            int length = ReadByte();
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                if (count == 0 || count > 3)
                    throw new FormatException("Unsupported BER length at offset " + position);
                length = 0;
                while (count-- > 0)
                    length = (length << 8) | ReadByte();
            }
            if (length > end - position)
                throw new FormatException("BER value runs past the end of the message");
            return length;
        }

        /// <summary>
        /// Reads a constructed value (or an OCTET STRING that holds one) as a reader over its contents.
        /// </summary>
        public BerReader ReadConstructed(out byte tag)
        {
            int length = ReadHeader(out tag);
            var reader = new BerReader(buffer, position, length);
            position += length;
            return reader;
        }

        public BerReader ReadSequence(byte expectedTag)
        {
            byte tag;
            var reader = ReadConstructed(out tag);
            Expect(expectedTag, tag);
            return reader;
        }

        public byte[] ReadBytes(byte expectedTag)
        {
            byte tag;
            byte[] content = ReadContent(out tag);
            Expect(expectedTag, tag);
            return content;
        }

        public long ReadInteger()
        {
            return IntegerValue.ToLong(ReadBytes(0x02), false);
        }

        public SerializedValue ReadValue()
        {
            byte tag;
            byte[] content = ReadContent(out tag);
            return SerializedValue.Create(tag, content);
        }

        private byte[] ReadContent(out byte tag)
        {
            int length = ReadHeader(out tag);
            byte[] content = ByteWriter.Slice(buffer, position, length);
            position += length;
            return content;
        }

        private byte ReadByte()
        {
            if (position >= end)
                throw new FormatException("Unexpected end of the BER data");
            return buffer[position++];
        }

        private static void Expect(byte expectedTag, byte tag)
        {
            if (tag != expectedTag)
                throw new FormatException(string.Format("Expected BER tag 0x{0:X2}, found 0x{1:X2}", expectedTag, tag));
        }
    }
}
