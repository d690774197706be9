using UnityEngine;

/// <summary>
/// Texture names to load in place of others, kept as the Resources asset "TexturesReplacerListData".
/// </summary>
public class TexturesReplacerListData : ScriptableObject
{
	public string[] originals = new string[0];
	public string[] alternatives = new string[0];

	static TexturesReplacerListData data;

	public static string GetAlternativeTextureName(string name)
	{
		if (data == null)
			data = Resources.Load<TexturesReplacerListData>("TexturesReplacerListData");
		int i = System.Array.IndexOf(data.originals, name);
		return i >= 0 && i < data.alternatives.Length ? data.alternatives[i] : name;
	}
}
