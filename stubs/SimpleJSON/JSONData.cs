// Stand-in for SimpleJSON's JSONData: a string, number or bool value. Numbers keep their text in the invariant
// culture and are written unquoted; strings are written quoted and escaped; bools as true/false.
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		readonly string text;
		readonly JSONBinaryTag tag;

		public JSONData(string value) : this(value, JSONBinaryTag.Value) { }

		public JSONData(float value) : this(value.ToString("R", Invariant), JSONBinaryTag.FloatValue) { }

		public JSONData(double value) : this(value.ToString("R", Invariant), JSONBinaryTag.DoubleValue) { }

		public JSONData(long value) : this(value.ToString(Invariant), JSONBinaryTag.LongValue) { }

		public JSONData(bool value) : this(value ? "true" : "false", JSONBinaryTag.BoolValue) { }

		internal JSONData(string text, JSONBinaryTag tag)
		{
			this.text = text;
			this.tag = tag;
		}

		public override string Value { get { return text; } }

		internal override void WriteTo(StringBuilder sb)
		{
			if (tag == JSONBinaryTag.Value)
				sb.Append('"').Append(Escape(text)).Append('"');
			else
				sb.Append(text);
		}
	}
}
