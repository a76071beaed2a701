/*
 * Drives one shared popup that either crafts an accessory by spending craft points or dismantles
 * one for points. Show reuses the instance, or instantiates the prefab the first time, and fills
 * it with the spec, the serial and the caller's callbacks. Each button opens a PayPopup
 * confirmation, and its callback sends the craft or dismantle request. On success the handler
 * updates user data, calls the caller's delegate, keeps the returned quest list and starts a
 * success coroutine. That coroutine locks the canvas, plays sound and effects, applies the quest
 * update and ends with OnClickDestroy, which notifies the close delegate only after a successful
 * action.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AccCraftDismantlePopup : PopUpManagerObject
{
	/// <summary>
	/// Parent under which the AccInfoPanel is created, once, in CheckInitiailized.
	/// </summary>
	public Transform vInfoTran;
	/// <summary>
	/// Animates the displayed craft-point total from the previously shown value to the current one;
	/// driven by UpdateCraftPoint.
	/// </summary>
	public NumberAction vCurCraftPointNumberAction;

	[Header("@ Craft")]
	public Text vCraftPoint;
	public Button vCraftButton;
	public GameObject vCraftButtonFx;
	public GameObject vCraftSuccessFx;
	public GameObject vCraftSuccessLegendFx;

	[Header("@ Dismantle")]
	public Text vDismantleTitle;
	public Text vDismantlePoint;
	public Button vDismantleButton;
	public GameObject vDismantleButtonFx;
	public GameObject vDismantleSuccessFx;
	public GameObject vDismantleSuccessLegendFx;
	public Material vAccIconMaterial;

	/// <summary>
	/// The single shared instance. OnDestroy clears it, so the next Show instantiates the prefab
	/// again.
	/// </summary>
	static AccCraftDismantlePopup sPopup = null;
	/// <summary>
	/// Index 0 is the effect colour for a disabled dismantle label and index 1 for an enabled one;
	/// chosen in UpdateDismantleButtonState.
	/// </summary>
	static Color32[] sTextColor = { new Color32(54, 54, 54, 255), new Color32(85, 56, 35, 255) };
	static string sConfirmMessageFormat = "{0}\n\n{1} : <color=#FFC600FF>{2}</color>\n{3} : <color=#FFC600FF>{4}</color>";

	CanvasGroup mCanvasGroup;
	AccInfoPanel mAccInfoPanel;

	/// <summary>
	/// Serial of the shown accessory. 0 means it isn't owned (icon masked, dismantle disabled). A
	/// craft sets it to the new serial, a dismantle sets it back to 0 and dismantle-all sets it to
	/// -1.
	/// </summary>
	long mAccSN;
	JumpAccSpec mAccSpec;
	/// <summary>
	/// Character number the accessory is equipped on, or 0 when it isn't equipped; it chooses the
	/// dismantle warning text.
	/// </summary>
	int mCharNumberEquipped;

	Action<long> mOnCraftDelegate;
	Action<long> mOnDismantleDelegate;
	Action<long> mOnPopupCloseDelegate;

	AudioClip mCraftSound = null;
	AudioClip mDismantleSound = null;

	/// <summary>
	/// Set only after a successful craft, dismantle or dismantle-all, and reset by Show, so closing
	/// without acting never calls the close delegate.
	/// </summary>
	bool mNoticePopupClosed = false;

	/// <summary>
	/// Last craft-point total shown; the next counter animation starts from this value.
	/// </summary>
	int mCurrentCraftPoint;

    /// <summary>
    /// Quest list from the latest successful response, applied at the end of the success coroutine;
    /// Show clears it so a list from an earlier opening is never applied again.
    /// </summary>
    object mUpdateQuestInfo;	

    void OnDestroy()
    {
        sPopup = null;
    }

	/// <summary>
	/// CheckInitiailized must run first so that the panel and canvas group exist and leftover
	/// effects are hidden. pAccSpec must not be null. Example: aCraftPoint 1200 is shown as
	/// "-1,200" and aDismantlePoint 300 as "+300".
	/// </summary>
	public static AccCraftDismantlePopup Show(JumpAccSpec pAccSpec, long pAccSN, int pCharNumberEquipped, Action<long> pCraftDelegate = null, Action<long> pDismantleDelegate = null, Action<long> pPopupCloseDelegate = null)
	{
		CheckInitiailized();
		sPopup.mAccInfoPanel.SetAccSpec(pAccSpec);

		sPopup.gameObject.SetActive(true);

		sPopup.mAccSN = pAccSN;
		sPopup.mAccSpec = pAccSpec;
		sPopup.mCharNumberEquipped = pCharNumberEquipped;

		sPopup.mOnCraftDelegate = pCraftDelegate;
		sPopup.mOnDismantleDelegate = pDismantleDelegate;
		sPopup.mOnPopupCloseDelegate = pPopupCloseDelegate;

		sPopup.mNoticePopupClosed = false;

		// Seeds the shown value with the current total, so the UpdateCraftPoint call below
		// animates from that value to itself and shows no change.
		sPopup.mCurrentCraftPoint = GameManager.main.vUserData.aCraftPoint;
		sPopup.UpdateCraftPoint();

		sPopup.vCraftPoint.text = string.Format("-{0:N0}", pAccSpec.aCraftPoint);
		sPopup.vDismantlePoint.text = string.Format("+{0:N0}", pAccSpec.aDismantlePoint);

		// The icon is masked when the serial is 0, meaning the player doesn't own this accessory.
		sPopup.mAccInfoPanel.aAccItem.ShowMask(pAccSN == 0);

		sPopup.UpdateDismantleButtonState();

        sPopup.mUpdateQuestInfo = null;

		return sPopup;
	}

	/// <summary>
	/// Instantiates the prefab only when no instance exists. It hides all six effect objects on
	/// every call, so a reopened popup never shows effects a previous success coroutine left
	/// active.
	/// </summary>
	static void CheckInitiailized()
	{
		if (AccCraftDismantlePopup.sPopup == null)
		{
			GameObject _Obj = AssetManager.get.InstantiateObject<GameObject>(AssetManager.get.CreateAssetKey("Prefabs0", "Accessory/Popup_AccCraft"));
			AccCraftDismantlePopup.sPopup = _Obj.GetComponent<AccCraftDismantlePopup>();
			AccCraftDismantlePopup.sPopup.mAccInfoPanel = AccInfoPanel.CreateObject(AccCraftDismantlePopup.sPopup.vInfoTran);
			AccCraftDismantlePopup.sPopup.mCanvasGroup = sPopup.GetComponent<CanvasGroup>();
			AccCraftDismantlePopup.sPopup.mCanvasGroup.interactable = true;
		}

		AccCraftDismantlePopup.sPopup.vCraftButtonFx.SetActive(false);
		AccCraftDismantlePopup.sPopup.vCraftSuccessFx.SetActive(false);
		AccCraftDismantlePopup.sPopup.vCraftSuccessLegendFx.SetActive(false);

		AccCraftDismantlePopup.sPopup.vDismantleButtonFx.SetActive(false);
		AccCraftDismantlePopup.sPopup.vDismantleSuccessFx.SetActive(false);
		AccCraftDismantlePopup.sPopup.vDismantleSuccessLegendFx.SetActive(false);
	}

	#region EventFunc
	/// <summary>
	/// The success coroutines set interactable to false, and the object is later only deactivated,
	/// so reactivation turns it back on. The null check covers the first OnEnable during
	/// instantiation, before CheckInitiailized assigns the canvas group.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		if (mCanvasGroup != null)
		{
			mCanvasGroup.interactable = true;
		}
	}

	/// <summary>
	/// Hides the popup instead of destroying it, so Show can reuse it. The close delegate receives
	/// the new serial after a craft, 0 after a dismantle and -1 after dismantle-all.
	/// </summary>
	public override void OnClickDestroy()
	{
		gameObject.SetActive(false);

		if (mNoticePopupClosed && mOnPopupCloseDelegate != null)
		{
			mOnPopupCloseDelegate(mAccSN);
		}
	}

	/// <summary>
	/// Checks the balance locally before asking for confirmation. Example: with 800 points and a
	/// cost of 1000 the not-enough message appears and no request is sent. The cost is passed as a
	/// negative change.
	/// </summary>
	public void OnClickCraft()
	{
		if (GameManager.main.vUserData.aCraftPoint < mAccSpec.aCraftPoint)
		{
			CommonPopup.MessageBox(null, "AccCraftPoint_NotEnough");
			return;
		}

		string _PopupTitle = LocalizingTable.get.GetLocalizingText("AccCraft");

		PayPopup.PayMessageBox(_PopupTitle, LocalizingTable.get.GetLocalizingText("Acc_Popup_Craft"),
			LocalizingTable.get.GetLocalizingText("AccCraftPoint_Current"),
			LocalizingTable.get.GetLocalizingText("AccCraftPoint_Consumption"),
			_PopupTitle,
			GiftItem.GIFT_TYPE.ACCESSARY,
			GameManager.main.vUserData.aCraftPoint,
			-mAccSpec.aCraftPoint,
			delegate {
				RequestCraft();
			});
	}

    void RequestCraft()
    {
        // The button effect starts as soon as the request goes out; if the error code is non-zero,
        // no state changes.
        StartCoroutine(PlayButtonFx(vCraftButtonFx));

        GameManager.main.vHttpNetwork.Request_AccCraft(mAccSpec.aId, (int pError, object pInfo) =>
        {
            if (pError == 0)
            {
                var _ResultInfo = (Dictionary<string, object>)pInfo;
                var _AccInfo = (Dictionary<string, object>)_ResultInfo["acc"];
                var _QuestInfo = _ResultInfo["updateQuests"] as List<object>;

                // Returns the newly created accessory. Its serial replaces mAccSN so that the
                // close delegate and the dismantle button refer to the crafted item.
                GameUserData.GameUserAcc _Acc = GameManager.main.vUserData.OnRecvAccCraft(_AccInfo);

                if (mOnCraftDelegate != null)
                {
                    mOnCraftDelegate(_Acc.aAccSN);
                }
		
                mNoticePopupClosed = true;

                mAccSN = _Acc.aAccSN;
				
                mUpdateQuestInfo = _QuestInfo;

                StartCoroutine(PlayCraftSuccessFx());
            }
        });
    }

	/// <summary>
	/// Same success path as RequestCraft, but with a response dictionary supplied by the caller, no
	/// network request and no quest update.
	/// </summary>
	public void TutorialCraftEffect ( object pInfo )
	{
		var _Dic = (Dictionary<string, object>)pInfo;
		var _Acc = GameManager.main.vUserData.OnRecvAccCraft(_Dic);
		
		if (mOnCraftDelegate != null)
		{
			mOnCraftDelegate(_Acc.aAccSN);
		}

		mNoticePopupClosed = true;

		mAccSN = _Acc.aAccSN;

		StartCoroutine(PlayCraftSuccessFx());
	}

	public void OnClickDismantle()
	{
		// Nothing to dismantle when the accessory isn't owned.
		if (mAccSN == 0)
		{
			return;
		}

		// Message priority: the equipped warning, naming the costume, wins over the top-grade
		// warning, which wins over the default text.
		string _Msg = string.Empty;

		if (mCharNumberEquipped != 0)
		{
			string _CostumeText = LocalizingTable.get.GetLocalizingText(JumpCharacterSpecTable.get.FindSpec(mCharNumberEquipped).aBaseCostumeSpec.aLabelKey);

			_Msg = string.Format(LocalizingTable.get.GetLocalizingText("AccDismantle_Warning_Equip"), _CostumeText);
		}
		else if (mAccSpec.aGrade == JumpAccSpec.Grade.Grade_4)
		{
			_Msg = string.Format(LocalizingTable.get.GetLocalizingText("AccDismantle_Warning_Grade"), mAccSpec.GetGradeBraceString());
		}
		else
		{
			_Msg = LocalizingTable.get.GetLocalizingText("Acc_Popup_Dismantle");
		}

		string _PopupTitle = LocalizingTable.get.GetLocalizingText("AccDismantle");

		PayPopup.PayMessageBox(_PopupTitle, _Msg, 
			LocalizingTable.get.GetLocalizingText("AccCraftPoint_Current"),
			LocalizingTable.get.GetLocalizingText("AccCraftPoint_Acquisition"),
			_PopupTitle,
			GiftItem.GIFT_TYPE.ACCESSARY,
			GameManager.main.vUserData.aCraftPoint,
			mAccSpec.aDismantlePoint,
			delegate {
				RequestAccDismantle();
			});
    }

	/// <summary>
	/// Opens the multi-dismantle popup. Its completion callback sets the serial to -1 and closes
	/// this popup, so the close delegate receives -1.
	/// </summary>
	public void OnClickDismantleAll()
	{
		AccDismantleMultiPopup.Show(delegate {
			mAccSN = -1;
			mNoticePopupClosed = true;
            OnClickDestroy();
		});
	}

	public int GetCraftSpecID()
	{
		if (mAccSpec != null)
		{
			return mAccSpec.aId;
		}
		// 0 when no spec has been shown yet.
		return 0;
	}
	#endregion
	

    void RequestAccDismantle()
    {
        StartCoroutine(PlayButtonFx(vDismantleButtonFx));

        // A single serial is sent as a one-element string list, the same request the multi popup
        // uses.
        List<string> lAccSnList = new List<string>();
        lAccSnList.Add( mAccSN.ToString() );

        GameManager.main.vHttpNetwork.Request_AccDismantle(lAccSnList, (int pError, object pResult) =>
        {
            if (pError == 0)
            {
                var _QuestInfo = ((Dictionary<string, object>)pResult)["updateQuests"] as List<object>;

                GameManager.main.vUserData.OnRecvAccDismantle((Dictionary<string, object>)pResult);
                if (mOnDismantleDelegate != null)
                {
                    // The delegate receives the dismantled serial before mAccSN is cleared below.
                    mOnDismantleDelegate(mAccSN);
                }

                mNoticePopupClosed = true;

                // Clearing the serial makes the success coroutine disable the dismantle button,
                // and 0 is what the close delegate receives.
                mAccSN = 0;
                mCharNumberEquipped = 0;

                mUpdateQuestInfo = _QuestInfo;

				StartCoroutine(PlayDismantleSuccessFx());
            }
        });
    }

	/// <summary>
	/// Enabled for any non-zero serial, -1 included. Only the component's enabled flag and the
	/// label effect colours change.
	/// </summary>
	void UpdateDismantleButtonState()
	{
		bool _Enabled = (mAccSN != 0);

		vDismantleButton.enabled = _Enabled;

		int _FontIndex = _Enabled ? 1 : 0;

		vDismantleTitle.GetComponent<Outline>().effectColor = sTextColor[_FontIndex];
		vDismantleTitle.GetComponent<Shadow>().effectColor = sTextColor[_FontIndex];

		vDismantlePoint.GetComponent<Outline>().effectColor = sTextColor[_FontIndex];
		vDismantlePoint.GetComponent<Shadow>().effectColor = sTextColor[_FontIndex];
	}

	#region Effect
	/// <summary>
	/// Shows the effect object for pDalay seconds, then hides it.
	/// </summary>
	IEnumerator PlayButtonFx(GameObject pGameObject, float pDalay = 0.5f)
	{
		pGameObject.SetActive(true);

		yield return new WaitForSeconds(pDalay);

		pGameObject.SetActive(false);
	}

	/// <summary>
	/// Timeline: the effect starts at 0 s, the counter animates at 0.5 s, the mask is removed at
	/// 2.0 s, and at 3.5 s the effects hide, quests update and the popup closes. The sound is
	/// loaded on first use and cached.
	/// </summary>
	IEnumerator PlayCraftSuccessFx()
    {
		mCanvasGroup.interactable = false;

		if (mCraftSound == null)
		{
			mCraftSound = SoundManager.main.LoadSound(AssetManager.get.CreateAssetKey("Sounds0", "ITEM_ASSEMBLE"));
		}

		SoundManager.main.PlayFx(mCraftSound);

		// The grade comes from the info panel's item spec, which Show set.
		if (mAccInfoPanel.aAccItem.aAccSpec.aGrade == JumpAccSpec.Grade.Grade_4)
		{
			vCraftSuccessLegendFx.SetActive(true);
		}
		else
		{
			vCraftSuccessFx.SetActive(true);
		}

		yield return new WaitForSeconds(0.5f);

		UpdateCraftPoint();

        yield return new WaitForSeconds(1.5f);

		mAccInfoPanel.aAccItem.ShowMask(false);

		yield return new WaitForSeconds(1.5f);

		vCraftSuccessFx.SetActive(false);
		vCraftSuccessLegendFx.SetActive(false);

		UpdateDismantleButtonState();

        if ( mUpdateQuestInfo != null )
        {
            GameManager.main.vUserData.UpdateQuest(mUpdateQuestInfo);
        }

		OnClickDestroy();
    }

	/// <summary>
	/// Timeline: the button is refreshed at once (disabled, since the serial is 0), the counter
	/// animates at 1.5 s, and at 3.0 s the effects hide, quests update and the popup closes. The
	/// icon's dismantle effect runs as a separate coroutine.
	/// </summary>
	IEnumerator PlayDismantleSuccessFx()
    {
		mCanvasGroup.interactable = false;

		if (mDismantleSound == null)
		{
			mDismantleSound = SoundManager.main.LoadSound(AssetManager.get.CreateAssetKey("Sounds0", "ITEM_DISASSEMBLE"));
		}

		SoundManager.main.PlayFx(mDismantleSound);

		UpdateDismantleButtonState();

		StartCoroutine(mAccInfoPanel.aAccItem.PlayDismantalEffect(vAccIconMaterial));

		if (mAccInfoPanel.aAccItem.aAccSpec.aGrade == JumpAccSpec.Grade.Grade_4)
		{
			vDismantleSuccessLegendFx.SetActive(true);
		}
		else
		{
			vDismantleSuccessFx.SetActive(true);
		}

		yield return new WaitForSeconds(1.5f);

		UpdateCraftPoint();

		yield return new WaitForSeconds(1.5f);

		vDismantleSuccessFx.SetActive(false);
		vDismantleSuccessLegendFx.SetActive(false);

        if ( mUpdateQuestInfo != null )
        {
            GameManager.main.vUserData.UpdateQuest(mUpdateQuestInfo);
        }

		OnClickDestroy();
    }
	#endregion

	/// <summary>
	/// Example: shown value 500 and new total 1700 animates from 500 to 1700 and stores 1700 as the
	/// start of the next animation.
	/// </summary>
	void UpdateCraftPoint()
	{
		int _NewCraftPoint = GameManager.main.vUserData.aCraftPoint;

		vCurCraftPointNumberAction.Init(mCurrentCraftPoint, _NewCraftPoint, null);

		mCurrentCraftPoint = _NewCraftPoint;
	}
}
