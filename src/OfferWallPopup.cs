/*
 * This is a popup that hands out free rewards through rewarded videos, an offer wall, a free-gold
 * server request, and a Facebook login or feed share. Button handlers show vLoading and start
 * coroutines that poll vFyber until its content is Ready and then show it. The finish delegates
 * subscribed in OnEnable route back into _OnOfferWallFinished and _OnRewardedVideoFinished, which
 * hide loading, credit the reward and open reward popups. The mIsClickFacebook flag is shared by
 * every handler and blocks all of them while a Facebook flow is pending. Start may spawn a
 * FaceBookPopup, which _ClosePopupFaceBook later destroys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;
using System;

public class OfferWallPopup : PopUpManagerObject
{		
	/// <summary>
	/// Start turns each item's index into its OFFER_WALL_TYPE, so the list order must match the
	/// enum order. Element 0 also receives the cooldown animation after a freebie-box ad.
	/// </summary>
	public List<OfferWallItem> listOffer;
	/// <summary>
	/// Each Show* handler turns this on. It is turned off by the finish callbacks, by the
	/// rewarded-video timeout, or by ReqFyberRewardFail.
	/// </summary>
	public GameObject vLoading;	
	public FaceBookPopup vFaceBookPopup;
	private GameFaceBook _facebook;

	/// <summary>
	/// Searches the scene once and caches the result. If no GameFaceBook exists, the cache stays
	/// null, so the search runs again on every access.
	/// </summary>
	public GameFaceBook aFacebook
	{
		get
		{
			if (_facebook == null)
			{
				_facebook = FindObjectOfType(typeof(GameFaceBook)) as GameFaceBook;
			}

			return _facebook;
		}
	}

	/// <summary>
	/// Seconds to wait before reading the offer wall reward a second time when the first read is
	/// zero.
	/// </summary>
	private const float cOfferWallRewardCheckDelay = 5f;

	/// <summary>
	/// This is the FaceBookPopup spawned by _CheckPopupFaceBook. It stays null when none was shown.
	/// </summary>
	private GameObject mFaceBookPopupInst;
	/// <summary>
	/// Set when platform login succeeds and the hand-off to LoginByProviderSNS starts. Once set,
	/// OnDestroy skips queuing the daily challenge flow.
	/// </summary>
	private bool mFaceBookLogin = false;
	/// <summary>
	/// True while a Facebook login or feed share is pending. While it is set, every button handler
	/// returns early, including the back button.
	/// </summary>
	private bool mIsClickFacebook = false;

	public void Awake()
	{
        if (vFaceBookPopup == null)
        {
            Logger.Log("vFaceBookPopup is empty - " + this);
        }

        GameManager.main.vFyber.VirtualCurrencyRequest();
	}

	public void Start()
	{
		for (int lCount = 0; lCount < listOffer.Count; ++lCount)
		{
			// Each item receives this popup as its owner plus the enum value matching its position
			// in listOffer.
			listOffer[lCount].Init (this, (OfferWallItem.OFFER_WALL_TYPE)lCount);
		}

		// The share callback is registered before the popup check runs, so a share started from
		// the spawned FaceBookPopup already has a result handler.
		_SetFaceBookCallback ();
		StartCoroutine (_CheckPopupFaceBook ());
    }

	// 팝업에서 뒤로가기 버튼을 클릭했다면
	public override void OnClickDestroy()
	{
		// Closing is refused mid-login or mid-share, so the popup and its callbacks stay alive
		// until the Facebook flow reports back.
		if (mIsClickFacebook)
		{
			return;
		}

        base.OnClickDestroy();
	}

	private void OnDestroy()
	{
        // Runs on every destroy, whatever path closed the popup: the try count is reset and alarm
        // processing resumes.
        GameManager.main.vFyber.ResetTryCount();
        GameManager.main.vGameAlarm.ExecutePause(false);

		// After a successful login the daily challenge flow is not queued here.
		if (mFaceBookLogin)
		{
			return;
		}

        Logger.Log("offer wall popup - " + LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE);
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_DAILY_CHALLENGE));
    }

	public override void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means a disabled or destroyed popup gets
		// no vFyber finish callbacks. The null checks let enabling proceed when GameManager.main
		// or vFyber is absent.
		if (GameManager.main != null && GameManager.main.vFyber != null)
		{
			GameManager.main.vFyber.aOnOfferWallFinishedDelegate += _OnOfferWallFinished;
			GameManager.main.vFyber.aOnRewardedVideoFinishedDelegate += _OnRewardedVideoFinished;
		}

		base.OnEnable ();
	}

	public override void OnDisable()
	{
		if (GameManager.main != null && GameManager.main.vFyber != null)
		{
			GameManager.main.vFyber.aOnOfferWallFinishedDelegate -= _OnOfferWallFinished;
			GameManager.main.vFyber.aOnRewardedVideoFinishedDelegate -= _OnRewardedVideoFinished;
		}

		base.OnDisable ();
	}

	public void ShowAdMovie()
	{
		if (mIsClickFacebook)
		{
			return;
		}

		ShowLoadingObject ();
		// _OnRewardedVideoFinished later branches on vFyber.aActiveRewardedVideoType. FreeCharge
		// is the branch that offers a replay.
		StartCoroutine(_ShowRewardedVideo(GameFyber.RewardedVideoType.FreeCharge));
    }

	/// <summary>
	/// Besides button use, this is the OK action of the FreeCharge reward popup, so the player can
	/// watch a second video.
	/// </summary>
	public void ShowAdMovieAgain()
	{
		if (mIsClickFacebook)
		{
			return;
		}

		ShowLoadingObject ();
        StartCoroutine(_ShowRewardedVideo(GameFyber.RewardedVideoType.OneMore));
	}

    public void ShowOfferWall()
    {
		if (mIsClickFacebook)
		{
			return;
		}

		ShowLoadingObject ();
        StartCoroutine(_ShowOfferWall());
    }

    // 광고보고 코인 획득 하우스 프리 보드 
    public void ShowAdMovieFreebieBoxCooltime()
    {
		if (mIsClickFacebook)
		{
			return;
		}

		ShowLoadingObject ();
        StartCoroutine(_ShowRewardedVideo(GameFyber.RewardedVideoType.FreebieBox));
    }

	/// <summary>
	/// There is no timer here. The loading object stays visible until something else hides it.
	/// </summary>
	public void ShowLoadingObject()
	{
		vLoading.SetActive (true);
	}

	IEnumerator _LoadingObject()
	{
        vLoading.SetActive(true);
        yield return new WaitForSeconds(5);
        vLoading.SetActive(false);
    }

	/// <summary>
	/// Public hook that hides the loading object.
	/// </summary>
	public void ReqFyberRewardFail()
	{
		vLoading.SetActive (false);
	}

	private void _SetFaceBookCallback ()
	{
		if (aFacebook == null)
		{
			Logger.LogError ("OfferWallItem::SetFaceBookCallback GameFaceBook is NULL!!");
			return;
		}

		// The flag is cleared first, so the buttons unlock for success, cancel and error alike.
		aFacebook.OnFeedShareCallback = (IShareResult pResult) => {

            mIsClickFacebook = false;

			if (pResult.Error == null && !pResult.Cancelled)
			{
				GameManager.main.vAnalytics.LogFaceBookFeedShare ();

				// The server reply is a dictionary. Every int.Parse below throws if its key is
				// missing or its value is not numeric.
				GameManager.main.vHttpNetwork.Request_GetFreeChargeReward (4, 0, (int pError, object pUserInfo) =>
				{
					if (pError == 0)
					{
						Dictionary<string, object> lDic = (Dictionary<string, object>)pUserInfo;
						int lResultValue = int.Parse (lDic ["resultValue"].ToString ());
						int lRewardType = int.Parse (lDic ["free_reward_type"].ToString ());
						DateTime lServerTime = DateTime.Parse ((string)lDic ["recv_date"]).ToUniversalTime ();

						int lTodayCount = int.Parse (lDic ["today_count"].ToString ());
						int lAddValue = int.Parse (lDic ["addValue"].ToString ());

                        // Runs only when the player confirms the reward popup: it closes the
                        // Facebook popup after a 1-second fade and then credits the reward.
                        // Example with addValue 100: free_reward_type 0 gives lGold 100, lCash 0,
                        // a starting total from gold and effect type 0. Type 1 gives cash 100, a
                        // starting total from aTotalCash and effect type 1. lTotal is read before
                        // PlayRecvEffect changes the balance, so the effect counts up from the
                        // pre-reward amount.
                        onClickCallback lOkDelegate = delegate (UIPopupState state) {
							StartCoroutine(_ClosePopupFaceBook(1f));

							int lTotal = GameManager.main.vUserData.aTotalCash;
							int lGold = 0;
							int lCash = lAddValue;

							if (lRewardType <= 0) {
								lGold = lAddValue;
								lCash = 0;
								lTotal = GameManager.main.vUserData.aGold;
							}
                            PlayRecvEffect(lGold, lCash);
							RewardEffect.ShowRewardffect(lTotal, lAddValue, (lRewardType < 1) ? 0 : 1 );
						};

						// 날짜 처리
						GameManager.main.vUserData.SetFreeRewardData (GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_SHARE, lServerTime, lTodayCount);

                        // The same delegate is passed for both button callbacks, so either button
                        // grants the reward.
                        RewardPopup lRewardPopup = RewardPopup.ShowRewardPopup(lAddValue, RewardPopup.REWARD_SIZE.SMALL, UIPopupState.OK, (UIPopupRewardImageList)((lRewardType <= 0) ? 0 : 1), null, lOkDelegate, lOkDelegate);
					}
					else
					{
						// On a server error the Facebook popup closes with no fade delay.
						StartCoroutine (_ClosePopupFaceBook (0f));
                        CommonPopup.MessageBox("error : " + pError, null, UIPopupState.OK);
					}				
				});
			}
			else
			{
				// On cancel or error only a log is written, and the Facebook popup stays open.
				Logger.Log ("_SetFaceBookCallback - failed feed share - " + pResult.Error);
			}

		};
	}

	public void LoginFaceBook ()
	{
		if (mIsClickFacebook)
		{
			return;
		}

		// Set before the login call so that repeated taps are ignored until
		// OnCompletePlatformLogin or the failure action clears it.
		mIsClickFacebook = true;

		IGamePlatformProtocol lProtocol = GameManager.main.GetPlatformProtocol (GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK);
		lProtocol.OnLogin (OnCompletePlatformLogin);
	}

	public void OnCompletePlatformLogin (GamePlatformProtocol.ResponseData pResponseData)
	{
		// FaceBook취소시 팝업 종료
		if (pResponseData.vSuccess)
		{
            // 인증 에러 시나리오 - 취소
            GameManager.main.vBribevelPlus.aLoginFailuerAction = delegate ()
            {
                mIsClickFacebook = false;

                // Cancelled authentication closes the popup at once and re-enables popup-flow
                // buttons with the true alarm below.
                StartCoroutine(_ClosePopupFaceBook(0f));
                CommonPopup.MessageBox("계정 연동이 취소 되었습니다. 잠시 후 다시 시도해주세요", "PopUp_Social_Login_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null,
                    (UIPopupState state) => { Logger.Log("OnCompletePlatformLogin err - " + this); }
                );

                // 버튼 활성화
                mIsClickFacebook = false;

                GameManager.main.vGameAlarm.ExecutePause(false);
                GameManager.main.vGameAlarm.RecvAlarm(ButtonEnableAlarm.NewInstance(ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW, true));
            };

			// On this success path mIsClickFacebook stays set, so the buttons remain blocked while
			// the provider login runs.
			mFaceBookLogin = true;
            
            // 다른 광광을 위해서 알람 기능을 비활성화 한다.
            GameManager.main.vGameAlarm.ExecutePause(false);
            // Disables popup-flow buttons. The failure action above sends the matching true alarm
            // to re-enable them.
            GameManager.main.vGameAlarm.RecvAlarm(ButtonEnableAlarm.NewInstance(ButtonEnableAlarm.E_ENABLE_TYPE.E_POPUP_FLOW, false));

            IGamePlatformProtocol lProtocol = GameManager.main.GetPlatformProtocol (GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK);
			// The failure action is installed before this call so it is already in place if the
			// provider login fails.
			GameManager.main.vBribevelPlus.LoginByProviderSNS (lProtocol);
		}
		else
		{
            // Platform login failed or was cancelled, so the flag is cleared and the popup closes
            // with no delay.
            mIsClickFacebook = false;

			StartCoroutine (_ClosePopupFaceBook (0f));
            CommonPopup.MessageBox("계정 연동이 취소 되었습니다. 잠시 후 다시 시도해주세요", "PopUp_Social_Login_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null,
                (UIPopupState state) => { Logger.Log("OnCompletePlatformLogin err - " + this); }
            );
        }

    }

	public void ShareFeedFaceBook ()
	{
		if (mIsClickFacebook)
		{
			return;
		}

		// Stays set until OnFeedShareCallback clears it.
		mIsClickFacebook = true;
		aFacebook.RequestFeedShare (this);
	}

	private void PlayRecvEffect(int pGold, int pDiamond)
	{
		// Balances change only when a TopUserInfo exists in the scene. Zero amounts are skipped,
		// so passing (100, 0) changes gold only.
		TopUserInfo lTopUserInfo = FindObjectOfType<TopUserInfo>();
		if (lTopUserInfo != null)
		{
			if (pGold != 0)
			{
				GameManager.main.vUserData.ChangeGold(pGold);
			}
			if (pDiamond != 0)
			{
				GameManager.main.vUserData.ChangeCash(pDiamond);
			}
		}
	}

	public void RequestFreeGold ()
	{
		if (mIsClickFacebook)
		{
			return;
		}

		// Unlike the other handlers, this one shows no loading object and does not set
		// mIsClickFacebook.
		GameManager.main.aNetworkProtocol.Request_GetFreeChargeReward (0, 0, delegate (int pError, object pUserInfo)
			{
			Logger.Log (this.name + " : Request_GetFreeGold Response Delegate : " + pError);
		
			if (pError == 0)
			{
                GameManager.main.vAnalytics.LogFreeGoldPathFreeCharge();

                // 무료 충전소 패킷에 responseResult를 넣었으나, free_reward_type이 포함된 패킷 전송에서 free_reward_type의 1의 값이 프리보드를 의미하므로
                // 패킷에 responseResult의 값이 1이 넘어오므로 거짓된 값이 넘어온다.
                GameUserData.GameFreeRewardData.FREE_REWARD_TYPE lType = GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FREE;
				Dictionary<string, object> lDic = (Dictionary<string, object>)pUserInfo;
	
                // 서버에서 주는 정보를 그대로 적용시키자.
                int lGold = 0;
                int lCrystal = 0;
                // Applies the server's reward fields to user data and returns the gold and crystal
                // amounts that feed the box effect.
                GameManager.main.vUserData.OnRecvBoxRewardUserInfo(lDic, out lGold, out lCrystal);
	
				DateTime lServerTime = DateTime.Parse ((string)lDic ["recv_date"]).ToUniversalTime ();
				int lTodayCount = int.Parse (lDic ["today_count"].ToString ());		
			
				// 예외 처리 / freebiebox_watchad_flag 임시 0 하드 코딩
				byte lFlag = 0;
				// When the key is absent the flag stays 0.
				if (lDic.ContainsKey("freebiebox_watchad_flag"))
				{
					lFlag = byte.Parse (lDic ["freebiebox_watchad_flag"].ToString ());
				}

				// 박스 이펙트
				BoxRewardOpenMgr lEffect = FindObjectOfType<BoxRewardOpenMgr>();
				// The box effect plays only if a BoxRewardOpenMgr is in the scene. The reward data
				// below is saved either way.
				if (lEffect != null)
				{
					lEffect.StartBoxEffect(0, lGold, lCrystal, lDic);
				}

                // The reward is stored as the FREE type with the server time and today's count.
                // The watch-ad flag is stored separately on the next line.
                GameManager.main.vUserData.SetFreeRewardData (lType, lServerTime, lTodayCount);
				GameManager.main.vUserData.SetFreeRewardDataWatchAd (lServerTime, lFlag);
			}
			else
			{
                CommonPopup.MessageBox(GameManager.main.vHttpNetwork.GetERRMessage(pError, "Request_GetFreeGold"), null, UIPopupState.OK);
            }
		});
	}

	// 안드로이드 뒤로가기 버튼으로 팝업이APK가 종료되는 현상 해결
	public void SetFacebookClickStatus(bool pState)
	{
		// Lets other code set or clear the flag that blocks every handler and the back button.
		mIsClickFacebook = pState;
	}

#region FyberCallback

	// 오퍼월에서 설치나 강제 종료시
	// 게임을 다시 플레이하거나 시간 조건을 충족되면 콜백된다.
	private void _OnOfferWallFinished(bool pIsFinidhed)
	{
		// The reward check is a coroutine because it may wait for the reward amount to arrive.
		StartCoroutine(_GetOfferWallReward (pIsFinidhed));
	}

	private IEnumerator _GetOfferWallReward (bool pIsFinidhed)
	{
		bool lIsMandatory = true; // 오퍼월은 무조건 체크

		Logger.LogWarning("_GetOfferWallReward() pIsFinidhed=" + pIsFinidhed);

		vLoading.SetActive(false);

        // The loading object is hidden and the try count reset before the finished check, so this
        // cleanup happens even when the offer wall was not finished.
        GameManager.main.vFyber.ResetTryCount();

		if (pIsFinidhed == false)
		{
			yield break;
		}

		// Only one retry: if the gold is still zero after the 5-second wait, the else branch below
		// runs.
		if (GameManager.main.vFyber.aOfferWallRewardGold <= 0)
		{
			// 체크 코루틴 중간에 게임을 강제 종료하거나 포커스를 해제해도 데이터를 그대로 유지하자.
			yield return new WaitForSeconds (cOfferWallRewardCheckDelay);
		}

		Logger.LogWarning("_GetOfferWallReward() GameManager.main.vFyber.aOfferWallRewardGold=" + GameManager.main.vFyber.aOfferWallRewardGold);

		if (GameManager.main.vFyber.aOfferWallRewardGold > 0)
		{
			// The amount is read before ResetOfferWall clears it.
			int lReward = GameManager.main.vFyber.aOfferWallRewardGold;

			// FYBER 내부에서 받지 않은 골드 정보를 리셋해준다.
			GameManager.main.vFyber.ResetOfferWall ();

            // 박스 하단에는 다이아가 나옴			
            int lTotal = GameManager.main.vUserData.aTotalCash;

            // Offer wall rewards are always credited as cash, and the effect uses type 1 with the
            // cash total read before crediting.
            PlayRecvEffect(0, lReward);
            RewardEffect.ShowRewardffect(lTotal, lReward, 1);

            RewardPopup.ShowRewardPopup(lReward, RewardPopup.REWARD_SIZE.SMALL, UIPopupState.OK,
                UIPopupRewardImageList.DIAMOND);
        }
		else
		{
			// 공통 에러 메세지 출력
			// 1. 오퍼월 상태 확인
			bool lIsCheckGold1 = (GameManager.main.vFyber.aIsCheckLatestClick == GameFyber.LatestClickType.OfferWall) && (pIsFinidhed == lIsMandatory );
			// lIsMandatory is true and pIsFinidhed is already true here, so the warning depends
			// only on whether the last click was the offer wall.
			Logger.LogWarning("_GetOfferWallReward() GameManager.main.vFyber.aIsCheckOfferWallReward=" + GameManager.main.vFyber.aIsCheckLatestClick);

			if (lIsCheckGold1)
			{
                CommonPopup.MessageBox(null, "PopUp_RewardWanning_Info", UIPopupState.OK);
			}
		}
	}

	// 오퍼월 보여주기
	IEnumerator _ShowOfferWall ()
	{
		// permanently Ready status
		while (GameManager.main.vFyber.aOfferWallState != GameFyber.OfferWallState.Ready)
		{
			// RequestOfferWall is called every frame until the state is Ready. Unlike the rewarded
			// video, this loop has no timeout, and loading stays visible meanwhile.
			GameManager.main.vFyber.RequestOfferWall();
			yield return null;
		}

		GameManager.main.vFyber.ShowOfferWall();
	}

	private IEnumerator _ShowRewardedVideo (GameFyber.RewardedVideoType pRewardedVideoType)
	{
        float lTime = 0f;
        // Requested once, then polled each frame. Unscaled time keeps the timeout running even
        // when timeScale is 0.
        GameManager.main.vFyber.RequestRewardedVideo();

        while (GameManager.main.vFyber.aRewardedVideoState != GameFyber.RewardedVideoState.Ready)
		{
            // 리워드 비디오에서 Ready상태가 되지 않을 때가 있어서 일정 시간 후에 처리할 수 있도록 한다.
            lTime += Time.unscaledDeltaTime;
            // At 60 fps the limit is reached after about 600 frames, which is 10 seconds.
            if (lTime >= 10f)
            {
                vLoading.SetActive(false);

                // Loading is hidden before this message and the coroutine ends without showing a
                // video.
                CommonPopup.MessageBox("Rewarded Video Request Fail.\nPlease try again later.", "Popup_NoReward_Ads", UIPopupState.OK );
                
                yield break;
            }

            yield return null;
		}

        // ready status
        GameManager.main.vFyber.ShowRewardedVideo(pRewardedVideoType);
    }

	private void _OnRewardedVideoFinished(bool pIsFinidhed)
	{
        Logger.LogWarning("_OnRewardedVideoFinished() pIsFinidhed : " + pIsFinidhed);
		vLoading.SetActive(false);
        
		if (pIsFinidhed == false)
		{
			return;
		}

		// 리워드 받을 데이터가 있다면
		GameFyber.RewardedVideoType lType = GameManager.main.vFyber.aActiveRewardedVideoType;

		// A positive reward is handled only for FreeCharge and OneMore, and is then reset. The
		// FreebieBox server request runs only when the reward is zero or less.
		if (GameManager.main.vFyber.aRewardedVideoRewardGold > 0)
		{
			Logger.Log("GameManager.main.vFyber.aRewardedVideoRewardGold=" + GameManager.main.vFyber.aRewardedVideoRewardGold);

			int lReward = GameManager.main.vFyber.aRewardedVideoRewardGold;

			if (lType == GameFyber.RewardedVideoType.FreeCharge)
			{
				// 레드보석 적용
				int lTotal = GameManager.main.vUserData.aGold;

                // Video rewards of these two types are gold, and the total is read before
                // crediting for the count-up effect.
                PlayRecvEffect(lReward, 0);
                RewardEffect.ShowRewardffect(lTotal, lReward);

				// 광고영상 다시 보기 팝업 - loading중 강제전송 또는 멈췄을 경우 ad played로 처리되던게 이번패치에 변경되었다.
                RewardPopup lRewardPopup = RewardPopup.ShowRewardPopup(lReward, RewardPopup.REWARD_SIZE.NORMAL, UIPopupState.OK, 
                	UIPopupRewardImageList.GOLD,
                	null,
                	(UIPopupState okstate) => {ShowAdMovieAgain();},
					null);

                // The OK button replays via ShowAdMovieAgain, while the close button acts as
                // cancel.
                lRewardPopup.SetCloseButtonState(UIPopupState.CANCEL);

                JumpFreeChargeSpec lJumpFreeChargeSpec = CSVTableSingleton<JumpFreeChargeSpecTable>.get.GetSpec(5);
                // When no spec row is found, the watch-again amount is simply not shown.
                if (lJumpFreeChargeSpec != null)
                {
                    lRewardPopup.SetWatchVideoAgain(lJumpFreeChargeSpec.aRewardValue);
                }
            }
			else if (lType == GameFyber.RewardedVideoType.OneMore)
			{
				// 레드보석 적용
				int lTotal = GameManager.main.vUserData.aGold;

                PlayRecvEffect(lReward, 0);
                RewardEffect.ShowRewardffect(lTotal, lReward);

				// 광고영상 다시 보기 팝업 삭제
				RewardPopup lRewardPopup = RewardPopup.ShowRewardPopup(lReward, RewardPopup.REWARD_SIZE.SMALL, UIPopupState.OK,
						UIPopupRewardImageList.GOLD);

                // OneMore offers no replay, so the close button simply acts as OK.
                lRewardPopup.SetCloseButtonState(UIPopupState.OK);
            }

			// Clears the pending reward after it has been granted, so the next callback does not
			// grant it again.
			GameManager.main.vFyber.ResetRewardedVideo ();
		}
        else if (lType == GameFyber.RewardedVideoType.FreebieBox)
        {
			// On success the server's receive date and watch-ad flag are stored. The first item
			// then animates its cooldown from the previous next-reward time to the new time.
			GameManager.main.vHttpNetwork.Request_FreebieBoxWatchAd(
				delegate(int pError, object pResultInfo)
				{
					if (pError != 0)
					{
						Logger.LogError("Request_TreasureBoxWatchAd is Error! " + pError);
						return;
					}

					GameUserData.GameFreeRewardData lData = GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FREE);

					// Captured before SetFreeRewardDataWatchAd runs, then re-wrapped with Utc kind
					// so it compares against the UTC time below.
					DateTime lPrevTime = new DateTime(lData.nextRewardTime.Ticks, DateTimeKind.Utc);

					// Dic에서 날짜 정보만 수정한 뒤 쿨타임 갱신(Freebie)                     
					Dictionary<string, object> lInfoDic = (Dictionary<string, object>)pResultInfo;

					// Utc변경				
					DateTime lCurrTime = (DateTime.Parse((string)lInfoDic["recv_date"])).ToUniversalTime();

					// 예외처리 / freebiebox_watchad_flag
					byte lFlag = byte.Parse (lInfoDic ["freebiebox_watchad_flag"].ToString ());

					// free_reward 리워드 날짜, 플래그 정보만 수정
					GameManager.main.vUserData.SetFreeRewardDataWatchAd(lCurrTime, lFlag);

					// The parsed time is already UTC; this only re-tags its kind as Utc.
					DateTime lNextRoundTime = new DateTime(lCurrTime.Ticks, DateTimeKind.Utc);

					OfferWallItem lVar = listOffer[0];

					// 아템 불가능 쿨타임 갱신
					lVar.StartReduceCooltimeEffect(lPrevTime, lNextRoundTime);						
				}
			);
        }
		else
		{
			Logger.LogError ("RewardGold zero...");
		}

		// 광고 타입 리셋
		GameManager.main.vFyber.SetActiveRewardedVideoType (GameFyber.RewardedVideoType.None);
	}

#endregion

	private IEnumerator _CheckPopupFaceBook()
	{
		// 다른 팝업이 뜬 뒤에 나타나도록 조금 딜레이 시간을 추가
		yield return new WaitForSeconds (0.1f);

		// Guests may get the login view. Logged-in players get the share view only when the share
		// reward is available, and a null share record counts as available.
		if (GameManager.main.aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.GUEST)
		{
			// 페이스북 로그인이 안되어 있는 경우 로그인 뷰를
			// 로그인이 되어있으나 공유를 하지 않은 경우
			if (GameManager.main.vUserData.IsShowLoginView ())
			{
				// The instance is kept so that _ClosePopupFaceBook can destroy it later. Each time
				// a view is shown, its view count is incremented.
				FaceBookPopup lShowPopup =  ObjectUtil.InstantiateComponentObject<FaceBookPopup>(vFaceBookPopup);
				lShowPopup.Init (FaceBookPopup.E_POPUP_TYPE.LOGIN, this);
				mFaceBookPopupInst = lShowPopup.gameObject;

				GameManager.main.vUserData.IncrementLoginViewCount ();
			}
		}
		else
		{
			// data초감을 2가지가 사용하고 있다. free_reward도 쓰고 있으니 잘 생각해서 적용하자.
			GameUserData.GameFreeRewardData lFacebookData = GameManager.main.vUserData.GetFreeRewardData (GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FACEBOOK_SHARE);

			if (lFacebookData == null || lFacebookData.IsAvailableReward ())
			{
				if (GameManager.main.vUserData.IsShowShareView ())
				{
					FaceBookPopup lShowPopup = ObjectUtil.InstantiateComponentObject<FaceBookPopup>(vFaceBookPopup);
					lShowPopup.Init (FaceBookPopup.E_POPUP_TYPE.SHARE, this);
					mFaceBookPopupInst = lShowPopup.gameObject;

					GameManager.main.vUserData.IncrementShareViewCount ();
				}
			}
		}
	}

	// fadeout 시간을 보여주기 위해 delay후 팝업을 삭제한다.
	private IEnumerator _ClosePopupFaceBook (float pDelaySeconds)
	{
		yield return new WaitForSeconds (pDelaySeconds);

		// The null check and reset make repeated or late calls harmless.
		if (mFaceBookPopupInst != null)
		{
			Destroy (mFaceBookPopupInst);
			mFaceBookPopupInst = null;
		}
	}
}
