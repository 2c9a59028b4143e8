/*
 * Editor panel that copies UriOptions into the combo boxes and prefix box on Init, and back into
 * the options on Apply. The Authorization and Measure properties translate between enum values and
 * combo indexes, so those indexes must match the item order in the designer lists. Changing the
 * measure resets the unit and multiplier on a sibling ValuePluginEditor found through the parent's
 * controls. It also enables the prefix box and that editor only for value-from-content.
 */
using System;
using System.Windows.Forms;

using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Web {
	public partial class UriPluginEditor : UserControl, IPluginEditor {
		public UriPluginEditor() {
			InitializeComponent();
		}

		public void Init(ScannerOptions options) {
			UriOptions opt = (UriOptions)options;
			Authorization = opt.Authorization;
			Measure = opt.Measure;
			edValuePrefix.Text = opt.ValuePrefix;

			// The handler is attached after Measure has been set, so loading options does not
			// reset the sibling editor's unit and multiplier; UpdateState then sets the enabled
			// state once by hand.
			edMeasure.SelectedIndexChanged += new EventHandler(edMeasure_SelectedIndexChanged);
			UpdateState();
		}

		public void Apply(ScannerOptions options) {
			UriOptions opt = (UriOptions)options;
			opt.Authorization = Authorization;
			opt.Measure = Measure;
			opt.ValuePrefix = edValuePrefix.Text;
		}

		AuthorizationType Authorization {
			get {
				// Index order mirrors the edAuthorization items; index -1, meaning no selection,
				// falls back to None.
				switch (edAuthorization.SelectedIndex) {
					case 1:
						return AuthorizationType.Basic;
					case 2:
						return AuthorizationType.ByPassword;
					case 3:
						return AuthorizationType.UseDefaultCredentials;
					default:
						return AuthorizationType.None;
				}
			}
			set {
				switch (value) {
					case AuthorizationType.Basic:
						edAuthorization.SelectedIndex = 1;
						break;
					case AuthorizationType.ByPassword:
						edAuthorization.SelectedIndex = 2;
						break;
					case AuthorizationType.UseDefaultCredentials:
						edAuthorization.SelectedIndex = 3;
						break;
					default:
						edAuthorization.SelectedIndex = 0;
						break;
				}
			}
		}

		UriMeasureType Measure {
			get {
				switch (edMeasure.SelectedIndex) {
					case 1:
						return UriMeasureType.StatusCode;
					case 2:
						return UriMeasureType.ContentLength;
					case 3:
						return UriMeasureType.ValueFromContent;
					default:
						return UriMeasureType.ConnectionTime;
				}
			}
			set {
				switch (value) {
					case UriMeasureType.StatusCode:
						edMeasure.SelectedIndex = 1;
						break;
					case UriMeasureType.ContentLength:
						edMeasure.SelectedIndex = 2;
						break;
					case UriMeasureType.ValueFromContent:
						edMeasure.SelectedIndex = 3;
						break;
					default:
						edMeasure.SelectedIndex = 0;
						break;
				}
			}
		}

		private void edMeasure_SelectedIndexChanged(object sender, EventArgs e) {
			// Reads the newly selected measure; for example, index 2 gives ContentLength, so the
			// sibling unit becomes Bytes and the multiplier resets to 1.
			if (Measure == UriMeasureType.ConnectionTime)
				ValuePluginEditor.Unit = MeasurementUnit.MSec;
			else if (Measure == UriMeasureType.ContentLength)
				ValuePluginEditor.Unit = MeasurementUnit.Bytes;
			else
				ValuePluginEditor.Unit = MeasurementUnit.None;
			ValuePluginEditor.Multiplier = 1;
			UpdateState();
		}

		void UpdateState() {
			bool valueFromContent = (Measure == UriMeasureType.ValueFromContent);
			lbValuePrefix.Enabled = valueFromContent;
			edValuePrefix.Enabled = valueFromContent;
			ValuePluginEditor.Enabled = valueFromContent;
		}

		ValuePluginEditor ValuePluginEditor {
			get {
				// Valid only once this control has a parent; returns the first sibling
				// ValuePluginEditor, or null if there is none.
				foreach (Control c in Parent.Controls) {
					ValuePluginEditor editor = c as ValuePluginEditor;
					if (editor != null)
						return editor;
				}
				return null;
			}
		}
	}
}
