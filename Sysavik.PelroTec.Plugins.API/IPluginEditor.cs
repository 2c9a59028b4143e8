/*
 * Option editors: Init fills controls from options, and Apply writes them back.
 */
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.API {
    public interface IPluginEditor {
        void Init(ScannerOptions options);
        void Apply(ScannerOptions options);
    }
}
