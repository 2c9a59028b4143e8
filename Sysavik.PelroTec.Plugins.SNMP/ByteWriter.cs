using System;

/// <summary>
/// A growing byte buffer that SNMP messages are BER-encoded into. A constructed value is written
/// by writing its contents first and then calling Wrap, which inserts the tag and length in front
/// of them. MacOffset marks the 12-byte authentication parameters of an SNMPv3 message; Wrap keeps
/// it pointing at the same bytes.
/// </summary>
internal class ByteWriter
{
	private byte[] buffer = new byte[256];
	private int length;

	public int MacOffset = -1;

	public int Length
	{
		get { return length; }
	}

	public void Write(byte[] data)
	{
		Write(data, 0, data.Length);
	}

	public void Write(byte[] data, int offset, int count)
	{
		Insert(length, data, offset, count);
	}

	/// <summary>
	/// Writes a primitive value: tag, length and contents.
	/// </summary>
	public void WriteTlv(byte tag, byte[] content)
	{
		int start = length;
		Write(content);
		Wrap(tag, start);
	}

	/// <summary>
	/// Writes an INTEGER in its shortest two's complement form.
	/// </summary>
	public void WriteInteger(long value)
	{
		var bytes = new byte[9];
		int i = bytes.Length;
		do
		{
			bytes[--i] = (byte)value;
			value >>= 8;
		} while (!((value == 0 && (bytes[i] & 0x80) == 0) || (value == -1 && (bytes[i] & 0x80) != 0)));
		WriteTlv(0x02, Slice(bytes, i, bytes.Length - i));
	}

	/// <summary>
	/// Turns everything written since start into the contents of a value with this tag.
	/// </summary>
	public void Wrap(byte tag, int start)
	{
		int count = length - start;
		byte[] header;
		if (count < 0x80)
			header = new[] { tag, (byte)count };
		else if (count < 0x100)
			header = new[] { tag, (byte)0x81, (byte)count };
		else
			header = new[] { tag, (byte)0x82, (byte)(count >> 8), (byte)count };
		Insert(start, header, 0, header.Length);
		if (MacOffset >= start)
			MacOffset += header.Length;
	}

	/// <summary>
	/// Overwrites bytes already written, such as the MAC once it is computed.
	/// </summary>
	public void Put(int offset, byte[] data)
	{
		Array.Copy(data, 0, buffer, offset, data.Length);
	}

	public byte[] ToArray()
	{
		return Slice(buffer, 0, length);
	}

	public static byte[] Slice(byte[] data, int offset, int count)
	{
		var result = new byte[count];
		Array.Copy(data, offset, result, 0, count);
		return result;
	}

	private void Insert(int position, byte[] data, int offset, int count)
	{
		if (length + count > buffer.Length)
			Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + count));
		Array.Copy(buffer, position, buffer, position + count, length - position);
		Array.Copy(data, offset, buffer, position, count);
		length += count;
	}
}
