/*
 * Runs the lobby's character panel. It slides in or out with the other lobby menus and redraws its
 * accessory and upgrade views on every enable. It sends at most one upgrade request at a time.
 * When the server answers, the character's factors, gold and diamonds are taken from the reply,
 * and the five factors are compared before and after to pick the cut scene. The two static checks
 * read only the user data, so they can be called while the panel is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lobby character menu: the selected character's accessory parts and its upgrade with gold or
/// diamonds. The server picks the factor that goes up; the cut scene shows which one.
/// </summary>
public class LobbyMenuCharacter : MonoBehaviour, PVPLobbyMgr.ILobbyMenuPanel
{
	/// <summary>
	/// These are the reply keys, in the same order as the old factors gathered in _RequestUpgrade;
	/// index i of both arrays must name the same factor.
	/// </summary>
	private static readonly string[] cFactorNames = { "jump_factor", "spring_factor", "skillA_factor", "skillB_factor", "delay_factor" };

	public MenuCharacterAccessoryPanel vAccessory;
	public CharacterMaxUpgradeInfo vMaxUpgradeInfo;
	public UpgradeSuccess vUpgradeSuccess;
	public UpgradeFail vUpgradeFail;

	private bool mIsSelected;
	/// <summary>
	/// Set while an upgrade request is out, so taps made before the reply arrives are ignored.
	/// </summary>
	private bool mRequesting;

	/// <summary>
	/// True when an upgraded enough character has an empty slot that an unequipped accessory fits.
	/// </summary>
	public static bool CheckMyCharacterNonEquip()
	{
		foreach (GameUserData.GameUserCharacter lUserChar in GameManager.main.vUserData.aPlayerCharacterDict.Values)
		{
			JumpCharacter lChar = lUserChar.vJumpCharacter;
			if (lChar == null || lChar.aAllFactor < JumpAccSpec.UnlockCharUpgrade)
			{
				continue;
			}

			// A slot value of 0 means empty; the rings count if either ring slot is free.
			if ((lChar.aAccNecklace == 0 && GameManager.main.vUserData.HasEquippableAcc(JumpAccSpec.Parts.Necklace, lChar.aCharNumber))
				|| ((lChar.aAccLeftRing == 0 || lChar.aAccRightRing == 0) && GameManager.main.vUserData.HasEquippableAcc(JumpAccSpec.Parts.Ring, lChar.aCharNumber)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True while an owned character is below the maximum level.
	/// </summary>
	public static bool CheckMyCharacterUpgrade()
	{
		foreach (GameUserData.GameUserCharacter lUserChar in GameManager.main.vUserData.aPlayerCharacterDict.Values)
		{
			if (lUserChar.vJumpCharacter != null && !lUserChar.vJumpCharacter.aIsMaxLv)
			{
				return true;
			}
		}
		return false;
	}

	public PVPLobbyMgr.ELobbyMenuType GetMenuType()
	{
		return PVPLobbyMgr.ELobbyMenuType.Character;
	}

	public void SetActive(bool pActive)
	{
		gameObject.SetActive(pActive);
	}

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		vAccessory.SetAccessory(GameManager.main.vUserData.aPlayerCharacter);
		vMaxUpgradeInfo.Init();
	}

	public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
	{
		mIsSelected = (pMenuType == GetMenuType());
		if (mIsSelected)
		{
			SetActive(true);
		}

		if (gameObject.activeSelf)
		{
			// The offset is one screen width per step of menu value. For example, if this menu's
			// value is 2 above the chosen one, the panel goes to x = 2 × Screen.width, and the
			// chosen panel goes to 0. Inactive panels are not moved.
			StartCoroutine(_MoveObject(Screen.width * ((int)GetMenuType() - (int)pMenuType)));
		}
	}

	private IEnumerator _MoveObject(float pPosX)
	{
		Vector3 lFrom = transform.localPosition;
		Vector3 lTo = new Vector3(pPosX, 0f, 0f);
		float lValue = 0f;
		do
		{
			// At a speed of 4 the slide takes about a quarter second; lValue may pass 1, but Lerp
			// clamps it, so the panel ends exactly on lTo.
			lValue += Time.deltaTime * 4f;
			transform.localPosition = Vector3.Lerp(lFrom, lTo, lValue);
			yield return null;
		} while (lValue < 1f);

		// An unselected panel hides only after the slide, so it stays visible while moving away.
		SetActive(mIsSelected);
	}

	public void OnClickUpgradeGold()
	{
		_RequestUpgrade(GameNetworkProtocol.CharactetUpgradeType.Gold);
	}

	public void OnClickUpgradeDiamond()
	{
		_RequestUpgrade(GameNetworkProtocol.CharactetUpgradeType.Diamond);
	}

	private void _RequestUpgrade(GameNetworkProtocol.CharactetUpgradeType pType)
	{
		JumpCharacter lChar = GameManager.main.vUserData.aPlayerCharacter;
		// Nothing is sent while a request is pending, at max level, or when the selected character
		// isn't in the owned dictionary.
		if (mRequesting || lChar.aIsMaxLv || !GameManager.main.vUserData.aPlayerCharacterDict.ContainsKey(lChar.aCharNumber))
		{
			return;
		}

		// This snapshot is taken before the request; the reply handler compares the new values
		// against it.
		int[] lOldFactors = { lChar.aJumpFactor, lChar.aSpringFactor, lChar.aSkillAFactor, lChar.aSkillBFactor, lChar.aDelayFactor };
		mRequesting = true;
		GameManager.main.vHttpNetwork.Request_CharacterUpgrade(lChar.aCharNumber, pType, delegate (int pError, object pResult) {
			// Cleared before the error checks, so a failed request still lets the player tap
			// again.
			mRequesting = false;
			if (pError == GameNetworkProtocol.ERRCODE.NOT_ENOUGH_GOLD)
			{
				CommonPopup.MessageBox(LocalizingTable.get.GetLocalizingText("Gold_NotEnough"), null, UIPopupState.OK, UIPopupImageList.NONE);
				return;
			}
			if (pError != 0)
			{
				CommonPopup.MessageBox(string.Format("UNKNOWN ERROR : {0}", pError), null, UIPopupState.OK, UIPopupImageList.WARNING);
				return;
			}

			Dictionary<string, object> lResult = (Dictionary<string, object>)pResult;
			Dictionary<string, object> lCharInfo = (Dictionary<string, object>)lResult["character"];
			GameManager.main.vUserData.UpateCharFactorData(lCharInfo);
			// The reply carries totals, so the difference from the current amount is passed; for
			// example, 1000 held and 700 returned gives ChangeGold(-300).
			GameManager.main.vUserData.ChangeGold(int.Parse(lResult["gold"].ToString()) - GameManager.main.vUserData.aGold);
			// The total cash the reply reports is its diamond plus pay_diamond.
			GameManager.main.vUserData.ChangeCash(int.Parse(lResult["diamond"].ToString()) + int.Parse(lResult["pay_diamond"].ToString()) - GameManager.main.vUserData.aTotalCash);
			TopUserInfo.UpdateUserInfo();

			string lFactorName = null;
			for (int i = 0; i < cFactorNames.Length; i++)
			{
				// If more than one factor rose, the last one in cFactorNames wins; if none rose,
				// lFactorName stays null and the fail cut scene plays.
				if (int.Parse(lCharInfo[cFactorNames[i]].ToString()) > lOldFactors[i])
				{
					lFactorName = cFactorNames[i];
				}
			}

			UpgradeCharacter lCutScene = (lFactorName != null) ? (UpgradeCharacter)vUpgradeSuccess : vUpgradeFail;
			lCutScene.gameObject.SetActive(true);
			lCutScene.Init(lChar, lFactorName != null, lFactorName);
			// Redraws the accessory and upgrade views from the updated user data.
			Refresh();
		});
	}
}
