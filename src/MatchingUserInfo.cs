/*
 * Drives one player's panel on the match result screen: name and gold text, result badges,
 * character animation, a speech bubble and an accessory panel. SetWinLose picks badges and
 * animator flags, and its Clear case also resets the panel and starts a coroutine that eases the
 * model back to the origin. Gold changes are staged by SetEffectCash and played by StartEffectCash
 * through a NumberAction on the cash text. ClearUserInfo and RefreshUserAccessory share
 * mExitUserAccCoroutine so the accessory panel's exit and a new show do not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchingUserInfo : MonoBehaviour {
	public enum ReMatchingState {
		Idle = 0,
		Request,
		Exit
	}

	public enum AddFriendState {
		None = 0,
		Idle,
		Sent,
		Accept,
		Reject
	}

	[Header("#####  User Info")]
	public GameObject infoRoot;

	public Text vName;
	public Text cashCount;

	public RawImage portrait;

	public Image flag;

	public MenuCharacterAccessoryPanel vAccPanel;

	[Header("#####  Animation")]
	public Animator vResultAnim;						//Win// Lose // Draw
	public Animator vGoldFlickerAnim;

	public GameObject resultWin;
	public GameObject resultLose;
	public GameObject resultDraw;

	public Animator vCharacterAnim;
	public GameObject modelRoot;
	public GameObject aMesh;

	public GameObject vEffectCash;
	public Text vEffectCashCount;

	[Header("#####  Bubble Message")]
	public GameObject vBubbleMsgPrefab;
	public GameObject vBubbleRoot;

	[Header("#####  Sound")]
	public AssetInfo vAssetInfoGoldSound;

	public MatchingMgr.ResultType aResultType;
	public ReMatchingState aRematchingState;
	public AddFriendState aAddFriendState;

	[SerializeField]
	private int mStartGold = 0;
	[SerializeField]
	private int mEndGold = 0;

	[SerializeField]
	private bool mIsMine = false;

	private NumberAction mNumberAction = null;
	private GameObject mCreatedBubbleMsgObj = null;
	/// <summary>
	/// Set while the accessory exit coroutine runs; RefreshUserAccessory stops it to show the panel
	/// again.
	/// </summary>
	private Coroutine mExitUserAccCoroutine = null;
	private AccItemTooltipController mAccItemTooltipController = null;

	public JumpCharacter aJumpCharacter { get; set; } = null;

	void Awake() {
		cashCount.text = "0";
		// The counter is expected on the cash text object; StartEffectCash logs an error if it is
		// missing.
		mNumberAction = cashCount.GetComponent<NumberAction>();
		vEffectCash.SetActive(false);
		vAccPanel.gameObject.SetActive(false);
		mAccItemTooltipController = vAccPanel.GetComponent<AccItemTooltipController>();
	}

	public void ShowBubbleMessage() {
		// One bubble at a time: if the root already has a child, nothing happens.
		if (vBubbleRoot.transform.childCount != 0)
			return;

		GameObject lObj = Instantiate(vBubbleMsgPrefab);
		lObj.transform.SetParent(vBubbleRoot.transform);
		lObj.transform.localPosition = Vector3.zero;
		lObj.transform.localScale = Vector3.one;
		lObj.transform.localRotation = Quaternion.Euler(Vector3.zero);

		Text lMsgText = lObj.GetComponentInChildren<Text>();
		if (lMsgText == null) {
			Logger.LogError("ShowBubbleMessage Text is Null!!");
			return;
		}

		// Win and Draw share one message; any type other than Lose, such as Clear, gets the third.
		if (aResultType == MatchingMgr.ResultType.Win || aResultType == MatchingMgr.ResultType.Draw){
			lMsgText.text = LocalizingTable.get.GetLocalizingText("Matching_Opponent_Msg_1");
		} else if (aResultType == MatchingMgr.ResultType.Lose) {
			lMsgText.text = LocalizingTable.get.GetLocalizingText("Matching_Opponent_Msg_2");
		} else {
			lMsgText.text = LocalizingTable.get.GetLocalizingText("Matching_Opponent_Msg_3");
		}

		vBubbleRoot.SetActive(true);
	}

	public void SetWinLose(MatchingMgr.ResultType pType, bool pIsMine) {
		aResultType = pType;
		mIsMine = pIsMine;

		// Unlike the other cases, Clear also stops the running counter and fires the rematch
		// trigger.
		if (pType == MatchingMgr.ResultType.Clear) {
			StartResultAnim(pType);
			resultWin.SetActive(false);
			resultLose.SetActive(false);
			resultDraw.SetActive(false);
			vBubbleRoot.SetActive(false);
			mNumberAction.StopNumberAction();

			if (vCharacterAnim != null) {
				vCharacterAnim.SetBool("isLose", false);
				vCharacterAnim.SetBool("isWin", false);
				vCharacterAnim.SetTrigger("rematch");
			}
			StartCoroutine(ResetModelScale());
		} else if (pType == MatchingMgr.ResultType.Win) {
			resultWin.SetActive(true);
			resultLose.SetActive(false);
			resultDraw.SetActive(false);
			vAccPanel.gameObject.SetActive(false);

			if (vCharacterAnim != null) {
				vCharacterAnim.SetBool("isLose", false);
				vCharacterAnim.SetBool("isWin", true);
			}
		} else if (pType == MatchingMgr.ResultType.Lose) {
			resultWin.SetActive(false);
			resultLose.SetActive(true);
			resultDraw.SetActive(false);
			vAccPanel.gameObject.SetActive(false);

			if (vCharacterAnim != null) {
				vCharacterAnim.SetBool("isLose", true);
				vCharacterAnim.SetBool("isWin", false);
			}
		} else if (pType == MatchingMgr.ResultType.Draw) {
			resultWin.SetActive(false);
			resultLose.SetActive(false);
			resultDraw.SetActive(true);
			vAccPanel.gameObject.SetActive(false);
			// A draw uses the win pose on the character.
			if (vCharacterAnim != null) {
				vCharacterAnim.SetBool("isLose", false);
				vCharacterAnim.SetBool("isWin", true);
			}
		}

		// Badges show only on the local player's panel; an opponent keeps the animator flags but
		// no badge.
		if (pIsMine == false) {
			resultWin.SetActive(false);
			resultLose.SetActive(false);
			resultDraw.SetActive(false);
		}
	}

	IEnumerator ResetModelScale() {
		Transform targetTransform = null;
		targetTransform = modelRoot.transform;

		while (true) {
			yield return null;

			// lerpValue restarts at 0 each frame, so each step covers Time.deltaTime*10 of the
			// remaining distance; at 60 fps that is about 0.17 of it.
			float lerpValue = 0.0f;
			lerpValue += Time.deltaTime * 10.0f;
			targetTransform.transform.localPosition = Vector3.Lerp(targetTransform.transform.localPosition, Vector3.zero, lerpValue);

			// The loop ends once z is no longer negative, then the whole position is snapped to
			// zero, x and y included.
			if (targetTransform.localPosition.z >= 0.0f)
				break;

			if (targetTransform.localPosition.z < 0.0f)
				continue;

			break;
		}
		targetTransform.localPosition = Vector3.zero;
	}

	public void ClearUserInfo() {
		if (modelRoot.transform.childCount > 0) {
			// Every child except one named Canvas is destroyed; Destroy is deferred, so childCount
			// and indexes stay fixed during the loop.
			for (int i = 0; i < modelRoot.transform.childCount; ++i) {
				GameObject modelObj = modelRoot.transform.GetChild(i).gameObject;
				if(modelObj.name != "Canvas")
					Destroy(modelObj);
			}
		}

		modelRoot.SetActive(false);
		infoRoot.SetActive(false);

		// Starts the exit only if none is running; the coroutine itself acts only when the panel
		// is active.
		if (mExitUserAccCoroutine == null) {
			mExitUserAccCoroutine = StartCoroutine(ExitUserAccessory());
		}

		cashCount.text = "0";
		aResultType = MatchingMgr.ResultType.Clear;
		aRematchingState = ReMatchingState.Idle;
		aAddFriendState = AddFriendState.None;
	}

	public void SetEffectCash(int pStartGold, int pEndGold) {
		mStartGold = pStartGold;
		mEndGold = pEndGold;
		vEffectCashCount.text = StringBuilderUtil.get.GetSignNumberComma(pEndGold, true);
	}

	public void StartResultAnim(MatchingMgr.ResultType pType) {
		if(pType == MatchingMgr.ResultType.Clear) {
			vResultAnim.SetTrigger("Matching_Reset");
		} else if (pType == MatchingMgr.ResultType.Win) {
			vResultAnim.SetTrigger("WinGold");
		} else {
			vResultAnim.SetTrigger("LoseGold");
		}
	}

	public void StartEffectCash() {
		if(mNumberAction == null) {
			Logger.LogError("NumberAction is Null!");
			return;
		}
		mNumberAction.Init(mStartGold, mEndGold);
	}

	public void StartGoldFlicker() {
		vGoldFlickerAnim.SetTrigger("GoldFlicker");
	}

	public void OnPlayResultGoldSound() {
		Logger.Log("<color=blue>play</color>");
		SoundManager.main.PlayFx(vAssetInfoGoldSound);
	}

	public void RefreshUserAccessory() {
		// Returns if the panel is already shown and not exiting; a panel mid-exit has its exit
		// cancelled below and is shown again.
		if (vAccPanel.gameObject.activeSelf && mExitUserAccCoroutine == null) {
			return;
		}

		// No character, or all three accessory slots at 0, means nothing to show, so the panel is
		// hidden.
		if (aJumpCharacter == null || (aJumpCharacter.aAccNecklace == 0 && aJumpCharacter.aAccLeftRing == 0 && aJumpCharacter.aAccRightRing == 0)) {
			vAccPanel.gameObject.SetActive(false);
			return;
		}

		if (mExitUserAccCoroutine != null) {
			StopCoroutine(mExitUserAccCoroutine);
			mExitUserAccCoroutine = null;
		}
		mAccItemTooltipController.aEnableTooltip = true;
		vAccPanel.gameObject.SetActive(true);
		vAccPanel.SetAccessory(aJumpCharacter);
		vAccPanel.GetComponent<Animator>().SetTrigger("Action");
	}

	private IEnumerator ExitUserAccessory() {
		if(vAccPanel.gameObject.activeSelf) {
			vAccPanel.CancleSelected();
			mAccItemTooltipController.HideTooltip();
			mAccItemTooltipController.aEnableTooltip = false;
			vAccPanel.GetComponent<Animator>().SetTrigger("Exit");
			// One second lets the Exit animation play before the panel is disabled and the field
			// cleared.
			yield return new WaitForSeconds(1.0f);
			vAccPanel.gameObject.SetActive(false);
			mExitUserAccCoroutine = null;
		}
	}
}
