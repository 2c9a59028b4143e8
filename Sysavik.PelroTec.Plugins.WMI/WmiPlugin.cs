/*
 * Plugin entry for the WMI scanner: it names itself "WMI", builds WmiOptions from stored settings
 * and creates a WmiScanner for each scan. CreateScanner casts the options to WmiOptions, so it
 * expects options produced by LoadOptions. GetEditors yields four editor pages in a fixed order,
 * the WMI page first.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class WmiPlugin : Plugin
    {
        public override string Name
        {
            get { return "WMI"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new WmiOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account,
                                              ScannerOptions options,
                                              ScanCompletedCallback callback,
                                              object userObject)
        {
            return new WmiScanner(
                address, account, (WmiOptions) options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new WmiPluginEditor();
            yield return new MeasurePluginEditor();
            yield return new MeasurementUnitPluginEditor();
            yield return new GeneralPluginEditor();
        }
    }
}
