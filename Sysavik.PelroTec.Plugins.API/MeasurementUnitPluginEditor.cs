using System.ComponentModel;
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.API {
	public partial class MeasurementUnitPluginEditor : UserControl, IPluginEditor {
		public MeasurementUnitPluginEditor() {
			InitializeComponent();
		}

		public void Init(ScannerOptions options) {
			Unit = options.Unit;
			// In wizard mode the panel is hidden and collapsed to zero height.
			if (options.IsWizard) {
				Visible = false;
				Height = 0;
			}
		}

		public void Apply(ScannerOptions options) {
			options.Unit = Unit;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MeasurementUnit Unit {
			// The list holds the MeasurementUnit names in enum order, so the index is the value.
			get { return (MeasurementUnit) edMeasurementUnit.SelectedIndex; }
			set { edMeasurementUnit.SelectedIndex = (int) value; }
		}
	}
}
