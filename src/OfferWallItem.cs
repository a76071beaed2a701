using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FyberPlugin;


public class OfferWallItem : MonoBehaviour 
{
	public enum FREE_CHARGER_STATE
	{
		DISCONNECT,
		AVAILABLE,
		COOLTIME,
	}

	public enum OFFER_WALL_TYPE
	{
		FREE,
		AD_MOVIE,
		OFFER_WALL,
		SNS,
	}

	// common
	public Image vBG;
	public Image vIcon;
	public Image vRewardType;
	public Text vRewardValue;

	public GameObject vStateDisconnect;
	public GameObject vStateActive;
	public GameObject vStateCoolTime;

	public Text vContents;
	public Text vCoolTime;
	public Text vDisconnect;

	public GameObject[] vArrEffects;
	public GameObject vAttentionIcon;

	[Header("#####  for FreebieBox")]
	public Button vWatchAdBtn;
	public GameObject vWatchAdMsg;
	public Text vReduceCooltime;

	//inspector make ui item size
	[Header("#####  Size Inspector")]
	public RectTransform vRectItem;
	public Image vLine;

	[Space(10)] public Vector2 vLineSize;
	public Vector2 vBGSize;
	public Vector2 vBGPosition;

	public Color timeCountColor;

	// 공통
	public OFFER_WALL_TYPE aType;
	public OfferWallPopup aMgr;
	private GameFaceBook _facebook;
	public GameFaceBook aFacebook
	{
		get
		{
			// The lookup is cached after the first hit. If no GameFaceBook exists, the result is
			// null and the search is repeated on the next access.
			if (_facebook == null)
			{
				_facebook = FindObjectOfType<GameFaceBook>() as GameFaceBook;
			}
			return _facebook;
		}
	}

	public bool aDisable
	{
		set
		{
			mButton.enabled = value;

			for (int i = 0; i < vArrEffects.Length; ++i)
			{
				vArrEffects[i].SetActive(value);
			}

			if (vAttentionIcon != null)
			{
				vAttentionIcon.SetActive(value);
			}
		}
	}

	Button mButton;

	// free box
	private Animator mAnim;

	List<GameObject> mListStates = new List<GameObject>();

	private JumpFreeChargeSpec mFreeChargeData;
	private bool mStopCoroutine;

	/// common Part
	#region 공통 기능

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// This can be run from the inspector context menu to apply the configured sizes in the editor.
	/// </summary>
	[ContextMenu("OnClickUpdateImageSize")]
	public void OnClickUpdateImageSize()
	{
		vBG.rectTransform.sizeDelta = vBGSize;
        vBG.rectTransform.anchoredPosition = vBGPosition;

        vLine.rectTransform.sizeDelta = vLineSize;
        vRectItem.sizeDelta = vLineSize;
	}

