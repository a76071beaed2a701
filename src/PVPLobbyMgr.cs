/*
 * Runs the lobby scene. Awake sets up the menu panels and starts a repeating one-second check of
 * the new-item icons. It then registers this object as the executor of lobby popup-flow alarms and
 * posts the first step. Each Check coroutine either opens a popup, pausing alarm execution, or
 * posts the alarm for the next step. The steps run in this order: tutorial, account choice,
 * notice, PVP result, attendance, sleep user, insurance, special offer, daily quest, stage open,
 * first Facebook login, end. The end step turns off the flow, re-enables buttons, applies the
 * start menu and hooks friend events. Menu switching moves the under buttons and slides every menu
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPLobbyMgr : MonoBehaviour, IGameAlarmExecutor
{
	/// <summary>
	/// Set in Awake to the PVPLobbyMgr component on this GameObject, alongside _instance, which
	/// backs Instance.
	/// </summary>
	public static PVPLobbyMgr sMain;

	public GameObject vLoadingClickLockObj;

	[Header("#####  Inspector")]
	public TopUserInfo vMyInfo;

	public QuestNotice vQuestNotice;

	[Header("#####  LobbyManagerContents")]
	public LobbyManagerContents vContents;

	public SoundRelayInspector vSoundBGMRelay;

	public SetCanvasMatchMod setCanvasMatchMod;

	public GameObject[] aItem;

	public Transform vBGPos;

	public GameObject[] toggleSection;

	/// <summary>
	/// The last menu applied through _ChangeMenu or Initialize. _ChangeMenu compares against it to
	/// skip re-entering the same menu, and CheckEscape uses it to decide between quitting and
	/// returning to the main lobby.
	/// </summary>
	private ELobbyMenuType mCurrentMenuType;

	private static PVPLobbyMgr _instance;

	/// <summary>
	/// Backs aCanExecute for the alarm system. Awake leaves it true through RegistAlarm, and
	/// OnDestroy clears it.
	/// </summary>
	private bool mCanExecute;

	private bool mExecuteEnabled;

	/// <summary>
	/// True from StartPopupFlow until E_END. While it is set, ExecuteAlarm runs the flow steps and
	/// ignores E_ESCAPE; once it is cleared, only E_FREE_CHARGE, E_END and E_ESCAPE do anything.
	/// </summary>
	private bool mPopupFlow;

	public PvpButtonUnder[] aPvpButtonUnder { get; private set; }

	public int aCurrentActiveUnderButton { get; private set; }

	public LobbyMenuStage aLobbyMenuStage { get; private set; }

	public QuestPopup aQuestPopup { get; private set; }

	public GameAlarm.ALARM_TYPE aAlarmType
	{
		get
		{
			return GameAlarm.ALARM_TYPE.Lobby_Popup_Flow;
		}
	}

	public bool aEnabled
	{
		get
		{
			return mExecuteEnabled;
		}
	}

	public bool aCanExecute
	{
		get
		{
			return mCanExecute;
		}
	}

	/// <summary>
	/// Dispatches a popup-flow alarm to its step coroutine. Each step except free charge runs only
	/// while mPopupFlow is set, so stray flow alarms after E_END are dropped. E_FREE_CHARGE opens
	/// the offerwall regardless of the flag. E_END re-enables buttons only if the flow was still
	/// active, but always clears the flag and applies the start menu.
	/// </summary>
	public void ExecuteAlarm(IGameAlarmData pGameAlarmData)
	{
		LobbyPopupFlowAlarm lobbyPopupFlowAlarm = pGameAlarmData as LobbyPopupFlowAlarm;
		Logger.Log("ExecuteAlarm Popup flow - " + lobbyPopupFlowAlarm.aFlowType + " - popup flow - " + mPopupFlow + " - " + this);
		switch (lobbyPopupFlowAlarm.aFlowType)
		{
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_TUTORIAL_CHECK:
			if (mPopupFlow)
			{
				StartCoroutine(CheckTutorial());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ACCOUNT_CHOICE:
			if (mPopupFlow)
			{
				StartCoroutine(CheckAccountChoice());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_LOBBY_NOTICE:
			if (mPopupFlow)
			{
				StartCoroutine(CheckLobbyNotice());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT:
			if (mPopupFlow)
			{
				StartCoroutine(CheckWaitPVPResult());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ATTENDANCE_CHECK:
			if (mPopupFlow)
			{
				StartCoroutine(CheckAttendance());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SLEEP_USER:
			if (mPopupFlow)
			{
				StartCoroutine(CheckSleepUser());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_INSURANCE:
			if (mPopupFlow)
			{
				StartCoroutine(CheckInsurance());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SPECIAL_OFFER:
			if (mPopupFlow)
			{
				StartCoroutine(CheckSpecialOffer());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_FREE_CHARGE:
			StartCoroutine(OpenFreeCharge());
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE:
			if (mPopupFlow)
			{
				StartCoroutine(CheckQuestPopup());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_STAGE_OPEN:
			if (mPopupFlow)
			{
				StartCoroutine(CheckStageOpen());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_CHECK_FIRST_LOGIN_FACEBOOK:
			if (mPopupFlow)
			{
				StartCoroutine(CheckFirstFacebookLogin());
			}
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END:
			if (mPopupFlow)
			{
				vQuestNotice.RegistAlarm();
				GameManager.main.vGameAlarm.RecvAlarm(ButtonEnableAlarm.NewInstance(ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW, true));
			}
			mPopupFlow = false;
			StartCoroutine(CheckStartMenu());
			break;
		case LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ESCAPE:
			if (!mPopupFlow)
			{
				StartCoroutine(CheckEscape());
			}
			break;
		default:
			Logger.Log("ExecuteAlarm - not found Lobby PopupFlow Type - " + lobbyPopupFlowAlarm.aFlowType + " - " + this);
			break;
		}
	}

	/// <summary>
	/// Marks this executor as enabled and able to execute before handing it to the alarm system,
	/// which reads those flags through aEnabled and aCanExecute.
	/// </summary>
	public void RegistAlarm()
	{
		Logger.Log("RegistAlarm -" + this);
		mExecuteEnabled = true;
		mCanExecute = true;
		GameManager.main.vGameAlarm.RegistExecutor(this);
	}

	public string GetCurrentMenuName()
	{
		return mCurrentMenuType.ToString();
	}

	/// <summary>
	/// Order matters here. Initialize runs first, and it clears the execute flags. RegistAlarm then
	/// sets them back to true and registers this object. Execution is unpaused next, and only after
	/// that does StartPopupFlow post the first step, so the tutorial check can be dispatched.
	/// </summary>
	private void Awake()
	{
		Logger.Log("awake - " + this);
		_instance = this;
		if (vMyInfo == null)
		{
			Logger.LogError("vMyInfo is Empty - " + this);
		}
		if (vContents == null)
		{
			Logger.LogError("vContents is Empty - " + this);
		}
		if (vQuestNotice == null)
		{
			Logger.LogError("vQuestNotice is Empty - " + this);
		}
		sMain = GetComponent<PVPLobbyMgr>();
		Initialize();
		SoundManager.main.PlayBgm(vSoundBGMRelay.vAssetInfo, true);
		GameManager.main.SetFriendMatch(false, string.Empty);
		GameManager.main.SetFriendMatchMatchingState(MatchingUserInfo.ReMatchingState.Idle);
		GameManager.main.vLocalNotificationMgr.CancelNotification();
		aLobbyMenuStage = UnityEngine.Object.FindObjectOfType<LobbyMenuStage>();
		GameManager.main.vLocalNotificationMgr.aIsRecvPacket = true;
		mExecuteEnabled = false;
		mCanExecute = false;
		RegistAlarm();
		GameManager.main.vGameAlarm.ExecutePause(false);
		StartPopupFlow();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Clears the execute flags and removes the friend handlers that CheckStartMenu added. It also
	/// drops any pending match-session callback, so the network never calls back into a destroyed
	/// lobby.
	/// </summary>
	private void OnDestroy()
	{
		Logger.Log("Destroy - " + this);
		mExecuteEnabled = false;
		mCanExecute = false;
		GameSocketNetwork main = GameSocketNetwork.main;
		main.aOnRecvAddFriendDelegate = (Action)Delegate.Remove(main.aOnRecvAddFriendDelegate, new Action(_OnRecvFriend));
		GameSocketNetwork main2 = GameSocketNetwork.main;
		main2.aOnRecvAcceptFriendDelegate = (Action)Delegate.Remove(main2.aOnRecvAcceptFriendDelegate, new Action(_OnRecvFriend));
		GameSocketNetwork.main.aOnMatchSessionDelegate = null;
	}

	public void SetCurrentActiveUnderButton(int pIndex)
	{
		aCurrentActiveUnderButton = pIndex;
	}

	/// <summary>
	/// Polls every second for as long as the coroutine runs, refreshing each lobby badge and the
	/// treasure box state. Initialize starts it.
	/// </summary>
	private IEnumerator AllCheckNewIcon()
	{
		for (; ; )
		{
			vContents.CheckNewMail();
			vContents.CheckNewChallenge();
			vContents.CheckNewAchievement();
			vContents.CheckNewAttendance();
			vContents.CheckNewFreeCharge();
			CheckTreasureBoxCooltime();
			vContents.CheckBottomNewIcon();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// A null active box means no box is cooling down. In that case the new icon shows, the
	/// countdown hides and the animator is set to ready. Otherwise the countdown shows and
	/// StartBoxTimer keeps its text current. The animator is touched only when its object is active
	/// and it is initialized.
	/// </summary>
	public void CheckTreasureBoxCooltime()
	{
		vContents.CheckNewRewardTreasureBox();
		GameUserData.GameBoxRewardData nowActiveBox = GameManager.main.vUserData.GetNowActiveBox();
		vContents.vTreasureBoxNewIcon.SetActive(nowActiveBox == null);
		if (nowActiveBox == null)
		{
			vContents.vTreasureBoxCoolTime.SetActive(false);
			if (vContents.vTreasureBoxAnim.gameObject.activeSelf && vContents.vTreasureBoxAnim.isInitialized)
			{
				vContents.vTreasureBoxAnim.SetBool("BoxReady", true);
			}
		}
		else
		{
			vContents.vTreasureBoxCoolTime.SetActive(true);
			if (vContents.vTreasureBoxAnim.gameObject.activeSelf && vContents.vTreasureBoxAnim.isInitialized)
			{
				vContents.vTreasureBoxAnim.SetBool("BoxReady", false);
			}
			StartCoroutine(StartBoxTimer());
		}
	}

	/// <summary>
	/// Rewrites the remaining-time text once a second until no box is active. It then calls
	/// CheckTreasureBoxCooltime to switch the UI to the ready state.
	/// </summary>
	private IEnumerator StartBoxTimer()
	{
		for (; ; )
		{
			GameUserData.GameBoxRewardData lNowBox = GameManager.main.vUserData.GetNowActiveBox();
			if (lNowBox == null)
			{
				break;
			}
			vContents.vCurrentBoxCooltime.text = StringBuilderUtil.get.GetRemainTimeString(lNowBox.vCooltime);
			yield return new WaitForSeconds(1f);
		}
		CheckTreasureBoxCooltime();
	}

	/// <summary>
	/// Waits one frame before checking. When a start menu other than Matching was requested, every
	/// remaining popup step is skipped by jumping straight to E_END. A pending account conflict
	/// opens the choice popup and does not post the next step here.
	/// </summary>
	public IEnumerator CheckAccountChoice()
	{
		yield return null;
		if (GameManager.main.aStartMenu != PvpButton.PvpButtonType.Matching)
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END));
			yield break;
		}
		GameUserData.GameUserConflictInfo lGameUserConflictInfo = GameManager.main.vUserData.aGameUserConflictInfo;
		if (lGameUserConflictInfo == null)
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_LOBBY_NOTICE));
		}
		else
		{
			OnClickAccountChoice();
		}
	}

	/// <summary>
	/// The notice is fetched only while LobbyNoticePopup.sMustShow is set, and the callback clears
	/// that flag, so the request happens once per set.
	/// </summary>
	public IEnumerator CheckLobbyNotice()
	{
		if (!LobbyNoticePopup.sMustShow)
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT));
		}
		else
		{
			GameManager.main.vHttpNetwork.Request_LobbyNotice(delegate(int err, object result)
			{
				LobbyNoticePopup.sMustShow = false;
				Dictionary<string, object> dictionary = result as Dictionary<string, object>;
				object message;
				// The text falls back to empty on a nonzero err, on a result that is not a
				// dictionary, or on a missing or null "message" key. Any of these skips the popup
				// and continues to the PVP-result step.
				LobbyNoticePopup.sNoticeText = (err == 0 && dictionary != null && dictionary.TryGetValue("message", out message) && message != null) ? message.ToString() : string.Empty;
				if (string.IsNullOrEmpty(LobbyNoticePopup.sNoticeText))
				{
					GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT));
				}
				else
				{
					OnClickLobbyNotice();
				}
			});
		}
		yield break;
	}

	/// <summary>
	/// Stages that are already completed skip the session query. Otherwise a logged-in client waits
	/// one frame, while a client that is not logged in gets a two-second grace period to finish
	/// logging in before the check.
	/// </summary>
	public IEnumerator CheckWaitPVPResult()
	{
		yield return null;
		if (GameManager.main.aIsCompletedStage)
		{
			Logger.Log("CheckWaitPVPResult - no need check completed - logined - " + GameSocketNetwork.main.aIsLogined + this);
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ATTENDANCE_CHECK));
			yield break;
		}
		if (GameSocketNetwork.main.aIsLogined)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(2f);
		}
		Logger.Log("CheckWaitPVPResult - check completed - logined - " + GameSocketNetwork.main.aIsLogined + this);
		if (GameSocketNetwork.main.aIsLogined)
		{
			bool response = false;
			bool completed = false;
			bool timeout = false;
			int ttl = 0;
			Logger.Log("CheckWaitPVPResult - logined - flow  - " + this);
			// The callback runs once. It records the reply and unhooks itself, and the WaitUntil
			// below watches the response flag.
			GameSocketNetwork.main.aOnMatchSessionDelegate = delegate(bool inner_completed, int inner_ttl)
			{
				response = true;
				completed = inner_completed;
				ttl = inner_ttl;
				Logger.Log("aOnMatchSessionDelegate - completed - " + inner_completed);
				GameSocketNetwork.main.aOnMatchSessionDelegate = null;
			};
			GameSocketNetwork.main.Request_MathSession();
			float current = 0f;
			// Accumulates frame time as a two-second limit. At 60 frames per second, each frame
			// adds about 0.0167 s, so the timeout trips after roughly 120 frames without a reply.
			yield return new WaitUntil(delegate
			{
				current += Time.deltaTime;
				if (current >= 2f)
				{
					timeout = true;
				}
				return response || timeout;
			});
			// A timeout restarts loading. A completed session continues to attendance. An
			// unfinished session opens the wait popup with the server's ttl, which stops the chain
			// here.
			if (timeout)
			{
				GameManager.main.RestartLoading();
			}
			else if (completed)
			{
				GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ATTENDANCE_CHECK));
			}
			else
			{
				OnClickWaitPVPResult(ttl);
			}
		}
		else
		{
			Logger.Log("aOnMatchSessionDelegate - not logined - flow " + this);
			// Both popup callbacks re-post E_WAIT_PVP_RESULT, so this step repeats until the
			// client is logged in.
			CommonPopup.MessageBox("인터넷 연결상태가 좋지 않습니다. \n 요청을 재시도 합니다.", "Popup_Network_Error_Retry_Status", UIPopupState.OK, UIPopupImageList.WARNING, null, delegate
			{
				GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT));
			}, delegate
			{
				GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT));
			});
		}
	}

	/// <summary>
	/// The insurance popup needs the special-offer map spec, a positive insurance reward and a
	/// passing CheckInsurance. This step must run before CheckSpecialOffer, which clears that spec
	/// and which OnClickInsurance reads.
	/// </summary>
	public IEnumerator CheckInsurance()
	{
		yield return null;
		JumpMapSpec jumpMapSpec = GameManager.main.vUserData.aSpecialOfferMapSpec;
		if (jumpMapSpec != null && jumpMapSpec.aInsuranceReward > 0 && GameManager.main.vUserData.CheckInsurance())
		{
			OnClickInsurance();
		}
		else
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SPECIAL_OFFER));
		}
	}

	/// <summary>
	/// The gold offer is shown only for map specs numbered 3 or higher, when its view is viewable
	/// and the server is not the review server. Otherwise the chain moves on to the daily
	/// challenge.
	/// </summary>
	public IEnumerator CheckSpecialOffer()
	{
		yield return null;
		JumpMapSpec jumpMapSpec = GameManager.main.vUserData.aSpecialOfferMapSpec;
		if (jumpMapSpec != null && jumpMapSpec.aSpecNo >= 3)
		{
			GameShopData.SpecialOfferView specialOfferView = GameManager.main.vGameShopData.GetSpecialOfferView(GameShopData.E_SPECIAL_OFFER_TYPE.Gold);
			if (specialOfferView != null && specialOfferView.aCanView && !GameManager.main.aIsReviewServer)
			{
				OnClickSpecialOffer(GameShopData.E_SPECIAL_OFFER_TYPE.Gold);
			}
			else
			{
				GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE));
			}
		}
		else
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE));
		}
		// Runs on every path, including right after the offer popup opens, so the spec is consumed
		// by this one flow pass.
		GameManager.main.vUserData.SetSpecialOfferMapSpec(null);
	}

	/// <summary>
	/// Pauses alarm execution while the offerwall is open. The alarm system runs this step whether
	/// or not the popup flow is active.
	/// </summary>
	public IEnumerator OpenFreeCharge()
	{
		yield return null;
		GameManager.main.vGameAlarm.ExecutePause(true);
		OnClickOfferwall();
	}

	/// <summary>
	/// A daily reset or a claimable daily quest opens the quest popup. Unlike most earlier steps,
	/// this one posts E_STAGE_OPEN in every case, including after the popup opens.
	/// </summary>
	public IEnumerator CheckQuestPopup()
	{
		GameUserData.GameUserQuest lGameUserQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
		if (GameManager.main.vUserData.aIsReset)
		{
			yield return null;
			GameManager.main.vGameAlarm.ExecutePause(true);
			OnClickQuest();
		}
		else if (lGameUserQuest != null && lGameUserQuest.aCanReceiveReward)
		{
			yield return null;
			GameManager.main.vGameAlarm.ExecutePause(true);
			OnClickQuest();
		}
		GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_STAGE_OPEN));
	}

	/// <summary>
	/// Opens the stage-open popup for the first channel that has a reward waiting, if any, and then
	/// always posts the Facebook-login step.
	/// </summary>
	public IEnumerator CheckStageOpen()
	{
		GameUserData.GameUserChannel lGameUserChannel = GameManager.main.vUserData.GetCanRecvRewardChannel();
		if (lGameUserChannel != null)
		{
			yield return null;
			GameManager.main.vGameAlarm.ExecutePause(true);
			OnClickStageOpen(lGameUserChannel.vJumpMapSpec);
		}
		GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_CHECK_FIRST_LOGIN_FACEBOOK));
	}

	/// <summary>
	/// Runs the free-reward request only when no Facebook-login reward is recorded and the login
	/// platform is Facebook. E_END is posted at once, without waiting for the reply.
	/// </summary>
	public IEnumerator CheckFirstFacebookLogin()
	{
		yield return null;
		GameUserData.GameFreeRewardData lFreeRewardData = GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_LOGIN);
		if (lFreeRewardData == null && GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
		{
			GameManager.main.vHttpNetwork.Request_GetFreeChargeReward(3, 0, delegate(int pError, object pUserInfo)
			{
				GameManager.main.vAnalytics.LogFaceBookFirstLogin();
				// The reply must hold the keys resultValue, free_reward_type, recv_date,
				// today_count and addValue. The numeric values are parsed with int.Parse.
				Dictionary<string, object> dictionary = (Dictionary<string, object>)pUserInfo;
				int num = int.Parse(dictionary["resultValue"].ToString());
				int lRewardType = int.Parse(dictionary["free_reward_type"].ToString());
				DateTime dateTime = DateTime.Parse((string)dictionary["recv_date"]);
				dateTime = dateTime.ToUniversalTime();
				int num2 = int.Parse(dictionary["today_count"].ToString());
				int lAddValue = int.Parse(dictionary["addValue"].ToString());
				Logger.Log("CheckFirstFacebookLogin - result va - " + num + ", reward type - " + lRewardType + " - " + this);
				// A reward type of 0 or below pays gold, and 1 or above pays cash. For example,
				// type 1 with addValue 50 shows the cash image, adds 50 cash and animates from the
				// previous cash total.
				UIPopupRewardImageList uIPopupRewardImageList = (lRewardType <= 0) ? UIPopupRewardImageList.GOLD : UIPopupRewardImageList.CASH;
				// Both popup callbacks apply the same grant and effect, so however the reward
				// popup is dismissed the amount is credited.
				RewardPopup.ShowRewardPopup(lAddValue, RewardPopup.REWARD_SIZE.SMALL, UIPopupState.OK, uIPopupRewardImageList, null, delegate
				{
					int num3 = 0;
					if (lRewardType >= 1)
					{
						num3 = GameManager.main.vUserData.aTotalCash;
						GameManager.main.vUserData.ChangeCash(lAddValue);
					}
					else
					{
						num3 = GameManager.main.vUserData.aGold;
						GameManager.main.vUserData.ChangeGold(lAddValue);
					}
					RewardEffect.ShowRewardffect(num3, lAddValue, (lRewardType >= 1) ? 1 : 0);
				}, delegate
				{
					int num3 = 0;
					if (lRewardType >= 1)
					{
						num3 = GameManager.main.vUserData.aTotalCash;
						GameManager.main.vUserData.ChangeCash(lAddValue);
					}
					else
					{
						num3 = GameManager.main.vUserData.aGold;
						GameManager.main.vUserData.ChangeGold(lAddValue);
					}
					RewardEffect.ShowRewardffect(num3, lAddValue, (lRewardType >= 1) ? 1 : 0);
				});
				// Stores the receive date in UTC with today's count, so that GetFreeRewardData no
				// longer returns null on later passes.
				GameManager.main.vUserData.SetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_LOGIN, dateTime, num2);
			});
		}
		GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END));
	}

	/// <summary>
	/// Runs after E_END. A pending start menu other than Matching presses the matching under button
	/// and then resets the start menu to Matching, so that later entries use the normal path. The
	/// normal path refreshes login quests, Game Center login, the stage view and the start package.
	/// </summary>
	public IEnumerator CheckStartMenu()
	{
		yield return null;
		if (GameManager.main.aStartMenu != PvpButton.PvpButtonType.Matching)
		{
			for (int i = 0; i < vContents.vUnderButtons.Count; i++)
			{
				PvpButtonUnder pvpButtonUnder = vContents.vUnderButtons[i];
				if (pvpButtonUnder.vButtonType == GameManager.main.aStartMenu)
				{
					pvpButtonUnder.ButtonAction();
					GameManager.main.SetStartMenu(PvpButton.PvpButtonType.Matching);
					break;
				}
			}
		}
		else
		{
			GameManager.main.vUserData.SetLoginQuestAlarm();
			if (GameManager.main.vGameCenter.aIsAuthenticated && !GameManager.main.vGameCenter.aInterface.aIsLogined)
			{
				GameManager.main.vGameCenter.aInterface.Login();
			}
			aLobbyMenuStage.SetStartStage();
			aLobbyMenuStage.RefreshStageInfo();
			// The start package is refreshed only outside the tutorial and off the review server.
			if (!GameManager.main.vTutorialMgr.aIsExcuteTutorial && !GameManager.main.aIsReviewServer)
			{
				RefreshStartPackage();
			}
		}
		// Friend add and accept events are hooked only here, after the flow ends. OnDestroy
		// removes the same handlers.
		GameSocketNetwork main = GameSocketNetwork.main;
		main.aOnRecvAddFriendDelegate = (Action)Delegate.Combine(main.aOnRecvAddFriendDelegate, new Action(_OnRecvFriend));
		GameSocketNetwork main2 = GameSocketNetwork.main;
		main2.aOnRecvAcceptFriendDelegate = (Action)Delegate.Combine(main2.aOnRecvAcceptFriendDelegate, new Action(_OnRecvFriend));
		GameSocketNetwork.main.aOnMatchSessionDelegate = null;
	}

	public IEnumerator CheckAttendance()
	{
		yield return null;
		// vContents.aHasRewardAttendance decides whether the attendance popup opens or the chain
		// moves on to the sleep-user check.
		if (vContents.aHasRewardAttendance)
		{
			OnClickAttendance();
		}
		else
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SLEEP_USER));
		}
	}

	/// <summary>
	/// The main lobby asks whether to quit. Any other menu returns to the main lobby by pressing
	/// the Matching under button.
	/// </summary>
	public IEnumerator CheckEscape()
	{
		yield return null;
		if (mCurrentMenuType == ELobbyMenuType.MainLobby)
		{
			CommonPopup.MessageBox("게임을 종료하시겠습니까???????", "QuitPanel_Info", UIPopupState.CANCEL, UIPopupImageList.WARNING, null, delegate
			{
				if (GameManager.main.vLocalNotificationMgr != null)
				{
					GameManager.main.vLocalNotificationMgr.QuitNotiSetting();
				}
				GameManager.main.QuitApp(0.1f);
			}, delegate
			{
			});
			yield break;
		}
		for (int i = 0; i < vContents.vUnderButtons.Count; i++)
		{
			PvpButtonUnder pvpButtonUnder = vContents.vUnderButtons[i];
			if (pvpButtonUnder.vButtonType == PvpButton.PvpButtonType.Matching)
			{
				pvpButtonUnder.ButtonAction();
				break;
			}
		}
	}

	/// <summary>
	/// Sets mPopupFlow before posting the first step, because ExecuteAlarm ignores flow steps while
	/// the flag is clear.
	/// </summary>
	public void StartPopupFlow()
	{
		Logger.Log("StartPopupFlow - " + this);
		mPopupFlow = true;
		GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_TUTORIAL_CHECK));
	}

	/// <summary>
	/// Only flags the friend list for an update. The update itself happens where
	/// SetFriendListUpdate's flag is read.
	/// </summary>
	public void _OnRecvFriend()
	{
		Logger.Log("_OnRecvFriend() -" + this);
		GameManager.main.vUserData.SetFriendListUpdate(true);
	}

	/// <summary>
	/// Buttons whose index is below aCurrentActiveUnderButton move left, and those above move
	/// right, with their highlight off. The active button is highlighted and moves left, except
	/// that index 4 moves right. With the active index at 2, buttons 0 and 1 go left, 3 and 4 go
	/// right, and 2 is highlighted and goes left.
	/// </summary>
	private void SetUnderButtonPos()
	{
		for (int i = 0; i < vContents.vUnderButtons.Count; i++)
		{
			if (vContents.vUnderButtons[i].index < aCurrentActiveUnderButton)
			{
				vContents.vUnderButtons[i].Move(PvpButtonUnder.Direction.Left);
				vContents.vUnderButtons[i].AnimTrigger(false);
			}
			else if (vContents.vUnderButtons[i].index > aCurrentActiveUnderButton)
			{
				vContents.vUnderButtons[i].Move(PvpButtonUnder.Direction.Right);
				vContents.vUnderButtons[i].AnimTrigger(false);
			}
			else
			{
				vContents.vUnderButtons[i].AnimTrigger(true);
				if (vContents.vUnderButtons[i].index == 0)
				{
					vContents.vUnderButtons[i].Move(PvpButtonUnder.Direction.Left);
				}
				else if (vContents.vUnderButtons[i].index == 4)
				{
					vContents.vUnderButtons[i].Move(PvpButtonUnder.Direction.Right);
				}
				else
				{
					vContents.vUnderButtons[i].Move(PvpButtonUnder.Direction.Left);
				}
			}
		}
	}

	/// <summary>
	/// Lays out the under buttons from aCurrentActiveUnderButton, so that value must already point
	/// at the pressed button. Button types not listed here do nothing.
	/// </summary>
	public void LobbyButtonAction(PvpButton.PvpButtonType type)
	{
		switch (type)
		{
		case PvpButton.PvpButtonType.CharacterInfo:
			SetUnderButtonPos();
			_ChangeMenu(ELobbyMenuType.Character);
			Logger.Log("CharacterInfo");
			break;
		case PvpButton.PvpButtonType.Shop:
			SetUnderButtonPos();
			_ChangeMenu(ELobbyMenuType.Shop);
			Logger.Log("Shop");
			break;
		case PvpButton.PvpButtonType.Matching:
			SetUnderButtonPos();
			_ChangeMenu(ELobbyMenuType.MainLobby);
			Logger.Log("Matching");
			break;
		case PvpButton.PvpButtonType.Accessory:
			SetUnderButtonPos();
			_ChangeMenu(ELobbyMenuType.Accessory);
			Logger.Log("Quest");
			break;
		case PvpButton.PvpButtonType.MoreGame:
			Logger.Log("MoreGame");
			SetUnderButtonPos();
			_ChangeMenu(ELobbyMenuType.MoreGame);
			break;
		}
	}

	/// <summary>
	/// Applies the main lobby panel position directly instead of through _ChangeMenu, so a later
	/// MainLobby request is skipped as unchanged. The active under button starts at 2, and the
	/// flags are reset so that Awake can enable them afterward.
	/// </summary>
	private void Initialize()
	{
		vContents.vStartPackage.vStartPackage.SetActive(false);
		_ChaneMenuPanel(ELobbyMenuType.MainLobby);
		vMyInfo.SetUserInfo();
		vContents.SetActiveLobbyButton(true);
		StartCoroutine(AllCheckNewIcon());
		aCurrentActiveUnderButton = 2;
		SetUnderButtonPos();
		vContents.CheckBottomNewIcon();
		mCurrentMenuType = ELobbyMenuType.MainLobby;
		mExecuteEnabled = false;
		mCanExecute = false;
		mPopupFlow = false;
	}

	/// <summary>
	/// Requires a cleared tutorial. The quest popup is loaded once and cached in aQuestPopup, and
	/// later calls only reactivate it.
	/// </summary>
	public void OnClickQuest()
	{
		if (!GameManager.main.vUserData.IsClearTutorial())
		{
			CommonPopup.MessageBox("훈련을 완료해야 합니다.", "Popup_Tutorial_Except_Msg_1", UIPopupState.OK);
			return;
		}
		if (aQuestPopup == null)
		{
			AssetKey key = AssetManager.get.CreateAssetKey(new AssetInfo("Quest/Quest_Popup", "Prefabs0"));
			aQuestPopup = AssetManager.get.InstantiateComponentObject<QuestPopup>(key);
			aQuestPopup.SetTransform(aQuestPopup.gameObject);
		}
		if (aQuestPopup != null)
		{
			aQuestPopup.gameObject.SetActive(true);
		}
	}

	public void OnClickAttendance()
	{
		// Pauses alarm execution before opening the popup, so queued flow steps wait while it is
		// open.
		GameManager.main.vGameAlarm.ExecutePause(true);
		ObjectUtil.InstantiateComponentObject<AttendancePopupExtend>("Prefabs0/Popup/Popup_AttendanceExtend");
	}

	public void OnClickStageOpen(JumpMapSpec pJumpMapSpec)
	{
		StageOpenPopup stageOpenPopup = ObjectUtil.InstantiateComponentObject<StageOpenPopup>("Prefabs0/Popup/Popup_StageOpen");
		stageOpenPopup.Init(pJumpMapSpec);
	}

	public void OnClickAchievement()
	{
		ObjectUtil.InstantiateComponentObject<AchievementPopup>("Prefabs0/Popup/Popup_Achievement");
	}

	public void OnClickOfferwall()
	{
		ObjectUtil.InstantiateComponentObject<OfferWallPopup>("Prefabs0/Popup/Popup_OfferWall");
	}

	public void OnClickMailBox()
	{
		ObjectUtil.InstantiateComponentObject<GiftPopup>("Prefabs0/Popup/Popup_Gift");
	}

	public void OnClickTreasureBox()
	{
		ObjectUtil.InstantiateComponentObject<BoxRewardPopup>("Prefabs0/Popup/Popup_BoxReward");
	}

	public void OnClickStartPackage()
	{
		Logger.Log("OnClickStartPackage");
		ObjectUtil.InstantiateComponentObject<StartPackageNewPopup>("Prefabs0/Popup/Popup_StartPackageList");
	}

	/// <summary>
	/// Pauses the alarm system while the account-conflict popup is open.
	/// </summary>
	public void OnClickAccountChoice()
	{
		GameManager.main.vGameAlarm.ExecutePause(true);
		ObjectUtil.InstantiateComponentObject<AccountChoicePopup>("Prefabs0/Popup/Popup_AccountChoice");
	}

	/// <summary>
	/// Passes the server ttl to the popup as its timeout.
	/// </summary>
	public void OnClickWaitPVPResult(int pTTL)
	{
		GameManager.main.vGameAlarm.ExecutePause(true);
		WaitResultPopup waitResultPopup = ObjectUtil.InstantiateComponentObject<WaitResultPopup>("Prefabs0/Popup/Popup_WaitResult");
		waitResultPopup.SetTimeout(pTTL);
	}

	public void OnClickInsurance()
	{
		GameManager.main.vGameAlarm.ExecutePause(true);
		InsurancePopup insurancePopup = ObjectUtil.InstantiateComponentObject<InsurancePopup>("Prefabs0/Popup/Popup_Insurance");
		// Reads the special-offer map spec, which is still set at this point because
		// CheckSpecialOffer clears it only later in the flow.
		insurancePopup.Init(GameManager.main.vUserData.aSpecialOfferMapSpec);
	}

	public void OnClickSpecialOffer(GameShopData.E_SPECIAL_OFFER_TYPE pSpecialOfferType)
	{
		// Pausing happens before the tutorial check. When the tutorial is not cleared, alarms are
		// paused and no popup opens.
		GameManager.main.vGameAlarm.ExecutePause(true);
		if (GameManager.main.vUserData.IsClearTutorial())
		{
			SpecialOfferPopup specialOfferPopup = ObjectUtil.InstantiateComponentObject<SpecialOfferPopup>("Prefabs0/Popup/Popup_SpecialOffer");
			specialOfferPopup.Init(pSpecialOfferType);
		}
	}

	public void OnClickLobbyNotice()
	{
		GameManager.main.vGameAlarm.ExecutePause(true);
		ObjectUtil.InstantiateComponentObject<LobbyNoticePopup>("Prefabs0/Popup/Popup_LobbyNotice");
	}

	public void OnActiveRootPanel(bool pActive)
	{
		if (pActive)
		{
			vSoundBGMRelay.OnClickPlaySound();
		}
	}

	[ContextMenu("OnTestFreeCharacterPopup")]
	public void OnActiveFreeCharacter()
	{
		ObjectUtil.InstantiateComponentObject<FreeCharacterPopup>("Prefabs0/Popup/Popup_FreeCharacter");
	}

	/// <summary>
	/// A character number of 0, or the current character's number, keeps the character unchanged.
	/// Otherwise the owned instance is used when present, or a new one is built from its spec.
	/// Position 3 of the under-button list is then pressed.
	/// </summary>
	public void ShowLobbyCharacter(int pCharNumber, JumpAccSpec.Parts pParts = JumpAccSpec.Parts.None)
	{
		if (pCharNumber != 0 && pCharNumber != GameManager.main.vUserData.aPlayerCharacter.aCharNumber)
		{
			JumpCharacter jumpCharacter = null;
			if (GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(pCharNumber))
			{
				jumpCharacter = GameManager.main.vUserData.aPlayerCharacterDict[pCharNumber].vJumpCharacter;
			}
			else
			{
				jumpCharacter = JumpCharacter.NewIntance(JumpCharacterSpecTable.get.FindSpec(pCharNumber));
			}
			GameManager.main.vUserData.SetPlayerCharacter(jumpCharacter);
		}
		vContents.vUnderButtons[3].ButtonAction();
		// A pParts value other than 0 also opens that accessory part in the character panel's
		// accessory view.
		if (pParts != 0)
		{
			GetLobbyMenuPanel(ELobbyMenuType.Character).GetComponent<LobbyMenuCharacter>().vAccessory.OnClickAccParts(pParts);
		}
	}

	public void ShowLobbyAccessory(LobbyMenuAccGachaCraft.Tab pTab)
	{
		// Presses position 4 of the under-button list, then selects the requested tab on the
		// accessory panel.
		vContents.vUnderButtons[4].ButtonAction();
		GetLobbyMenuPanel(ELobbyMenuType.Accessory).GetComponent<LobbyMenuAccGachaCraft>().OnSelectTab((int)pTab);
	}

	public void RefreshStartPackage()
	{
		vContents.vStartPackage.SetStartPackage(vContents.CheckStartPackage());
	}

	public void SetFriendButtonClick()
	{
		// Saves the first-click flag in PlayerPrefs under the key held in
		// vContents.cFriendButtonFirstClick, and hides the friend hint object.
		PlayerPrefs.SetInt(vContents.cFriendButtonFirstClick, 1);
		vContents.vFriendMsgObj.SetActive(false);
	}

	/// <summary>
	/// Sends the tutorial state as the button-enable flag. A running tutorial is created in place
	/// of the next step, so the chain stops here. The loading click lock is removed in both cases.
	/// </summary>
	private IEnumerator CheckTutorial()
	{
		yield return null;
		GameManager.main.vGameAlarm.RecvAlarm(ButtonEnableAlarm.NewInstance(ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW, GameManager.main.vTutorialMgr.aIsExcuteTutorial));
		if (GameManager.main.vTutorialMgr.aIsExcuteTutorial)
		{
			GameManager.main.vTutorialMgr.CreateTutorial();
		}
		else
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ACCOUNT_CHOICE));
		}
		vLoadingClickLockObj.gameObject.SetActive(false);
	}

	private IEnumerator CheckSleepUser()
	{
		yield return null;
		// Any aIsSleepUser value other than -1 counts as a sleeping user and opens the return
		// popup. Only -1 moves the chain on to insurance.
		bool lIsSleepUser = ((GameManager.main.vUserData.aIsSleepUser == -1) ? false : true);
		if (lIsSleepUser)
		{
			GameManager.main.vGameAlarm.ExecutePause(true);
			ObjectUtil.InstantiateComponentObject<SleepUserBackPopup>("Prefabs0/Popup/Popup_SleepUserBack");
		}
		else
		{
			GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_INSURANCE));
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void _OnClickMoreGame()
	{
		vContents.SetActiveLobbyButton(false);
	}

	private void _OnMatch()
	{
		vContents.SetActiveLobbyButton(true);
	}

	private void _OnCharacter()
	{
		vContents.SetActiveLobbyButton(false);
	}

	private void _OnAccessory()
	{
		vContents.SetActiveLobbyButton(false);
	}

	private void _OnShop()
	{
		vContents.SetActiveLobbyButton(false);
	}

	/// <summary>
	/// Returns early when the menu is unchanged. MoreGame hides every toggle section, and other
	/// menus show any hidden ones. The lobby buttons are active only in the main lobby.
	/// mCurrentMenuType is updated last, after the panels, callbacks and badges.
	/// </summary>
	private void _ChangeMenu(ELobbyMenuType pLobbyMenuType)
	{
		if (mCurrentMenuType == pLobbyMenuType)
		{
			return;
		}
		if (pLobbyMenuType == ELobbyMenuType.MoreGame)
		{
			for (int i = 0; i < toggleSection.Length; i++)
			{
				toggleSection[i].SetActive(false);
			}
		}
		else
		{
			for (int j = 0; j < toggleSection.Length; j++)
			{
				if (!toggleSection[j].activeSelf)
				{
					toggleSection[j].SetActive(true);
				}
			}
		}
		LobbyMenuCharacter component = GetLobbyMenuPanel(ELobbyMenuType.Character).GetComponent<LobbyMenuCharacter>();
		if (component != null)
		{
			component.vMaxUpgradeInfo.SetMaxInfoActive(false);
		}
		_ChaneMenuPanel(pLobbyMenuType);
		switch (pLobbyMenuType)
		{
		case ELobbyMenuType.MoreGame:
			_OnClickMoreGame();
			GameManager.main.vAnalytics.LogScreen(string.Empty);
			break;
		case ELobbyMenuType.Shop:
			_OnShop();
			GameManager.main.vAnalytics.LogScreen(string.Empty);
			break;
		case ELobbyMenuType.MainLobby:
			_OnMatch();
			GameManager.main.vAnalytics.LogScreen(string.Empty);
			break;
		case ELobbyMenuType.Character:
			_OnCharacter();
			GameManager.main.vAnalytics.LogScreen(string.Empty);
			break;
		case ELobbyMenuType.Accessory:
			_OnAccessory();
			GameManager.main.vAnalytics.LogScreen(string.Empty);
			break;
		}
		vContents.CheckBottomNewIcon();
		mCurrentMenuType = pLobbyMenuType;
	}

	/// <summary>
	/// Slides the background and every menu panel that implements ILobbyMenuPanel toward the given
	/// menu. Panels without that component are skipped.
	/// </summary>
	private void _ChaneMenuPanel(ELobbyMenuType pLobbyMenuType)
	{
		vBGPos.GetComponent<SlideObject>().MoveMenuObject(pLobbyMenuType);
		List<GameObject> vMenuPanel = vContents.vMenuPanel;
		for (int i = 0; i < vMenuPanel.Count; i++)
		{
			ILobbyMenuPanel component = vMenuPanel[i].GetComponent<ILobbyMenuPanel>();
			if (component != null)
			{
				component.MoveMenuObject(pLobbyMenuType);
			}
		}
	}

	/// <summary>
	/// Returns the first panel whose ILobbyMenuPanel reports the given type, or null when none
	/// matches.
	/// </summary>
	private GameObject GetLobbyMenuPanel(ELobbyMenuType pLobbyMenuType)
	{
		for (int i = 0; i < vContents.vMenuPanel.Count; i++)
		{
			if (vContents.vMenuPanel[i].GetComponent<ILobbyMenuPanel>().GetMenuType() == pLobbyMenuType)
			{
				return vContents.vMenuPanel[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Logs an error when no lobby has woken yet, but still returns null in that case.
	/// </summary>
	public static PVPLobbyMgr Instance
	{
		get
		{
			if (_instance == null)
			{
				Logger.LogError("cSingleton == null");
			}
			return _instance;
		}
	}

	public enum ELobbyMenuType
	{
		MoreGame = 0,
		Shop = 1,
		MainLobby = 2,
		Character = 3,
		Accessory = 4
	}

	/// <summary>
	/// Every entry in vContents.vMenuPanel is expected to carry this component, because
	/// GetLobbyMenuPanel calls GetMenuType on each entry without a null check.
	/// </summary>
	public interface ILobbyMenuPanel
	{
		ELobbyMenuType GetMenuType();

		void SetActive(bool pActive);

		void MoveMenuObject(ELobbyMenuType pPosX);
	}
}
