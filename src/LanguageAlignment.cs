/// <summary>
/// Alignment choices; Left is the sole member defined here.
/// </summary>
public enum LanguageAlignment
{
	Left,
}
