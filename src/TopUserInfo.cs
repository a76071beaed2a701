/*
 * Top bar that shows the player's name, gold, cash, country flag, portrait and a new-friend
 * marker; it also executes friend-match request alarms. The instance that ran Awake last is kept
 * in sInst until it is destroyed, so the static UpdateUserInfo and UpdateNumberAnim calls refresh
 * that bar and do nothing when none exists. A friend-match alarm opens ChoosePlayPopup and holds
 * off further alarms until OnCloseChoosePlayPopup. That method cancels the socket match request
 * and starts the friend game when the result is 0. Gold and cash changes either update user data
 * and save, or animate the counters from a start value up to the amounts already stored in user
 * data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TopUserInfo : MonoBehaviour, IGameAlarmExecutor
{
	#region Property

	public GameAlarm.ALARM_TYPE		aAlarmType				{ get { return GameAlarm.ALARM_TYPE.Request_Friend_Match; } }

	public bool						aEnabled				{ get { return mExecuteEnabled; } }
	public bool						aCanExecute				{ get { return mCanExecute; } }

	#endregion

	#region Variable

	public Text				vUserName					= null;				// 유저이름		
	public Text				vGoldCount					= null;				// 골드개수
	public Text				vCashCount					= null;				// 캐쉬개수
	public RawImage			vPortrait					= null;				// 프로필 초상화
	public Image			vFlag						= null;				// 국가 플래그	 

	public Image			vNewFriendIcon				= null;				// new icon

	private bool			mExecuteEnabled				= false;
	private bool			mCanExecute					= false;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static Update methods read it.
	/// </summary>
	private static TopUserInfo sInst					= null;

	#endregion

	#region Method

	public void				RegistAlarm()
	{
		Logger.Log("RegistAlarm -" + this );

		mCanExecute										= true;

		mExecuteEnabled									= true;

		GameManager.main.vGameAlarm.RegistExecutor( this );

	}

	public void				ExecuteAlarm( IGameAlarmData pGameAlarmData )
	{
		// Stays false until OnCloseChoosePlayPopup, so aCanExecute reports false while the
		// choose-play popup is open.
		mCanExecute			= false;

		RequestFriendMatchAlarm lAlarm					= pGameAlarmData as RequestFriendMatchAlarm;

		Logger.Log( "ExecuteAlarm - " + this + " : target id : " + lAlarm.aTargetBribevelId );

		// If the character selection menu is present, it is switched to stage selection before the
		// popup opens.
		LobbyMenuSelectCharacter lSelectCharView		= FindObjectOfType<LobbyMenuSelectCharacter>();
		if( lSelectCharView != null )
		{
			lSelectCharView.aLobbyMenuMatch.ShowSelectStage();
		}

		ChoosePlayPopup lChoosePlay						= ObjectUtil.InstantiateComponentObject<ChoosePlayPopup>( "Prefabs0/Popup/Popup_ChoosePlay" );
		lChoosePlay.ChoosePlay( this, GameManager.main.vUserData.GetFriendInfo( lAlarm.aTargetBribevelId ) );
	}


	//-------------------------------------------------------------------
	// Desc : 각종 초기화
	//-------------------------------------------------------------------
	void					Awake()			
	{
		// Missing references are only logged; Awake continues, registers the alarm and still
		// becomes sInst.
		if ( vUserName == null )
		{
			Logger.LogError("vUserName is empty - " + this);
		}
		if( vGoldCount == null )
		{
			Logger.LogError("vGoldCount is empty - " + this);
		}
		if( vCashCount == null )
		{
			Logger.LogError("vCashCount is empty - " + this);
		}
		if( vPortrait == null )
		{
			Logger.LogError("vPortrait is empty - " + this);
		}
		if( vFlag == null )
		{
			Logger.LogError("vFlag is empty - " + this);
		}

		RegistAlarm();

		sInst					                       = this;
	}

	void					Start(){
		DownloadProfileImage();
	}

	void					Update(){		
		// Checked every frame: the marker shows while any friend request is pending or the
		// friend-updated flag is set.
		SetNewFriendIcon( GameManager.main.vUserData.aPlayerRequestFriendList.Count > 0 || GameManager.main.vUserData.aIsFriendUpdated );
	}
void						OnDestroy()
	{
		mExecuteEnabled									= false;
		mCanExecute										= false;

		sInst											= null;
	}
	#region Public Method

	
	//-------------------------------------------------------------------
	// Desc : 서버에 받은 user정보를 셋팅해줌
	//-------------------------------------------------------------------
	public void				SetUserInfo()
	{
		if ( GameManager.main != null)
		{
			vUserName.text				= GameManager.main.vUserData.aDisplayName;

			vGoldCount.text				= StringBuilderUtil.@get.GetNumberComma(GameManager.main.vUserData.aGold);
			vCashCount.text				= StringBuilderUtil.@get.GetNumberComma(GameManager.main.vUserData.aTotalCash);

			// sGetCountryIcon returns null for an empty country code, which leaves the flag
			// without a sprite.
			vFlag.sprite                = Spawner.sGetCountryIcon( GameManager.main.aAccountCountry );

		}
	}

	public void				ShowNumberAnim( GiftItem.GIFT_TYPE pGiftType, int pStartCount, float pDelayTime )
	{
		StartCoroutine( _ShowNumberAnim( pGiftType, pStartCount, pDelayTime ) );
	}

	public void				ShowNumberAnim( int pGoldStartCount, int pDiaStartCount, float pDelayTime )
	{
		StartCoroutine( _ShowNumberAnim( pGoldStartCount, pDiaStartCount, pDelayTime ) );
	}

	// desc : true -> new icon show
	public void				SetNewFriendIcon( bool pIsNew )
	{
		vNewFriendIcon.gameObject.SetActive( pIsNew );
	}
	#endregion

	#region Static Method

	/// <summary>
	/// Does nothing when no bar exists; otherwise it rewrites all texts from current user data.
	/// </summary>
	public static void		UpdateUserInfo()
	{
		if( sInst == null )
		{
			return;
		}

		sInst.SetUserInfo();
	}

	public static void		UpdateNumberAnim( GiftItem.GIFT_TYPE pGiftType, int pStartCount, float pDelayTime )
	{
		if( sInst == null )
		{
			return;
		}

		sInst.ShowNumberAnim( pGiftType, pStartCount, pDelayTime );
	}

	public static void		UpdateNumberAnim( int pGoldStartCount, int pDiaStartCount, float pDelayTime )
	{
		if( sInst == null )
		{
			return;
		}

		sInst.ShowNumberAnim( pGoldStartCount, pDiaStartCount, pDelayTime );
	}
	#endregion

	#region Event Menu
	//-------------------------------------------------------------------
	// Desc : 유저정보 수정버튼 누른후
	//-------------------------------------------------------------------
	// 이름
	public void				OnClickModifyUserName()
	{
		ObjectUtil.InstantiateComponentObject<NameChangePopup>( "Prefabs0/Popup/Popup_ChangeName" );
	}

	// 친구
	public void				OnClickFriend()
	{
		Logger.Log( "OnClickFriend" );

		ObjectUtil.InstantiateComponentObject<FriendListPopup>( "Prefabs0/Popup/Popup_FriendList" );

		// 친구 new icon 삭제
		PVPLobbyMgr lLobby										= FindObjectOfType<PVPLobbyMgr>();

		if( lLobby != null )
		{
			lLobby.SetFriendButtonClick();
		}
	}

	public void				UpdateChangeName()
	{
		vUserName.text					= GameManager.main.vUserData.aDisplayName;
	}

	// 골드 상점
	public void				OnClickGoldShop()
	{
		// Both shop buttons do the same thing: they set Shop as the start menu and post an
		// end-of-flow lobby alarm.
		GameManager.main.SetStartMenu( PvpButton.PvpButtonType.Shop );
		GameManager.main.vGameAlarm.RecvAlarm( LobbyPopupFlowAlarm.NewInstance( LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END ) );
	}

	// 다이아 상점
	public void				OnClickCrystalShop()
	{
		GameManager.main.SetStartMenu( PvpButton.PvpButtonType.Shop );
		GameManager.main.vGameAlarm.RecvAlarm( LobbyPopupFlowAlarm.NewInstance( LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END ) );
	}

	// 옵션
	public void				OnClickOption()
	{
		ObjectUtil.InstantiateComponentObject<OptionManager>( "Prefabs0/Popup/Popup_Option" );
	}

	#endregion

	//골드, 다이아 처리
	#region Process

	public void ChangeGold(GameNetworkProtocol.GoldChangeType pGoldChangeType, int pGold)
	{
		// Saves right after the change. The label is then written with ToString, so it lacks the
		// comma grouping that SetUserInfo uses.
		GameManager.main.vUserData.ChangeGold(pGoldChangeType, pGold);
		GameManager.main.SavePlay();

		vGoldCount.text 			                    = GameManager.main.vUserData.aGold.ToString();
	}

	public void ChangeDiamond(int pDiamond)
	{
		GameManager.main.vUserData.ChangeCash(pDiamond);
		GameManager.main.SavePlay();

		vCashCount.text 				                = GameManager.main.vUserData.aTotalCash.ToString();
	}
	#endregion


	public void						DownloadProfileImage()
	{
		DownloadProfileImage lDownload					= vPortrait.gameObject.GetComponent<DownloadProfileImage>();

		// Needs a DownloadProfileImage component on the portrait object; it passes the login id
		// and platform type with an empty third value.
		lDownload.SetProfileData( GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aLoginId ,GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType, string.Empty );
	}

	public void						OnCloseChoosePlayPopup( int pResult, string pTargetBribevelId )
	{
		// The match request is cancelled for every result, and alarms are re-enabled before the
		// result is checked.
		GameSocketNetwork.main.Request_CancelFriendMatch();

		mCanExecute										= true;

		if( pResult != 0 )
		{
			return;
		}

		// Only for result 0: the friend-match map becomes the player's map, friend match is
		// flagged with the target id, and the game starts.
		GameManager.main.vUserData.SetPlayerJumpMap(GameManager.main.vUserData.aFriendMatchJumpMapSpec);
		GameManager.main.SetFriendMatch( true, pTargetBribevelId );
		GameManager.main.StartGame();
	}

	IEnumerator						_ShowNumberAnim( int pGoldStartCount, int pDiaStartCount, float pDelayTime )
	{
		yield return new WaitForSeconds( pDelayTime );

		// Each counter's end callback writes its final value with comma formatting.
		_InitNumberAnim( GiftItem.GIFT_TYPE.GOLD, pGoldStartCount, delegate() {
			vGoldCount.text 			                    = StringBuilderUtil.@get.GetNumberComma(GameManager.main.vUserData.aGold);
			});
		_InitNumberAnim( GiftItem.GIFT_TYPE.DIAMOND, pDiaStartCount, delegate() {
			vCashCount.text 				                = StringBuilderUtil.@get.GetNumberComma(GameManager.main.vUserData.aTotalCash);
			});
	}

	IEnumerator						_ShowNumberAnim( GiftItem.GIFT_TYPE pGiftType, int pStartCount, float pDelayTime )
	{
		yield return new WaitForSeconds( pDelayTime );

		// When the single-counter animation ends, the whole bar is refreshed from user data.
		_InitNumberAnim( pGiftType, pStartCount, delegate() {
			SetUserInfo();
			});
	}

	/// <summary>
	/// Picks the gold label and amount for GOLD, and the cash label and amount for any other type,
	/// so DIAMOND animates vCashCount. The end value is read from user data at call time, so the
	/// data must already hold the new amount. Without a NumberAction it logs an error and runs the
	/// end callback at once, so the label still gets its final text.
	/// </summary>
	void						_InitNumberAnim( GiftItem.GIFT_TYPE pGiftType, int pStartCount, System.Action pOnEndAction )
	{
		NumberAction lNumberActionGold					= vGoldCount.GetComponent<NumberAction>();
		int lGoldEndCount								= GameManager.main.vUserData.aGold;

		if( pGiftType != GiftItem.GIFT_TYPE.GOLD )
		{
			lNumberActionGold							= vCashCount.GetComponent<NumberAction>();
			lGoldEndCount								= GameManager.main.vUserData.aTotalCash;
		}

		if( lNumberActionGold == null )
		{
			Logger.LogError( "_InitNumberAnim not found NumberAction - " + this );

			if( pOnEndAction != null )
			{
				pOnEndAction();
			}

			return;
		}

		// Any running count is stopped first so the new animation replaces it.
		lNumberActionGold.StopNumberAction();
		lNumberActionGold.Init( pStartCount, lGoldEndCount, pOnEndAction );
	}
	#endregion
}
