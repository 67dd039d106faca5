// Stand-in for SimpleJSON's JSONLazyCreator: what reading a missing key or index returns. It equals null and reads
// as ""/0/false; setting a key (or index) through it creates a JSONObject (or JSONArray) in the parent it came from.
using System.Text;

namespace SimpleJSON
{
	public class JSONLazyCreator : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;
		JSONNode created;

		/// <summary>parent null: detached, writes go nowhere. key null: the parent is an array and gets an append.</summary>
		internal JSONLazyCreator(JSONNode parent, string key)
		{
			this.parent = parent;
			this.key = key;
		}

		JSONNode Create(bool array)
		{
			if (created == null)
			{
				created = array ? (JSONNode)new JSONArray() : new JSONObject();
				if (parent != null)
					parent.Add(key, created);
			}
			return created;
		}

		public override JSONNode this[int index]
		{
			get { return created != null ? created[index] : new JSONLazyCreator(this, null); }
			set { Create(true)[index] = value; }
		}

		public override JSONNode this[string key]
		{
			get { return created != null ? created[key] : new JSONLazyCreator(this, key); }
			set { Create(false)[key] = value; }
		}

		public override void Add(string key, JSONNode item)
		{
			Create(key == null).Add(key, item);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}
	}
}
