// Stand-in for System.Management and the WMI service behind it: Mono's System.Management throws
// NotImplementedException and no WMI service runs here. Only the members the WMI plug-ins call.
// ManagementObjectSearcher.Get evaluates a WQL SELECT (property list or *, FROM a class, WHERE of
// =, IS NULL, IS NOT NULL joined by AND and OR; names and strings compared ignoring case) over
// instances kept as text files: <repository>\<namespace folders>\<Class>.txt, the repository being
// the folder named by the environment variable WMI_REPOSITORY ("wmi" in the current directory when
// unset). A class file's first line names its properties, tab-separated; each further line is one
// instance, its values tab-separated, an empty value being NULL. Every host is answered from the
// same repository.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace System.Management {
	public class ConnectionOptions {
		public string Username { get; set; }
		public SecureString SecurePassword { get; set; }
		public TimeSpan Timeout { get; set; }
	}

	public class ManagementScope {
		public ManagementScope(string path, ConnectionOptions options) {
			Path = path;
		}

		public string Path { get; private set; }
	}

	public class EnumerationOptions {
		public TimeSpan Timeout { get; set; }
		public bool ReturnImmediately { get; set; }
		public bool Rewindable { get; set; }
		public bool EnumerateDeep { get; set; }
	}

	public class ObjectQuery {
		public ObjectQuery(string query) {
			QueryString = query;
		}

		public string QueryString { get; private set; }
	}

	public class SelectQuery : ObjectQuery {
		public SelectQuery(string query) : base(query) {
		}
	}

	public class ManagementException : Exception {
		public ManagementException(string message) : base(message) {
		}
	}

	public class PropertyData {
		public string Name { get; internal set; }
		public object Value { get; internal set; }
	}

	public class ManagementBaseObject : IDisposable {
		public readonly List<PropertyData> Properties = new List<PropertyData>();

		public void Dispose() {
		}
	}

	public class ManagementObjectSearcher : IDisposable {
		private readonly ManagementScope scope;
		private readonly ObjectQuery query;
		private List<string> tokens;
		private int pos;
		private string[] header;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query, EnumerationOptions options) {
			this.scope = scope;
			this.query = query;
		}

		public void Dispose() {
		}

		/// <summary>
		/// Reads the class file named after FROM and returns the selected properties of every
		/// instance that the WHERE clause keeps, in file order.
		/// </summary>
		public List<ManagementBaseObject> Get() {
			tokens = Regex.Matches(query.QueryString, @"'[^']*'|""[^""]*""|[=,*]|[^\s=,*'""]+")
				.Cast<Match>().Select(m => m.Value).ToList();
			pos = 0;
			Expect("SELECT");
			var names = new List<string>();
			do names.Add(Next()); while (Take(","));
			Expect("FROM");
			var lines = File.ReadAllLines(FindClassFile(Next()));
			header = lines[0].Split('\t');
			Func<string[], bool> where = r => true;
			if (Take("WHERE"))
				where = Or();
			if (pos < tokens.Count)
				throw InvalidQuery();
			var columns = names.Count == 1 && names[0] == "*"
				? Enumerable.Range(0, header.Length).ToList() : names.Select(Column).ToList();
			var result = new List<ManagementBaseObject>();
			foreach (var line in lines.Skip(1).Where(l => l.Length > 0)) {
				var row = line.Split('\t');
				if (!where(row))
					continue;
				var obj = new ManagementBaseObject();
				foreach (var c in columns)
					obj.Properties.Add(new PropertyData { Name = header[c], Value = Value(row, c) });
				result.Add(obj);
			}
			return result;
		}

		/// <summary>
		/// The scope path is \\host\namespace; each namespace part is a folder, matched ignoring case.
		/// </summary>
		private string FindClassFile(string className) {
			var path = scope.Path.StartsWith("\\\\") ? scope.Path.Substring(scope.Path.IndexOf('\\', 2) + 1) : scope.Path;
			var dir = Environment.GetEnvironmentVariable("WMI_REPOSITORY") ?? "wmi";
			foreach (var part in path.Split('\\', '/')) {
				dir = Find(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], part, "");
				if (dir == null)
					throw new ManagementException("Invalid namespace");
			}
			var file = Find(Directory.GetFiles(dir), className, ".txt");
			if (file == null)
				throw new ManagementException("Invalid class");
			return file;
		}

		private static string Find(string[] paths, string name, string extension) {
			return paths.FirstOrDefault(p => string.Equals(Path.GetFileName(p), name + extension, StringComparison.OrdinalIgnoreCase));
		}

		private Func<string[], bool> Or() {
			var left = And();
			while (Take("OR")) {
				var a = left;
				var b = And();
				left = r => a(r) || b(r);
			}
			return left;
		}

		private Func<string[], bool> And() {
			var left = Condition();
			while (Take("AND")) {
				var a = left;
				var b = Condition();
				left = r => a(r) && b(r);
			}
			return left;
		}

		private Func<string[], bool> Condition() {
			var c = Column(Next());
			if (Take("IS")) {
				var not = Take("NOT");
				Expect("NULL");
				return r => (Value(r, c) == null) != not;
			}
			Expect("=");
			var literal = Next();
			if (literal[0] == '\'' || literal[0] == '"')
				literal = literal.Substring(1, literal.Length - 2);
			return r => string.Equals(Value(r, c), literal, StringComparison.OrdinalIgnoreCase);
		}

		private int Column(string name) {
			var c = Array.FindIndex(header, h => string.Equals(h, name, StringComparison.OrdinalIgnoreCase));
			if (c < 0)
				throw InvalidQuery();
			return c;
		}

		private static string Value(string[] row, int c) {
			return c < row.Length && row[c].Length > 0 ? row[c] : null;
		}

		private string Next() {
			if (pos >= tokens.Count)
				throw InvalidQuery();
			return tokens[pos++];
		}

		private bool Take(string word) {
			if (pos < tokens.Count && string.Equals(tokens[pos], word, StringComparison.OrdinalIgnoreCase)) {
				pos++;
				return true;
			}
			return false;
		}

		private void Expect(string word) {
			if (!Take(word))
				throw InvalidQuery();
		}

		private static ManagementException InvalidQuery() {
			return new ManagementException("Invalid query");
		}
	}
}