	public void OnClickRequestReward()
	{
		if (aType == OFFER_WALL_TYPE.FREE)
		{
			aMgr.RequestFreeGold();
		}
		else if (aType == OFFER_WALL_TYPE.AD_MOVIE)
		{
			aMgr.ShowAdMovie();
		}
		else if (aType == OFFER_WALL_TYPE.OFFER_WALL)
		{
			aMgr.ShowOfferWall();
		}
		else if (aType == OFFER_WALL_TYPE.SNS)
		{
			// Guests are asked to log in to Facebook, while Facebook users share a feed. Other
			// platform types do nothing.
			if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
				GamePlatformProtocol.PLATFORM_TYPE.GUEST)
			{
				aMgr.LoginFaceBook();
			}
			else if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
					 GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
			{
				aMgr.ShareFeedFaceBook();
			}
		}
	}

	#endregion


	/// free box 
	#region 기능

	public void OnClickWatchAd()
	{
		if (aType == OFFER_WALL_TYPE.FREE)
		{
			aMgr.ShowAdMovieFreebieBoxCooltime();
		}
	}

	public void Init(OfferWallPopup pMgr, OFFER_WALL_TYPE pType)
	{
		mStopCoroutine = false;
		// Init can run again after the reduce effect, so the list is cleared first to avoid
		// duplicate entries.
		mListStates.Clear();
		// The order must match FREE_CHARGER_STATE, because _SetButtonState uses the enum value as
		// the list index.
		GameObject[] arrButtons = {vStateDisconnect, vStateActive, vStateCoolTime};
		for (int i = 0; i < arrButtons.Length; ++i)
		{
			mListStates.Add(arrButtons[i]);
		}

		mButton = GetComponent<Button>();

		aMgr = pMgr;
		aType = pType;

		if (pType == OFFER_WALL_TYPE.FREE)
		{
			// Each type reads a fixed spec row: FREE 0, AD_MOVIE 1, OFFER_WALL 2, SNS guest 3, SNS
			// Facebook 4.
			mFreeChargeData = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(0);

			if (mFreeChargeData != null)
			{
				// For FREE, the reward value is also used as the key into the box reward table
				// that gives the cooldown reduction shown.
				vRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(mFreeChargeData.aRewardValue, true);

				JumpBoxRewardSpec rewardData =
					CSVTableSingleton<JumpBoxRewardSpecTable>.get.GetSpec(mFreeChargeData.aRewardValue);
				if (rewardData != null)
				{
					vReduceCooltime.text = StringBuilderUtil.get.GetSecToTimeString(rewardData.aReduceTimeSec);
				}
			}
		}
		else if (pType == OFFER_WALL_TYPE.AD_MOVIE)
		{
			mFreeChargeData = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(1);
			if (mFreeChargeData != null)
			{
				vRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(mFreeChargeData.aRewardValue, true);
			}
		}
		else if (pType == OFFER_WALL_TYPE.OFFER_WALL)
		{
			mFreeChargeData = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(2);
		}
		else if (pType == OFFER_WALL_TYPE.SNS)
		{
			if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
				GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
			{
				mFreeChargeData = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(4);
				if (mFreeChargeData != null)
				{
					vRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(mFreeChargeData.aRewardValue, true);
				}
				vContents.text = LocalizingTable.get.GetLocalizingText("Popup_FB_Share");
			}
			else if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
					 GamePlatformProtocol.PLATFORM_TYPE.GUEST)
			{
				mFreeChargeData = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(3);
				if (mFreeChargeData != null)
				{
					vRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(mFreeChargeData.aRewardValue, true);
				}
				vContents.text = LocalizingTable.get.GetLocalizingText("Popup_FB_Login");
			}
		}
		// Each Init call starts its own polling loop.
		StartCoroutine(_CheckTime());
	}

	public void StartReduceCooltimeEffect(System.DateTime pPrevDate, System.DateTime pNowCoolTime)
	{
		StartCoroutine(_StartReduceCooltimeEffect(pPrevDate, pNowCoolTime));
	}

	IEnumerator _StartReduceCooltimeEffect(System.DateTime pPrevDate, System.DateTime pNowCoolTime)
	{
		// Input is locked for the whole effect and released only at the end, so the popup can't be
		// used mid-animation.
		GameManager.main.vTutorialMgr.CreateClickLockObject();

		// While this flag is set, the polling loop exits at its next check instead of overwriting
		// the animated timer text. Init clears the flag again.
		mStopCoroutine = true;
		// The back button is also ignored until the effect ends.
		aMgr.vIgnoreBackBtn = true;
		vWatchAdMsg.SetActive(false);

		Color preColor = vCoolTime.color;
		// Both times are converted to seconds remaining relative to server time. For example, 600
		// s before and 300 s after makes the text count from 10:00 down to 5:00.
		TimeSpan nowvalue = pNowCoolTime - GameManager.main.vUserData.aServerUTCTime;
		TimeSpan prevalue = pPrevDate - GameManager.main.vUserData.aServerUTCTime;

		// 쿨타임 뒷면 연출
		float value = 0;

		do
		{
			yield return null;

			// The multiplier of 6 makes this scale-up and color change last about 1/6 of a second.
			value += Time.deltaTime * 6;

			vCoolTime.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.2f, value);
			vCoolTime.color = Color.Lerp(preColor, timeCountColor, value);

			if (value >= 1)
			{
				break;
			}
		} while (value < 1);

		value = 0;
		// The end state is set exactly, because the last frame can overshoot.
		vCoolTime.transform.localScale = Vector3.one * 1.2f;
		yield return new WaitForSeconds(0.5f);

		// 수치 보간
		do
		{
			yield return null;

			// Without a multiplier, the count-down interpolation takes about one second.
			value += Time.deltaTime;
			double timeSpanValue = 0;
			timeSpanValue = Mathf.Lerp((float) prevalue.TotalSeconds, (float) nowvalue.TotalSeconds, value);
			TimeSpan lerpTime = TimeSpan.FromSeconds(timeSpanValue);
			vCoolTime.text = StringBuilderUtil.get.GetRemainTimeString(lerpTime);

			if (value >= 1)
			{
				break;
			}
		} while (value < 1);

		value = 0;

		// 쿨타임 앞면 연출
		yield return new WaitForSeconds(0.2f);

		do
		{
			yield return null;

			// The multiplier of 10 makes the scale-down and color restore last about 0.1 second.
			value += Time.deltaTime * 10;
			vCoolTime.transform.localScale = Vector3.Lerp(Vector3.one * 1.2f, Vector3.one, value);
			vCoolTime.color = Color.Lerp(timeCountColor, preColor, value);

			if (value >= 1)
			{
				break;
			}
		} while (value < 1);

		// The end state is set exactly again, because the last lerp step may stop short of or pass
		// 1.
		vCoolTime.transform.localScale = Vector3.one;

		aMgr.vIgnoreBackBtn = false;
		// This re-reads the spec data, clears the stop flag and starts a new polling loop, so the
		// item returns to its normal state display.
		Init(aMgr, aType);

		GameManager.main.vTutorialMgr.DestroyClickLockObject();
	}

	IEnumerator _CheckTime()
	{
		while (true)
		{
			if (mStopCoroutine)
			{
				yield break;
			}

			// 인터넷이 끊어지면 끊어짐
			if (GameManager.main.vHttpNetwork.aIsConnected == false)
			{
				// Offline takes priority over cooldown, so no reward can be requested without a
				// connection.
				_SetButtonState(FREE_CHARGER_STATE.DISCONNECT);
			}
			else
			{
				// 쿨타임 검사
				bool isCoolTimeEnd = ChkCoolTimer();
				if (isCoolTimeEnd == false)
				{
					_SetButtonState(FREE_CHARGER_STATE.COOLTIME);
					_SetRemainingTimeString();
				}
				else
				{
					_SetButtonState(FREE_CHARGER_STATE.AVAILABLE);
				}
			}

			// State and timer text are refreshed once per second.
			yield return new WaitForSeconds(1f);
		}
	}

	private void _SetButtonState(FREE_CHARGER_STATE pState)
	{
		// AVAILABLE passes true, which enables the button, effects and attention icon. DISCONNECT
		// and COOLTIME pass false and disable them.
		aDisable = ((int) pState == (int) FREE_CHARGER_STATE.AVAILABLE);

		for (int i = 0; i < mListStates.Count; ++i)
		{
			// This relies on mListStates being filled in enum order (DISCONNECT=0, AVAILABLE=1,
			// COOLTIME=2), so exactly one state object is shown.
			mListStates[i].SetActive((i == (int) pState));
		}
	}

	public bool ChkCoolTimer()
	{
		// 굳이 시간 검사 필요 없음.
		if (GameManager.main.vHttpNetwork.aIsConnected == false)
		{
			// Offline counts as not ready. The caller already shows the disconnect state in that
			// case.
			return false;
		}

		// 현재 타입 검사 후 다음 보상 시간보다 현재 시간이 지났으면 참
		if (aType == OFFER_WALL_TYPE.OFFER_WALL)
		{
			// 오퍼월 쿨타임
			GameUserData.GameFreeRewardData rewardData =
				GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.OFFER_WALL);

			// No stored reward data means it was never claimed, so it is treated as available.
			if (rewardData == null)
			{
				return true;
			}
			// The offer wall is limited only by its daily count, not by a next-reward time.
			if (rewardData.todayCount >= mFreeChargeData.aTodayLimitCount)
			{
				return false;
			}
			
			return true;
		}

		if (aType == OFFER_WALL_TYPE.SNS)
		{
			if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
				GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
			{
				GameUserData.GameFreeRewardData rewardData =
					GameManager.main.vUserData.GetFreeRewardData(
						GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_SHARE);
				if (rewardData == null)
				{
					return true;
				}

				return rewardData.IsAvailableReward();
			}
			else
			{
				// The guest entry is a login offer and has no cooldown.
				return true;
			}
		}

		if (aType == OFFER_WALL_TYPE.FREE)
		{
			// 무료 하트, 광고보기 쿨타임 동일

			GameUserData.GameFreeRewardData rewardData =
				GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FREE);

			if (rewardData == null)
			{
				return true;
			}

			return rewardData.IsAvailableReward();
		}
		else if (aType == OFFER_WALL_TYPE.AD_MOVIE)
		{
			GameUserData.GameFreeRewardData rewardData =
				GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.AD_MOVIE);

			if (rewardData == null)
			{
				return true;
			}
			return rewardData.IsAvailableReward();
		}

		return false;
	}

	private void _SetRemainingTimeString()
	{
		long timezone = mFreeChargeData.aTodayLimitCount > 0 ? GameManager.main.vUserData.aTimeZoneOffset : 0;

		if (aType == OFFER_WALL_TYPE.OFFER_WALL)
		{
			vCoolTime.text = "what the?1";
		}
		else if (aType == OFFER_WALL_TYPE.SNS)
		{
			if (GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType ==
				GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
			{
				GameUserData.GameFreeRewardData rewardData =
					GameManager.main.vUserData.GetFreeRewardData(
						GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_SHARE);
				if (rewardData == null)
				{
					return;
				}

				vCoolTime.text = StringBuilderUtil.get.GetRemainTimeString(rewardData.nextRewardTime);
			}
			else
			{
				GameUserData.GameFreeRewardData rewardData =
					GameManager.main.vUserData.GetFreeRewardData(
						GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_LOGIN);
				if (rewardData == null)
				{
					return;
				}

				vCoolTime.text = string.Empty;
			}
		}
		else if (aType == OFFER_WALL_TYPE.FREE)
		{
			// 무료 하트, 광고보기 쿨타임 동일
			GameUserData.GameFreeRewardData rewardData =
				GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FREE);

			if (rewardData == null)
			{
				return;
			}

			vCoolTime.text = StringBuilderUtil.get.GetRemainTimeString(rewardData.nextRewardTime);

			// 프리박스면서 광고를 시청중이기 때문에 중지
			bool canWatchAd = GameManager.main.vUserData.aFreebieBoxWatchingAd == 0 ? true : false;
			vWatchAdBtn.enabled = canWatchAd;
			vWatchAdMsg.SetActive(canWatchAd);
		}
		else
		{
			GameUserData.GameFreeRewardData rewardData =
				GameManager.main.vUserData.GetFreeRewardData((GameUserData.GameFreeRewardData.FREE_REWARD_TYPE) aType);

			if (rewardData == null)
			{
				return;
			}

		  vCoolTime.text = StringBuilderUtil.get.GetRemainTimeString(rewardData.nextRewardTime);
		}
	}

	#endregion
}
