/*
 * A request whose response type is BytesRequestResponse, so the raw body is kept as bytes.
 */
using UnityEngine;

public class BytesRequest : Request<BytesRequestResponse>
{
	public BytesRequest(string url, float timeout) : base(url, timeout)
	{}
	
	/// <summary>
	/// Builds the response from the www object held by the base class.
	/// </summary>
	protected override BytesRequestResponse CreateResponse()
	{
		return new BytesRequestResponse(this, www);
	}
}
