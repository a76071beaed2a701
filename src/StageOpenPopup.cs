/*
 * Popup shown when a stage channel opens. Init must run first: it stores the map spec, fills the
 * reward and channel texts, looks up a MatchingMgr and spawns the stage's lobby model under
 * vModelRoot. OnClickDestroy sends one channel-open request. On success it applies the reward gold
 * and channel data and plays the reward effect before closing; on failure it closes at once. Both
 * paths unpause the alarm queue, close through the base class and tell the MatchingMgr, if one was
 * found, to close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StageOpenPopup : PopUpManagerObject
{
	#region Property

	public MatchingMgr		aMatchingMgr		{ get; private set; }
	public JumpMapSpec		aJumpMapSpec		{ get; private set; }
	public bool				aReceived			{ get; private set; } = false;

	#endregion

	#region Variable

	public Text				vTextGoldAmount			= null;			// 골드개수 text
	public Text				vTextChannel			= null;
	public GameObject		vModelRoot				= null;			// 모델 root

	#endregion

	#region Method

	void						Awake()
	{
		if( vTextGoldAmount == null )
		{
			Logger.LogError( "vTextGoldAmount is empty - " + this );
		}

		if( vTextChannel == null )
		{
			Logger.LogError( "vTextChannel is empty - " + this );
		}

		if( vModelRoot == null )
		{
			Logger.LogError( "vModelRoot is empty - " + this );
		}
	}

	void						Start() {}
	void						Update() {}

	#region Interface Method	: PopUpManagerObject

	public override void		OnClickDestroy()
	{
		Logger.Log( "OnClickDestroy - " + this );

		// aReceived lets repeated clicks send only one request; Init resets it.
		if( aReceived == true )
		{
			return;
		}

		aReceived												= true;

		// The server is given the spec number minus one, so spec 3 is sent as 2.
		GameManager.main.vHttpNetwork.Request_ChannelOpen(aJumpMapSpec.aSpecNo-1, delegate( int pError, object pRewardInfo )
		{
			if( pError == 0 )
			{
				Dictionary<string, object> pRewardInfoDic		= (Dictionary<string, object>)pRewardInfo;
				int lRewardGold									= int.Parse( pRewardInfoDic["addgold"].ToString());
				int lGold										= int.Parse( pRewardInfoDic["gold"].ToString());
				Dictionary<string, object> lChannelInfoDic		= (Dictionary<string, object>)pRewardInfoDic["channel"];

				Logger.Log("Request_ChannelOpen - reward gold -" + lRewardGold + "  - gold - " + lGold + " - " + this );

				// The balance is read before ChangeGold so the reward effect starts from the old
				// amount.
				int lStartCount									= GameManager.main.vUserData.aGold;
				GameManager.main.vUserData.ChangeGold(lRewardGold);
				GameManager.main.vUserData.UpdateChannelData(lChannelInfoDic);

				StartCoroutine(_StartReward(lStartCount, lRewardGold, 0));

				GameManager.main.vUserData.SetPlayerJumpMapOpenChannel( aJumpMapSpec );
			}
			else
			{
				GameManager.main.vGameAlarm.ExecutePause(false);
				base.OnClickDestroy();

				if( aMatchingMgr != null )
				{
					aMatchingMgr.CloseStageOpenPopup();
				}
			}
		});
	}


	#endregion


	public void					Init( JumpMapSpec pJumpMapSpec )
	{
		aReceived												= false;
		aJumpMapSpec											= pJumpMapSpec;

		vTextGoldAmount.text									= StringBuilderUtil.@get.GetNumberComma(pJumpMapSpec.aOpenRewardValue);
		vTextChannel.text										= string.Format( LocalizingTable.@get.GetLocalizingText( "Popup_Channel_Open_Desc" ), LocalizingTable.@get.GetLocalizingText( pJumpMapSpec.aLabelKey ) );

		aMatchingMgr											= FindObjectOfType<MatchingMgr>();

		if( aMatchingMgr != null )
		{
			// When shown over a MatchingMgr, the whole popup hierarchy is moved to layer 15.
			ObjectUtil.ChangeLayersRecursively( transform, 15 );
		}

		Spawner.sSpawnObject(aJumpMapSpec.aLobbyStageKey, vModelRoot.transform);


	}

	IEnumerator					_StartReward(int pStartCount, int pAmount, int pType)
	{
		// At most 30 icons fly: a 500-gold reward shows 30 and a 12-gold reward shows 12. The
		// popup closes 1.4 seconds after the effect starts.
		int lIconCount											= Mathf.Min( 30, pAmount );
		RewardEffect.ShowRewardffect( pStartCount, lIconCount, pType, null );

		yield return new WaitForSeconds(1.4f);

		GameManager.main.vGameAlarm.ExecutePause(false);
		base.OnClickDestroy();

		if( aMatchingMgr != null )
		{
			aMatchingMgr.CloseStageOpenPopup();
		}
	}
	#endregion
}
