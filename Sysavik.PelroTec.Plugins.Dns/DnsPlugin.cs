/*
 * Registers the DNS check with the plugin host. Options load as response-time options, each scan
 * becomes a DnsScanner built from them, and one general editor is offered.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Dns
{
	public class DnsPlugin : Plugin
	{
		public override string Name
		{
			get { return "DNS"; }
		}
		public override ScannerOptions LoadOptions(IOptionsLoader loader)
		{
			return new ResponseTimeOptions(loader);
		}
		public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
		{
			// The cast assumes the options came from LoadOptions; the account is not passed on.
			return new DnsScanner(address, (ResponseTimeOptions)options, callback, userObject);
		}
		public override IEnumerable<IPluginEditor> GetEditors()
		{
			yield return new GeneralPluginEditor();
		}
	}
}
