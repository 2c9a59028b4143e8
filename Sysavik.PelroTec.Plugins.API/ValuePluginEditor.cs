/*
 * Edits ValueOptions: Init copies the regex, unit, multiplier and inactive range into the
 * controls, and Apply copies them back with the regex trimmed. Both cast to ValueOptions, so any
 * other ScannerOptions type throws InvalidCastException. The range fields are enabled only while
 * the checkbox is ticked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.API {
	public partial class ValuePluginEditor : UserControl, IPluginEditor {
		public ValuePluginEditor() {
			InitializeComponent();
		}

		public void Init(ScannerOptions options) {
			var opt = (ValueOptions)options;
			edRegEx.Text = opt.Regex;
			Unit = opt.Unit;
			// Bounds are widened before Value is set, because NumericUpDown throws for values
			// outside Minimum and Maximum.
			edMultiplier.Minimum = decimal.MinValue;
			edMultiplier.Maximum = decimal.MaxValue;
			Multiplier = opt.Multiplier;
			cbInactive.Checked = opt.InactiveByValue;
			edInactiveMin.Minimum = Int64.MinValue;
			edInactiveMin.Maximum = Int64.MaxValue;
			edInactiveMin.Value = opt.InactiveMinValue;
			edInactiveMax.Minimum = Int64.MinValue;
			edInactiveMax.Maximum = Int64.MaxValue;
			edInactiveMax.Value = opt.InactiveMaxValue;
			if(options.IsWizard) {
				Visible = false;
				Height = 0;
			}
			UpdateState();
			// The handler is attached after UpdateState, so setting Checked during loading does
			// not move focus.
			cbInactive.CheckedChanged += cbInactive_CheckedChanged;
		}

		public void Apply(ScannerOptions options) {
			var opt = (ValueOptions)options;
			opt.Regex = edRegEx.Text.Trim();
			opt.Unit = Unit;
			opt.Multiplier = Multiplier;
			opt.InactiveByValue = cbInactive.Checked;
			opt.InactiveMinValue = (long)edInactiveMin.Value;
			opt.InactiveMaxValue = (long)edInactiveMax.Value;
		}

		private void UpdateState() {
			edInactiveMin.Enabled = cbInactive.Checked;
			lbInactiveMax.Enabled = cbInactive.Checked;
			edInactiveMax.Enabled = cbInactive.Checked;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MeasurementUnit Unit {
			// The index is cast to the enum, so the list order must follow MeasurementUnit values.
			get { return (MeasurementUnit) edMeasurementUnit.SelectedIndex; }
			set { edMeasurementUnit.SelectedIndex = (int) value; }
		}
        
		public double Multiplier {
			get { return (double)edMultiplier.Value; }
			set { edMultiplier.Value = (decimal)value; }
		}
		
		private void cbInactive_CheckedChanged(object sender, EventArgs e) {
			UpdateState();
			if(edInactiveMin.Enabled && edInactiveMin.Visible) {
				edInactiveMin.Focus();
			}
		}
	}
}
