/*
 * Plugs an ARP reachability check into the plugin host. It loads response-time options, builds the
 * scanner that uses them and offers one general editor.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.ARP
{
  public class ArpPlugin : Plugin
  {
    public override string Name
    {
      get { return "ARP"; }
    }

    public override ScannerOptions LoadOptions(IOptionsLoader loader)
    {
      return new ResponseTimeOptions(loader);
    }

    public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
    {
      // The account is not used, and the cast requires options of the type that LoadOptions
      // returns.
      return new ArpScanner(address, (ResponseTimeOptions)options, callback, userObject);
    }

    public override IEnumerable<IPluginEditor> GetEditors()
    {
      yield return new GeneralPluginEditor();
    }
  }
}
