/*
 * Binds the port, local port and message controls to UdpOptions: Init copies the options into the
 * controls, and Apply copies them back.
 */
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public partial class UdpPluginEditor : UserControl, IPluginEditor
    {
        public UdpPluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            var opt = (UdpOptions)options;
            // Both port boxes accept 0 to 65535, so setting Value from a stored port outside that
            // range throws.
            edPort.Value = opt.Port;
            edLocalPort.Value = opt.LocalPort;
            edMessage.Text = opt.Message;
        }

        public void Apply(ScannerOptions options)
        {
            var opt = (UdpOptions)options;
            opt.Port = (int)edPort.Value;
            opt.LocalPort = (int)edLocalPort.Value;
            opt.Message = edMessage.Text;
        }
    }
}
