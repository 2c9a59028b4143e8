/*
 * Registers the Ping plugin. It loads response-time options, creates a PingScanner from those
 * options for each address, and offers a single general editor.
 */
using Sysavik.PelroTec.Plugins.API;
using System.Collections.Generic;

namespace Sysavik.PelroTec.Plugins.ICMP
{
    public class PingPlugin : Plugin
    {
        public override string Name
        {
            get { return "Ping"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new ResponseTimeOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options,
                                              ScanCompletedCallback callback, object userObject)
        {
            // The cast relies on the options having come from LoadOptions, which returns
            // ResponseTimeOptions; any other options type throws InvalidCastException here.
            return new PingScanner(address, (ResponseTimeOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new GeneralPluginEditor();
        }
    }
}
