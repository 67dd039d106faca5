// Stand-in for SimpleJSON's null value: what a JSON null parses to (and what a null string or node becomes when
// stored). It equals null, reads as ""/0/false and writes as null.
using System.Text;

namespace SimpleJSON
{
	public class JSONNull : JSONNode
	{
		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}
	}
}
