/*
 * Defines a ping check that sends several echo requests and passes if enough of them answer.
 * MultiPingOptions reads the request count, the required response count and the delay between
 * requests from the loader (defaults 3, 1 and 500) and writes them back under the same keys. The
 * plugin returns those options from LoadOptions and hands them to a new MultiPingScanner for each
 * address.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.ICMP
{
    public class MultiPingOptions : ResponseTimeOptions
    {
        public int RequestCount { get; set; }
        public int ResponseCount { get; set; }
        public int RequestDelayMs { get; set; }

        public MultiPingOptions(IOptionsLoader loader)
            : base(loader)
        {
            // Replaces whatever value the base constructor gave CheckCount.
            CheckCount = 0;
            RequestCount = loader.GetIntDef("RequestCount", 3);
            ResponseCount = loader.GetIntDef("ResponseCount", 1);
            // The key is "RequestDelay", not the property name; Save uses the same key, so a saved
            // value loads back unchanged.
            RequestDelayMs = loader.GetIntDef("RequestDelay", 500);
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);
            writer.SetInt("RequestCount", RequestCount);
            writer.SetInt("ResponseCount", ResponseCount);
            writer.SetInt("RequestDelay", RequestDelayMs);
        }
    }

    public class MultiPingPlugin : Plugin
    {
        public override string Name
        {
            get { return "MultiPing"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new MultiPingOptions(loader);
        }

        public override Scanner CreateScanner(
            string address,
            Account account,
            ScannerOptions options,
            ScanCompletedCallback callback,
            object userObject)
        {
            // The cast expects options built by LoadOptions; any other ScannerOptions type throws
            // InvalidCastException here.
            return new MultiPingScanner(
                address, (MultiPingOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new MultiPingPluginEditor();
        }
    }

}
