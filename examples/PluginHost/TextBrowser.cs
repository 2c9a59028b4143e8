using System.Linq;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.SNMP;
using Sysavik.PelroTec.Plugins.WMI;

namespace PluginHost {
	/// <summary>
	/// Stands in for the monitoring program's WMI and MIB browsers: a modal dialog that shows what it
	/// is given as editable text. OK writes the text back and returns true, Cancel returns false. No
	/// tree, no WMI or MIB lookup.
	/// </summary>
	public class TextBrowser : IWmiBrowser, IMibBrowser {
		public bool GetWmiQuery(Form ownerForm, WmiQuery wmiQuery) {
			var text = Show(ownerForm, "WMI browser", wmiQuery.Namespace, wmiQuery.Query);
			if (text == null) return false;
			wmiQuery.Namespace = text[0];
			wmiQuery.Query = text[1];
			return true;
		}

		public bool GetOidInfo(Form ownerForm, OidInfo oidInfo) {
			var text = Show(ownerForm, "MIB browser", oidInfo.OID);
			if (text == null) return false;
			oidInfo.OID = text[0];
			return true;
		}

		/// <summary>
		/// Shows a text box for each value; returns their texts after OK, null after Cancel.
		/// </summary>
		static string[] Show(Form owner, string title, params string[] values) {
			using (var dialog = new Form { Text = title, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink }) {
				var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
				var boxes = values.Select(v => new TextBox { Text = v, Width = 400 }).ToArray();
				panel.Controls.AddRange(boxes);
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				panel.Controls.Add(ok);
				panel.Controls.Add(cancel);
				dialog.Controls.Add(panel);
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				return dialog.ShowDialog(owner) == DialogResult.OK ? boxes.Select(b => b.Text).ToArray() : null;
			}
		}
	}
}
