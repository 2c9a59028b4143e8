/*
 * Maps the URI scanner's settings between the string keys of an options loader or writer and typed
 * enum properties. The constructor reads Authorization, Measure and ValuePrefix after the base
 * class has loaded its own values. Save writes them back after base.Save. Default values are left
 * out of the written keys, and the constructor reads a missing key back as that same default, so
 * these three properties survive a save and reload unchanged.
 */
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Web {
	public enum UriMeasureType {
		ConnectionTime,
		StatusCode,
		ContentLength,
		ValueFromContent,
	}

	/// <summary>
	/// The HTTP authorization types.
	/// </summary>
	public enum AuthorizationType {
		None,
		Basic,
		ByPassword,
		UseDefaultCredentials,
	}

	public class UriOptions : ValueOptions {
		public AuthorizationType Authorization { get; set; }
		public UriMeasureType Measure { get; set; }
		public string ValuePrefix { get; set; }

		public UriOptions(IOptionsLoader loader)
			: base(loader) {
			// Matching is exact and case-sensitive, so a missing key or any other text, for
			// example "Basic", falls back to None.
			string auth = loader.GetStringDef("Authorization", "");
			if (auth == "basic")
				Authorization = AuthorizationType.Basic;
			else if (auth == "password")
				Authorization = AuthorizationType.ByPassword;
			else if (auth == "windows")
				Authorization = AuthorizationType.UseDefaultCredentials;
			else
				Authorization = AuthorizationType.None;

			string measure = loader.GetStringDef("Measure", "");
			// Only content-length and the connection-time fallback force Unit, overriding whatever
			// the base class loaded; status-code and value keep the loaded unit.
			if (measure == "content-length") {
				Measure = UriMeasureType.ContentLength;
				Unit = MeasurementUnit.Bytes;
			} else if (measure == "status-code")
				Measure = UriMeasureType.StatusCode;
			else if (measure == "value")
				Measure = UriMeasureType.ValueFromContent;
			else {
				Measure = UriMeasureType.ConnectionTime;
				Unit = MeasurementUnit.MSec;
			}

			ValuePrefix = loader.GetStringDef("ValuePrefix", "");
		}

		public override void Save(IOptionsWriter writer) {
			base.Save(writer);

			// None is not written because a missing key reads back as None; the same holds for
			// ConnectionTime and for an empty prefix below.
			if (Authorization == AuthorizationType.Basic)
				writer.SetString("Authorization", "basic");
			else if (Authorization == AuthorizationType.ByPassword)
				writer.SetString("Authorization", "password");
			else if (Authorization == AuthorizationType.UseDefaultCredentials)
				writer.SetString("Authorization", "windows");

			if (Measure == UriMeasureType.ContentLength)
				writer.SetString("Measure", "content-length");
			else if (Measure == UriMeasureType.StatusCode)
				writer.SetString("Measure", "status-code");
			else if (Measure == UriMeasureType.ValueFromContent)
				writer.SetString("Measure", "value");

			if (!string.IsNullOrEmpty(ValuePrefix))
				writer.SetString("ValuePrefix", ValuePrefix);
		}
	}
}
