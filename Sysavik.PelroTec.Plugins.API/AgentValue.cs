using System;
using System.Globalization;
using System.Net;
using System.Text;


namespace Sysavik.PelroTec.Plugins.API {
	public class ScannerOptions {
		public ScannerOptions(IOptionsLoader loader) {
			TimeoutSec = loader.GetIntDef("Timeout", 5);
			CheckCount = loader.GetIntDef("CheckCount", 3);
			CheckDelayMs = loader.GetIntDef("CheckDelay", 0);
			// Unit and Measure fall back to the virtual DefaultUnit/DefaultMeasure, so a subclass
			// override already applies here during base construction.
			Unit = UnitFromString(loader.GetStringDef("Unit", ""));
			Measure = MeasureFromString(loader.GetStringDef("Store", ""));
		}

		public bool IsWizard { get; set; }

		/// <summary>
		/// Число секунд для таймаута операции.
		/// </summary>
		public int TimeoutSec { get; set; }

		/// <summary>
		/// Во сколько проходов проверка должна быть успешна, чтобы значение считалось валидным.
		/// </summary>
		public int CheckCount { get; set; }

		/// <summary>
		/// Задержка между проходами.
		/// </summary>
		public int CheckDelayMs { get; set; }

		/// <summary>
		/// Единица измерения для отрисовки на графике.
		/// </summary>
		public MeasurementUnit Unit { get; set; }

		public virtual MeasurementUnit DefaultUnit { get { return MeasurementUnit.None; } }

		/// предподсчёты
		public MeasureType Measure { get; set; }

		public virtual MeasureType DefaultMeasure { get { return MeasureType.Current; } }

		/// <summary>
		/// Only Timeout is always written. Every other key is written only when it differs from the
		/// default the constructor loads, so those defaults must stay in step.
		/// </summary>
		public virtual void Save(IOptionsWriter writer) {
			writer.SetInt("Timeout", TimeoutSec);
			if (CheckCount != 3)
				writer.SetInt("CheckCount", CheckCount);
			// A zero or negative delay is not stored and reloads as 0.
			if (CheckDelayMs > 0)
				writer.SetInt("CheckDelay", CheckDelayMs);
			if (Unit != DefaultUnit)
				writer.SetString("Unit", UnitToString(Unit));
			if (Measure != DefaultMeasure)
				writer.SetString("Store", MeasureToString(Measure));
		}

		/// <summary>
		/// Unit names match case-insensitively. An empty or unknown name gives DefaultUnit.
		/// </summary>
		private MeasurementUnit UnitFromString(string s) {
			MeasurementUnit unit;
			if (Enum.TryParse(s, true, out unit))
				return unit;
			return DefaultUnit;
		}

		private string UnitToString(MeasurementUnit unit) {	return Enum.GetName(typeof(MeasurementUnit), unit); }

		private MeasureType MeasureFromString(string s) {
			MeasureType measure;
			if (Enum.TryParse(s, true, out measure))
				return measure;
			return DefaultMeasure;
		}

		private string MeasureToString(MeasureType measure) {
			return Enum.GetName(typeof(MeasureType), measure);
		}
	}

	public class ValueOptions : ScannerOptions {
		public ValueOptions(IOptionsLoader loader) : base(loader) {
			Regex = loader.GetStringDef("Regex", "");
			Multiplier = loader.GetDoubleDef("Multiplier", 1.0);
			// These unit names become a base unit plus a multiplier, replacing the Multiplier read
			// above. For example, "HundredMkSec" loads as MkSec with Multiplier 100, and the next
			// Save writes Unit "MkSec" and Multiplier 100.
			var s = loader.GetStringDef("Unit", "");
			switch (s) {
				case "TenNSec":
					Unit = MeasurementUnit.NSec;
					Multiplier = 10;
					break;
				case "HundredNSec":
					Unit = MeasurementUnit.NSec;
					Multiplier = 100;
					break;
				case "TenMkSec":
					Unit = MeasurementUnit.MkSec;
					Multiplier = 10;
					break;
				case "HundredMkSec":
					Unit = MeasurementUnit.MkSec;
					Multiplier = 100;
					break;
				case "HundredMSec":
					Unit = MeasurementUnit.MSec;
					Multiplier = 100;
					break;
			}
			InactiveByValue = loader.GetBoolDef("InactiveByValue", false);
			InactiveMinValue = loader.GetLongDef("InactiveMinValue", 0);
			InactiveMaxValue = loader.GetLongDef("InactiveMaxValue", 0);
		}

