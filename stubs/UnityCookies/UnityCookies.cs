// Stand-in for the UnityCookies helper, written from its caller in src/ (RequestResponse): gives the raw text of
// the Set-Cookie header of a finished WWW response (header name matched in any case), or null when there is none.
// The cookies are not parsed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UnityCookies
{
	public static string GetRawCookieString(WWW www)
	{
		foreach (KeyValuePair<string, string> header in www.responseHeaders)
		{
			if (string.Equals(header.Key, "SET-COOKIE", StringComparison.OrdinalIgnoreCase))
				return header.Value;
		}
		return null;
	}
}
