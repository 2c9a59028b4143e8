using System.Linq;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	[Collection("Editors")]
	public class ApiEditorTests {
		/// <summary>
		/// The editors under one parent, as the host adds them: Init from the given options, Apply onto
		/// fresh ones, whose Save gives the given pairs back.
		/// </summary>
		[Fact]
		public void GeneralValueAndMeasureEditorsKeepTheOptions() {
			var pairs = new[] { "Timeout=9", "CheckCount=2", "CheckDelay=300", "Unit=KBytes", "Store=Delta",
				"Regex=(\\d+)", "Multiplier=0.5", "InactiveByValue=True", "InactiveMinValue=-3", "InactiveMaxValue=7" };
			var target = new ValueOptions(new KeyValueOptions(new string[0]));
			var editors = new IPluginEditor[] { new GeneralPluginEditor(), new ValuePluginEditor(), new MeasurePluginEditor() };
			using (var parent = new Panel()) {
				foreach (var editor in editors) parent.Controls.Add((Control)editor);
				foreach (var editor in editors) editor.Init(new ValueOptions(new KeyValueOptions(pairs)));
				foreach (var editor in editors) editor.Apply(target);
			}
			var saved = new KeyValueOptions(new string[0]);
			target.Save(saved);
			Assert.Equal(pairs.OrderBy(p => p), saved.Values.Select(p => p.Key + "=" + p.Value).OrderBy(p => p));
		}
	}
}
