using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.SNMP;
using Sysavik.PelroTec.Plugins.WMI;

namespace PluginHost {
	/// <summary>
	/// Example host: does the part of the monitoring program that loads the plug-ins, and no more.
	///   scan &lt;PluginClass&gt; &lt;address&gt; [Key=Value ...] [--user U --password P]
	///   edit &lt;PluginClass&gt; [Key=Value ...]
	/// </summary>
	public static class Program {
		[STAThread]
		public static int Main(string[] args) {
			if (args.Length >= 3 && args[0] == "scan") {
				string user = "", password = null;
				var pairs = new List<string>();
				for (int i = 3; i < args.Length; i++) {
					if (args[i] == "--user" && i + 1 < args.Length) user = args[++i];
					else if (args[i] == "--password" && i + 1 < args.Length) password = args[++i];
					else pairs.Add(args[i]);
				}
				var plugin = FindPlugin(args[1]);
				var result = Scan(plugin, args[2], plugin.LoadOptions(new KeyValueOptions(pairs)), CreateAccount(user, password));
				Console.WriteLine("State: " + result.State);
				if (result.StringValue != null) Console.WriteLine("Value: " + result.StringValue);
				else Console.WriteLine("Value: " + result.LongValue);
				Console.WriteLine("Error code: " + result.ErrorCode);
				Console.WriteLine("Details: " + result.Details);
				return 0;
			}
			if (args.Length >= 2 && args[0] == "edit") {
				var plugin = FindPlugin(args[1]);
				var options = plugin.LoadOptions(new KeyValueOptions(args.Skip(2)));
				Application.Run(CreateEditForm(plugin, options));
				return 0;
			}
			Console.WriteLine("Usage: PluginHost.exe scan <PluginClass> <address> [Key=Value ...] [--user U --password P]");
			Console.WriteLine("       PluginHost.exe edit <PluginClass> [Key=Value ...]");
			return 2;
		}

		/// <summary>
		/// Finds the Plugin subclass of that class name in the assemblies beside the host and gives it
		/// an empty Translation.
		/// </summary>
		public static Plugin FindPlugin(string className) {
			var folder = AppDomain.CurrentDomain.BaseDirectory;
			foreach (var file in Directory.GetFiles(folder, "*.dll")) {
				Type[] types;
				try {
					types = Assembly.LoadFrom(file).GetTypes();
				} catch (Exception) {
					continue;
				}
				var type = types.FirstOrDefault(t => t.Name == className && typeof(Plugin).IsAssignableFrom(t) && !t.IsAbstract);
				if (type != null) {
					var plugin = (Plugin)Activator.CreateInstance(type);
					plugin.Translation = new Translation();
					return plugin;
				}
			}
			throw new ArgumentException("No plug-in class " + className + " in " + folder);
		}

		public static Account CreateAccount(string user, string password) {
			if (password == null) return new Account("", user ?? "");
			var secure = new SecureString();
			foreach (var c in password) secure.AppendChar(c);
			return new Account(user, user ?? "", secure);
		}

		/// <summary>
		/// Calls BeginScan, then Tick every 100 ms until the callback brings the result.
		/// </summary>
		public static ScanResult Scan(Plugin plugin, string address, ScannerOptions options, Account account) {
			ScanResult result = null;
			using (var done = new ManualResetEvent(false)) {
				var scanner = plugin.CreateScanner(address, account, options, (s, r, u) => {
					// Only the first report counts; a later one (a thread aborted at exit) finds done disposed.
					if (result == null) { result = r; done.Set(); }
				}, null);
				scanner.BeginScan();
				while (!done.WaitOne(100))
					scanner.Tick();
			}
			return result;
		}

		/// <summary>
		/// The editors are added to one parent before Init is called, so that an editor can find its
		/// siblings through Parent; OK applies each and prints what Save writes. The WMI and SNMP
		/// options get the program's browsers (here TextBrowser) before Init.
		/// </summary>
		public static Form CreateEditForm(Plugin plugin, ScannerOptions options) {
			var browser = new TextBrowser();
			var wmiOptions = options as WmiOptions;
			if (wmiOptions != null) wmiOptions.WmiBrowser = browser;
			var snmpOptions = options as SnmpOptions;
			if (snmpOptions != null) snmpOptions.MibBrowser = browser;
			var form = new Form { Text = plugin.Name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			var editors = plugin.GetEditors().ToList();
			foreach (var editor in editors)
				panel.Controls.Add((Control)editor);
			foreach (var editor in editors)
				editor.Init(options);
			var ok = new Button { Text = "OK" };
			ok.Click += (s, e) => {
				foreach (var editor in editors)
					editor.Apply(options);
				var writer = new KeyValueOptions(new string[0]);
				options.Save(writer);
				foreach (var pair in writer.Values)
					Console.WriteLine(pair.Key + "=" + pair.Value);
				form.Close();
			};
			panel.Controls.Add(ok);
			form.Controls.Add(panel);
			form.AcceptButton = ok;
			return form;
		}
	}

	/// <summary>
	/// Options stored as Key=Value text pairs; GetPassword reads the same pairs.
	/// </summary>
	public class KeyValueOptions : IOptionsLoader, IOptionsWriter {
		public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

		public KeyValueOptions(IEnumerable<string> pairs) {
			foreach (var pair in pairs) {
				int i = pair.IndexOf('=');
				if (i > 0) Values[pair.Substring(0, i)] = pair.Substring(i + 1);
			}
		}

		public int GetIntDef(string name, int def) {
			int v;
			return Values.ContainsKey(name) && int.TryParse(Values[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public long GetLongDef(string name, long def) {
			long v;
			return Values.ContainsKey(name) && long.TryParse(Values[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public double GetDoubleDef(string name, double def) {
			double v;
			return Values.ContainsKey(name) && double.TryParse(Values[name], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public bool GetBoolDef(string name, bool def) {
			bool v;
			return Values.ContainsKey(name) && bool.TryParse(Values[name], out v) ? v : def;
		}

		public string GetStringDef(string name, string def) {
			string v;
			return Values.TryGetValue(name, out v) ? v : def;
		}

		public string GetPassword(string name) {
			return GetStringDef(name, "");
		}

		public void SetInt(string name, int value) { Values[name] = value.ToString(CultureInfo.InvariantCulture); }
		public void SetLong(string name, long value) { Values[name] = value.ToString(CultureInfo.InvariantCulture); }
		public void SetDouble(string name, double value) { Values[name] = value.ToString("R", CultureInfo.InvariantCulture); }
		public void SetBool(string name, bool value) { Values[name] = value.ToString(); }
		public void SetString(string name, string value) { Values[name] = value; }
		public void SetPassword(string name, string value) { Values[name] = value; }
	}
}
