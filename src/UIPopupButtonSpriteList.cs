/// <summary>
/// Button sprite of the common popup; the value indexes CommonPopup.vButtonsSpriteList.
/// </summary>
public enum UIPopupButtonSpriteList
{
}
