/*
 * Registers the URI plugin. It builds UriOptions from stored settings and creates a UriScanner,
 * which casts the options back to UriOptions. It supplies three editors in a fixed order, with
 * UriPluginEditor first, and reports that a login is required.
 */
using System.Collections.Generic;

using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Web {
	public class UriPlugin : Plugin {
		public override string Name { get { return "URI"; } }

		public override ScannerOptions LoadOptions(IOptionsLoader loader) {
			return new UriOptions(loader);
		}

		public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject) {
			return new UriScanner(address, account, (UriOptions)options, callback, userObject);
		}

		public override IEnumerable<IPluginEditor> GetEditors() {
			yield return new UriPluginEditor();
			yield return new ValuePluginEditor();
			yield return new GeneralPluginEditor();
		}

		public override bool IsLoginRequired { get { return true; } }
	}
}
