using System;
using System.Linq;
using System.Windows.Forms;
using PluginHost;
using Sysavik.PelroTec.Plugins.API;
using Xunit;

namespace Sysavik.PelroTec.Plugins.Tests {
	/// <summary>
	/// Runs a plug-in as the example host joins it: LoadOptions over Key=Value pairs, CreateScanner,
	/// BeginScan, Tick until the callback.
	/// </summary>
	public static class TestHost {
		public static ScanResult Scan(string pluginClass, string address, params string[] pairs) {
			return ScanAs(pluginClass, address, Account.Empty, pairs);
		}

		public static ScanResult ScanAs(string pluginClass, string address, Account account, params string[] pairs) {
			var plugin = Program.FindPlugin(pluginClass);
			return Program.Scan(plugin, address, plugin.LoadOptions(new KeyValueOptions(pairs)), account);
		}

		/// <summary>
		/// Opens the host's edit form on the pairs, lets change act on it, applies every editor to
		/// options loaded from targetPairs and returns what those save, as sorted "Key=Value" pairs.
		/// </summary>
		public static string[] Edit(string pluginClass, string[] pairs, Action<Form> change = null, params string[] targetPairs) {
			var plugin = Program.FindPlugin(pluginClass);
			var target = plugin.LoadOptions(new KeyValueOptions(targetPairs));
			using (var form = Program.CreateEditForm(plugin, plugin.LoadOptions(new KeyValueOptions(pairs)))) {
				form.Show();
				if (change != null) change(form);
				foreach (var editor in form.Controls[0].Controls.OfType<IPluginEditor>())
					editor.Apply(target);
			}
			var saved = new KeyValueOptions(new string[0]);
			target.Save(saved);
			return saved.Values.Select(p => p.Key + "=" + p.Value).OrderBy(p => p, StringComparer.Ordinal).ToArray();
		}

		/// <summary>
		/// Clicks the form's named button and answers the modal dialog that it opens, from a timer that
		/// ticks inside the dialog's loop: types the texts into its boxes, then presses OK or Cancel.
		/// Returns the texts that the dialog showed, or null when none opened.
		/// </summary>
		public static string[] Browse(Form form, string button, bool ok, params string[] typed) {
			string[] shown = null;
			using (var timer = new Timer { Interval = 50 }) {
				timer.Tick += (s, e) => {
					var dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Modal);
					if (dialog == null) return;
					timer.Stop();
					var boxes = dialog.Controls[0].Controls.OfType<TextBox>().ToArray();
					shown = boxes.Select(b => b.Text).ToArray();
					for (int i = 0; i < Math.Min(boxes.Length, typed.Length); i++) boxes[i].Text = typed[i];
					((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
				};
				timer.Start();
				((Button)form.Controls.Find(button, true)[0]).PerformClick();
			}
			return shown;
		}
	}

	public class DnsPingTests {
		[Fact]
		public void DnsResolvesLocalhost() {
			var r = TestHost.Scan("DnsPlugin", "localhost");
			Assert.Equal(ResultState.Active, r.State);
			Assert.StartsWith("Address resolved in", r.Details);
		}

		[Fact]
		public void DnsReversesAnAddressAndRejectsAnEmptyOne() {
			var r = TestHost.Scan("DnsPlugin", "127.0.0.1");
			Assert.Equal(ResultState.Active, r.State);
			Assert.Contains(Environment.NewLine + "Host: ", r.Details);
			Assert.Equal(Scanner.EmptyAddressError, TestHost.Scan("DnsPlugin", "").ErrorCode);
		}

		[Fact]
		public void PingAnswersFromLoopback() {
			var r = TestHost.Scan("PingPlugin", "127.0.0.1");
			Assert.Equal(ResultState.Active, r.State);
			Assert.StartsWith("Reply from 127.0.0.1", r.Details);
		}
	}
}
