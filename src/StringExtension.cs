/*
 * String helpers: Remove deletes every occurrence of a substring, and Split cuts on a whole-string
 * separator.
 */
using System.Collections.Generic;

public static class StringExtension
{
    public static string Remove(this string str,string removeString)
    {
        return str.Replace(removeString, string.Empty);
    }

    public static string[] Split(this string str,string separator)
    {
        List<string> result = new List<string>();
        string s = str;
        // Each pass keeps the text before the next separator and drops it together with the
        // separator. E.g. "a,,b" on "," gives "a", "", "b"; a trailing separator adds no empty
        // piece, and empty input gives an empty array.
        while(s.Length > 0)
        {
            int index = s.IndexOf(separator);
            if (index < 0)
            {
                result.Add(s);
                return result.ToArray();
            }
            else
            {
                result.Add(s.Substring(0,index));
                // s.Remove here is the built-in index overload, not the extension above.
                s = s.Remove(0, index + separator.Length);
            }

        }
        return result.ToArray();
    }
}
