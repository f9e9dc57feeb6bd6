// Stand-in for the Yuzu serialization library: JSON text writing and reading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Yuzu.Json
{
	[Flags]
	public enum JsonSaveClass { None = 0, Unknown = 1, Root = 2, UnknownOrRoot = Unknown | Root }

	public partial class JsonSerializeOptions
	{
		/// <summary>Accepted for the callers; lists are always written without a length.</summary>
		public bool ArrayLengthPrefix;
		public string Indent = "\t";
		public string FieldSeparator = "\n";
		public JsonSaveClass SaveClass = JsonSaveClass.UnknownOrRoot;
		/// <summary>Accepted for the callers; fields are always read in any order.</summary>
		public bool Unordered;
		/// <summary>Accepted for the callers; the layout is set by Indent and FieldSeparator alone.</summary>
		public int MaxOnelineFields;
		/// <summary>A byte-order mark starts what is written to a stream.</summary>
		public bool BOM;
		public bool EnumAsString;
		/// <summary>Accepted for the callers; // and /* */ comments are always skipped on reading.</summary>
		public bool Comments;
	}

	public partial class JsonSerializer : AbstractSerializer
	{
		public JsonSerializeOptions JsonOptions = new JsonSerializeOptions();
		internal override bool EnumAsString => JsonOptions.EnumAsString;
		internal override JsonSaveClass SaveClass => JsonOptions.SaveClass;

		public string ToString(object obj)
		{
			var sb = new StringBuilder();
			WriteNode(sb, ToTree(obj), 0);
			return sb.ToString();
		}

		public override void ToStream(object obj, Stream stream)
		{
			var writer = new StreamWriter(stream, new UTF8Encoding(JsonOptions.BOM));
			writer.Write(ToString(obj));
			writer.Flush();
		}

		private void WriteNode(StringBuilder sb, object node, int depth)
		{
			switch (node) {
				case null: sb.Append("null"); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case Num n: sb.Append(n.Raw); break;
				case string s: WriteString(sb, s); break;
				case List<object> list:
					WriteBlock(sb, '[', ']', list, depth, (item, d) => WriteNode(sb, item, d));
					break;
				case Dictionary<string, object> dict:
					WriteBlock(sb, '{', '}', dict, depth, (kv, d) => {
						WriteString(sb, kv.Key);
						sb.Append(':');
						WriteNode(sb, kv.Value, d);
					});
					break;
			}
		}

		private void WriteBlock<T>(StringBuilder sb, char open, char close, ICollection<T> items, int depth, Action<T, int> write)
		{
			sb.Append(open);
			if (items.Count > 0) {
				var first = true;
				foreach (var item in items) {
					sb.Append(first ? "" : ",").Append(JsonOptions.FieldSeparator);
					AppendIndent(sb, depth + 1);
					write(item, depth + 1);
					first = false;
				}
				sb.Append(JsonOptions.FieldSeparator);
				AppendIndent(sb, depth);
			}
			sb.Append(close);
		}

		private void AppendIndent(StringBuilder sb, int depth)
		{
			for (var i = 0; i < depth; i++) {
				sb.Append(JsonOptions.Indent);
			}
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (var c in s) {
				switch (c) {
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') {
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						} else {
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}

	public partial class JsonDeserializer : AbstractDeserializer
	{
		public JsonSerializeOptions JsonOptions = new JsonSerializeOptions();

		public T FromString<T>(string text) => (T)new TreeReader(Options).Read(Parse(text), typeof(T), null);

		public object FromString(object obj, string text) => new TreeReader(Options).Read(Parse(text), obj.GetType(), obj);

		internal override object ReadTree(Stream stream) => Parse(new StreamReader(stream, Encoding.UTF8, true).ReadToEnd());

		private static object Parse(string text)
		{
			var parser = new Parser(text ?? throw new YuzuException("No JSON text"));
			var node = parser.Value();
			parser.SkipSpace();
			if (parser.Pos < text.Length) {
				throw parser.Error("end of text");
			}
			return node;
		}

		private sealed partial class Parser
		{
			private readonly string s;
			public int Pos;

			public Parser(string s)
			{
				this.s = s;
				Pos = s.Length > 0 && s[0] == '\uFEFF' ? 1 : 0;
			}

			public YuzuException Error(string expected) => new YuzuException($"JSON: expected {expected} at {Pos}");

			public void SkipSpace()
			{
				while (Pos < s.Length) {
					if (char.IsWhiteSpace(s[Pos])) {
						Pos++;
					} else if (string.CompareOrdinal(s, Pos, "//", 0, 2) == 0) {
						var end = s.IndexOf('\n', Pos);
						Pos = end < 0 ? s.Length : end + 1;
					} else if (string.CompareOrdinal(s, Pos, "/*", 0, 2) == 0) {
						var end = s.IndexOf("*/", Pos + 2, StringComparison.Ordinal);
						Pos = end < 0 ? throw Error("*/") : end + 2;
					} else {
						return;
					}
				}
			}

			private bool Next(char c)
			{
				SkipSpace();
				if (Pos < s.Length && s[Pos] == c) {
					Pos++;
					return true;
				}
				return false;
			}

			public object Value()
			{
				SkipSpace();
				if (Pos >= s.Length) {
					throw Error("a value");
				}
				var c = s[Pos];
				if (c == '"') {
					return String();
				}
				if (Next('{')) {
					var dict = new Dictionary<string, object>();
					if (Next('}')) {
						return dict;
					}
					do {
						SkipSpace();
						var key = Pos < s.Length && s[Pos] == '"' ? String() : throw Error("a field name");
						if (!Next(':')) {
							throw Error("':'");
						}
						dict[key] = Value();
					} while (Next(','));
					return Next('}') ? dict : throw Error("'}'");
				}
				if (Next('[')) {
					var list = new List<object>();
					if (Next(']')) {
						return list;
					}
					do {
						list.Add(Value());
					} while (Next(','));
					return Next(']') ? list : throw Error("']'");
				}
				var start = Pos;
				while (Pos < s.Length && (char.IsLetterOrDigit(s[Pos]) || s[Pos] == '-' || s[Pos] == '+' || s[Pos] == '.')) {
					Pos++;
				}
				var word = s.Substring(start, Pos - start);
				switch (word) {
					case "true": return true;
					case "false": return false;
					case "null": return null;
				}
				if (word.Length > 0 && !char.IsLetter(word[0]) && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) {
					return new Num(word);
				}
				Pos = start;
				throw Error("a value");
			}

			private string String()
			{
				var sb = new StringBuilder();
				Pos++;
				while (Pos < s.Length) {
					var c = s[Pos++];
					if (c == '"') {
						return sb.ToString();
					}
					if (c != '\\') {
						sb.Append(c);
						continue;
					}
					if (Pos >= s.Length) {
						break;
					}
					var e = s[Pos++];
					switch (e) {
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							if (Pos + 4 > s.Length) {
								throw Error("4 hex digits");
							}
							sb.Append((char)int.Parse(s.Substring(Pos, 4), NumberStyles.HexNumber));
							Pos += 4;
							break;
						default: sb.Append(e); break;
					}
				}
				throw Error("'\"'");
			}
		}
	}
}