		public override void Save(IOptionsWriter writer) {
			base.Save(writer);
			if (!string.IsNullOrEmpty(Regex))
				writer.SetString("Regex", Regex);
			// The tolerance stops rounding noise near 1.0 from being written back.
			if (Math.Abs(Multiplier - 1.0) > 1e-10)
				writer.SetDouble("Multiplier", Multiplier);
			if (InactiveByValue)
				writer.SetBool("InactiveByValue", InactiveByValue);
			if (InactiveMinValue != 0)
				writer.SetLong("InactiveMinValue", InactiveMinValue);
			if (InactiveMaxValue != 0)
				writer.SetLong("InactiveMaxValue", InactiveMaxValue);
		}

		/// <summary>
		/// Регулярное выражения для обработки полученного ответа в нужное строковое значение.
		/// </summary>
		public string Regex { get; set; }

		/// <summary>
		/// Множитель для перевода из Regex в единицы измерения. Может быть дробным.
		/// </summary>
		public double Multiplier { get; set; }

		/// <summary>
		/// Неактивен по значению.
		/// </summary>
		public bool InactiveByValue { get; set; }

		/// <summary>
		/// Минимальное значение, при котором пример считается неактивным.
		/// </summary>
		public long InactiveMinValue { get; set; }

		/// <summary>
		/// Максимальное значение, при котором пример считается неактивным.
		/// </summary>
		public long InactiveMaxValue { get; set; }
	}

	public class ProxySettings {
		public enum ProxyType {
			None,
			HTTP,
			SOCKS5
		}

		public const int DefaultPort = 1080;

		public bool Use;

		public string Host = "";

		public int Port = DefaultPort;

		public string User = "";

		public string Password = "";

		public ProxySettings() {
		}

		/// <summary>
		/// Fields are copied one by one. Strings are immutable, so the copy does not change when
		/// the source is later edited.
		/// </summary>
		public ProxySettings(ProxySettings from) {
			LoadFrom(from);
		}

		public ProxySettings Clone() {
			return new ProxySettings(this);
		}

		public void LoadFrom(ProxySettings from) {
			Use = from.Use;
			Host = from.Host;
			Port = from.Port;
			User = from.User;
			Password = from.Password;
		}

		public void Clear() {
			Use = false;
			Host = "";
			Port = DefaultPort;
			User = "";
			Password = "";
		}
	}


	public static class ScannerUtils {
		/// <summary>
		/// extract "google.com" from "http://google.com/page" or "google.com:8080" or "[::1]" or "[::1]:80"
		/// 
		/// IPv6 без [] считается одним адресом без порта...
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public static string GetHostFromAddress(string address) {
			if (string.IsNullOrEmpty(address))
				return "";

			if (address.StartsWith("\"") && address.EndsWith("\""))
				address = address.Substring(1, address.Length - 2);

			// UNC path: the host is the text up to the next slash, so "\\srv\share" gives "srv".
			if (address.StartsWith(@"\\", StringComparison.Ordinal) || address.StartsWith("//", StringComparison.Ordinal)) {
				// this is an UNC path
				if (address.Length == 2)
					return "";
				int pos = address.IndexOfAny(new[] {'\\', '/'}, 2);
				if (pos >= 0)
					return address.Substring(2, pos - 2);
				return address.Substring(2);
			}

			int protoidx = address.IndexOf("://", StringComparison.Ordinal);
			if (protoidx >= 0) {
				protoidx += 3;
				if (protoidx >= address.Length)
					return "";
				int slashidx = address.IndexOfAny(new[] {'\\', '/'}, protoidx);
				// cannot contain "\" return "about:blank"
				if (slashidx >= 0)
					address = address.Substring(protoidx, slashidx - protoidx);
				else
					address = address.Substring(protoidx);
			}

			// this is an IPv6 address...
			if (address.StartsWith("[", StringComparison.Ordinal) && address.Length > 1) {
				// "[::1]:80" and "[::1]" both give "::1", without brackets.
				int j = address.IndexOf(']', 1);
				if (j >= 0)
					return address.Substring(1, j - 1);
			}

			// что-то жутко непонятное, считаем что пришёл IPv6 без []...
			protoidx = address.IndexOf(':');
			// Two or more colons without brackets are taken as a bare IPv6 address and returned
			// whole, so "fe80::1" stays as is.
			if (protoidx >= 0 && protoidx < address.Length - 1 && address.IndexOf(':', protoidx + 1) >= 0)
				return address;

			// if something goes wrong there
			int idx = address.IndexOf(':');
			return idx >= 0 ? address.Substring(0, idx) : address;
		}

