/*
 * Web request whose response text is parsed with JsonUtility into a
 * DataBaseUpdateWebRequestResponse.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class DataBaseUpdateWebRequest : WebRequest<DataBaseUpdateWebRequestResponse>
	{
		public JsonSerializedDatabaseItem[] ResponseItems
		{
			get
			{
				DataBaseUpdateWebRequestResponse response = this.Response;
				return (response == null) ? null : response.items;
			}
		}

		protected override DataBaseUpdateWebRequestResponse CreateResponse()
		{
			DataBaseUpdateWebRequestResponse dataBaseUpdateWebRequestResponse;
			try
			{
				// On malformed JSON, logs the raw text and the exception and returns null, which
				// ResponseItems turns into a null array rather than an exception.
				dataBaseUpdateWebRequestResponse = JsonUtility.FromJson<DataBaseUpdateWebRequestResponse>(this.ResponseString);
			}
			catch (Exception ex)
			{
				Debug.LogError(this.ResponseString);
				Debug.LogException(ex);
				return null;
			}
			return dataBaseUpdateWebRequestResponse;
		}
	}
}
