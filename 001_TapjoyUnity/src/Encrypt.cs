using System;
using System.Text;

/// <summary>
/// The encoding of the word filter's cache file: the text's UTF-8 bytes in base64.
/// </summary>
public static class Encrypt
{
	public static string EncryptString(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string DecryptString(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(text));
	}
}
