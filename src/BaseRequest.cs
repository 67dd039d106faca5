/*
 * Describes an HTTP request as plain data: an id, a url, a timeout, form fields, binary parts,
 * headers, and start and finish events. Subclasses supply the Execute coroutine that performs the
 * request. JsLibWWW reads the id, url, fields and binaryData from it when it builds a native
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseRequest
{
	
	/// <summary>
	/// One binary form part. fileName and mimeType stay null unless one of the longer constructors
	/// is used, and each longer constructor chains to the shorter one.
	/// </summary>
	public class BinaryData
	{
		public string fieldName;
		public byte[] contents;
		public string fileName;
		public string mimeType;
		
		public BinaryData(string fieldName, byte[] contents)
		{
			this.fieldName=fieldName;
			this.contents=contents;
		}
		public BinaryData(string fieldName, byte[] contents, string fileName) : this(fieldName, contents)
		{
			this.fileName=fileName;
		}
		public BinaryData(string fieldName, byte[] contents, string fileName, string mimeType) : this(fieldName, contents, fileName)
		{
			this.mimeType=mimeType;
		}
	}
	
	
	/// <summary>
	/// JsLibWWW registers and polls the native request under this key, so it should differ between
	/// requests that are in flight at the same time.
	/// </summary>
	public string id;
	public string url;
	
	public bool runInBackground;
	public abstract IEnumerator Execute();
	
	/// <summary>
	/// Starts at -1 and is overwritten only by the (url, timeout) constructor.
	/// </summary>
	public float timeout = -1;
	
	public RequestEvent onStart = new RequestEvent();
	public RequestEvent onFinish = new RequestEvent();
	
	public Dictionary<string, string> fields = new Dictionary<string, string>();
	public List<BinaryData> binaryData = new List<BinaryData>();
	public Dictionary<string,string> headers = new Dictionary<string, string>();
	
	public BaseRequest()
	{}
	
	public BaseRequest(string url, float timeout) : this()
	{
		this.url = url;
		this.timeout = timeout;
	}
}
