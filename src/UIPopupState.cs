/// <summary>
/// Popup button set and pressed button; the value is the index of the highest button shown.
/// </summary>
public enum UIPopupState
{
	OK = 0,
	CANCEL,
	THIRD,
}
