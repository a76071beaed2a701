/*
 * A persistent singleton MonoBehaviour that holds the game's service components, account state and
 * scene flow across scene loads. Awake keeps the first instance, restores local preferences
 * through LoadPlay and subscribes to scene-load events. Login goes from a previous-session check
 * through the server login request to _SetPlayerData, and then to a queue of follow-up server
 * requests run by RequestServerDatas before the player is marked authenticated. Resuming after a
 * long pause in the battle lobby, or returning to the lobby, can trigger a forced re-login, and
 * failed requests generally fall back to RestartLoading. Settings and account fields are kept in
 * PlayerPrefs through the PPFAccount wrapper.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run and cleared only by that instance's OnDestroy, so `main`
	/// returns null between a RestartLoading and the next manager's Awake.
	/// </summary>
	private static GameManager sMain = null;

	/// <summary>
	/// Service components that Awake checks for null. A duplicate manager turns off most of their
	/// GameObjects before it destroys itself.
	/// </summary>
	public GameAnalytics vAnalytics;
	public GameUserData vUserData;
	public GameHttpNetwork vHttpNetwork;
	public GameBribevelPlus vBribevelPlus;
	public GameLogger vLogger;
	public GameFyber vFyber;
	public GameMoreGame vMoreGame;
	public GameCenter vGameCenter;
	public GamePlatform vGamePlatform;
	public GameAlarm vGameAlarm;
	public GameShopData vGameShopData;

	public LocalNotificationMgr vLocalNotificationMgr;
	public TutorialManager vTutorialMgr;
	public GamePatchManager vPatchMgr;

	public string vLoadingSceneName = "Loading";
	public string vLobbySceneName = "Lobby";
	public string vStageSceneName = "Stage";
	public string vBattleLobbySceneName = "BattleLobby";
	public string vBattleStageSceneName = "BattleStage";
	public string vBattleMatchingSceneName = "Matching";

	public int vTargetFrameRate = 60;

	[Header("[ Test ]")]
	public bool vIsTestingBanance = false;
	public GamePhase vTestStartPhase;
	public int vTestBalanceNo = 1;
	public bool vIsTestShowTestObjects = false;
	public bool vIsTestBarrierOn = false;
	public bool vIsTestNoPlatform = false;

	/// <summary>
	/// Written by InitAccount and compared in LoadPlay. Any other stored save version wipes all
	/// PlayerPrefs. It is also the fallback app version when Application.version cannot be parsed.
	/// </summary>
	private const int cGameVersionValue = 2017041200;
	/// <summary>
	/// PlayerPrefs key holding the privacy flag as 0 or 1. It is reset to 0 on LogOut.
	/// </summary>
	private const string cKoreaFirstPlay = "KOREA_FIRST_PLAY";
	private static readonly char[] cAppPatchVersionSplitChars = new char[] { '.', ' ' };

	/// <summary>
	/// Created in Awake before LoadPlay, which reads it immediately. Most account properties below
	/// read through it.
	/// </summary>
	private PPFAccount				mPPFAccount;
	/// <summary>
	/// Stamped on every pause and in LoadPlay. OnApplicationPause and IsAppInBackground measure
	/// elapsed time from it.
	/// </summary>
	private DateTime                mLastPauseTime;

	public static GameManager main { get { return sMain; } }

	public bool aIsNewAccount { get; private set; }
	public string aAccountGuid { get { return mPPFAccount.GetAccountGuid(); } }
	public string aAccountPrefPrefix { get { return mPPFAccount.GetAccountPrefPrefix(); } }
	public string aAccountCountry { get { return mPPFAccount.GetCountry(); } }
	public string aAccountPlatform { get { return mPPFAccount.GetPlatform(); } }
	public PPFAccount.ACCOUNT_TYPE aAccountType { get { return mPPFAccount.GetAccountType(); } }
	/// <summary>
	/// Converts the stored platform string into the enum. LogOut and GetMyPlatformProtocol rely on
	/// it.
	/// </summary>
	public GamePlatformProtocol.PLATFORM_TYPE aPlatformType { get { return GamePlatform.ConvertPlatformType(aAccountPlatform); } }
	public bool aIsAuthenticated { get; private set; }

	public GamePhase aGamePhase { get; private set; }
	
	public bool aFriendMatch { get; private set; }
	public string aFriendMatchTargetBribevelId { get; private set; }
	public MatchingUserInfo.ReMatchingState aFriendMatchMatchingState { get; private set; }	
	public GameMode aGameMode { get; private set; }
	public int aAppVersion { get; private set; }
	public int aBalanceNo { get; private set; }
	public bool aIsEffectOn { get; private set; }
	public bool aIsLightOn { get; private set; }
	public IGameNetworkProtocol aNetworkProtocol { get; private set; }
	public PvpButton.PvpButtonType aStartMenu { get; private set; }
	public PvpButton.PvpButtonType aLoseOffer { get; private set; }
	public bool aIsApplicationPaused { get; private set; }
	public bool aIsCompletedStage { get; private set; }

	/// <summary>
	/// True only when the HTTP layer is pointed at the PVPReview connection server.
	/// </summary>
	public bool aIsReviewServer { get { return (vHttpNetwork.vConnectionServer == GameHttpNetwork.ConnectionServer.PVPReview); } }

	/// <summary>
	/// Reactivates the user data and analytics objects that Awake switched off, then starts the
	/// analytics session. Analytics therefore does not run until the data tables are ready.
	/// </summary>
	public void OnDataTableLoaded()
	{
		// 업뎃시 초기화를 막기위해 제일 처음 초기화 해주는걸로 수정
		vUserData.gameObject.SetActive(true);
		// Activation comes before StartSession, which suggests the session relies on the analytics
		// object being active.
		vAnalytics.gameObject.SetActive(true);
		vAnalytics.StartSession();

		AssetManager.get.CreateAssetKey("Sounds0", "BGM_TOWER");
	}

	/// <summary>
	/// Only the first manager registers itself. A later copy in another scene turns off its own
	/// child services and destroys itself before touching any shared state.
	/// </summary>
	void Awake()
	{
		Input.multiTouchEnabled = false;
		
		if (vAnalytics == null) Logger.LogError("vAnalytics is empty - " + this);
		if (vUserData == null) Logger.LogError("vUserData is empty - " + this);
		if (vHttpNetwork == null) Logger.LogError("vHttpNetwork is empty - " + this);
		if (vBribevelPlus == null) Logger.LogError("vBribevelPlus is empty - " + this);
		if (vLogger == null) Logger.LogError("vLogger is empty - " + this);
		if (vFyber == null) Logger.LogError("vFyber is empty - " + this);
		if (vMoreGame == null) Logger.LogError("vMoreGame is empty - " + this);
		if (vGameCenter == null) Logger.LogError("vGameCenter is empty - " + this);
		if (vGamePlatform == null) Logger.LogError("vGamePlatform is empty - " + this);
		if (vGameAlarm == null) Logger.LogError("vGameAlarm is empty - " + this);
		if (vGameShopData == null) Logger.LogError("vGameShopData is empty - " + this);
		
		// DontDestroyOnLoad is limited to play mode because it is not allowed in edit mode.
		if (sMain == null)
		{
			sMain = this;
			if (Application.isPlaying) DontDestroyOnLoad(gameObject);
		}
		else if (sMain != this)
		{			
			vAnalytics.gameObject.SetActive(false);
			vUserData.gameObject.SetActive(false);
			vHttpNetwork.gameObject.SetActive(false);
			vBribevelPlus.gameObject.SetActive(false);
			vLogger.gameObject.SetActive(false);
			vFyber.gameObject.SetActive(false);
			vMoreGame.gameObject.SetActive(false);
			vGameCenter.gameObject.SetActive(false);
			vGamePlatform.gameObject.SetActive(false);
			vGameAlarm.gameObject.SetActive(false);
			vPatchMgr.gameObject.SetActive(false);

			DestroyObject(gameObject);

			// Returning here means the duplicate never subscribes to sceneLoaded, so its OnDestroy
			// has nothing to unsubscribe.
			return;
		}

		aNetworkProtocol = vHttpNetwork;
		// The account wrapper must exist before LoadPlay and before any aAccount property is read.
		mPPFAccount = new PPFAccount();
		vUserData.gameObject.SetActive(false);
		vAnalytics.gameObject.SetActive(false);
		vFyber.Init();
		// A null guid means no account comparison. Save version, balance version and first-account
		// state alone decide whether prefs are wiped and whether this is a new account.
		LoadPlay(null);

		aAppVersion = _GetAppVersion();

		aStartMenu = PvpButton.PvpButtonType.Matching;
		aLoseOffer = PvpButton.PvpButtonType.Matching;

		aGamePhase = GamePhase.None;

		Application.targetFrameRate = vTargetFrameRate;

		SceneManager.sceneLoaded += _OnSceneLoaded;

		// In the Loading scene the manager starts inactive. Unity then defers Start, and with it
		// the network and plugin initialisation, until something activates this object.
		if (SceneManager.GetActiveScene().name == vLoadingSceneName)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs after every Awake in the scene, so aNetworkProtocol is already set by this point.
	/// </summary>
	void Start()
	{
		aNetworkProtocol.InitNetwork();
		vBribevelPlus.Init();
	}

	/// <summary>
	/// On pause, only the time is recorded. On resume, the re-check runs only when the app was away
	/// more than 50 minutes and the battle lobby is the active scene. For example, resuming after
	/// 51 minutes in BattleLobby triggers it, while resuming after 51 minutes in BattleStage does
	/// nothing.
	/// </summary>
	private void OnApplicationPause(bool pPause)
	{
		aIsApplicationPaused = pPause;

		if (pPause == false)
		{
			TimeSpan resumeTime = DateTime.Now - mLastPauseTime;
			if (resumeTime.TotalMinutes <= 50f || !SceneManager.GetActiveScene().name.Equals(vBattleLobbySceneName))
			{
				return;
			}
			// 로비라면
			LobbyMenuSelectCharacter character = FindObjectOfType<LobbyMenuSelectCharacter>();
			if (character != null)
			{
				// 무조건 맵 종료
				character.aLobbyMenuMatch.ShowSelectStage();
			}

			// 여기서 로그인 체크 ( 50분후 일 경우 )
			aNetworkProtocol.Request_Check_Alive(delegate (int pError, object pResult) {
				// 살아있을 경우
				if (pError == 0)
				{
					AccountChoicePopup accountPopup = FindObjectOfType<AccountChoicePopup>();
					if (accountPopup != null)
					{
						// 플랫폼 로그인 팝업 이라면 
						accountPopup.OnClickDestroy();
					}
					// 유저 정보 리퀘스트
					aNetworkProtocol.Request_UserInfo(delegate (int pUserInfoError, object pUserInfo) {
						Dictionary<string, object> lUserInfo = (Dictionary<string, object>)pUserInfo;
						if (pUserInfoError == 0)
						{
							// The server sends past_day as a value whose string form must parse as
							// a boolean. Any other form makes bool.Parse throw inside the
							// callback.
							bool lIs24HourPassed = bool.Parse(lUserInfo["past_day"].ToString());

							Logger.Log("Request_UserInfo  - pastday - " + lIs24HourPassed);

							if (lIs24HourPassed == false)
							{
								// 시간이 지나지 않았다면 리턴
								return;
							}
							// 팝업 초기화
							PopUpManager.main.ClearItem();

							// 재로그인 요청 - 로그인 응답 받고 롤백 강제 종료
							Login(vBribevelPlus.aBribevelLoginInfo, true);
						}
						else
						{
							// 오류날 경우 로그인 다시
							main.RestartLoading();
						}
					});


				}
				else
				{
					// 아니면 재로그인
					main.RestartLoading();
				}
			});
		}
		else
		{
			mLastPauseTime = DateTime.Now;
		}
	}

	/// <summary>
	/// Returns true only while the app is paused and at least pTotalSec seconds have passed since
	/// the pause. For example, if it was paused 30 seconds ago, a threshold of 20 gives true and 40
	/// gives false. When not paused it returns false whatever the threshold.
	/// </summary>
	public bool IsAppInBackground(int pTotalSec)
	{
		if (aIsApplicationPaused == false)
		{
			return false;
		}
		TimeSpan resumeTime = DateTime.Now - mLastPauseTime;

		return resumeTime.TotalSeconds >= pTotalSec;
	}
		

	void OnDestroy()
	{
		// Only the registered instance clears the singleton and removes the handler it added in
		// Awake.
		if (sMain == this)
		{
			sMain = null;
			SceneManager.sceneLoaded -= _OnSceneLoaded;
		}
	}

	void OnApplicationQuit()
	{
		vAnalytics.LogGameQuitScene();	// 강제종료 이벤트
	}

	/// <summary>
	/// Writes the same save and balance versions that LoadPlay compares, so the next LoadPlay does
	/// not wipe prefs for version reasons. It also marks the account as LOCAL and flushes
	/// PlayerPrefs to disk.
	/// </summary>
	public void InitAccount()
	{
		mPPFAccount.SetSaveVersion(cGameVersionValue);
		mPPFAccount.SetBalanceVersion(GameConfig.get.aBalanceVersion);
		mPPFAccount.SetAccountGuid(aAccountGuid);
		mPPFAccount.SetAccountType(PPFAccount.ACCOUNT_TYPE.LOCAL);
		PlayerPrefs.Save();
	}

	public void ResetPlay()
	{
		Logger.Log("ResetPlay()");
	}

	/// <summary>
	/// Restores settings from prefs and resets per-session state. It wipes all PlayerPrefs when the
	/// stored save version or balance version differs from the current one, or when a non-empty
	/// pAccountGuid differs from the stored guid. Missing version keys never count as outdated.
	/// </summary>
	public void LoadPlay(string pAccountGuid)
	{
		bool lIsOldSaveVersion = false;
		if (mPPFAccount.HasSaveVersionKey())
		{
			int lLocalSaveVersion = mPPFAccount.GetSaveVersion();
			if (lLocalSaveVersion != cGameVersionValue)
			{
				lIsOldSaveVersion = true;
			}
		}

		bool lIsOldBalanceVersion = false;
		if (mPPFAccount.HasBalanceVersionKey())
		{
			string lLocalBalanceVersion = mPPFAccount.GetBalanceVersion();
			string lRemoteBalanceVersion = GameConfig.get.aBalanceVersion;
			if (string.Compare(lLocalBalanceVersion, lRemoteBalanceVersion) != 0)
			{
				lIsOldBalanceVersion = true;
			}
		}

		bool lIsOldUser = false;
		// Stays true when a guid is passed in, or when no guid is passed and the prefs account is
		// a first account.
		aIsNewAccount = true;
		if (string.IsNullOrEmpty(pAccountGuid) == false)
		{
			if (string.Compare(aAccountGuid, pAccountGuid) != 0)
			{
				mPPFAccount.SetAccountGuid(pAccountGuid);
				lIsOldUser = true;
			}
		}
		else if (mPPFAccount.IsFirstPrefAccount() == false)
		{
			aIsNewAccount = false;
		}

		if (lIsOldSaveVersion == true || lIsOldBalanceVersion == true || lIsOldUser == true)
		{
			Logger.LogWarning("[INFO] PlayerPrefs.DeleteAll() - (lIsOldSaveVersion || lIsOldBalanceVersion || lIsOldUser)");
			PlayerPrefs.DeleteAll();
		}

		int lEffectOption = mPPFAccount.GetEffectOption();
		// Options are stored as ints. Any value above zero counts as on, matching the 1/0 written
		// by SetEffectOption and SetLightOption.
		aIsEffectOn = (lEffectOption > 0);

		int lLightOption = mPPFAccount.GetLightOption();
		aIsLightOn = (lLightOption > 0);

		string lGameMode = mPPFAccount.GetGameMode();
		switch (lGameMode)
		{
			case "TimeAttack":
				aGameMode = GameMode.TimeAttack;
				break;

			case "NoLimit":
				aGameMode = GameMode.NoLimit;
				break;
		}

		aGameMode = GameMode.TimeAttack;

		// Players who have not cleared the tutorial are put into Tutorial mode.
		if (vUserData.IsClearTutorial() == false)
		{
			aGameMode = GameMode.Tutorial;
		}


		aIsAuthenticated = false;

		aFriendMatch = false;
		aFriendMatchTargetBribevelId = string.Empty;
		aFriendMatchMatchingState = MatchingUserInfo.ReMatchingState.Idle;

		// Resetting the pause stamp keeps IsAppInBackground and the resume check from measuring
		// from an earlier session.
		mLastPauseTime = DateTime.Now;

		aIsCompletedStage = false;
	}

	public void SetFriendMatchMatchingState(MatchingUserInfo.ReMatchingState pResponse)
	{
		aFriendMatchMatchingState = pResponse;
	}
	public void SetFriendMatch(bool pFriendMatch, string pTargetBribevelId)
	{
		aFriendMatch = pFriendMatch;
		aFriendMatchTargetBribevelId = pTargetBribevelId;
	}

	public void SavePlay()
	{
		PlayerPrefs.Save();
	}

	public void SetLocalizingLanguage(LocalizingLanguage pLocalizingLanguage)
	{
		LocalizingTable.get.SetLanguage(pLocalizingLanguage);
	}

	public void SetEffectOption(bool pIsEffectOn)
	{
		aIsEffectOn = pIsEffectOn;
		// Stored as 1 for on and 0 for off, which LoadPlay reads back with a greater-than-zero
		// test.
		int lEffectOption = !pIsEffectOn ? 0 : 1;
		mPPFAccount.SetEffectOption(lEffectOption);
	}

	public void SetLightOption(bool pIsLightOn)
	{
		aIsLightOn = pIsLightOn;
		int lLightOption = !pIsLightOn ? 0 : 1;
		mPPFAccount.SetLightOption(lLightOption);
	}

	public void SetGameMode(GameMode pGameMode)
	{
		aGameMode = pGameMode;
		// The mode is saved under its enum name, the same string form the switch in LoadPlay
		// compares against.
		mPPFAccount.SetGameMode(aGameMode.ToString());
	}

	/// <summary>
	/// Cancels notifications, destroys this manager and any socket network object, then loads the
	/// Loading scene. Unity's Destroy takes effect at the end of the frame, so the statements after
	/// it still run on this instance.
	/// </summary>
	public void RestartLoading()
	{
		Logger.LogWarning(string.Format(("<color=red>RestartLoading !!!!!!!!!!!!!!!!!!!!!!!!!!</color>")));
		vLocalNotificationMgr.CancelNotification();
		vLocalNotificationMgr.aIsRecvPacket = false;
		Destroy(gameObject);
		aIsAuthenticated = false;
		DestroyGameSocketNetwork();
		SceneManager.LoadScene(vLoadingSceneName);		
	}

	public void LoadLobby()
	{			
		SceneManager.LoadScene(vBattleLobbySceneName);		
	}

	public void LoadStage()
	{
		SceneManager.LoadScene(vBattleStageSceneName);		
	}

	/// <summary>
	/// Loads the same Matching scene as StartGame. The only difference is the aGamePhase the scene
	/// finds, EndGame here and NewGame there.
	/// </summary>
	public void LoadPVPResult()
	{
		aGamePhase = GamePhase.EndGame;		
		SceneManager.LoadScene(vBattleMatchingSceneName);		
	}

	public void StartGame()
	{
		aGamePhase = GamePhase.NewGame;		
		SceneManager.LoadScene(vBattleMatchingSceneName);
	}

	public void RetryGame()
	{
		aGamePhase = GamePhase.RetryGame;		
		SceneManager.LoadScene(vBattleStageSceneName);		
	}

	// 로그인 후 로비로 이동
	public void Login(GameBribevelPlus.BribevelLoginInfo pBribevelLoginInfo, bool pIsRelogin)
	{
		Logger.Log("Login - platform - " + pBribevelLoginInfo.aGamePlatformProtocol.ToString() + " - nickname - " + pBribevelLoginInfo.aGamePlatformProtocol.aNickname + " - " + this);

		// A first login asks the server about an earlier session before logging in. Error 0
		// continues, error 8 asks the user to confirm (OK continues, cancel quits), and any other
		// error quits after 0.1 seconds.
		if (pIsRelogin == false)
		{
			aNetworkProtocol.Request_Check_PrevLogin(pBribevelLoginInfo.aMemberId, delegate (int pError, object pResult)
			 {
				 if (pError == 0)
				 {
					 _Login(pBribevelLoginInfo, pIsRelogin);
				 }
				 else if (pError == 8)
				 {
					 string lMessage = "다른기기에서 접속중입니다. 이전 접속을 끊고 접속하시겠습니까?";

					 CommonPopup.MessageBox(	lMessage, "Popup_Login_Confirm_Text", UIPopupState.CANCEL, UIPopupImageList.WARNING, null, 
						 delegate (UIPopupState okstate) 
						 {
							 _Login(pBribevelLoginInfo, pIsRelogin);
						 }, 
						 delegate (UIPopupState cancelstate) 
						 {
							 QuitApp(0.1f);
						 },
						 null);
				 }
				 else
				 {
					 QuitApp(0.1f);
				 }
			 });
		}
		else
		{
			// 재 로그인 일 경우 체크 패스
			_Login(pBribevelLoginInfo, pIsRelogin);
		}
		
	}

	// 게임이 끝나 로비로 이동하는 함수 ( 로비로 날라갈 때  )
	public void QuitToLobby(bool pIsCompletedStage)
	{
		// The flag is stored before the request, so it is set even when the request fails and the
		// game restarts.
		Logger.Log("QuitToLobby - completedStage - " + pIsCompletedStage + " - " + this);

		aIsCompletedStage = pIsCompletedStage;

		aNetworkProtocol.Request_UserInfo(delegate (int pError, object pUserInfo)
		{
			Dictionary<string, object> lUserInfo = (Dictionary<string, object>)pUserInfo;

			if (pError == 0)
		    {
			    bool lIs24HourPassed = bool.Parse(lUserInfo["past_day"].ToString());

				Logger.Log("Request_UserInfo  - pastday - " + lIs24HourPassed);

				// When past_day is true, the lobby is reached through a forced re-login instead of
				// through LoadLobby below.
				if (lIs24HourPassed == true)
				{
					// 재로그인 요청 - 로그인 응답 받고 롤백 강제 종료
					Login(vBribevelPlus.aBribevelLoginInfo, true);
				    return;
				}
				else
				{
					// User, reward and channel data are refreshed from the same response before
					// the friend request and the scene change.
					vUserData.SetServerUserData(lUserInfo);
					vUserData.SetRewardData(lUserInfo);

					Dictionary<string, object> channel = (Dictionary<string, object>)lUserInfo["channel"];
					vUserData.OnRecvChannelData(channel);
					GameSocketNetwork.main.Request_ConnectedFriends();
					LoadLobby();
				}
			}
			else
			{
				Logger.Log("QuitToLobby - Request_UserInfo - err - restartloading");
				main.RestartLoading();
			}
		});
	}

	public void SetLoseOffer(PvpButton.PvpButtonType pLoseOffer)
    {
		aLoseOffer = pLoseOffer;
    }

	public void SetStartMenu(PvpButton.PvpButtonType pStartMenu)
	{
		aStartMenu = pStartMenu;
	}

	/// <summary>
	/// Finds the socket network object by type, because it is a separate object that this manager
	/// does not reference. Nothing happens when none exists.
	/// </summary>
	public void DestroyGameSocketNetwork()
	{
		GameSocketNetwork lNetworkSocket = FindObjectOfType<GameSocketNetwork>();
		if (lNetworkSocket != null)
		{
			Destroy(lNetworkSocket.gameObject);
		}
	}

	/// <summary>
	/// The delay runs on real time through _QuitApp, so it still counts down when the game's
	/// timeScale is 0.
	/// </summary>
	public void QuitApp(float pDelay)
	{
		StartCoroutine(_QuitApp(pDelay));
	}

	/// <summary>
	/// Does nothing when the number matches the current one. Since aBalanceNo starts at 0, a first
	/// call with 0 is ignored. The number is mirrored into the public test field so the Inspector
	/// shows the active balance.
	/// </summary>
	public void LoadBalance(int pBalanceNo)
	{
		if (aBalanceNo == pBalanceNo)
		{
			return;
		}

		aBalanceNo = pBalanceNo;
		vTestBalanceNo = pBalanceNo;

		JumpMapSpecTable.get.LoadBalance(pBalanceNo);
		JumpSkillSpecTable.get.LoadBalance(pBalanceNo);
		JumpCharacterSpecTable.get.LoadBalance(pBalanceNo);
		vUserData.OnLoadBalance();
	}

	// 연결 되어 있는 SNS 플랫폼 연결 해제
	public void LogOut()
	{
		Logger.Log("로그아웃합니다. - " + aPlatformType);

		// Only Facebook gets an explicit provider logout. All platform types then clear the stored
		// guid, reset the privacy flag and restart loading.
		if (aPlatformType == GamePlatformProtocol.PLATFORM_TYPE.FACEBOOK)
		{
			Logger.Log("페이스북 로그아웃. - " + aPlatformType);
			vBribevelPlus.LogoutByProviderSNS();
		}

		aIsNewAccount = true;
		mPPFAccount.DeleteAccountGuid();
		SetKoreaPrivacy(false);
		RestartLoading();
	}


	public IGamePlatformProtocol GetMyPlatformProtocol()
    {
		return GetPlatformProtocol(aPlatformType);
	}

	public IGamePlatformProtocol GetPlatformProtocol(GamePlatformProtocol.PLATFORM_TYPE pPlatformType)
    {
		return vGamePlatform.GetPlatformProtocol(pPlatformType);
	}

	/// <summary>
	/// Returns true when the name contains any digit or any non-word character. For example, "abc1"
	/// and "ab c" give true, while "abc" and "a_b" give false because the underscore counts as a
	/// word character in \W. Letters from any script are word characters under .NET's default
	/// Unicode matching.
	/// </summary>
	public bool RegexMatchName(string pName)
	{
		Regex r = new Regex("[0-9\\W]");
		if (r.IsMatch(pName))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A missing key reads as the default 0, so a player with no saved value gets false.
	/// </summary>
	public bool GetKoreaPrivacy()
    {
		int lFirstPlay = PlayerPrefs.GetInt(cKoreaFirstPlay, 0);
		if(lFirstPlay == 0)
        {
			return false;
        }
		return true;
	}
	public void SetKoreaPrivacy(bool pValue)
    {
		int lFirstPlay = pValue == false ? 0 : 1;
		PlayerPrefs.SetInt(cKoreaFirstPlay, lFirstPlay);
	}

	private void _ResetPlayerPrefs()
    {
		vUserData.ResetPlayerPrefs();
    }
	/// <summary>
	/// Sends the login request with an empty string in place of a null login id. On success,
	/// pending alarms are flushed and the account is compared. A first login connects Fyber and
	/// stays in the current scene, while a re-login destroys the socket network and targets the
	/// battle lobby. A failed first login uses the failure action when one is set, and any other
	/// failure restarts loading.
	/// </summary>
	private void _Login(GameBribevelPlus.BribevelLoginInfo pBribevelLoginInfo, bool pIsRelogin)
	{
		aNetworkProtocol.Request_Login(
			pBribevelLoginInfo.aMemberId,
			2,
			pBribevelLoginInfo.aGamePlatformProtocol.ToString(),
			!string.IsNullOrEmpty(pBribevelLoginInfo.aGamePlatformProtocol.aLoginId) ? pBribevelLoginInfo.aGamePlatformProtocol.aLoginId : string.Empty,
			pBribevelLoginInfo.aGamePlatformProtocol.aNickname,
			String.Empty,
			pBribevelLoginInfo.aRegNation,
			pBribevelLoginInfo.aConflictMemberId,
			delegate (int pError, object pResult)
			{
				Logger.Log(this.name + " : ReLogin : Login Response Delegate");
				if (pError == 0)
				{
					vGameAlarm.FlushAllAlarm();

					Dictionary<string, object> lUserInfo = (Dictionary<string, object>)pResult;
					string lSwitchingToSceneName = vBattleLobbySceneName;

					if (!pIsRelogin)
					{
						// 로그인
						vFyber.Connect();
						lSwitchingToSceneName = null;
					}
					else
					{
						// 재로그인
						DestroyGameSocketNetwork();
					}
					_CompareAccount(lUserInfo, lSwitchingToSceneName);
				}
				else if (!pIsRelogin && vBribevelPlus.aLoginFailuerAction != null)
				{
					vBribevelPlus.aLoginFailuerAction();
				}
				else
				{
					RestartLoading();
				}
			}
		);
	}

	/// <summary>
	/// Applies the login data at once, then starts the purchase retry and the friend-list request
	/// together. The player is marked authenticated, and the optional scene loaded, only if those
	/// requests report success. On failure nothing here changes, so aIsAuthenticated stays false.
	/// </summary>
	private void _CompareAccount(object pUserInfo, string pSwitchingToSceneName = null)
	{
		_SetPlayerData(pUserInfo);

		Queue<Action<Action<bool>>> lServerRequestList = new Queue<Action<Action<bool>>>();

		lServerRequestList.Enqueue(vBribevelPlus.RetryUnfinishedPurchase);
		lServerRequestList.Enqueue(_Request_FriendList);

		StartCoroutine(RequestServerDatas(lServerRequestList, delegate (bool pResult)
		{
			if (pResult)
			{
				aIsAuthenticated = true;

				vUserData.UpdateQuestReset();
				vUserData.LoadAccEquipped();

				vBribevelPlus.GetPriceLocalization();

				if (pSwitchingToSceneName != null)
				{
					SceneManager.LoadScene(pSwitchingToSceneName);
				}
			}
		}));
	}

	/// <summary>
	/// When the server id differs from the stored guid, local prefs are reset through the user data
	/// before the new id is saved, so data from another account is not kept. The keys id,
	/// account_type, country, platform, character, tutorials, quests, accs and channel must be
	/// present, or the dictionary indexer throws. The shop and dailyReward keys are optional.
	/// </summary>
	private void _SetPlayerData(object pUserInfo)
	{
		Dictionary<string, object> lUserInfo = (Dictionary<string, object>)pUserInfo;
		string lAccountGuid = (string)lUserInfo["id"];

		if (!lAccountGuid.Equals(mPPFAccount.GetAccountGuid()))
		{
			_ResetPlayerPrefs();
		}

		// 계정 정보 생성
		mPPFAccount.SetAccountGuid((string)lUserInfo["id"]);
		// Going through ToString before int.Parse accepts the value whether the JSON gave a number
		// or a string.
		mPPFAccount.SetAccountType((PPFAccount.ACCOUNT_TYPE)int.Parse(lUserInfo["account_type"].ToString()));
		mPPFAccount.SetCountry((string)lUserInfo["country"]);
		mPPFAccount.SetPlatform((string)lUserInfo["platform"]);

		vUserData.SetServerUserData(pUserInfo);
		vUserData.LoadUserFBData();

		Dictionary<string, object> lCharacter = (Dictionary<string, object>)lUserInfo["character"];
		Dictionary<string, object> lTutorial = (Dictionary<string, object>)lUserInfo["tutorials"];
		Dictionary<string, object> lQuests = (Dictionary<string, object>)lUserInfo["quests"];
		Dictionary<string, object> lAccessories = (Dictionary<string, object>)lUserInfo["accs"];
		Dictionary<string, object> lChannel = (Dictionary<string, object>)lUserInfo["channel"];

		if (lUserInfo.ContainsKey("shop"))
		{
			Dictionary<string, object> lShop = (Dictionary<string, object>)lUserInfo["shop"];
			vGameShopData.RecvShopItemInfo(lShop);
		}

		if (lUserInfo.ContainsKey("dailyReward"))
		{
			Dictionary<string, object> lDailyReward = (Dictionary<string, object>)lUserInfo["dailyReward"];
			vUserData.OnRecvDailyRewardData(lDailyReward);
		}

		vUserData.SetRewardData(lUserInfo);
		vUserData.SetServerCharData(lCharacter);
		vUserData.OnRecvTutorialList(lTutorial);
		vUserData.OnRecvQuestListData(lQuests);
		vUserData.OnRecvAccListData(lAccessories);

		vUserData.OnRecvChannelData(lChannel);
	}

	public void SetGamePhase(GamePhase pGamePhase)
	{
		aGamePhase = pGamePhase;
	}

	/// <summary>
	/// Handles every scene load while a main instance exists. Screens are logged to analytics only
	/// while this object is active in the hierarchy, which is not the case in the Loading scene.
	/// The inline notice is told about every load.
	/// </summary>
	void _OnSceneLoaded(Scene pScene, LoadSceneMode pLoadSceneMode)
	{
		if (sMain == null)
		{
			return;
		}

		if (gameObject.activeInHierarchy)
		{
			vAnalytics.LogScreen(pScene.name);
		}

		InlineNotice.SceneLoaded();
	}

	/// <summary>
	/// Waits on Time.realtimeSinceStartup so scaled time does not stretch the delay. It then asks
	/// Unity to quit and kills the current process outright.
	/// </summary>
	IEnumerator _QuitApp(float pDelay)
	{
		float lQuitTime = Time.realtimeSinceStartup + pDelay;

		while (Time.realtimeSinceStartup < lQuitTime)
		{
			yield return null;
		}

		Application.Quit();
		Process.GetCurrentProcess().Kill();
	}

	/// <summary>
	/// Removes the dots from Application.version and parses the result. For example, "1.2.3"
	/// becomes "123" and then 123. A version that still has non-digits after the dots are removed,
	/// such as "1.2b", fails to parse, logs the exception and returns cGameVersionValue.
	/// </summary>
	private int _GetAppVersion()
	{
		try
		{
			string lStrAppVersion = Application.version.Replace(".", string.Empty);
			int lIntAppVersion = int.Parse(lStrAppVersion);
			return lIntAppVersion;
		}
		catch (Exception e)
		{
			Logger.LogError(e);
			return cGameVersionValue;
		}
	}

	/// <summary>
	/// Starts every queued request at once, in queue order, without waiting between them. Each
	/// callback adds one to a shared counter, and any false result forces the counter to the total
	/// so the wait ends early. For example, with two requests where the first reports false,
	/// lReceived jumps to 2 and the final delegate runs on the next check. An empty queue gives a
	/// total of 0, and the final delegate receives true.
	/// </summary>
	IEnumerator RequestServerDatas(Queue<Action<Action<bool>>> pServerRequestList, Action<bool> pFinalDelegate)
	{
		// The count is taken before dequeuing, because Dequeue shrinks the queue inside the loop.
		int lMaxCount = pServerRequestList.Count;
		int lReceived = 0;
		bool lResultOK = true;

		for (int i = 0; i < lMaxCount; ++i)
		{
			Action<Action<bool>> lServerRequest = pServerRequestList.Dequeue();
			lServerRequest(result =>
			{
				lResultOK = result;
				lReceived++;

				if (lResultOK == false)
				{
					lReceived = lMaxCount;
				}
			});
		}

		yield return new WaitUntil( () =>
		{
			return lReceived >= lMaxCount;
		});

		pFinalDelegate(lResultOK);
	}

	/// <summary>
	/// Every _Request_ helper has the Action&lt;Action&lt;bool&gt;&gt; shape that
	/// RequestServerDatas expects. Each one reports true after storing a zero-error response and
	/// false for any error. This one stores the accessory list in the user data.
	/// </summary>
	private void _Request_AccessoryList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_AccessoryList(
		   delegate (int pError, object pInfo)
		   {
			   if (pError == 0)
			   {
				   vUserData.OnRecvAccListData((Dictionary<string, object>)pInfo);
				   pCallback(true);
			   }
			   else
			   {
				   pCallback(false);
			   }
		   }
		);
	}

	/// <summary>
	/// Stores the character data before reloading equipped accessories, which depend on the
	/// character data.
	/// </summary>
	private void _Request_CharacterList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_CharacterList(
				delegate (int pCharError, object pCharInfo)
				{
					if (pCharError == 0)
					{
						vUserData.SetServerCharData(pCharInfo);
						vUserData.LoadAccEquipped();

						pCallback(true);
					}
					else
					{
						pCallback(false);
					}
				}
			);
	}

	/// <summary>
	/// Sends the friend list held by the current platform protocol to the server and stores the
	/// server's reply in the user data.
	/// </summary>
	private void _Request_FriendList(Action<bool> pCallback)
	{
		var lMyPlatformProtocol = GetMyPlatformProtocol();
		aNetworkProtocol.Request_FriendList(
					lMyPlatformProtocol.aFriends,
					delegate (int pFriendError, object pFriendInfo)
					{
						if (pFriendError == 0)
						{
							vUserData.SetFriendData(pFriendInfo);
							pCallback(true);
						}
						else
						{
							pCallback(false);
						}
					}
				);		
	}

	/// <summary>
	/// Stores the server's quest list in the user data.
	/// </summary>
	private void _Request_QuestList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_QuestList(
				delegate (int pQuestListError, object pQuestInfo)
				{
					if (pQuestListError == 0)
					{
						vUserData.OnRecvQuestListData(pQuestInfo);
						pCallback(true);
					}
					else
					{
						pCallback(false);
					}
				}
			);
	}

	/// <summary>
	/// Stores the server's free-charge reward list in the user data.
	/// </summary>
	private void _Request_FreeChargeRewardList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_FreeChargeRewardList(
				delegate (int pFreeChargeError, object pFreeChargeInfo)
				{
					if (pFreeChargeError == 0)
					{
						vUserData.OnRecvFreeRewardData(pFreeChargeInfo);
						pCallback(true);
					}
					else
					{
						pCallback(false);
					}
				}
			);
	}

	/// <summary>
	/// Stores the server's gift list in the user data.
	/// </summary>
	private void _Request_GiftList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_GiftList(
					delegate (int pGiftError, object pGiftInfo)
					{
						if (pGiftError == 0)
						{
							vUserData.OnRecvGiftData(pGiftInfo);
							pCallback(true);
						}
						else
						{
							pCallback(false);
						}
					}
				);
	}

	/// <summary>
	/// Stores the server's box reward list in the user data.
	/// </summary>
	private void _Request_GetBoxRewardList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_GetBoxRewardList(
					delegate (int pBoxRewardError, object pBoxRewardInfo)
					{
						if (pBoxRewardError == 0)
						{
							vUserData.OnRecvBoxRewardList(pBoxRewardInfo);
							pCallback(true);
						}
						else
						{
							pCallback(false);
						}
					}
				);
	}

	/// <summary>
	/// Stores the server's shop item list in the shop data, the same target used for the optional
	/// shop key at login.
	/// </summary>
	private void _Request_ShopItemList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_ShopItemList(
					delegate (int pShopItemListError, object pShopItemInfo)
					{
						if (pShopItemListError == 0)
						{
							vGameShopData.RecvShopItemInfo(pShopItemInfo);
							pCallback(true);
						}
						else
						{
							pCallback(false);
						}
					}
				);
	}

	/// <summary>
	/// Stores the server's tutorial list in the user data.
	/// </summary>
	private void _Request_TutorialList(Action<bool> pCallback)
	{
		aNetworkProtocol.Request_TutorialList(
				delegate (int pError, object pInfo)
				{
					if (pError == 0)
					{
						vUserData.OnRecvTutorialList(pInfo);
						pCallback(true);
					}
					else
					{
						pCallback(false);
					}
				}
			);
	}
}
