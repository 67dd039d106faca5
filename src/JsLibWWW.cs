/*
 * Runs a BaseRequest through the FileUploadJsLib bridge and exposes the outcome in a WWW-like
 * shape: isDone, error, bytes, lazily decoded text and response headers. Send and Upload first
 * call Init, which registers the request under its id and pushes every field and binary part. They
 * then trigger the send and start a coroutine that checks the status once a second. When the
 * status becomes success, error or cancelled, the coroutine fills in the results, reads the
 * headers and destroys the native request. Dispose can end this early by destroying the request
 * and stopping the coroutine.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

public class JsLibWWW : MonoBehaviour
{
	private BaseRequest request;
	private IEnumerator currentCoroutine;
	
	public bool isDone;
	
	public float progress;
	public string error;
	private string _text;
	
	public byte[] bytes;
	
	public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
	
	/// <summary>
	/// Decoded from bytes as UTF-8 on first read and cached. It stays null while bytes is null, for
	/// example after an error or a zero-length result.
	/// </summary>
	public string text {
		get {
			if(_text == null && bytes != null)
			{
				_text = Encoding.UTF8.GetString(bytes);
			}
			return _text;
		}
	}
	
	/// <summary>
	/// Stores the request so that GetResultBytes can read its id later. Each field value is
	/// URL-escaped before it is handed to the bridge.
	/// </summary>
	void Init(BaseRequest request)
	{
		this.request = request;
		FileUploadJsLib.InitRequest(request.id, request.url);
		
		if(request.fields != null)
		{
			foreach(KeyValuePair<string, string> field in request.fields)
			{
				FileUploadJsLib.AddField(request.id, field.Key, WWW.EscapeURL(field.Value));
			}
		}
		
		if(request.binaryData != null)
		{
			foreach(BaseRequest.BinaryData data in request.binaryData)
			{
				AddBinaryData(request.id, data);
			}
		}
	}
	
	/// <summary>
	/// Copies the contents into a temporary unmanaged buffer and frees it as soon as the bridge
	/// call returns, so the receiving side must read the data during that call. A null fileName is
	/// passed as an empty string.
	/// </summary>
	void AddBinaryData(string requestId, BaseRequest.BinaryData binaryData)
	{
		int length = binaryData.contents.Length;
		IntPtr unmanagedPointerToDesBuffer = Marshal.AllocHGlobal( length );
		Marshal.Copy( binaryData.contents, 0, unmanagedPointerToDesBuffer, length );
		
		string fileName = binaryData.fileName != null ? binaryData.fileName : string.Empty;
		FileUploadJsLib.AddBinaryData( requestId, binaryData.fieldName, unmanagedPointerToDesBuffer, length, fileName);
		
		Marshal.FreeHGlobal(unmanagedPointerToDesBuffer);
	}
	
	/// <summary>
	/// Sends the upload with "file" as the field key.
	/// </summary>
	public void Upload(BaseRequest request)
	{
		Upload(request, "file");
	}
	
	public void Upload(BaseRequest request, string fileKey)
	{
		Init(request);
		
		FileUploadJsLib.SendFile(request.id, fileKey);
		StartCoroutine(currentCoroutine = WaitForRequestComplete(request));
	}
	
	public void Send(BaseRequest request)
	{
		Init(request);
		
		FileUploadJsLib.Send(request.id);
		StartCoroutine(currentCoroutine = WaitForRequestComplete(request));
	}
	
	/// <summary>
	/// Each step is skipped when no request has been stored or no coroutine is running.
	/// </summary>
	public void Dispose()
	{
		if(request != null)
		{
			FileUploadJsLib.DestroyRequest(request.id);
		}
		if(currentCoroutine != null)
		{
			StopCoroutine(currentCoroutine);
			currentCoroutine = null;
		}
	}
	
	/// <summary>
	/// Queries the status up to three times per pass and waits one second between passes, so
	/// completion is noticed up to a second late. Whichever outcome ends the loop, the headers are
	/// read and the native request is destroyed afterwards.
	/// </summary>
	IEnumerator WaitForRequestComplete(BaseRequest request)
	{
		while(true)
		{
			if(FileUploadJsLib.GetStatus(request.id) == "success")
			{
				isDone = true;
				bytes = GetResultBytes();
				break;
			}
			else if(FileUploadJsLib.GetStatus(request.id) == "error")
			{
				isDone = true;
				error = FileUploadJsLib.GetErrorString(request.id);
				break;
			}
			else if(FileUploadJsLib.GetStatus(request.id) == "cancelled")
			{
				isDone = true;
				error = "cancelled";
				break;
			}
			yield return new WaitForSeconds(1);
		}
		
		string allResponseHeaders = FileUploadJsLib.GetResponseHeaders(request.id);
		ParseHeaders(allResponseHeaders);
		
		FileUploadJsLib.DestroyRequest(request.id);
		currentCoroutine = null;
	}
	
	/// <summary>
	/// Returns null when the bridge reports a length of zero. Otherwise the bridge fills an
	/// unmanaged buffer of that size, which is copied into a managed array and then freed. The id
	/// comes from the request stored by Init, not from a parameter.
	/// </summary>
	byte[] GetResultBytes()
	{
		int length = FileUploadJsLib.GetResultLength(request.id);
		if(length == 0)
		{
			return null;
		}
		byte[] response = new byte[length];
		if(response == null)
		{
			error = "failed to allocate response buffer of size " + length;
			Debug.LogError("[JsLibWWW] "+error);
			return null;
		}
		
		IntPtr unmanagedPointerToDesBuffer = Marshal.AllocHGlobal(length);
		
		FileUploadJsLib.GetResultBytes(request.id, unmanagedPointerToDesBuffer, length);
		
		Marshal.Copy(unmanagedPointerToDesBuffer, response, 0, length);
		
		Marshal.FreeHGlobal(unmanagedPointerToDesBuffer);
		
		return response;
	}
	
	void ParseHeaders(string fullHeaders)
	{}
}
