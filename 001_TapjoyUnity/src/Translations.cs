/// <summary>
/// The language the texts are shown in.
/// </summary>
public class Translations
{
	public static LanguageCode CurrentLanguage = LanguageCode.EN;
}
