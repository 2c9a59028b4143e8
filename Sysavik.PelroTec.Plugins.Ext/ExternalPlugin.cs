/*
 * Registers the external-program check with the plugin host. It names the check "External", builds
 * ExternalOptions from a loader, creates an ExternalScanner for each scan and lists the editors
 * for its settings.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Ext
{
    public class ExternalPlugin : Plugin
    {
        public override string Name
        {
            get { return "External"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new ExternalOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options,
                                              ScanCompletedCallback callback, object userObject)
        {
            // The cast only succeeds for options produced by LoadOptions above. The account
            // argument is not passed on to the scanner.
            return new ExternalScanner(address, (ExternalOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new ExternalPluginEditor();
            yield return new ValuePluginEditor();
            yield return new GeneralPluginEditor();
        }
    }
}
