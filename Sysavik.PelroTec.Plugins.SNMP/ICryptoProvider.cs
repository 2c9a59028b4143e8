/// <summary>
/// Defines the crypto provider interface.
/// </summary>
internal interface ICryptoProvider
{
	/// <summary>
	/// Encrypts a buffer.
	/// </summary>
	byte[] Encrypt(byte[] key, byte[] iv, byte[] data);

	/// <summary>
	/// Computes a key.
	/// </summary>
	byte[] ComputeKey(byte[] password, byte[] engineId);

	/// <summary>
	/// Gets the length of a key.
	/// </summary>
	int GetKeyLength();

	/// <summary>
	/// Verifies a MAC.
	/// </summary>
	bool VerifyMac(byte[] key, byte[] data, byte[] mac, ByteWriter writer);

	/// <summary>
	/// Verifies a key.
	/// </summary>
	bool VerifyKey(byte[] key, byte[] data, ByteWriter writer);

	/// <summary>
	/// Computes a hash.
	/// </summary>
	byte[] ComputeHash(byte[] key, byte[] data);

	/// <summary>
	/// Computes a digest over a part of a buffer.
	/// </summary>
	byte[] ComputeDigest(byte[] data, int offset, int length);
}
