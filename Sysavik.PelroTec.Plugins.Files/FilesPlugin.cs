/*
 * Registers the Files plugin with the host: it builds FilesOptions from the loader, creates one
 * FilesScanner per scan, and offers the Files editor before the general editor.
 */
using System.Collections.Generic;
using API = Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Files
{
  public class FilesPlugin : API.Plugin
  {
    public override string Name { get { return "Files"; } }

    public override API.ScannerOptions LoadOptions(API.IOptionsLoader loader)
    {
      return new FilesOptions(loader);
    }

    public override API.Scanner CreateScanner(string address, API.Account account, API.ScannerOptions options,
        API.ScanCompletedCallback callback, object userObject)
    {
      // Options must be a FilesOptions, as LoadOptions returns, or the cast throws
      // InvalidCastException; the account is not passed to the scanner.
      return new FilesScanner(address, (FilesOptions)options, callback, userObject);
    }
    
    public override IEnumerable<API.IPluginEditor> GetEditors()
    {
      yield return new FilesPluginEditor();
      yield return new API.GeneralPluginEditor();
    }

    public override bool IsLoginRequired
    {
      get { return true; }
    }
  }
}
