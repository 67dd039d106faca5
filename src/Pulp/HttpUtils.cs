/*
 * Extracts the host part of a url string.
 */
using UnityEngine;

namespace Pulp
{
	public static class HttpUtils
	{
		private static readonly char[] DOMAIN_NAME_ENDS = {
				'/',
				':',
				'?',
				'#'
		};
		
		/// <summary>
		/// Retrieves the domain in an url.
		/// </summary>
		public static bool TryGetDomain(string url, out string domain)
		{
			// A null url or one without "://" gives -1, so the method logs an error and returns
			// false.
			int start = url?.IndexOf("://") ?? -1;
			if(start < 0)
			{
				Debug.LogError("[HttpUtils.GetDomain] '"+url+"' is not a valid url");
				domain = null;
				return false;
			}
			
			start += 3;
			int end = url.IndexOfAny(DOMAIN_NAME_ENDS, start);
			if(end < 0)
			{
				end = url.Length;
			}
			
			domain = url.Substring(start, end - start);
			
			return true;
		}
	}
}
