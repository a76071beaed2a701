/*
 * Fills one player row of the game-end screen. Init sets the name, the height text and an optional
 * flag, and picks a blue-tinted or red-tinted palette depending on whether the row is the local
 * player's. It then passes the login id, platform and optional URL to the portrait's
 * DownloadProfileImage component.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEndPlayerInfo : MonoBehaviour {

	// public data
	// private data
	public Image vBG;
	public RawImage vPortrait;
	public Image vPortraitLine;
	public Image vFlag;

	public Text vName;
	public Text vHeight;

	/// <summary>
	/// Alpha 102 of 255 makes both backgrounds about 40 percent opaque, while the line colors are
	/// fully opaque.
	/// </summary>
	private Color32 aMyBGColor = new Color32(112, 204, 230, 102);
	private Color32 aOtherBGColor = new Color32(0, 0, 0, 102);

	private Color32 aMyLineColor = new Color32(21, 247, 255, 255);
	private Color32 aOtherLineColor = new Color32(255, 21, 21, 255);
	//! public property, function.
	public string aLoginId { get; private set; }
	public GamePlatformProtocol.PLATFORM_TYPE aPlatformType { get; private set; }
	public bool aIsDownloadable { get; private set; }

	//! private property, function
	void Awake () {
		// Missing references are only logged here; Awake carries on, and Init uses the fields
		// without checks.
		if (vBG  == null) 	{
			Logger.LogError("vBG is empty - " + this);
		}
		if ( vPortrait == null) 	{
			Logger.LogError("vPortrait is empty - " + this);
		}
		if ( vPortraitLine == null) 	{
			Logger.LogError("vPortraitLine is empty - " + this);
		}
		if ( vFlag == null) 	{
			Logger.LogError("vFlag is empty - " + this);
		}
		if ( vName == null) 	{
			Logger.LogError("vName is empty - " + this);
		}
		if ( vHeight == null) 	{
			Logger.LogError("vHeight is empty - " + this);
		}

		aIsDownloadable = false;
	}
	

	void Start () {
	
	}

	//! public Function
	public void Init(string pUserName, string pHeight, bool pIsMine, string pPlatformId, GamePlatformProtocol.PLATFORM_TYPE pPlatformType, Sprite pFlag, string pProfileUrl = null ) {

		if ( pFlag != null) 	{
			vFlag.sprite = pFlag;
		}
		// A null flag hides the flag image and leaves its previous sprite in place.
		vFlag.gameObject.SetActive(pFlag != null);

		vName.text = pUserName;
		vHeight.text = pHeight;
		aLoginId = pPlatformId;
		aPlatformType = pPlatformType;

		if ( pIsMine ) {
			vBG.color = aMyBGColor;
			vPortraitLine.color = aMyLineColor;
		} else {
			vBG.color = aOtherBGColor;
			vPortraitLine.color = aOtherLineColor;
		}

		//! profile image
		DownloadProfileImage lDownloadProfileImage = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
		lDownloadProfileImage.SetProfileData(aLoginId,aPlatformType, pProfileUrl);

	}

}
