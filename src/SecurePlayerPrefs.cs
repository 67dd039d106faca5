/*
 * Stores strings and ints in Unity's PlayerPrefs under the MD5 hex of the key, with each value
 * DES-encrypted with a fixed password through DESEncryption. Ints are stored as their decimal
 * text, and every SetString saves PlayerPrefs at once.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public static class SecurePlayerPrefs {

	public static readonly string Password;

    static SecurePlayerPrefs()
    {
        Password = "<SECURE_PREFS_PASSWORD>";
    }

	public static void SetInt(string key, int value){
		SetString(key, value.ToString());
	}

	public static int GetInt(string key){
		var s = GetString(key);
		int v;
		// Returns 0 when the key is absent, when decryption fails, or when the text is not a valid
		// int.
		return (s.Length > 0 && Int32.TryParse(s, out v))?v:default(int);
	}

	public static int GetInt(string key, int defaultValue){
		// HasKey checks only the hashed key, so an entry that is present but won't decrypt gives 0
		// rather than defaultValue.
		if(HasKey(key)){
			return GetInt(key);
		}
		return defaultValue;
	}

	public static void SetString(string key, string value)
    {
        var desEncryption = new DESEncryption();
        var passwordKey = GenerateMD5(key);
        var valueString = desEncryption.Encrypt(value, Password);
        PlayerPrefs.SetString(passwordKey, valueString);
        PlayerPrefs.Save();
	}

	public static string GetString(string key)
	{
		var passwordKey = GenerateMD5(key);
		if(PlayerPrefs.HasKey(passwordKey)){
			var desEncryption = new DESEncryption();
			var valueString = PlayerPrefs.GetString(passwordKey);
			String value;
			// The success flag is ignored; on failure value is the empty string.
			desEncryption.TryDecrypt(valueString, Password, out value);
			return value;
		}
		return string.Empty;
	}

	public static string GetString(string key, string defaultValue){
		if(HasKey(key)){
			return GetString(key);
		}
		return defaultValue;
	}

	public static bool HasKey(string key){
		var k = GenerateMD5 (key);
		return PlayerPrefs.HasKey (k);
	}

	/// <summary>
	/// Hex of the 16-byte hash: 32 uppercase characters, two per byte from "X2".
	/// </summary>
	private static string GenerateMD5(string text){
		var md5 = MD5.Create();
		byte[] inputBytes = Encoding.UTF8.GetBytes(text);
		byte[] hashBytes = md5.ComputeHash(inputBytes);
		
		var sb = new StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++)
		{
			sb.Append(hashBytes[i].ToString("X2"));
		}
		return sb.ToString();
	}

}
