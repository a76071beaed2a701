/// <summary>
/// Centre image of the common popup; the value indexes CommonPopup.vCenterImageList.
/// </summary>
public enum UIPopupImageList
{
	NONE = 0,
	WARNING,
}
