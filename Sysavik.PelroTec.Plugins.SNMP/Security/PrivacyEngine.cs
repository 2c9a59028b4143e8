using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace Sysavik.PelroTec.Plugins.SNMP.Security
{
    /// <summary>
    /// The privacy side of the User-based Security Model: it signs with the authentication
    /// provider's MAC and, unless it is NoPrivacy, encrypts the scoped PDU. EngineBoots and
    /// EngineTime are the authoritative engine's, as the message carries them.
    /// </summary>
    internal abstract class PrivacyEngine : ISecurityEngine
    {
        private static long lastSalt = new Random().Next();

        public int EngineBoots;
        public int EngineTime;

        public static PrivacyEngine Create(PrivacyProtocol protocol)
        {
            switch (protocol)
            {
                case PrivacyProtocol.DES: return new CbcEngine(DES.Create(), 16);
                case PrivacyProtocol.AES128: return new AesEngine(16);
                case PrivacyProtocol.AES192: return new AesEngine(24);
                case PrivacyProtocol.AES256: return new AesEngine(32);
                case PrivacyProtocol.TripleDES: return new CbcEngine(TripleDES.Create(), 32);
            }
            return new NoPrivacy();
        }

        /// <summary>
        /// The length of the localized privacy key this engine needs.
        /// </summary>
        protected abstract int KeyLength { get; }

        public abstract byte[] EncryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength,
            out byte[] privacyParameters, ICryptoProvider cryptoProvider);

        public abstract byte[] DecryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength, byte[] privacyParameters);

        public abstract int GetBlockSize();

        public abstract int GetKeySize(int length);

        /// <summary>
        /// The salt (privacy parameters) is 8 bytes for every protocol here.
        /// </summary>
        public int GetIvLength()
        {
            return 8;
        }

        public int GetDigestLength()
        {
            return 12;
        }

        /// <summary>
        /// The MAC of the whole message with the key localized to engineId.
        /// </summary>
        public byte[] ComputeMac(byte[] key, byte[] engineId, byte[] data, ICryptoProvider cryptoProvider)
        {
            return cryptoProvider.ComputeHash(key, data);
        }

        public virtual bool SupportsPrivacy()
        {
            return true;
        }

        /// <summary>
        /// Localizes the privacy password as an authentication key; a longer key is extended by
        /// appending the digest of the key so far (draft-blumenthal-aes-usm-04, net-snmp's AES-192
        /// and AES-256).
        /// </summary>
        public virtual byte[] LocalizeKey(byte[] password, byte[] engineId, ICryptoProvider cryptoProvider)
        {
            byte[] key = cryptoProvider.ComputeKey(password, engineId);
            while (key.Length < KeyLength)
                key = key.Concat(cryptoProvider.ComputeDigest(key, 0, key.Length)).ToArray();
            return ByteWriter.Slice(key, 0, KeyLength);
        }

        protected static long NextSalt()
        {
            return Interlocked.Increment(ref lastSalt);
        }

        protected static void CheckSalt(byte[] privacyParameters)
        {
            if (privacyParameters.Length != 8)
                throw new CryptographicException("The privacy parameters are not an 8-byte salt");
        }

        protected static byte[] ToBytes(long value, int count)
        {
            var bytes = new byte[count];
            for (int i = count - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)value;
            return bytes;
        }
    }

    /// <summary>
    /// Authentication without privacy: nothing is encrypted.
    /// </summary>
    internal class NoPrivacy : PrivacyEngine
    {
        protected override int KeyLength
        {
            get { return 0; }
        }

        public override bool SupportsPrivacy()
        {
            return false;
        }

        public override byte[] EncryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength,
            out byte[] privacyParameters, ICryptoProvider cryptoProvider)
        {
            throw new NotSupportedException("No privacy protocol is set");
        }

        public override byte[] DecryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength, byte[] privacyParameters)
        {
            throw new NotSupportedException("No privacy protocol is set");
        }

        public override int GetBlockSize()
        {
            return 0;
        }

        public override int GetKeySize(int length)
        {
            return 0;
        }
    }

    /// <summary>
    /// CBC privacy: DES-CBC (RFC 3414 8.1.1; a 16-byte key, DES key then pre-IV) and 3DES-EDE
    /// (draft-reeder-snmpv3-usm-3desede; a 32-byte key, 24 key bytes then pre-IV). The salt is the
    /// engine boots and a counter; the IV is the pre-IV XOR the salt. The data is padded to whole
    /// blocks, which the BER lengths inside make harmless.
    /// </summary>
    internal class CbcEngine : PrivacyEngine
    {
        private readonly SymmetricAlgorithm algorithm;
        private readonly int keyLength;

        public CbcEngine(SymmetricAlgorithm algorithm, int keyLength)
        {
            this.algorithm = algorithm;
            this.keyLength = keyLength;
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.None;
        }

        protected override int KeyLength
        {
            get { return keyLength; }
        }

        public override int GetBlockSize()
        {
            return 8;
        }

        /// <summary>
        /// The cipher key is all of the localized key but the last block, the pre-IV.
        /// </summary>
        public override int GetKeySize(int length)
        {
            return length - GetBlockSize();
        }

        /// <summary>
        /// 3DES extends a short key by localizing the key so far as a password and appending
        /// the result (the Reeder draft); DES needs no extension.
        /// </summary>
        public override byte[] LocalizeKey(byte[] password, byte[] engineId, ICryptoProvider cryptoProvider)
        {
            byte[] key = cryptoProvider.ComputeKey(password, engineId);
            byte[] last = key;
            while (key.Length < KeyLength)
            {
                last = cryptoProvider.ComputeKey(last, engineId);
                key = key.Concat(last).ToArray();
            }
            return ByteWriter.Slice(key, 0, KeyLength);
        }

        public override byte[] EncryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength,
            out byte[] privacyParameters, ICryptoProvider cryptoProvider)
        {
            privacyParameters = ToBytes(((long)EngineBoots << 32) | (uint)NextSalt(), 8);
            var data = new byte[(length + 7) / 8 * 8];
            Array.Copy(dataBuffer, offset, data, 0, length);
            using (ICryptoTransform transform = algorithm.CreateEncryptor(GetKey(keyBuffer, keyOffset, keyLength), GetIv(keyBuffer, keyOffset, keyLength, privacyParameters)))
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public override byte[] DecryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength, byte[] privacyParameters)
        {
            CheckSalt(privacyParameters);
            if (length % GetBlockSize() != 0)
                throw new CryptographicException("The encrypted data is not whole blocks");
            using (ICryptoTransform transform = algorithm.CreateDecryptor(GetKey(keyBuffer, keyOffset, keyLength), GetIv(keyBuffer, keyOffset, keyLength, privacyParameters)))
            {
                return transform.TransformFinalBlock(dataBuffer, offset, length);
            }
        }

        private byte[] GetKey(byte[] keyBuffer, int keyOffset, int keyLength)
        {
            return ByteWriter.Slice(keyBuffer, keyOffset, GetKeySize(keyLength));
        }

        private byte[] GetIv(byte[] keyBuffer, int keyOffset, int keyLength, byte[] salt)
        {
            byte[] iv = ByteWriter.Slice(keyBuffer, keyOffset + GetKeySize(keyLength), GetBlockSize());
            for (int i = 0; i < iv.Length; i++)
                iv[i] ^= salt[i];
            return iv;
        }
    }

    /// <summary>
    /// AES in 128-bit CFB mode (RFC 3826); the IV is the engine boots, the engine time and the
    /// 8-byte salt. The key is the first 16, 24 or 32 bytes of the localized key.
    /// </summary>
    internal class AesEngine : PrivacyEngine
    {
        private readonly int keySize;

        public AesEngine(int keySize)
        {
            this.keySize = keySize;
        }

        protected override int KeyLength
        {
            get { return keySize; }
        }

        public override int GetBlockSize()
        {
            return 16;
        }

        public override int GetKeySize(int length)
        {
            return keySize;
        }

        public override byte[] EncryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength,
            out byte[] privacyParameters, ICryptoProvider cryptoProvider)
        {
            privacyParameters = ToBytes(NextSalt(), 8);
            return Transform(dataBuffer, offset, length, keyBuffer, keyOffset, privacyParameters, true);
        }

        public override byte[] DecryptPacket(byte[] dataBuffer, int offset, int length, byte[] keyBuffer, int keyOffset, int keyLength, byte[] privacyParameters)
        {
            CheckSalt(privacyParameters);
            return Transform(dataBuffer, offset, length, keyBuffer, keyOffset, privacyParameters, false);
        }

        /// <summary>
        /// CFB-128 over AES-ECB: each block is XORed with the encrypted previous cipher block.
        /// </summary>
        private byte[] Transform(byte[] data, int offset, int length, byte[] keyBuffer, int keyOffset, byte[] salt, bool encrypt)
        {
            byte[] feedback = ToBytes(((long)EngineBoots << 32) | (uint)EngineTime, 8).Concat(salt).ToArray();
            var result = new byte[length];
            var stream = new byte[16];
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform transform = aes.CreateEncryptor(ByteWriter.Slice(keyBuffer, keyOffset, keySize), new byte[16]))
                {
                    for (int block = 0; block < length; block += 16)
                    {
                        transform.TransformBlock(feedback, 0, 16, stream, 0);
                        int count = Math.Min(16, length - block);
                        for (int i = 0; i < count; i++)
                            result[block + i] = (byte)(data[offset + block + i] ^ stream[i]);
                        Array.Copy(encrypt ? result : data, encrypt ? block : offset + block, feedback, 0, count);
                    }
                }
            }
            return result;
        }
    }
}
