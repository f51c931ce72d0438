/*
 * Computes an HMAC-SHA256 of a message with a UTF-8 key and returns it as uppercase hex. It also
 * builds a token by hashing the current Unix time in seconds.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using SimpleJSON;

public class Hash : MonoBehaviour {

	private static readonly System.Text.Encoding encoding = System.Text.Encoding.UTF8;

	public static string HashSensetive(string message, string secret)
	{
		string hashString = null;
		byte[] keyByte = encoding.GetBytes(secret);


		using(var hmacsha256 = new HMACSHA256(keyByte))
		{
			hmacsha256.ComputeHash(encoding.GetBytes(message));
			hashString = ByteToString(hmacsha256.Hash);
		}
	
		return hashString;
	}

	/// <summary>
	/// Each byte becomes two uppercase hex digits, for example 0x0A gives "0A", so a 32-byte digest
	/// yields 64 characters.
	/// </summary>
	private static string ByteToString(byte[] buff)
	{
		string sbinary = string.Empty;

		for (int i = 0; i < buff.Length; i++)
		{
			sbinary += buff[i].ToString("X2"); // hex format
		}
		return (sbinary);
	}

	private static string CreateAuthToken()
	{
		// This is the whole seconds since 1970 in UTC, cast to int, so the token changes every
		// second.
		int unixTimestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
		Debug.Log ("### unixTimestamp: " + unixTimestamp);
		return Hash.HashSensetive(unixTimestamp.ToString(), "YOUR_AUTH_SECRET");
	}
}
