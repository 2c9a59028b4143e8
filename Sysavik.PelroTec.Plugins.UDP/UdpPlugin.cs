/*
 * Registers the UDP scanner with the host: it names it, loads UdpOptions from stored settings,
 * creates UdpScanner instances and supplies the UDP editor followed by the general one.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public class UdpPlugin : Plugin
    {
        public override string Name
        {
            get { return "UDP"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new UdpOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
        {
            // The account is not used, and options must be the UdpOptions that LoadOptions
            // returns, or the cast throws.
            return new UdpScanner(address, (UdpOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new UdpPluginEditor();
            yield return new GeneralPluginEditor();
        }
    }
}
