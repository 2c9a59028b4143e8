/*
 * Editor page that shows WmiOptions in form controls and copies them back. Init is expected to run
 * first: it keeps the options' WmiBrowser for the browse button, fills the controls and, in wizard
 * mode, hides the inactive-range settings. Apply writes the trimmed namespace and query and the
 * range back into the options. UpdateState ties the range controls' enabled state to the checkbox.
 */
using System;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public partial class WmiPluginEditor : UserControl, IPluginEditor
    {
        private IWmiBrowser wmiBrowser;

        public WmiPluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            var wmiOptions = (WmiOptions) options;
            wmiBrowser = wmiOptions.WmiBrowser;
            edNamespace.Text = wmiOptions.Namespace;
            edQuery.Text = wmiOptions.Query;
            cbInactive.Checked = wmiOptions.InactiveByValue;
            // Limits are widened before Value is set, because a NumericUpDown throws on a value
            // outside its current range; any stored long can then load.
            edInactiveMin.Minimum = long.MinValue;
            edInactiveMin.Maximum = long.MaxValue;
            edInactiveMin.Value = wmiOptions.InactiveMinValue;
            edInactiveMax.Minimum = long.MinValue;
            edInactiveMax.Maximum = long.MaxValue;
            edInactiveMax.Value = wmiOptions.InactiveMaxValue;

            // In wizard mode only the namespace and query stay visible, both read-only with no
            // browse button, and the control shrinks to end just below the query box.
            if (options.IsWizard)
            {
                cbInactive.Visible = false;
                edInactiveMax.Visible = false;
                edInactiveMin.Visible = false;
                lbInactiveMax.Visible = false;
                edQuery.Enabled = false;
                edNamespace.Enabled = false;
                btWmiBrowser.Visible = false;
                // With the query box at 46 and 58 high and the namespace box at top 4, the height
                // becomes 104 + 4 = 108, leaving the same gap below as above.
                Height = edQuery.Bottom + edNamespace.Top;
            }

            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            var wmiOptions = (WmiOptions) options;
            wmiOptions.Namespace = edNamespace.Text.Trim();
            wmiOptions.Query = edQuery.Text.Trim();
            wmiOptions.InactiveByValue = cbInactive.Checked;
            // Init limits both controls to the long range, which keeps these decimal casts within
            // long.
            wmiOptions.InactiveMinValue = (long) edInactiveMin.Value;
            wmiOptions.InactiveMaxValue = (long) edInactiveMax.Value;
        }

        private void UpdateState()
        {
            edInactiveMin.Enabled = cbInactive.Checked;
            edInactiveMax.Enabled = cbInactive.Checked;
            lbInactiveMax.Enabled = cbInactive.Checked;
        }

        private void cbInactive_CheckedChanged(object sender, EventArgs e)
        {
            UpdateState();
            // Focus moves only when the box is shown and was just enabled, that is, after ticking
            // outside wizard mode.
            if (edInactiveMin.Visible && edInactiveMin.Enabled)
                edInactiveMin.Focus();
        }

        private void edQuery_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A without Shift or Alt selects the whole query text.
            if (e.KeyCode == Keys.A && e.Control && !e.Shift && !e.Alt)
                edQuery.SelectAll();
        }

        private void btWmiBrowser_Click(object sender, EventArgs e)
        {
            var wmiQuery = new WmiQuery();
            wmiQuery.Namespace = edNamespace.Text.Trim();
            wmiQuery.Query = edQuery.Text.Trim();
            // The fields are copied back only on true; either way focus returns to the query box.
            if (wmiBrowser.GetWmiQuery(FindForm(), wmiQuery))
            {
                edNamespace.Text = wmiQuery.Namespace;
                edQuery.Text = wmiQuery.Query;
            }
            edQuery.Focus();
        }
    }
}
