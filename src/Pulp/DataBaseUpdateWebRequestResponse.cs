/*
 * Parsed update reply: items carries entity data; response is nested JSON that GetResponseAs
 * parses on demand, giving default when null or empty.
 */
using System;

namespace Pulp
{
	[Serializable]
	public class DataBaseUpdateWebRequestResponse
	{
		public string response;

		public JsonSerializedDatabaseItem[] items;

		public string log;

		public RESPONSE GetResponseAs<RESPONSE>()
		{
			if (string.IsNullOrEmpty(this.response))
			{
				return default(RESPONSE);
			}
			return JsonUtils.FromJson<RESPONSE>(this.response);
		}
	}
}
