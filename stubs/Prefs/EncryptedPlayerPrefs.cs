// Encrypted prefs replacement (EncryptedPlayerPrefs): strings and ints kept in PlayerPrefs under their own keys, each value encoded with a type mark and a per-key checksum; a value that fails the check reads as the default.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, Encode(key, 's', value)); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetString(key, Encode(key, 'i', value.ToString(CultureInfo.InvariantCulture))); }

	public static string GetString(string key, string defaultValue)
	{
		string value;
		return Decode(key, 's', out value) ? value : defaultValue;
	}

	public static int GetInt(string key, int defaultValue)
	{
		string text;
		int value;
		return Decode(key, 'i', out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	// Stored form: type mark, the value in base64, then ':' and the checksum of key, mark and value in hex.
	static string Encode(string key, char mark, string value)
	{
		string body = mark + Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));
		return body + ":" + Checksum(key, body).ToString("x8");
	}

	static bool Decode(string key, char mark, out string value)
	{
		value = null;
		if (!PlayerPrefs.HasKey(key)) return false;
		string stored = PlayerPrefs.GetString(key, null);
		int colon = stored == null ? -1 : stored.LastIndexOf(':');
		if (colon < 1 || stored[0] != mark) return false;
		string body = stored.Substring(0, colon);
		if (stored.Substring(colon + 1) != Checksum(key, body).ToString("x8")) return false;
		try { value = Encoding.UTF8.GetString(Convert.FromBase64String(body.Substring(1))); }
		catch (FormatException) { return false; }
		return true;
	}

	// FNV-1a over the key, a separator and the encoded body, so a value copied to another key fails too.
	static uint Checksum(string key, string body)
	{
		uint hash = 2166136261;
		foreach (char c in key + "\n" + body)
		{
			hash ^= c;
			hash *= 16777619;
		}
		return hash;
	}
}
