/*
 * Shows the result of a successful account mapping. Init fills the platform icon, the label and
 * the chosen profile's counts, and closing the popup starts a fresh login through the game
 * manager. Awake only logs unassigned references and lets the popup carry on.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountCompletePopup : PopUpManagerObject
{
    public UnityEngine.UI.Image vIconPlatform;    
    public UnityEngine.UI.Text vTextPlatform;
    public UnityEngine.UI.Text vTextName;
    public UnityEngine.UI.Text vTextChar;
    public UnityEngine.UI.Text vTextAcc;
    public UnityEngine.UI.Text vTextDia;
    public UnityEngine.UI.Text vTextGold;

    public Sprite vIconGuest;

    private void Awake()
    {
        if (vIconPlatform == null)
            Logger.LogError("vIconPlatform is empty - " + this);
        if (vTextPlatform == null)
            Logger.LogError("vTextPlatform is empty - " + this);
        if (vTextName == null)
            Logger.LogError("vTextName is empty - " + this);
        if (vTextChar == null)
            Logger.LogError("vTextChar is empty - " + this);
        if (vTextAcc == null)
            Logger.LogError("vTextAcc is empty - " + this);
        if (vTextDia == null)
            Logger.LogError("vTextDia is empty - " + this);
        if (vTextGold == null)
            Logger.LogError("vTextGold is empty - " + this);
        if (vIconGuest == null)
            Logger.LogError("vIconGuest is empty - " + this);
    }

    void Start()
    {
	
	}
	
	void Update()
    {
	
	}

    public override void OnClickDestroy()
    {
        Logger.Log("OnClickDestroy - " + this);
        base.OnClickDestroy();
        // This runs after the base close, so the login starts once this popup is being torn down;
        // it reuses the stored login info with the flag set to true.
        GameManager.main.Login(GameManager.main.vBribevelPlus.aBribevelLoginInfo, true);
    }

    public void Init(GamePlatformProtocol.PLATFORM_TYPE pPlatformType, GameUserData.GameUserConflictInfo pChoiceConflictInfo)
    {
        // Only non-Facebook platforms change the visuals: the guest sprite and localization key
        // replace what the prefab holds. The Facebook case therefore relies on the prefab's own
        // icon and label.
        if (pPlatformType != GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
        {
            vIconPlatform.sprite = vIconGuest;
            LocalizingText lLocalText = vTextPlatform.gameObject.GetComponent<LocalizingText>();

            lLocalText.aKey = "Popup_Account_Mapping_Guest";
        }

        vTextName.text = pChoiceConflictInfo.vNickname;
        vTextChar.text = pChoiceConflictInfo.vCharCount.ToString();
        vTextAcc.text = StringBuilderUtil.@get.GetNumberComma(pChoiceConflictInfo.vAccCount);
        vTextDia.text = StringBuilderUtil.@get.GetNumberComma(pChoiceConflictInfo.vDiamond);
        vTextGold.text = StringBuilderUtil.@get.GetNumberComma(pChoiceConflictInfo.vGold);
    }
}
