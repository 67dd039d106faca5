// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes. Setting an index past the end appends; reading one
// out of range gives a JSONLazyCreator (equal to null, reads as 0).
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazyCreator(this, null); }
			set
			{
				if (index >= 0 && index < items.Count)
					items[index] = value ?? new JSONNull();
				else
					items.Add(value ?? new JSONNull());
			}
		}

		public override int Count { get { return items.Count; } }

		/// <summary>Appends the item; the key is ignored.</summary>
		public override void Add(string key, JSONNode item)
		{
			items.Add(item ?? new JSONNull());
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				items[i].WriteTo(sb);
			}
			sb.Append(']');
		}
	}
}
