/*
 * Holds the settings of an external-program check. The constructor reads each setting from an
 * options loader, falling back to a default, and Save writes them back to an options writer after
 * the base settings. ExternalScanner reads these properties when it builds and runs the command.
 */
using System.Text;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Ext
{
    public class ExternalOptions : ValueOptions
    {
        public ExternalOptions(IOptionsLoader loader)
            : base(loader)
        {
            File = loader.GetStringDef("File", "");
            // The default arguments use the %HOST% macro, which sends the scanner through
            // base.BeginScan instead of starting the program at once.
            Arguments = loader.GetStringDef("Arguments", "%HOST%");
            InactiveByExitCode = loader.GetBoolDef("InactiveByExitCode", false);
            InactiveMinExitCode = loader.GetIntDef("InactiveMinExitCode", 0);
            InactiveMaxExitCode = loader.GetIntDef("InactiveMaxExitCode", 0);
            ExtractValue = loader.GetBoolDef("ExtractValue", false);
            ValuePrefix = loader.GetStringDef("ValuePrefix", "");
            // This name is passed to Encoding.GetEncoding for the program's stdout and stderr, but
            // only when ExtractValue is on.
            Encoding = loader.GetStringDef("Encoding", "UTF-8");
        }

        public string File { get; set; }

        public string Arguments { get; set; }

        public bool InactiveByExitCode { get; set; }

        public int InactiveMinExitCode { get; set; }

        public int InactiveMaxExitCode { get; set; }

        public bool ExtractValue { get; set; }

        public string ValuePrefix { get; set; }

        public string Encoding { get; set; }

        public override MeasurementUnit DefaultUnit
        {
            get { return MeasurementUnit.MSec; }
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);

            // Values equal to the constructor defaults are skipped, so loading the saved options
            // gives back the same settings. Arguments is the exception: it is written every time,
            // even when it is still the default %HOST%.
            if (!string.IsNullOrEmpty(File))
                writer.SetString("File", File);
            writer.SetString("Arguments", Arguments);

            if (InactiveByExitCode)
                writer.SetBool("InactiveByExitCode", InactiveByExitCode);
            if (InactiveMinExitCode != 0)
                writer.SetInt("InactiveMinExitCode", InactiveMinExitCode);
            if (InactiveMaxExitCode != 0)
                writer.SetInt("InactiveMaxExitCode", InactiveMaxExitCode);

            if (ExtractValue)
                writer.SetBool("ExtractValue", ExtractValue);
            if (!string.IsNullOrEmpty(ValuePrefix))
                writer.SetString("ValuePrefix", ValuePrefix);
            if (Encoding != "UTF-8")
                writer.SetString("Encoding", Encoding);
        }
    }
}
