/*
 * Dismantles many unequipped accessories in one request, chosen by grade toggles. Show
 * instantiates a new popup, stores the caller's completion callback and hooks the three toggles to
 * UpdateSelectedAcc. UpdateSelectedAcc rebuilds the selection and its point total from user data
 * on every change. OnClickDismantleAll sends the selection, closes this popup and opens a PayPopup
 * result window. Both of that window's buttons run the completion callback, with a quest update
 * appended to it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class AccDismantleMultiPopup : PopUpManagerObject
{
	public Toggle vNormal;
	public Toggle vEnchanted;
	public Toggle vRare;

	public Text vCurrentPoint;
	public Text vAcquirePoint;

	public Button vActionBtn;

	/// <summary>
	/// The caller's completion callback; a successful request appends a quest update to it.
	/// </summary>
	public Action aOnDismantleAllDelegate { get; private set; }

	/// <summary>
	/// Serials are stored as strings because that is the form the dismantle request takes.
	/// </summary>
	List<string> mSelectedAccSrlList = new List<string>();
	int mAcquirePoint = 0;

	public static void Show(Action pOnDismantleAllDelegate)
	{
		AccDismantleMultiPopup lPopup = AssetManager.get.InstantiateObject<GameObject>(AssetManager.get.CreateAssetKey("Prefabs0", "Accessory/Popup_AccDismantleMulti")).GetComponent<AccDismantleMultiPopup>();
		lPopup.aOnDismantleAllDelegate = pOnDismantleAllDelegate;

		lPopup.vCurrentPoint.text = GameManager.main.vUserData.aCraftPoint.ToString("N0");
		lPopup.vAcquirePoint.text = string.Empty;

		lPopup.vNormal.onValueChanged.AddListener((bool a) => { lPopup.UpdateSelectedAcc(); });
		lPopup.vEnchanted.onValueChanged.AddListener((bool a) => { lPopup.UpdateSelectedAcc(); });
		lPopup.vRare.onValueChanged.AddListener((bool a) => { lPopup.UpdateSelectedAcc(); });

		// Starts disabled because the selection is empty until a toggle changes.
		lPopup.UpdateActionBtn(false);
	}

	// 버튼 onClick
	public void OnClickDismantleAll()
	{
		if (mSelectedAccSrlList.Count == 0)
		{
			return;
		}

		// The total before the request is kept so the result window can animate from the old total
		// to the new one.
		int _CraftPoint = GameManager.main.vUserData.aCraftPoint;

        GameManager.main.vHttpNetwork.Request_AccDismantle(mSelectedAccSrlList, (int pError, object pResult) =>
        {
            if (pError == 0)
            {
				var _QuestInfo = ((Dictionary<string, object>)pResult)["updateQuests"] as List<object>;
				
				GameManager.main.vUserData.OnRecvAccDismantle((Dictionary<string, object>)pResult);
				// Appended after the caller's callback, so the quest update runs second. The same
				// delegate is passed for both result buttons, so either button runs it.
				aOnDismantleAllDelegate += () => {GameManager.main.vUserData.UpdateQuest(_QuestInfo);};
                
				OnClickDestroy();

				string _PopupTitle = LocalizingTable.get.GetLocalizingText("AccDismantleMulti");

				// 분해 완료 팝업 연출
				PayPopup _WindowPop = PayPopup.PayMessageBox(_PopupTitle,
					LocalizingTable.get.GetLocalizingText("AccDismantleMultiResult"),
					LocalizingTable.get.GetLocalizingText("AccCraftPoint_Current"),
					LocalizingTable.get.GetLocalizingText("AccDismantleMultiCount"),
					LocalizingTable.get.GetLocalizingText("TempPanel_Ok"),
					GiftItem.GIFT_TYPE.ACCESSARY,
					_CraftPoint,
					mSelectedAccSrlList.Count,
					aOnDismantleAllDelegate,
					aOnDismantleAllDelegate );

				// Animates the current value from the old total to the new one over 0.4 s with
				// sound. The close button is hidden and back input ignored, so the player must
				// confirm. The count is shown without a plus sign and the second icon is hidden.
				_WindowPop.StartCoroutine(_WindowPop.StartNumberAction(_WindowPop.vCurrentValue, _CraftPoint, GameManager.main.vUserData.aCraftPoint, 0.4f, "ITEM_DISASSEMBLE_PROGRESS"));
				_WindowPop.vCloseBtn.gameObject.SetActive(false);
				_WindowPop.vIgnoreBackBtn = true;
				_WindowPop.vPayValue.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_WHITE);
				_WindowPop.vPayValue.text = _WindowPop.vPayValue.text.Replace("+", "");
				_WindowPop.vIcons[1].gameObject.SetActive(false);
            }
        });
	}

	/// <summary>
	/// Rebuilds from scratch, skips equipped accessories, keeps grades 0, 1 and 2 according to
	/// their toggles and stops at 50 serials. Example: Normal and Enchanted on, two grade-0 items
	/// worth 30 each and one grade-1 item worth 50 gives 3 serials and "+110".
	/// </summary>
	void UpdateSelectedAcc()
	{
		mAcquirePoint = 0;
		mSelectedAccSrlList.Clear();

		Dictionary<long, GameUserData.GameUserAcc> _AccDic = GameManager.main.vUserData.aAccDic;
		Dictionary<long, int> _AccDicEquipped = GameManager.main.vUserData.aAccDicEquipped;

		foreach (var _Pair in _AccDic)
		{
			if( mSelectedAccSrlList.Count >= 50 )
			{
				break;
			}
			
			if (_AccDicEquipped.ContainsKey(_Pair.Key))
			{
				continue;
			}

			JumpAccSpec.Grade _Grade = _Pair.Value.aSpec.aGrade;

			if ((vNormal.isOn && _Grade == JumpAccSpec.Grade.Grade_0) ||
				(vEnchanted.isOn && _Grade == JumpAccSpec.Grade.Grade_1) ||
				(vRare.isOn && _Grade == JumpAccSpec.Grade.Grade_2))
			{
				mSelectedAccSrlList.Add(_Pair.Key.ToString());
				mAcquirePoint += _Pair.Value.aSpec.aDismantlePoint;
			}
		}

		// A zero total disables the button even when items were selected, for example if they all
		// give 0 points.
		if (mAcquirePoint == 0)
		{
			vAcquirePoint.text = string.Empty;
			UpdateActionBtn(false);
		}
		else
		{
			vAcquirePoint.text = "+" + mAcquirePoint.ToString("N0");
			UpdateActionBtn(true);
		}
	}

	/// <summary>
	/// GetComponentsInChildren&lt;Shadow&gt; also returns Outline components, because Outline
	/// derives from Shadow.
	/// </summary>
	void UpdateActionBtn(bool pEnable)
	{
		vActionBtn.enabled = pEnable;

		Shadow[] _ArrayShadow = vActionBtn.GetComponentsInChildren<Shadow>();
		foreach (Shadow _Shadow in _ArrayShadow)
			_Shadow.effectColor = pEnable ? Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_BTN_OUTLINE_BLUE) : Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
	}
}
