/*
 * Shows one achievement quest row in the achievement popup and claims its reward. Init looks up
 * the player's quest state for the spec, picks the crystal or normal reward icon and sets the
 * button to claimed, claimable or locked. OnClickGetReward sends the claim; on success it updates
 * quests, gold and cash and plays the complete effect. That effect's end callback rebuilds the
 * popup list and shows the reward effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestAchivementItem : QuestBaseUI {

	[Header( "#####  Achievement Item Reward Slot Inspector" )]
	public Image					vCrystalRewardIcon								= null;
	public GameObject				vCompleteBG										= null;

	public JumpQuestSpec aMyQuestSpec { get; private set; }
	public GameUserData.GameUserQuest aMyQuest { get; private set; }

	public AchievementPopup aAchievementPopup { get; private set; }

	public bool aIsCompleted {
		get {
			// Any value of 1 or more counts; aIsRewarded uses the same rule.
			return aMyQuest.aCompleted >= 1;
		}
	}

	public bool aIsRewarded {
		get {
			return aMyQuest.aRewarded >= 1;
		}
	}

	private int mTestDiamondCount			= 0;
	/// <summary>
	/// Cash total read before the reward is added, used as the counting start of the reward effect.
	/// </summary>
	private int mNumAnimStartCount			= 0;

	void Awake() {
		if( vCrystalRewardIcon == null ) { Logger.LogError( "vCrystalRewardIcon is empty - " + this ); }
	}

	public void OnClickGetReward() {
		List< int > lIdList = new List< int >();
		lIdList.Add( aMyQuest.aId );

		GameManager.main.vHttpNetwork.Request_GetQuestReward(	lIdList,
																( int pError, object pRewardInfo ) => {
																	if( pError == 0 ) {
																		Dictionary< string, object > lResultDic = ( Dictionary< string, object > )pRewardInfo;
																		// A success reply with an empty list ends the
																		// handler without any change.
																		if( ( lResultDic[ "list" ] as List< object > ).Count == 0 ) {
																			Logger.Log( "Request_GetQuestReward, List is empty!" );
																			return;
																		}

																		// A missing key or non-numeric value throws here,
																		// before any user data is changed.
																		int lGold = Int32.Parse( lResultDic[ "rewardgold" ].ToString() );
																		int lDiamond = Int32.Parse( lResultDic[ "rewarddiamond" ].ToString() );

																		GameManager.main.vUserData.UpdateQuest( lResultDic[ "list" ] );

																		mNumAnimStartCount = GameManager.main.vUserData.aTotalCash;
																		GameManager.main.vUserData.ChangeGold( GameNetworkProtocol.GoldChangeType.PVPQuest, lGold );
																		GameManager.main.vUserData.ChangeCash( lDiamond );

																		StartQuestCompleteEffect( lDiamond );
																		GameManager.main.vAnalytics.LogAchievementClear( aMyQuest.aId );
                                                                    }
                                                                } );
	}
	
	public override void Init( JumpQuestSpec pQuestSpec ) {
		base.Init( pQuestSpec );

		aMyQuestSpec = pQuestSpec;
		aMyQuest = GameManager.main.vUserData.GetQuest( aMyQuestSpec.aId );

		if( aMyQuest == null ) {
			Logger.LogError( "Init - Not found MyQuest ID - " + pQuestSpec.aId + " - " + this );
			// Without user quest state the row keeps only its base setup.
			return;
		}

		var lIsDiamond = aMyQuestSpec.aRewardType == GiftItem.GIFT_TYPE.DIAMOND;
		vCrystalRewardIcon.gameObject.SetActive( lIsDiamond );
		vRewardIcon.gameObject.SetActive( !lIsDiamond );

		Button lGetRewardButton = vButtonGetReward.GetComponent< Button >();

		if( lGetRewardButton != null ) {
			// Rewarded gives a disabled Complete button, completed but unclaimed gives an enabled
			// Reward button with the slide effect, and anything else gives a disabled Reward
			// button.
			if( aIsRewarded ) {
				lGetRewardButton.enabled = false;
				_SetButtonText( true, false );
			} else if( aIsCompleted && !aIsRewarded ) {
				lGetRewardButton.enabled = true;
				_SetButtonText( false, true );
				vSlideEffectPrev.SetActive( true );
            } else {
				lGetRewardButton.enabled = false;
				_SetButtonText( false, false );
			}
		}

		if( aIsRewarded ) {
			_SetCompleteEffectNoAnim();
		}

	}

	public void SetAchievementPopup( AchievementPopup pAchievementPopup ) {
		aAchievementPopup = pAchievementPopup;
	}

	public override void StartQuestCompleteEffect( int pDiamondValue = 0 ) {
		Button lButton = vButtonGetReward.GetComponent< Button >();
		lButton.enabled = false;

		// Runs when the base effect ends; RefreshAchievement destroys and rebuilds every row, this
		// one included, so the button enabled below belongs to a row being replaced.
		aEffectEndDelegate = () => {

			aAchievementPopup.RefreshAchievement();

			int lGoodsType = 0;
			if (pDiamondValue > 0) {
				lGoodsType = 1;
			}

			RewardEffect.ShowRewardffect( mNumAnimStartCount, pDiamondValue, lGoodsType, null );
			lButton.enabled = true;
		};

		// The base effect gets 0; the diamond amount goes only to the reward effect in the
		// delegate.
		base.StartQuestCompleteEffect( 0 );
	}
	
	private void _SetCompleteEffectNoAnim() {
		vSlideEffectPrev.SetActive( false );
		vButtonGetReward.SetActive( false );

		vCompleteEffect.SetActive( true );
		vCompleteBG.SetActive( true );

		Animator lAnim = vCompleteEffect.GetComponent< Animator >();
		if( lAnim != null ) {
			// With the Animator off, an already claimed row shows the complete effect without
			// replaying it.
			lAnim.enabled = false;
		}
	}
	
	private void _SetButtonText( bool pIsComplete, bool pIsEnabled ) {
		Text lText = vButtonGetReward.GetComponentInChildren< Text >();
		var lOutlines = lText.GetComponents< UnityEngine.UI.Outline >();
		// Outline derives from Shadow in Unity UI, so this list also holds the outlines and they
		// are colored twice.
		var lShadows = lText.GetComponents< UnityEngine.UI.Shadow >();

		if( lText != null ) {
			if( pIsComplete == true ) {
				lText.text = LocalizingTable.get.GetLocalizingText( "Achievement_Popup_Complete_Button" );
			} else {
				lText.text = LocalizingTable.get.GetLocalizingText( "Achievement_Popup_Reward_Button" );
			}

            Spawner.E_FONT_COLOR lColor = Spawner.E_FONT_COLOR.E_OUTLINE_BLUE;

			if( pIsEnabled == false ) {
				lColor = Spawner.E_FONT_COLOR.E_OUTLINE_GRAY;
			}

			for (int lIndex = 0; lIndex < lOutlines.Length; lIndex++) {
				lOutlines[lIndex].effectColor = Spawner.sGetFontColor(lColor);
			}
			for (int lIndex = 0; lIndex < lShadows.Length; lIndex++) {
				lShadows[lIndex].effectColor = Spawner.sGetFontColor(lColor);
			}
		}
	}
}
