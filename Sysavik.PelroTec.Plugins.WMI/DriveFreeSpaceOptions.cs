/*
 * Holds the free-space scanner's drive filter, read under the key "Drives" with an empty default,
 * and writes it back beside the base settings only when it is non-empty.
 */
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class DriveFreeSpaceOptions : ScannerOptions
    {
        public string Drives;

        public DriveFreeSpaceOptions(IOptionsLoader loader)
            : base(loader)
        {
            Drives = loader.GetStringDef("Drives", "");
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);
            // An empty filter is left unwritten, so the next load falls back to the empty default.
            if (!string.IsNullOrEmpty(Drives))
            {
                writer.SetString("Drives", Drives);
            }
        }

        public override MeasurementUnit DefaultUnit
        {
            get { return MeasurementUnit.MBytes; }
        }
    }
}
