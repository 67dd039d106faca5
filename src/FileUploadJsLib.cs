/*
 * Static bridge with one call per step of a native upload request, keyed by request id. In this
 * form every request method does nothing: the getters return an empty string or zero, and the
 * result buffer is left untouched. OpenUrlInNewTab opens the url through Application.OpenURL and
 * returns an empty string.
 */
using UnityEngine;
using System;

public static class FileUploadJsLib
{
	public static void InitRequest( string requestId, string url) { }
	
	public static void DestroyRequest( string requestId) { }
	
	public static void AddField( string requestId, string key, string value) { }
	
	public static void AddBinaryData( string requestId, string key, IntPtr ptr, int length, string filename) {}
	
	public static void SendFile( string requestId, string fileKey) { }
	
	public static void Send( string requestId) { }
	
	public static string GetStatus( string requestId) { return string.Empty; }
	
	public static string GetErrorString( string requestId) { return string.Empty; }
	
	public static int GetResultLength( string requestId) { return 0; }
	
	public static void GetResultBytes( string requestId, IntPtr ptr, int length) { }
	
	public static string GetResponseHeaders( string requestId) { return string.Empty; }
	
	public static string OpenUrlInNewTab( string url) { Application.OpenURL(url); return string.Empty; }
}
