// Stand-in for SimpleJSON (a small JSON tree library for Unity), written from its callers in src/: the base node.
// Indexers by key and by index, Add, Count, ContainsKey, Value, the As* readers (invariant culture), string
// conversions both ways, Escape and ToString as compact JSON. A missing key or index reads as a JSONLazyCreator,
// which equals null and reads as 0/false/"". No binary format, no pretty printing, no enumeration (no caller uses them).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		internal static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		public virtual JSONNode this[int index] { get { return new JSONLazyCreator(null, null); } set { } }

		public virtual JSONNode this[string key] { get { return new JSONLazyCreator(null, null); } set { } }

		public virtual int Count { get { return 0; } }

		/// <summary>The text of a value node ("" for containers and nulls).</summary>
		public virtual string Value { get { return ""; } }

		public virtual void Add(string key, JSONNode item) { }

		public virtual bool ContainsKey(string key) { return false; }

		public double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, Invariant, out v) ? v : 0.0;
			}
		}

		public float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, Invariant, out v) ? v : 0f;
			}
		}

		public long AsLong
		{
			get
			{
				long v;
				return long.TryParse(Value, NumberStyles.Integer, Invariant, out v) ? v : (long)AsDouble;
			}
		}

		public int AsInt { get { return (int)AsLong; } }

		public bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) ? v : AsDouble != 0.0;
			}
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		public JSONObject AsObject { get { return this as JSONObject; } }

		internal abstract void WriteTo(StringBuilder sb);

		/// <summary>Compact JSON text of the node.</summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		/// <summary>Escapes a string for use between JSON double quotes.</summary>
		public static string Escape(string text)
		{
			var sb = new StringBuilder(text.Length + 8);
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4", Invariant));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? (JSONNode)new JSONNull() : new JSONData(s);
		}

		public static implicit operator string(JSONNode node)
		{
			return IsNullNode(node) ? null : node.Value;
		}

		/// <summary>A JSON null, a missing entry (JSONLazyCreator) and a null reference are all equal to null.</summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			return IsNullNode(a) && IsNullNode(b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		static bool IsNullNode(object o)
		{
			return o is null || o is JSONNull || o is JSONLazyCreator;
		}
	}
}
