/*
 * Handles the three accessory slots of one character: SetAccessory loads the equipped necklace and
 * rings, locks the panel below ten upgrade factors, and plays a one-time "opened" effect the first
 * time an unlocked character has nothing equipped. Clicking a slot moves a highlight onto it and
 * opens an inventory panel that is created on first use; clicking the same slot again closes it.
 * The inventory calls back to close, or to refresh, which re-runs SetAccessory and restores the
 * highlight. aSelectedParts holds the current slot, with None meaning no selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MenuCharacterSideButton
{
	public GameObject vButton;
	public Image vIcon;
}
[System.Serializable]
public class MenuCharacterToolTip
{
	public GameObject vToolTip;
	public GameObject vDescSkillA;
	public GameObject vDescSkillB;
}
[System.Serializable]
public class MenuCharacterInfoUnlockCharacter
{
	public GameObject vButtonUpgrade;
}
[System.Serializable]
public class MenuCharacterInfoLockCharacter
{
	public GameObject vButtonBuy;
	public GameObject vIconCharacterLock;
	public GameObject vIconNameLock;
}
[System.Serializable]
public class MenuCharacterInfoUpgradeGauge
{
	public Image vImageGauge;
	public GameObject vMax;
	public GameObject vFactor;

	/// <summary>
	/// The gauge is out of 10: 7 gives fillAmount 0.7 and the coloured text "7/10"; at 10 or more
	/// the max marker replaces the text.
	/// </summary>
	public void SetAllFactor(int pAllFactor)
	{
		vImageGauge.fillAmount	= (float)pAllFactor / 10f;
		vMax.SetActive(pAllFactor >= 10);
		vFactor.SetActive(!(pAllFactor >= 10));
		vFactor.GetComponent<Text>().text	= this._GetDisplayUpgradeGauge(pAllFactor);
	}

	private string _GetDisplayUpgradeGauge(int pFactor)
	{
		return "<color=#FFC000FF>" + pFactor + "</color><color=#FFFFFFFF>/10</color>";
	}
}

[System.Serializable]
public class MenuCharacterInfoSkill
{
	public Image	vIconSkill;
	public GameObject	vSkillName;
	public Text	vTextCombo;
	public Text	vDistance;
}
[System.Serializable]
public class MenuCharacterInfoRank
{
	public Image	vIconJump;
	public Image	vIconSpring;
	public Image	vIconSkillA;
	public Image	vIconSkillB;
}
[System.Serializable]
public class MenuCharacterDetailUpgrade
{
	public GameObject	vUpgradeDiamond;
	public GameObject	vUpgradeGold;
	public GameObject	vGoToAccessary;

	public GameObject 	vTextDoUpgrade;
	public Text			vTextDiamondPrice;
	public Text			vTextGoldPrice;
	public Text	vTextPercentDiamond;
	public Text	vTextPercentGold;
	public GameObject[] vGauge;
}

public class MenuCharacterAccessoryPanel : MonoBehaviour
{
    /// <summary>
    /// Indexed through ConvertToIndex, so the array order must follow the Parts enum values
    /// starting at 1.
    /// </summary>
    public CharAccButton[] vCharAccButtons = null;
    public GameObject vImgSelected = null;
    public GameObject vResourceSelected = null;
    public GameObject vResourceAccInventory = null;
    public GameObject vPanelLock = null;
    public Transform vAccInventoryParent = null;
    public GameObject vResourceAccOpen = null;

    private AccInventoryPanel mAccInventoryPanel = null;
    private JumpCharacter mJumpCharacter = null;

    public JumpAccSpec.Parts aSelectedParts
    {
        get;
        private set;
    }

    private GameObject[] mAccOpenEffects = null;
    private Coroutine mAccOpenEffectCoroutine = null;

	private void Start()
	{
        if (vResourceSelected && vImgSelected)
            ObjectUtil.AddChild(vImgSelected, vResourceSelected);
        
        if (JumpAccSpec.Parts.None == aSelectedParts)
        {
            if (vImgSelected)
                vImgSelected.SetActive(false);
        }
	}

    private void OnDisable()
    {
        // Closing here also clears the selection, so the panel starts with nothing selected when
        // re-enabled.
        if(mAccInventoryPanel)
        {
            OnCloseAccInventory();
        }
    }

    public void SetAccessory(JumpCharacter pJumpCharacter)
    {
        mJumpCharacter = pJumpCharacter;

        // Cleared first so a highlight or running effect from a previous character does not carry
        // over.
        CancleSelected();

        // Same threshold as the full upgrade gauge: accessories unlock only when all ten factors
        // are reached.
        bool lLock = (mJumpCharacter.aAllFactor < 10);
        if (vPanelLock) vPanelLock.SetActive(lLock);

        vCharAccButtons[ConvertToIndex(JumpAccSpec.Parts.Necklace)].SetAccInfo(lLock, mJumpCharacter.aAccNecklace, mJumpCharacter.aCharNumber);
        vCharAccButtons[ConvertToIndex(JumpAccSpec.Parts.Ring)].SetAccInfo(lLock, mJumpCharacter.aAccLeftRing, mJumpCharacter.aCharNumber);
        vCharAccButtons[ConvertToIndex(JumpAccSpec.Parts.Ring_Right)].SetAccInfo(lLock, mJumpCharacter.aAccRightRing, mJumpCharacter.aCharNumber);

        // The effect needs an unlocked character with all three slots empty (id 0) and no stored
        // open flag; the flag is saved before playing, so each character sees it once.
        if(vResourceAccOpen && !lLock && mJumpCharacter.aAccNecklace == 0 && mJumpCharacter.aAccLeftRing == 0 && mJumpCharacter.aAccRightRing == 0)
        {
            if(GameManager.main.vUserData.GetCharacterAccOpen(pJumpCharacter.aCharNumber) == 0)
            {
                GameManager.main.vUserData.SetCharacterAccOpen(pJumpCharacter.aCharNumber);
                
                // A still-running effect is stopped so two sequences never overlap.
                if (mAccOpenEffectCoroutine != null)
                    StopCoroutine(mAccOpenEffectCoroutine);
                
                mAccOpenEffectCoroutine = StartCoroutine(ShowAccOpenEffects());
            }
        }
    }

    public void OnClickAccParts(CharAccButton pCharAccBtn)
    {
        if(!vImgSelected)
        {
            return;
        }

        if (mJumpCharacter.aAllFactor < 10)
        {
            return;
        }

        JumpAccSpec.Parts lPartsType = pCharAccBtn.vParts;

        // Clicking the already selected slot acts as a toggle and closes the inventory.
        if (aSelectedParts == lPartsType)
        {
            OnCloseAccInventory();
            return;
        }

        ShowSelected(pCharAccBtn);

        if (vResourceAccInventory)
        {
            if(mAccInventoryPanel == null)
            {
                // Created once under vAccInventoryParent and then reused; the close delegate never
                // changes, so it is set only here.
                mAccInventoryPanel = ObjectUtil.AddChildMaintainLocalTran(vAccInventoryParent, vResourceAccInventory).GetComponent<AccInventoryPanel>();
                mAccInventoryPanel.aOnCloseDelegate = OnCloseAccInventory;
            }

            // Reassigned on every click so the refresh captures the button that was just clicked.
            mAccInventoryPanel.aOnRefreshDelegate = delegate ()
            {
                SetAccessory(mJumpCharacter);
                ShowSelected(pCharAccBtn);
            };

            mAccInventoryPanel.gameObject.SetActive(true);
            mAccInventoryPanel.Show(pCharAccBtn.vParts, mJumpCharacter.aCharNumber, pCharAccBtn.aUserAcc);
        }
    }

    public void OnClickAccParts(JumpAccSpec.Parts pParts)
    {
        OnClickAccParts(vCharAccButtons[ConvertToIndex(pParts)]);
    }

    public void ShowSelected(JumpAccSpec.Parts pParts)
    {
        ShowSelected(vCharAccButtons[ConvertToIndex(pParts)]);
    }

    public void OnCloseAccInventory()
    {
        if(mAccInventoryPanel)
        {
            mAccInventoryPanel.gameObject.SetActive(false);
        }

        CancleSelected();
    }

    public void CancleSelected()
    {
        aSelectedParts = JumpAccSpec.Parts.None;

        if (vImgSelected)
            vImgSelected.SetActive(false);

        HideAccOpenEffects();
    }

    private void ShowSelected(CharAccButton pCharAccBtn)
    {
        aSelectedParts = pCharAccBtn.vParts;

        if (vImgSelected)
        {
            vImgSelected.SetActive(true);
            vImgSelected.transform.localPosition = pCharAccBtn.transform.localPosition;
        }
    }

    private int ConvertToIndex(JumpAccSpec.Parts pParts)
    {
        // Parts value 1 maps to index 0; None would give -1, so only real parts may be passed.
        return (int)pParts - 1;
    }

    private void HideAccOpenEffects()
    {
        if(mAccOpenEffects != null)
        {
            for (int n = 0; n < mAccOpenEffects.Length; ++n)
            {
                mAccOpenEffects[n].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Effects are created on first use, one per slot button. If the parent character menu is not
    /// yet in its "Info" or "InfoEntry" state, this waits for "Info" and then 0.75 s, otherwise 0.3
    /// s. Slots then light up 0.4 s apart and stay for 1 s; with three slots already in Info that
    /// is 0.3 + 1.2 + 1 = 2.5 s.
    /// </summary>
    private IEnumerator ShowAccOpenEffects()
    {
        if(mAccOpenEffects == null)
        {
            mAccOpenEffects = new GameObject[vCharAccButtons.Length];
            for (int n = 0; n < mAccOpenEffects.Length; ++n)
            {
                mAccOpenEffects[n] = ObjectUtil.AddChildMaintainLocalTran(vCharAccButtons[n].transform, vResourceAccOpen);
                mAccOpenEffects[n].SetActive(false);
            }
        }
        
        LobbyMenuCharacter lCharMenu = GetComponentInParent<LobbyMenuCharacter>();
        if(lCharMenu)
        {
            Animator lCharAnimator = lCharMenu.GetComponent<Animator>();
            if(!lCharAnimator.GetCurrentAnimatorStateInfo(0).IsName("Info") && !lCharAnimator.GetCurrentAnimatorStateInfo(0).IsName("InfoEntry"))
            {
                while(lCharAnimator.GetCurrentAnimatorStateInfo(0).IsName("Info") == false)
                    yield return null;
                
                yield return new WaitForSeconds(0.75f);
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }
        
        for (int n = 0; n < mAccOpenEffects.Length; ++n)
        {
            mAccOpenEffects[n].SetActive(true);

            yield return new WaitForSeconds(0.4f);
        }

        yield return new WaitForSeconds(1f);

        HideAccOpenEffects();

        // Cleared so SetAccessory does not try to stop a coroutine that has already finished.
        mAccOpenEffectCoroutine = null;

        yield break;
    }
}
