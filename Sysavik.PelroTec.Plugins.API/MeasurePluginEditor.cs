/*
 * Edits ScannerOptions.Measure through a drop-down list. Init loads the value and hides the
 * control in wizard mode, and Apply writes it back.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.API {
	public partial class MeasurePluginEditor : UserControl, IPluginEditor {
		public MeasurePluginEditor() {
			InitializeComponent();
		}

		public void Init(ScannerOptions options) {
			Measure = options.Measure;
			if (options.IsWizard) {
				Visible = false;
				Height = 0;
			}
		}

		public void Apply(ScannerOptions options) {
			options.Measure = Measure;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MeasureType Measure {
			// The list index is cast to the enum, so item order must follow MeasureType values.
			get { return (MeasureType) edMeasure.SelectedIndex; }
			set { edMeasure.SelectedIndex = (int) value; }
		}
	}
}
