// Stand-in for the ArabicSupport library (ArabicFixer), written from its callers in src/: prepares Arabic text for a
// renderer that neither joins letters nor lays out right to left. Letters become their contextual presentation forms
// (isolated, initial, medial, final; lam-alef ligatures), tashkeel is dropped unless asked for, digits become
// Arabic-Indic ones when asked for, and each line is put in visual left-to-right order: Arabic runs reversed, Latin
// words and numbers kept readable (a reduced Unicode bidi pass for a right-to-left line). Line order is kept.
// Text without any Arabic character comes back unchanged.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		const char Lam = '\u0644';
		const char Tatweel = '\u0640';

		/// <summary>Isolated presentation form of each letter; the final, initial and medial forms follow it.</summary>
		static readonly Dictionary<char, char> isolatedForm = new Dictionary<char, char>();
		/// <summary>1: never joins, 2: joins the letter before it only, 4: joins on both sides.</summary>
		static readonly Dictionary<char, int> joining = new Dictionary<char, int>();
		/// <summary>Alef variant after a lam: isolated form of the ligature (the final form follows it).</summary>
		static readonly Dictionary<char, char> lamAlef = new Dictionary<char, char>
		{
			{ '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
		};
		static readonly Dictionary<char, char> mirrored = new Dictionary<char, char>
		{
			{ '(', ')' }, { ')', '(' }, { '[', ']' }, { ']', '[' }, { '{', '}' }, { '}', '{' },
			{ '<', '>' }, { '>', '<' }, { '\u00AB', '\u00BB' }, { '\u00BB', '\u00AB' },
		};

		static ArabicFixer()
		{
			// Letters U+0621..U+063A and U+0641..U+064A have their forms one after another from U+FE80, in this order.
			char form = '\uFE80';
			AddLetters('\u0621', "12222424244444222244444444", ref form);
			AddLetters('\u0641', "4444444224", ref form);
			// Persian and Urdu letters, in Presentation Forms-A.
			AddLetter('\u067E', '\uFB56', 4);
			AddLetter('\u0686', '\uFB7A', 4);
			AddLetter('\u0698', '\uFB8A', 2);
			AddLetter('\u06A9', '\uFB8E', 4);
			AddLetter('\u06AF', '\uFB92', 4);
			AddLetter('\u06CC', '\uFBFC', 4);
			joining[Tatweel] = 4;
		}

		static void AddLetters(char first, string counts, ref char form)
		{
			for (int i = 0; i < counts.Length; i++)
			{
				int count = counts[i] - '0';
				AddLetter((char)(first + i), form, count);
				form = (char)(form + count);
			}
		}

		static void AddLetter(char letter, char isolated, int count)
		{
			isolatedForm[letter] = isolated;
			joining[letter] = count;
		}

		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str) || !HasArabic(str))
				return str;
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = FixLine(lines[i], showTashkeel, useHinduNumbers);
			return string.Join("\n", lines);
		}

		static bool IsArabic(char c)
		{
			return (c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F')
				|| (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
		}

		static bool HasArabic(string s)
		{
			foreach (char c in s)
				if (IsArabic(c))
					return true;
			return false;
		}

		static bool IsTashkeel(char c)
		{
			return (c >= '\u064B' && c <= '\u0655') || c == '\u0670';
		}

		static int Joining(char c)
		{
			int j;
			return joining.TryGetValue(c, out j) ? j : 0;
		}

		/// <summary>Index of the nearest character before (step -1) or after (step 1) that is not tashkeel, or -1.</summary>
		static int Neighbour(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step)
				if (!IsTashkeel(s[i]))
					return i;
			return -1;
		}

		/// <summary>Joins the letters of a line in logical order; each entry is one base character with its marks.</summary>
		static List<string> Shape(string s, bool showTashkeel, bool useHinduNumbers)
		{
			var units = new List<string>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (IsTashkeel(c))
				{
					if (showTashkeel)
					{
						if (units.Count > 0)
							units[units.Count - 1] += c;
						else
							units.Add(c.ToString());
					}
					continue;
				}

				char isolated;
				if (!isolatedForm.TryGetValue(c, out isolated))
				{
					if (useHinduNumbers && c >= '0' && c <= '9')
						c = (char)(c - '0' + '\u0660');
					if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
						units.Add(s.Substring(i++, 2));
					else
						units.Add(c.ToString());
					continue;
				}

				int prev = Neighbour(s, i, -1);
				int next = Neighbour(s, i, 1);
				bool joinPrev = Joining(c) > 1 && prev >= 0 && Joining(s[prev]) == 4;

				char ligature;
				if (c == Lam && next >= 0 && lamAlef.TryGetValue(s[next], out ligature))
				{
					var sb = new StringBuilder().Append((char)(ligature + (joinPrev ? 1 : 0)));
					if (showTashkeel)
						sb.Append(s, i + 1, next - i - 1);
					units.Add(sb.ToString());
					i = next;
					continue;
				}

				bool joinNext = Joining(c) == 4 && next >= 0 && Joining(s[next]) > 1;
				int form = joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0);
				units.Add(((char)(isolated + form)).ToString());
			}
			return units;
		}

		enum Bidi { L, R, EN, ES, CS, ET, ON }

		static Bidi Classify(char c)
		{
			if ((c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9'))
				return Bidi.EN;
			if (c == '+' || c == '-')
				return Bidi.ES;
			if (c == ',' || c == '.' || c == ':' || c == '/' || c == '\u060C' || c == '\u00A0')
				return Bidi.CS;
			if (c == '%' || c == '$' || c == '#' || c == '\u00B0' || c == '\u00A3' || c == '\u20AC' || c == '\u066A')
				return Bidi.ET;
			if (IsArabic(c))
				return Bidi.R;
			if (char.IsLetter(c) || char.IsSurrogate(c))
				return Bidi.L;
			return Bidi.ON;
		}

		/// <summary>Orders one line for a left-to-right renderer, the line being right to left.</summary>
		static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
		{
			string lineEnd = line.EndsWith("\r") ? "\r" : "";
			List<string> units = Shape(line.Substring(0, line.Length - lineEnd.Length), showTashkeel, useHinduNumbers);
			int n = units.Count;
			var types = new Bidi[n];
			for (int i = 0; i < n; i++)
				types[i] = Classify(units[i][0]);

			// A single separator between two digits belongs to the number (1,000  12.5  10:30).
			for (int i = 1; i < n - 1; i++)
				if ((types[i] == Bidi.ES || types[i] == Bidi.CS) && types[i - 1] == Bidi.EN && types[i + 1] == Bidi.EN)
					types[i] = Bidi.EN;
			// Currency and percent signs next to a number belong to it.
			for (int i = 0; i < n; i++)
			{
				if (types[i] != Bidi.ET)
					continue;
				int j = i;
				while (j < n && types[j] == Bidi.ET)
					j++;
				bool number = (i > 0 && types[i - 1] == Bidi.EN) || (j < n && types[j] == Bidi.EN);
				for (int k = i; k < j; k++)
					types[k] = number ? Bidi.EN : Bidi.ON;
				i = j - 1;
			}
			// Numbers after Latin text go with it.
			Bidi lastStrong = Bidi.R;
			for (int i = 0; i < n; i++)
			{
				if (types[i] == Bidi.L || types[i] == Bidi.R)
					lastStrong = types[i];
				else if (types[i] == Bidi.EN && lastStrong == Bidi.L)
					types[i] = Bidi.L;
			}

			// Left-to-right pieces: Latin, numbers, and neutrals with Latin on both sides.
			var ltr = new bool[n];
			for (int i = 0; i < n; i++)
			{
				if (types[i] == Bidi.L || types[i] == Bidi.EN || types[i] == Bidi.R)
				{
					ltr[i] = types[i] != Bidi.R;
					continue;
				}
				int j = i;
				while (j < n && types[j] != Bidi.L && types[j] != Bidi.EN && types[j] != Bidi.R)
					j++;
				bool latin = i > 0 && types[i - 1] == Bidi.L && j < n && types[j] == Bidi.L;
				for (int k = i; k < j; k++)
					ltr[k] = latin;
				i = j - 1;
			}

			// Reverse the line, then turn each left-to-right piece back; mirror brackets that were reversed.
			var sb = new StringBuilder(line.Length);
			int end = n;
			while (end > 0)
			{
				int start = end - 1;
				if (ltr[start])
				{
					while (start > 0 && ltr[start - 1])
						start--;
					for (int k = start; k < end; k++)
						sb.Append(units[k]);
				}
				else
				{
					char m;
					string u = units[start];
					sb.Append(types[start] == Bidi.ON && u.Length == 1 && mirrored.TryGetValue(u[0], out m) ? m.ToString() : u);
				}
				end = start;
			}
			return sb.Append(lineEnd).ToString();
		}
	}
}
