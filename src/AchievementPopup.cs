/*
 * Builds the achievement list popup and opens the platform achievement screen. Awake checks
 * inspector references and calls Init, which finds the TopUserInfo, rebuilds one
 * QuestAchivementItem row per achievement quest and sets the login background. Update reapplies
 * that background every frame so it follows login changes. Rows hold a back reference so they can
 * call RefreshAchievement after their reward effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopup : PopUpManagerObject {

	public Transform			vAchievementParent				= null;
	public ScrollRect			vScrollRect						= null;
	public QuestAchivementItem	vAchievementPrefab				= null;

	public Image				vImageStoreAchievement			= null;
	public Image				vImageStoreAchievementBg		= null;

	public Sprite							vIosIcon		= null;
	public Sprite							vNotLoginedBg	= null;
	public Sprite							vLoginedBg		= null;

	public TopUserInfo aMyInfo { get; private set; }

	public void Awake() {
		if( vImageStoreAchievement == null ) { Logger.LogError( "vImageStoreAchievement is empty - " + this ); }
		if( vImageStoreAchievementBg == null ) { Logger.LogError( "vImageStoreAchievementBg is empty - " + this ); }
		if( vNotLoginedBg == null ) { Logger.LogError( "vNotLoginedBg is empty - " + this ); }
        if( vLoginedBg == null ) { Logger.LogError( "vLoginedBg is empty - " + this ); }
        if( vScrollRect == null ) { Logger.LogError( "vScrollRect is empty - " + this ); }
		
		Init();
	}

	public void Start() {

		_SetInitScroll();
	}

	public void Update() {
		SetLoginedIcon();
	}

	public void Init() {
		aMyInfo = FindObjectOfType< TopUserInfo >();

		RefreshAchievement();
		SetLoginedIcon();
	}

	public void SetLoginedIcon() {
		Sprite lSprite = vLoginedBg;

		// Any state but logged in, a failed login included, gets the not-logged-in background.
		if( GameManager.main.vGameCenter.aInterface.aIsLogined == false ) {
			lSprite = vNotLoginedBg;
		}

		vImageStoreAchievementBg.sprite = lSprite;
	}

	private void _SetInitScroll() {
		// 1.0 is the top of a vertical ScrollRect, so the list opens at its first rows.
		vScrollRect.verticalNormalizedPosition = 1.0f;
	}

	public void RefreshAchievement() {
		// Old rows are destroyed first so each refresh does not add duplicates; Destroy is
		// deferred to the end of the frame.
		QuestAchivementItem [] lChildList = vAchievementParent.GetComponentsInChildren< QuestAchivementItem >();
		for (int i = 0; i < lChildList.Length; ++i) {
			Destroy( lChildList[i].gameObject );
			lChildList[i] = null;
		}

		List< GameUserData.GameUserQuest > lMyQuestList = GameManager.main.vUserData.GetQuests( JumpQuestSpec.QuestCategory.Achievement );
		// Sorts by aSortOrder, then by id when both specs exist: orders 3 and 3 with ids 12 and 7
		// put 7 first. If a spec is missing the tie returns 0, and because List.Sort is unstable,
		// their order is left open.
		lMyQuestList.Sort(
			delegate( GameUserData.GameUserQuest x, GameUserData.GameUserQuest y ) {
				int lResult = x.aSortOrder.CompareTo(y.aSortOrder);
				if (lResult == 0) {
					JumpQuestSpec specX = CSVTableSingleton< JumpQuestSpecTable >.get.GetSpec( x.aId );
					JumpQuestSpec specY = CSVTableSingleton< JumpQuestSpecTable >.get.GetSpec( y.aId );
					if( specX != null && specY != null ) {
						return x.aId.CompareTo(y.aId);
					}
				}
				return lResult;
			} );

		for( int i = 0; i < lMyQuestList.Count; ++i ) {
			GameUserData.GameUserQuest lMyQuest = lMyQuestList[ i ];

			JumpQuestSpec lQuestSpec = CSVTableSingleton< JumpQuestSpecTable >.get.GetSpec( lMyQuest.aId );
			// A quest with no spec is logged and skipped, so it gets no row.
			if( lQuestSpec == null ) {
				Logger.LogError( "Init - Not found JumpQuestSpec ID - " + lMyQuest.aId + " - " + this );
				continue;
			}

			QuestAchivementItem lQuestAchievement = ObjectUtil.InstantiateComponentObject< QuestAchivementItem >( vAchievementPrefab, vAchievementParent );
			if( lQuestAchievement != null ) {
				lQuestAchievement.Init( lQuestSpec );
				lQuestAchievement.SetAchievementPopup( this );
				lQuestAchievement.name = lQuestSpec.aId.ToString();
			}
		}
	}

	public void OnClickAchievementPlatform() {
		if( GameManager.main.vGameCenter.aInterface.aIsLogined ) {
			StartCoroutine( _ShowAchievements() );
		} else {
			// The handler is stored on the shared game center before Login so the login result
			// comes back here.
			GameManager.main.vGameCenter.aOnAuthenticateAction = _OnAuthenticated;
			GameManager.main.vGameCenter.aInterface.Login();
		}
	}

	private void _OnAuthenticated( bool pSuccess ) {
		// Cleared on success and failure alike, so the handler stays registered for this one
		// attempt only.
		GameManager.main.vGameCenter.aOnAuthenticateAction = null;
		if( pSuccess ) {
			StartCoroutine( _ShowAchievements() );
		} else {
			Logger.Log( "OnClickAchievementPlatform - is fail - " + this );
		}
	}

	private IEnumerator _ShowAchievements() {
		GameManager.main.vGameCenter.ResetAchievementUpdate();
		yield return new WaitForSeconds( 0.5f );
		GameManager.main.vGameCenter.aInterface.ShowAchievementsUi();
	}
}
