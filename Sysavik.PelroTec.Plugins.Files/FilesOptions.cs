/*
 * Reads and writes the Files scanner settings through the options loader and writer, on top of the
 * base scanner options. The stored Measure string picks both the measurement and its unit. Save
 * writes only values that differ from the defaults, so loading the saved options gives back the
 * same settings.
 */
using System;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Files
{
  public class FilesOptions : ScannerOptions
  {
    public FilesMeasureType Measure { get; set; }
    public string Mask { get; set; }
    public int NotOlderDays { get; set; }

    public FilesOptions(IOptionsLoader loader) : base(loader)
    {
      String measureName = loader.GetStringDef("Measure", "");
      // Any other value, including a missing key read as the empty default, falls back to counting
      // files in pieces.
      if (measureName == "size")
      {
        Measure = FilesMeasureType.TotalSize;
        Unit = API.MeasurementUnit.MBytes;
      }
      else if (measureName == "speed")
      {
        Measure = FilesMeasureType.ReadSpeed;
        Unit = API.MeasurementUnit.MBytesPerSec;
      }
      else
      {
        Measure = FilesMeasureType.Count;
        Unit = API.MeasurementUnit.Pieces;
      }
      Mask = loader.GetStringDef("Mask", "");
      NotOlderDays = loader.GetIntDef("NotOlderDays", 0);
    }

    public override void Save(IOptionsWriter writer)
    {
      base.Save(writer);
      // Count writes no Measure key, and loading then takes the default branch, which gives Count
      // again.
      if (Measure == FilesMeasureType.TotalSize)
      {
        writer.SetString("Measure", "size");
      }
      else if (Measure == FilesMeasureType.ReadSpeed)
      {
        writer.SetString("Measure", "speed");
      }
      if (!String.IsNullOrEmpty(Mask))
      {
        writer.SetString("Mask", Mask);
      }
      if (NotOlderDays > 0)
      {
        writer.SetInt("NotOlderDays", NotOlderDays);
      }
    }
  }
}
