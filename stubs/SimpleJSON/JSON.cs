// Stand-in for SimpleJSON's JSON.Parse: a strict JSON reader (objects, arrays, strings with all JSON escapes,
// numbers in the invariant culture, true/false/null) that builds the node tree. Malformed text throws a
// FormatException naming the position.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			int pos = 0;
			JSONNode node = ReadValue(text, ref pos);
			SkipSpace(text, ref pos);
			// SimpleJSON's own parser accepts unquoted keys and values; this one throws a
			// FormatException on them.
			if (pos < text.Length)
				throw Error(text, pos, "unexpected text after the value");
			return node;
		}

		static JSONNode ReadValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length)
				throw Error(s, pos, "a value was expected");
			char c = s[pos];
			if (c == '{')
				return ReadObject(s, ref pos);
			if (c == '[')
				return ReadArray(s, ref pos);
			if (c == '"')
				return new JSONData(ReadString(s, ref pos));
			if (c == '-' || (c >= '0' && c <= '9'))
				return ReadNumber(s, ref pos);
			if (ReadWord(s, ref pos, "true"))
				return new JSONData(true);
			if (ReadWord(s, ref pos, "false"))
				return new JSONData(false);
			if (ReadWord(s, ref pos, "null"))
				return new JSONNull();
			throw Error(s, pos, "unexpected character '" + c + "'");
		}

		static JSONObject ReadObject(string s, ref int pos)
		{
			var obj = new JSONObject();
			++pos;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == '}')
			{
				++pos;
				return obj;
			}
			while (true)
			{
				SkipSpace(s, ref pos);
				if (pos >= s.Length || s[pos] != '"')
					throw Error(s, pos, "a key string was expected");
				string key = ReadString(s, ref pos);
				SkipSpace(s, ref pos);
				Expect(s, ref pos, ':');
				obj.Add(key, ReadValue(s, ref pos));
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					++pos;
					continue;
				}
				Expect(s, ref pos, '}');
				return obj;
			}
		}

		static JSONArray ReadArray(string s, ref int pos)
		{
			var array = new JSONArray();
			++pos;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == ']')
			{
				++pos;
				return array;
			}
			while (true)
			{
				array.Add(null, ReadValue(s, ref pos));
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					++pos;
					continue;
				}
				Expect(s, ref pos, ']');
				return array;
			}
		}

		static string ReadString(string s, ref int pos)
		{
			var sb = new StringBuilder();
			++pos;
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (pos >= s.Length)
					break;
				char e = s[pos++];
				switch (e)
				{
					case '"': sb.Append('"'); break;
					case '\\': sb.Append('\\'); break;
					case '/': sb.Append('/'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Error(s, pos, "bad \\u escape");
						sb.Append((char)code);
						pos += 4;
						break;
					default:
						throw Error(s, pos - 1, "bad escape '\\" + e + "'");
				}
			}
			throw Error(s, pos, "unterminated string");
		}

		static JSONData ReadNumber(string s, ref int pos)
		{
			int start = pos;
			while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
				++pos;
			string text = s.Substring(start, pos - start);
			double d;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw Error(s, start, "bad number '" + text + "'");
			long l;
			bool integral = text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0
				&& long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l);
			return new JSONData(text, integral ? JSONBinaryTag.LongValue : JSONBinaryTag.DoubleValue);
		}

		static bool ReadWord(string s, ref int pos, string word)
		{
			if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
				return false;
			pos += word.Length;
			return true;
		}

		static void Expect(string s, ref int pos, char c)
		{
			if (pos >= s.Length || s[pos] != c)
				throw Error(s, pos, "'" + c + "' was expected");
			++pos;
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r'))
				++pos;
		}

		static FormatException Error(string s, int pos, string what)
		{
			return new FormatException("JSON parse error at " + pos + ": " + what);
		}
	}
}
