/// <summary>
/// Callback that takes a UIPopupState, the popup button set or the button pressed.
/// </summary>
public delegate void onClickCallback(UIPopupState state);
