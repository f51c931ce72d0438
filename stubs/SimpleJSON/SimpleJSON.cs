// Stand-in for the SimpleJSON library: a JSON reader with only the members that the game calls.
// Values keep their text; a key or index that is not there, and a JSON null, give a node that
// compares equal to null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONParser.Read(aJSON);
		}
	}

	/// <summary>
	/// A parsed value. The base node is also the node returned for a missing key or index: it
	/// compares equal to null, its Value is "" and its numbers are 0.
	/// </summary>
	public class JSONNode
	{
		protected JSONNode()
		{
		}

		internal static JSONNode Missing()
		{
			return new JSONNode();
		}

		public virtual JSONNode this[string aKey] { get { return Missing(); } }

		public virtual JSONNode this[int aIndex] { get { return Missing(); } }

		public virtual string Value { get { return ""; } }

		public virtual int Count { get { return 0; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		// True for a missing key or index and for a JSON null.
		protected virtual bool IsNull { get { return true; } }

		public int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
		}

		// true/false, or a number that is not 0.
		public bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b)) {
					return b;
				}
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0;
			}
		}

		// JSON text of the node; a missing node gives "".
		public override string ToString()
		{
			return "";
		}

		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(b, null)) {
				return ReferenceEquals(a, null) || a.IsNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		internal static string Escape(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text) {
				switch (c) {
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') {
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else {
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// A string, number, true, false or null. Value is the string's text or the literal's text.
	/// </summary>
	internal class JSONData : JSONNode
	{
		private readonly string text;
		private readonly bool isString;
		private readonly bool isNull;

		internal JSONData(string text, bool isString, bool isNull)
		{
			this.text = text;
			this.isString = isString;
			this.isNull = isNull;
		}

		public override string Value { get { return isNull ? "" : text; } }

		protected override bool IsNull { get { return isNull; } }

		// A string comes back quoted and escaped; a number or literal as its text.
		public override string ToString()
		{
			return isString ? "\"" + Escape(text) + "\"" : text;
		}
	}

	public class JSONClass : JSONNode
	{
		private readonly List<string> order = new List<string>();
		private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		internal JSONClass()
		{
		}

		internal void Add(string key, JSONNode value)
		{
			if (!items.ContainsKey(key)) {
				order.Add(key);
			}
			items[key] = value;
		}

		// Keys in the order they appear in the text.
		public IEnumerable<string> keys { get { return order; } }

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return items.TryGetValue(aKey, out node) ? node : Missing();
			}
		}

		public override int Count { get { return order.Count; } }

		public override string Value { get { return ToString(); } }

		protected override bool IsNull { get { return false; } }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < order.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				sb.Append('"').Append(Escape(order[i])).Append("\":").Append(items[order[i]].ToString());
			}
			return sb.Append('}').ToString();
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> list = new List<JSONNode>();

		internal JSONArray()
		{
		}

		internal void Add(JSONNode value)
		{
			list.Add(value);
		}

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex >= 0 && aIndex < list.Count) ? list[aIndex] : Missing(); }
		}

		public override int Count { get { return list.Count; } }

		public override string Value { get { return ToString(); } }

		protected override bool IsNull { get { return false; } }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				sb.Append(list[i].ToString());
			}
			return sb.Append(']').ToString();
		}
	}

	/// <summary>
	/// Reads JSON text. Empty text gives a missing node; text that is not JSON throws
	/// FormatException. Text that is itself still escaped (as left by trimming the quotes off a
	/// string's ToString, which the purchase receipt reading does) is unescaped once and read.
	/// </summary>
	internal class JSONParser
	{
		private sealed class EscapedTextException : Exception
		{
		}

		private readonly string s;
		private int pos;

		private JSONParser(string s)
		{
			this.s = s;
		}

		internal static JSONNode Read(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) {
				return JSONNode.Missing();
			}
			try {
				return new JSONParser(text).ReadAll();
			}
			catch (EscapedTextException) {
			}
			try {
				return new JSONParser(new JSONParser(text).Unescape(text.Length)).ReadAll();
			}
			catch (EscapedTextException) {
				throw new FormatException("JSON parse error: stray backslash outside a string");
			}
		}

		private JSONNode ReadAll()
		{
			JSONNode node = ReadValue();
			SkipSpace();
			if (pos < s.Length) {
				throw Error("unexpected text after the value");
			}
			return node;
		}

		private FormatException Error(string what)
		{
			return new FormatException("JSON parse error at " + pos + ": " + what);
		}

		private void SkipSpace()
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) {
				pos++;
			}
		}

		private char Next()
		{
			SkipSpace();
			if (pos >= s.Length) {
				throw Error("unexpected end of text");
			}
			if (s[pos] == '\\') {
				throw new EscapedTextException();
			}
			return s[pos];
		}

		private void Expect(char c)
		{
			if (Next() != c) {
				throw Error("expected '" + c + "'");
			}
			pos++;
		}

		private JSONNode ReadValue()
		{
			char c = Next();
			if (c == '{') {
				pos++;
				JSONClass obj = new JSONClass();
				if (Next() == '}') {
					pos++;
					return obj;
				}
				while (true) {
					Expect('"');
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadValue());
					if (Next() == ',') {
						pos++;
						continue;
					}
					Expect('}');
					return obj;
				}
			}
			if (c == '[') {
				pos++;
				JSONArray arr = new JSONArray();
				if (Next() == ']') {
					pos++;
					return arr;
				}
				while (true) {
					arr.Add(ReadValue());
					if (Next() == ',') {
						pos++;
						continue;
					}
					Expect(']');
					return arr;
				}
			}
			if (c == '"') {
				pos++;
				return new JSONData(ReadString(), true, false);
			}
			if (Literal("true")) {
				return new JSONData("true", false, false);
			}
			if (Literal("false")) {
				return new JSONData("false", false, false);
			}
			if (Literal("null")) {
				return new JSONData("null", false, true);
			}
			int start = pos;
			while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) {
				pos++;
			}
			string number = s.Substring(start, pos - start);
			double ignored;
			if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out ignored)) {
				pos = start;
				throw Error("expected a value");
			}
			return new JSONData(number, false, false);
		}

		private bool Literal(string word)
		{
			if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0) {
				pos += word.Length;
				return true;
			}
			return false;
		}

		// Reads a string's characters after its opening quote, up to and past the closing quote.
		private string ReadString()
		{
			StringBuilder sb = new StringBuilder();
			while (true) {
				if (pos >= s.Length) {
					throw Error("unterminated string");
				}
				char c = s[pos++];
				if (c == '"') {
					return sb.ToString();
				}
				if (c == '\\') {
					sb.Append(ReadEscape());
				}
				else {
					sb.Append(c);
				}
			}
		}

		// Unescapes the text from pos to end, as the inside of a string.
		private string Unescape(int end)
		{
			StringBuilder sb = new StringBuilder();
			while (pos < end) {
				char c = s[pos++];
				sb.Append(c == '\\' ? ReadEscape() : c);
			}
			return sb.ToString();
		}

		private char ReadEscape()
		{
			if (pos >= s.Length) {
				throw Error("unterminated escape");
			}
			char e = s[pos++];
			switch (e) {
				case '"': return '"';
				case '\\': return '\\';
				case '/': return '/';
				case 'n': return '\n';
				case 't': return '\t';
				case 'r': return '\r';
				case 'b': return '\b';
				case 'f': return '\f';
				case 'u':
					int code;
					if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
						throw Error("bad \\u escape");
					}
					pos += 4;
					return (char)code;
				default:
					throw Error("bad escape \\" + e);
			}
		}
	}
}