		public static int GetPortFromAddressDef(string address, int defaultPort) {
			// какой порт батюшка?
			if (string.IsNullOrEmpty(address) || address.IndexOf(':') < 0)
				return defaultPort;

			if (address.StartsWith("\"") && address.EndsWith("\""))
				address = address.Substring(1, address.Length - 2);

			// по \\host\path или //host/path без протоколов порт угадать затруднительно...
			if (address.StartsWith(@"\\", StringComparison.Ordinal) || address.StartsWith("//", StringComparison.Ordinal)) {
				// неопределённый порт
				return defaultPort;
			}

			int protoidx = address.IndexOf("://", StringComparison.Ordinal);
			if (protoidx >= 0) {
				protoidx += 3;
				if (protoidx >= address.Length) {
					// неопределённый порт
					return defaultPort;
				}
				int slashidx = address.IndexOfAny(new[] {'\\', '/'}, protoidx);
				// cannot contain "\" return "about:blank"
				if (slashidx >= 0)
					address = address.Substring(protoidx, slashidx - protoidx);
				else
					address = address.Substring(protoidx);
			}

			// this is an IPv6 address...
			if (address.StartsWith("[", StringComparison.Ordinal) && address.Length > 1) {
				int j = address.IndexOf(']', 1);
				// The port must follow "]:" directly. "[::1]:80" gives 80, while "[::1]" and
				// "[::1]:" give the default.
				if (j >= 0 && j + 2 < address.Length && address[j + 1] == ':') {
					// these must be an IPv6:Port address
					var s = address.Substring(j + 2);
					int port;
					if (int.TryParse(s, out port))
						return port;
				}
				// неопределённый порт
				return defaultPort;
			}

			// возможно IPv6 без [] или IPv6:Port без []...
			protoidx = address.IndexOf(':');
			// A bare IPv6 address cannot be told apart from address:port, so the default is used.
			if (protoidx >= 0 && protoidx < address.Length - 1 && address.IndexOf(':', protoidx + 1) >= 0) {
				// неопределённый порт
				return defaultPort;
			}

			// "host:8080" gives 8080. A non-numeric tail gives the default.
			if (protoidx >= 0 && protoidx + 1 < address.Length) {
				var s = address.Substring(protoidx + 1);
				int port;
				if (int.TryParse(s, out port))
					return port;
			}

			// неопределённый порт
			return defaultPort;
		}

		/// В случае проблем с кодировкой выражение address.Replace("http://", "") может превратить
		/// http://яндекс.рус/  -> рус/
		public static WebRequest CreateRequest(string address) {
			var mapping = new IdnMapping();
			var uri = new Uri(address);
			var builder = new UriBuilder(uri);
			// The host is converted to its IDN ASCII form before the request is created. new Uri
			// throws on a relative or malformed address.
			builder.Host = mapping.GetAscii(builder.Host);
			return WebRequest.Create(builder.Uri);
		}

		public static string SecureStringToString(System.Security.SecureString password) {
			if (password == null || password.Length == 0)
				return "";
			IntPtr ptr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password);
			var res = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(ptr);
			System.Runtime.InteropServices.Marshal.FreeBSTR(ptr);
			return res;
		}

		public static bool Between(long value, long from, long to) {
			// Inclusive and order-insensitive: Between(5, 10, 0) is true.
			return value >= Math.Min(from, to) && value <= Math.Max(from, to);
		}

		/// <summary>
		/// По аналогии с FindFirstNotDigit
		/// </summary>
		public static int FindFirstNumber(string s) {
			int len = s.Length;
			for (int i = 0; i < len; i++) {
				if (IsNumber(s, i))
					return i;
			}
			return -1;
		}

		private static bool IsNumber(string s, int i) {
			char ch = s[i];
			if (char.IsDigit(ch))
				return true;
			// A sign or separator counts only when a digit follows, so "-5" qualifies and "-x"
			// does not.
			if (ch == '-' || ch == '+' || ch == '.' || ch == ',') {
				if (i < s.Length - 1) {
					return char.IsDigit(s[i + 1]);
				}
			}
			return false;
		}

