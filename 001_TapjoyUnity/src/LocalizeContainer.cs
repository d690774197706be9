using UnityEngine;

/// <summary>
/// A label's text in each language, indexed by LanguageCode; the first is the default.
/// </summary>
public class LocalizeContainer : MonoBehaviour
{
	public string[] texts = new string[0];

	public string DefaultValue()
	{
		return texts.Length > 0 ? texts[0] : string.Empty;
	}

	public void SwitchLanguage(LanguageCode code)
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null)
			label.text = (int)code < texts.Length ? texts[(int)code] : DefaultValue();
	}
}
