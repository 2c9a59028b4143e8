namespace Sysavik.PelroTec.Plugins.SNMP.Security
{
    /// <summary>
    /// Privacy protocol.
    /// </summary>
    public enum PrivacyProtocol
    {
        /// <summary>
        /// No cryptography.
        /// </summary>
        None = 0,

        /// <summary>
        /// Cryptography is Data Encryption Standard (DES).
        /// </summary>
        DES = 1,

        /// <summary>
        /// Cryptography is AES-128.
        /// </summary>
        AES128 = 2,

        /// <summary>
        /// Cryptography is AES-192.
        /// </summary>
        AES192 = 3,

        /// <summary>
        /// Cryptography is AES-256.
        /// </summary>
        AES256 = 4,

        /// <summary>
        /// Cryptography is Triple DES.
        /// </summary>
        TripleDES = 5
    }
}
