/// <summary>
/// Security engine used by SNMP v3 messages.
/// </summary>
internal interface ISecurityEngine
{
	/// <summary>
	/// Encrypts a packet.
	/// </summary>
	byte[] EncryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength,
		out byte[] privacyParameters, ICryptoProvider cryptoProvider);

	/// <summary>
	/// Decrypts a packet.
	/// </summary>
	byte[] DecryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength, byte[] privacyParameters);

	/// <summary>
	/// Gets the IV length.
	/// </summary>
	int GetIvLength();

	/// <summary>
	/// Gets the digest length.
	/// </summary>
	int GetDigestLength();

	/// <summary>
	/// Gets the size of a block.
	/// </summary>
	int GetBlockSize();

	/// <summary>
	/// Gets the size of a key.
	/// </summary>
	int GetKeySize(int length);

	/// <summary>
	/// Computes a MAC.
	/// </summary>
	byte[] ComputeMac(byte[] key, byte[] engineId, byte[] data, ICryptoProvider cryptoProvider);

	/// <summary>
	/// Determines if privacy is supported.
	/// </summary>
	bool SupportsPrivacy();

	/// <summary>
	/// Localizes a key.
	/// </summary>
	byte[] LocalizeKey(byte[] password, byte[] engineId, ICryptoProvider cryptoProvider);
}
