using UnityEngine;

public class BytesRequestResponse : RequestResponse
{
	public byte[] bytes;
	
	public BytesRequestResponse(BaseRequest request, WebGlSupportWWW www) : base(request, www)
	{
		// Copies the response bytes reference at construction time.
		this.bytes = www.bytes;
	}
}