		/// <summary>
		/// parse long or string
		/// </summary>
		public static bool TryParseLong(string s, string regex, double k, out long longValue, out string stringValue) {
			// Returns true only when a number was produced. stringValue carries the non-numeric
			// text, and is null when the input is empty or the regex does not match.
			longValue = 0;
			stringValue = null;
			if (string.IsNullOrEmpty(s))
				return false;

			double dbl;
			if (!string.IsNullOrEmpty(regex)) {
				s = FindRegex(s, regex);
				if (string.IsNullOrEmpty(s))
					return false;
				if (TryParseDouble(s, out dbl)) {
					// The cast truncates toward zero: "2.7" with k = 10 gives 27, and "1.25" with
					// k = 1 gives 1.
					longValue = (long) (dbl*k);
					return true;
				}
				stringValue = s;
				return false;
			}

			// Ветка будет выполняться только когда impExpression не задан, что бы могло упасть при обработке string.Format("{0,10:N1}%", (double)sysLoad / 10)
			if (TryParseDouble(s, out dbl)) {
				longValue = (long) (dbl*k);
				return true;
			}

			if (!IsNumber(s, 0)) {
				stringValue = s;
				return false;
			}

			// Scan the leading number: a sign only at the start, the first '.' or ',' as the
			// decimal point, apostrophes skipped. So "12'345 ms" gives 12345, "1,5%" gives 1.5,
			// and "1.2.3" gives 1.2.
			var sb = new StringBuilder();
			bool wasPoint = false;
			foreach (char ch in s) {
				if (char.IsDigit(ch) || ((ch == '-' || ch == '+') && sb.Length == 0)) {
					sb.Append(ch);
					continue;
				}
				if (ch == '.' || ch == ',') {
					if (!wasPoint) {
						sb.Append('.');
						wasPoint = true;
						continue;
					}
				}
				if (ch != '\'')
					break;
			}

			if (TryParseDouble(sb.ToString(), out dbl)) {
				longValue = (long) (dbl*k);
				return true;
			}
			stringValue = s;
			return false;
		}

		/// может превратить а1.2 в 12, но не важно
		private static string FindRegex(string s, string regex) {
			if (string.IsNullOrEmpty(s))
				return null;
			var regexObj = new System.Text.RegularExpressions.Regex(regex);
			var matchResults = regexObj.Match(s);
			string res = null;
			// учитывается случай когда result1 = ;
			foreach (System.Text.RegularExpressions.Group group in matchResults.Groups)
				if (group.Success)
					res = group.Value;
			// The last successful group wins, so a capture group takes precedence over the whole
			// match.
			return res;
		}

		/// <param name="s"></param>
		/// <param name="d">точка или запятая не важно</param>
		/// <returns></returns>
		private static bool TryParseDouble(string s, out double d) {
			// Invariant culture is tried first, then the current culture. No thousands separator is
			// allowed, so "1,5" is not read as 15 but falls to the culture that has a decimal comma.
			const NumberStyles style = NumberStyles.Number & ~NumberStyles.AllowThousands;
			return double.TryParse(s, style, CultureInfo.InvariantCulture, out d)
				|| double.TryParse(s, style, CultureInfo.CurrentCulture, out d);
		}

		/// <summary>
		/// заменяет "%ADDRESS%" на address
		/// заменяет "%IP%" на ip
		/// заменяет "%HOST%" на host
		/// </summary>
		/// <param name="s"></param>
		/// <param name="address"></param>
		/// <returns></returns>
		public static string ReplaceMacros(string s, string address) {
			if (s.IndexOf('%') >= 0) {
				if (s.Contains("%ADDRESS%"))
					s = s.Replace("%ADDRESS%", address);
				if (s.Contains("%IP%")) {
					string host = GetHostFromAddress(address); // IPv6 whitout []
					// %IP% is filled only from the cache or an IPv4 literal. No lookup is made, so
					// an unresolved host leaves it in place.
					var addresses = DnsCache.GetIPAddresses(host);
					if (addresses != null && addresses.Length > 0)
						s = s.Replace("%IP%", addresses[0].ToString());
				}
				if (s.Contains("%HOST%")) {
					string host = GetHostFromAddress(address);
					s = s.Replace("%HOST%", host);
				}
			}
			return s;
		}
	}
}
