using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// An interface to show may show a MIB browser dialog box.
    /// </summary>
    public interface IMibBrowser
    {
        /// <summary>
        /// Shows a MIB browser dialog and returns the selected OID info.
        /// </summary>
        bool GetOidInfo(Form ownerForm, OidInfo oidInfo);
    }

    /// <summary>
    /// OID information.
    /// </summary>
    public class OidInfo
    {
        /// <summary>
        /// OID
        /// </summary>
        public string OID;

        /// <summary>
        /// MIB file
        /// </summary>
        public string MibFile;

        /// <summary>
        /// Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Syntax
        /// </summary>
        public string Syntax;
    }
}
