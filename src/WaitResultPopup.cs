/*
 * Popup that waits up to 120 seconds for the match session to complete. It counts down each frame
 * and asks the server every third whole second, and the socket's match-session delegate can mark
 * it complete or replace the remaining time. Completion and timeout both lead to DoNext, which
 * requests user info and the quest list. A successful quest reply closes the popup and continues
 * to the attendance check; closing before DoNext quits the app instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class WaitResultPopup : PopUpManagerObject
{
	#region Property

	public bool						aCompleted						{ get; private set; }

	#endregion

	#region Variable

	public Text						vRemainTime						= null;

	private int						mTimeOutMilliSeconds            = 0;
	private bool					mStartTimeOut					= false;
	private bool					mIsTimeOut                      = false;
	private int						mPrevSeconds                    = 0;
    private int						mCheckIntervalSeconds           = 0;
	private bool					mIsNext							= false;

	#endregion

	#region Method

	void							Awake()
	{
		if( vRemainTime == null )
		{
			Logger.LogError( "vRemainTime is empty - " + this );
		}

		mTimeOutMilliSeconds		= 120 * 1000;
		mStartTimeOut				= true;
		mIsTimeOut					= false;
		mPrevSeconds				= mTimeOutMilliSeconds / 1000;
        mCheckIntervalSeconds       = 3;
		mIsNext						= false;
		aCompleted					= false;

		
		// OnClickDestroy clears this delegate so later replies stop writing to the popup.
		GameSocketNetwork.main.aOnMatchSessionDelegate = delegate(bool completed, int ttl) {
			aCompleted				= completed;
			mTimeOutMilliSeconds	= ttl * 1000;
		};
		
	}

	void							Start() { }
	void							Update() {

		if( mStartTimeOut == false || mIsTimeOut == true )
		{
			return;
		}

		if( aCompleted == true )
		{
			DoNext();
			return;
		}

		mTimeOutMilliSeconds		-= ( int )( Time.deltaTime * 1000 );

		// Running out sets aCompleted, so the next frame goes through DoNext just as a real
		// completion would.
		if( mTimeOutMilliSeconds < 0 )
		{
			aCompleted				= true;
			return;
		}

		int lCurrent				= mTimeOutMilliSeconds / 1000;

		// The poll fires when the whole-second value changes to a multiple of 3, for example at
		// 117, 114 and 0 seconds left.
		if( mPrevSeconds != lCurrent && lCurrent % mCheckIntervalSeconds <= 0 )
		{
			GameSocketNetwork.main.Request_MathSession();
		}

		mPrevSeconds				= lCurrent;

		// Milliseconds times 10000 give DateTime ticks, so 65430 ms shows as 01:05:43 (minutes,
		// seconds, hundredths).
		vRemainTime.text			= new System.DateTime( mTimeOutMilliSeconds * 10000L ).ToString( "mm:ss:ff" );
	}

	#region Interface Method	: PopUpManagerObject

	public override void			OnClickDestroy()
	{
		Logger.Log( "OnClickDestroy" );

		base.OnClickDestroy();

		GameSocketNetwork.main.aOnMatchSessionDelegate			= null;

		if( mIsNext == true )
		{
			TopUserInfo.UpdateUserInfo();
			GameManager.main.vGameAlarm.ExecutePause( false );

			GameManager.main.vGameAlarm.RecvAlarm( LobbyPopupFlowAlarm.NewInstance( LobbyPopupFlowAlarm.E_FLOW_TYPE.E_ATTENDANCE_CHECK ) );
		}
		else
		{
			GameManager.main.QuitApp( 0.1f );
		}
	}


	#endregion

	public void						DoNext()
	{
		mTimeOutMilliSeconds		= 0;
		// mIsTimeOut stops Update, so Update calls DoNext only once even while aCompleted stays
		// true.
		mIsTimeOut					= true;
		mIsNext						= true;

		_Request_UserInfo();
		_Request_QuestList();
	}

	public void						SetTimeout( int pTTL )
	{
		mTimeOutMilliSeconds        = pTTL * 1000;				
	}

	private void					_Request_UserInfo()
	{
		GameManager.main.aNetworkProtocol.Request_UserInfo( delegate( int pError, object pUserInfo ) {

			Dictionary<string, object> lUserInfo			= (Dictionary<string, object>)pUserInfo;

			if( pError == 0 )
			{
				GameManager.main.vUserData.SetServerUserData( lUserInfo );
				GameManager.main.vUserData.SetRewardData( lUserInfo );

				Dictionary<string, object> lChannelInfoDic	= (Dictionary<string, object>)lUserInfo["channel"];
				GameManager.main.vUserData.OnRecvChannelData( lChannelInfoDic );
			}
			});
	}

	private void					_Request_QuestList()
	{
		GameManager.main.aNetworkProtocol.Request_QuestList( delegate ( int pQuestListError, object pQuestInfo ) {
			//새로고침 할경우
			if( pQuestListError == 0 )
			{
				GameManager.main.vUserData.OnRecvQuestListData( pQuestInfo );
				OnClickDestroy();
			}
			else
			{
				// A quest-list error restarts loading instead of closing the popup.
				GameManager.main.RestartLoading();
			}
			});
	}
	#endregion
}
