/*
 * Edits one SnmpOptions object through the form's controls. Init copies the options into the
 * controls and Apply writes them back, while UpdateState enables only the fields that the chosen
 * version and security levels use. Init must run before the browse button is clicked, since Init
 * supplies the MIB browser.
 */
using System;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.SNMP.Security;

namespace Sysavik.PelroTec.Plugins.SNMP
{
    /// <summary>
    /// SNMP options: OID, version with its community or SNMPv3 user and security, and the inactive
    /// range. The "..." button asks the monitoring program's MIB browser for the OID.
    /// </summary>
    public partial class SnmpPluginEditor : UserControl, IPluginEditor
    {
        private IMibBrowser mibBrowser;

        public SnmpPluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            // Throws InvalidCastException for options that are not SnmpOptions.
            var opt = (SnmpOptions)options;
            mibBrowser = opt.MibBrowser;
            // Only the first OID in the list is edited, and Apply writes it back to the same slot.
            edOid.Text = opt.OidList[0];
            // The list holds SNMPv1, SNMPv2c and SNMPv3, whose value is 3.
            edVersion.SelectedIndex = opt.Version == SnmpVersion.SNMPv3 ? 2 : (int)opt.Version;
            edCommunity.Text = opt.Community;
            edUserName.Text = opt.UserName;
            // Both lists follow their enum's order.
            edAuthentication.SelectedIndex = (int)opt.Authentication;
            edAuthPassword.Text = opt.AuthPassword;
            edPrivacy.SelectedIndex = (int)opt.Privacy;
            edPrivacyPassword.Text = opt.PrivacyPassword;
            cbInactive.Checked = opt.InactiveByValue;
            // The bounds are widened before each Value is set, because NumericUpDown rejects a
            // value outside Minimum..Maximum, and its default range of 0 to 100 would refuse
            // limits such as -5 or 1000.
            edInactiveMin.Minimum = long.MinValue;
            edInactiveMin.Maximum = long.MaxValue;
            edInactiveMin.Value = opt.InactiveMinValue;
            edInactiveMax.Minimum = long.MinValue;
            edInactiveMax.Maximum = long.MaxValue;
            edInactiveMax.Value = opt.InactiveMaxValue;
            // Called last so that every enabled state matches the loaded values, including
            // controls whose value did not change and so fired no event.
            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            var opt = (SnmpOptions)options;
            opt.OidList[0] = edOid.Text.Trim();
            // Reverses the mapping in Init: index 2 becomes SNMPv3, and indexes 0 and 1 cast
            // straight to the enum.
            opt.Version = edVersion.SelectedIndex == 2 ? SnmpVersion.SNMPv3 : (SnmpVersion)edVersion.SelectedIndex;
            opt.Community = edCommunity.Text;
            opt.UserName = edUserName.Text;
            opt.Authentication = (AuthenticationMethod)edAuthentication.SelectedIndex;
            opt.AuthPassword = edAuthPassword.Text;
            opt.Privacy = (PrivacyProtocol)edPrivacy.SelectedIndex;
            opt.PrivacyPassword = edPrivacyPassword.Text;
            opt.InactiveByValue = cbInactive.Checked;
            // NumericUpDown values are decimal; the bounds set in Init keep them within the long
            // range, so these casts do not overflow.
            opt.InactiveMinValue = (long)edInactiveMin.Value;
            opt.InactiveMaxValue = (long)edInactiveMax.Value;
        }

        /// <summary>
        /// The community serves SNMPv1 and SNMPv2c; the user and its security serve SNMPv3.
        /// </summary>
        private void UpdateState()
        {
            bool v3 = edVersion.SelectedIndex == 2;
            edCommunity.Enabled = !v3;
            edUserName.Enabled = v3;
            edAuthentication.Enabled = v3;
            // Index 0 is None in both security lists. With SNMPv3 and MD5, the authentication
            // password and the privacy list are enabled, while privacy None keeps the privacy
            // password disabled.
            edAuthPassword.Enabled = v3 && edAuthentication.SelectedIndex > 0;
            edPrivacy.Enabled = v3 && edAuthentication.SelectedIndex > 0;
            edPrivacyPassword.Enabled = edPrivacy.Enabled && edPrivacy.SelectedIndex > 0;
            edInactiveMin.Enabled = cbInactive.Checked;
            lbInactiveMax.Enabled = cbInactive.Checked;
            edInactiveMax.Enabled = cbInactive.Checked;
        }

        private void edProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void cbInactive_CheckedChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void btMibBrowser_Click(object sender, EventArgs e)
        {
            var oidInfo = new OidInfo();
            oidInfo.OID = edOid.Text.Trim();
            // A cancelled browse keeps the typed OID.
            if (mibBrowser.GetOidInfo(FindForm(), oidInfo))
                edOid.Text = oidInfo.OID;
            // Focus returns to the OID box whether or not the browse was accepted.
            edOid.Focus();
        }
    }
}
