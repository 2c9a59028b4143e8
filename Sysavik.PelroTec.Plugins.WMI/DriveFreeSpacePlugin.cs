/*
 * Registers the free-space check with the plugin host. It names the check, builds its options from
 * a loader, creates scanners from those options, and offers the drive editor followed by the
 * general editor.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class DriveFreeSpacePlugin : Plugin
    {
        public override string Name
        {
            get { return "DriveFreeSpace"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new DriveFreeSpaceOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
        {
            // The cast expects options built by LoadOptions above; any other ScannerOptions
            // subtype throws InvalidCastException.
            return new DriveFreeSpaceScanner(address, account, (DriveFreeSpaceOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new DriveFreeSpacePluginEditor();
            yield return new GeneralPluginEditor();
        }

        public override bool IsLoginRequired
        {
            get { return true; }
        }
    }
}
