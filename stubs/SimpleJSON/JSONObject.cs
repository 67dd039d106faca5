// Stand-in for SimpleJSON's JSONObject: keyed nodes in insertion order. Add or set on an existing key replaces its
// value in place; reading a missing key gives a JSONLazyCreator (equal to null, reads as 0) that creates the entry
// if something is set through it.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONObject : JSONNode
	{
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return values.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key);
			}
			set { Add(key, value); }
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < keys.Count ? values[keys[index]] : new JSONLazyCreator(null, null); }
			set
			{
				if (index >= 0 && index < keys.Count)
					values[keys[index]] = value ?? new JSONNull();
			}
		}

		public override int Count { get { return keys.Count; } }

		public override void Add(string key, JSONNode item)
		{
			if (!values.ContainsKey(key))
				keys.Add(key);
			values[key] = item ?? new JSONNull();
		}

		public override bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				sb.Append('"').Append(Escape(keys[i])).Append("\":");
				values[keys[i]].WriteTo(sb);
			}
			sb.Append('}');
		}
	}
}
