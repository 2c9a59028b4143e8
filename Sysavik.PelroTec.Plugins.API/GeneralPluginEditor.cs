/*
 * Edits the timeout, check count and check delay of a ScannerOptions: Init loads them into the
 * spin boxes and Apply writes them back.
 */
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.API
{
    public partial class GeneralPluginEditor : UserControl, IPluginEditor
    {
        public GeneralPluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            edTimeout.Value = options.TimeoutSec;
            // Raising Minimum after Value is set lifts a stored timeout of 0 to 1.
            edTimeout.Minimum = 1;
            edCheckCount.Value = options.CheckCount;
            edCheckDelay.Value = options.CheckDelayMs;

            if (options.IsWizard)
            {
                lbCheckCount.Visible = false; edCheckCount.Visible = false;
                lbCheckDelay.Visible = false; edCheckDelay.Visible = false;
                // Wizard mode keeps only the timeout row, and the height adds a bottom margin
                // equal to its top offset.
                Height = edTimeout.Bottom + edTimeout.Top;
            }
        }

        public void Apply(ScannerOptions options)
        {
            options.TimeoutSec = (int)edTimeout.Value;
            options.CheckCount = (int)edCheckCount.Value;
            options.CheckDelayMs = (int)edCheckDelay.Value;
        }
    }
}
