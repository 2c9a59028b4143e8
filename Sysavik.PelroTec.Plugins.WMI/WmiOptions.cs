/*
 * Holds the WMI scanner settings on top of the shared scanner options, read from an IOptionsLoader
 * in the constructor and written back by Save. Loading falls back to root\WMI, an empty query, no
 * inactive check and a 0 to 0 range. Save always writes the namespace but skips every other
 * setting while it equals its default, so defaults are stored as absent keys. WmiBrowser is
 * neither loaded nor saved here.
 */
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class WmiOptions : ScannerOptions
    {
        public string Namespace { get; set; }
        public string Query { get; set; }
        public bool InactiveByValue { get; set; }
        public long InactiveMinValue { get; set; }
        public long InactiveMaxValue { get; set; }
        public IWmiBrowser WmiBrowser { get; set; }

        public WmiOptions(IOptionsLoader loader) : base(loader)
        {
            Namespace = loader.GetStringDef("Namespace", "root\\WMI");
            Query = loader.GetStringDef("Query", "");
            InactiveByValue = loader.GetBoolDef("InactiveByValue", false);
            InactiveMinValue = loader.GetLongDef("InactiveMinValue", 0);
            InactiveMaxValue = loader.GetLongDef("InactiveMaxValue", 0);
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);
            writer.SetString("Namespace", Namespace);
            if (!string.IsNullOrEmpty(Query))
                writer.SetString("Query", Query);
            if (InactiveByValue)
                writer.SetBool("InactiveByValue", InactiveByValue);
            if (InactiveMinValue != 0)
                writer.SetLong("InactiveMinValue", InactiveMinValue);
            if (InactiveMaxValue != 0)
                writer.SetLong("InactiveMaxValue", InactiveMaxValue);
        }
    }
}
