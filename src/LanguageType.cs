/// <summary>
/// Supported languages: English is 0 and Chinese is 1.
/// </summary>
public enum LanguageType
{
	English,
	Chinese
}
