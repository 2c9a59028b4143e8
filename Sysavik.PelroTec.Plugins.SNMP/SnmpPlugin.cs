/*
 * Plugin entry point for SNMP: it builds SnmpOptions from a loader and passes those options to a
 * new SnmpScanner for each address.
 */
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.SNMP
{
  public class SnmpPlugin:Plugin
  {
    public override string Name
    {
      get { return StringResolver.ResolveString(2031761667); }
    }

    public override ScannerOptions LoadOptions(IOptionsLoader loader)
    {
      return new SnmpOptions(loader);
    }

    /// <summary>
    /// The options must be an SnmpOptions, such as LoadOptions returns, or the cast throws. The
    /// account argument is not passed on.
    /// </summary>
    public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
    {
      return new SnmpScanner(address, (SnmpOptions)options, callback, userObject);
    }

    /// <summary>
    /// Yields four new editors in this fixed order on each enumeration.
    /// </summary>
    public override IEnumerable<IPluginEditor> GetEditors()
    {
      yield return new SnmpPluginEditor();
      yield return new MeasurePluginEditor();
      yield return new MeasurementUnitPluginEditor();
      yield return new GeneralPluginEditor();
    }
  }
}
