using System;
using System.Linq;
using System.Security.Cryptography;

namespace Sysavik.PelroTec.Plugins.SNMP.Security
{
    /// <summary>
    /// HMAC-MD5-96 and HMAC-SHA-96 of the User-based Security Model (RFC 3414), with its
    /// password-to-key and key localization.
    /// </summary>
    internal class AuthenticationProvider : ICryptoProvider
    {
        private const int MacLength = 12;
        private readonly AuthenticationMethod method;

        public AuthenticationProvider(AuthenticationMethod method)
        {
            this.method = method;
        }

        private HashAlgorithm CreateHash()
        {
            return method == AuthenticationMethod.MD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create();
        }

        /// <summary>
        /// Authentication does not encrypt; the privacy engines do.
        /// </summary>
        public byte[] Encrypt(byte[] key, byte[] iv, byte[] data)
        {
            throw new NotSupportedException("Authentication does not encrypt");
        }

        /// <summary>
        /// RFC 3414 A.2: the digest of 1 MB of the repeated password gives Ku; the localized key
        /// is the digest of Ku, the engine ID and Ku again.
        /// </summary>
        public byte[] ComputeKey(byte[] password, byte[] engineId)
        {
            byte[] ku;
            using (HashAlgorithm hash = CreateHash())
            {
                var block = new byte[64];
                int index = 0;
                for (int count = 0; count < 1048576; count += block.Length)
                {
                    for (int i = 0; i < block.Length; i++)
                        block[i] = password[index++ % password.Length];
                    hash.TransformBlock(block, 0, block.Length, null, 0);
                }
                hash.TransformFinalBlock(block, 0, 0);
                ku = hash.Hash;
            }
            byte[] data = ku.Concat(engineId).Concat(ku).ToArray();
            return ComputeDigest(data, 0, data.Length);
        }

        public int GetKeyLength()
        {
            return method == AuthenticationMethod.MD5 ? 16 : 20;
        }

        /// <summary>
        /// Checks mac against the MAC of data, which writer receives as a copy with the MAC
        /// slot at writer.MacOffset zeroed, as the MAC was computed.
        /// </summary>
        public bool VerifyMac(byte[] key, byte[] data, byte[] mac, ByteWriter writer)
        {
            writer.Write(data);
            writer.Put(writer.MacOffset, new byte[MacLength]);
            return ComputeHash(key, writer.ToArray()).SequenceEqual(mac);
        }

        /// <summary>
        /// Checks that the whole message data was authenticated with key; its MAC is at
        /// writer.MacOffset.
        /// </summary>
        public bool VerifyKey(byte[] key, byte[] data, ByteWriter writer)
        {
            if (writer.MacOffset < 0 || writer.MacOffset + MacLength > data.Length)
                return false;
            return VerifyMac(key, data, ByteWriter.Slice(data, writer.MacOffset, MacLength), writer);
        }

        /// <summary>
        /// The 12-byte MAC: the HMAC of data truncated to 96 bits.
        /// </summary>
        public byte[] ComputeHash(byte[] key, byte[] data)
        {
            using (HMAC hmac = method == AuthenticationMethod.MD5 ? (HMAC)new HMACMD5(key) : new HMACSHA1(key))
            {
                return ByteWriter.Slice(hmac.ComputeHash(data), 0, MacLength);
            }
        }

        public byte[] ComputeDigest(byte[] data, int offset, int length)
        {
            using (HashAlgorithm hash = CreateHash())
            {
                return hash.ComputeHash(data, offset, length);
            }
        }
    }
}
