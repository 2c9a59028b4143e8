using System.Linq;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	[Collection("Editors")]
	public class ApiEditorTests {
		/// <summary>
		/// Adds the editors to one parent, as the host does, then Init and Apply on fresh options and
		/// returns what those options save.
		/// </summary>
		internal static string EditAndSave(ScannerOptions given, ScannerOptions target, params IPluginEditor[] editors) {
			using (var parent = new Panel()) {
				foreach (var editor in editors) parent.Controls.Add((Control)editor);
				foreach (var editor in editors) editor.Init(given);
				foreach (var editor in editors) editor.Apply(target);
			}
			var writer = new KeyValueOptions(new string[0]);
			target.Save(writer);
			return string.Join(" ", writer.Values.Select(p => p.Key + "=" + p.Value).OrderBy(p => p));
		}

		[Fact]
		public void GeneralValueAndMeasureEditorsKeepTheOptions() {
			var pairs = new[] { "Timeout=9", "CheckCount=2", "CheckDelay=300", "Unit=KBytes", "Store=Delta",
				"Regex=(\\d+)", "Multiplier=0.5", "InactiveByValue=True", "InactiveMinValue=-3", "InactiveMaxValue=7" };
			var saved = EditAndSave(new ValueOptions(new KeyValueOptions(pairs)), new ValueOptions(new KeyValueOptions(new string[0])),
				new GeneralPluginEditor(), new ValuePluginEditor(), new MeasurePluginEditor());
			Assert.Equal(string.Join(" ", pairs.OrderBy(p => p)), saved);
		}
	}
}
