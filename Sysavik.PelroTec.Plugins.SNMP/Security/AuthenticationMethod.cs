namespace Sysavik.PelroTec.Plugins.SNMP.Security
{
    /// <summary>
    /// Authentication method.
    /// </summary>
    public enum AuthenticationMethod
    {
        /// <summary>
        /// No authentication.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use MD5.
        /// </summary>
        MD5 = 1,

        /// <summary>
        /// Use SHA1.
        /// </summary>
        SHA1 = 2
    }
}
