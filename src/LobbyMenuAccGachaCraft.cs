/*
 * A lobby panel that switches between gacha, craft and closed views through Animator triggers, and
 * slides sideways when the lobby menu changes. On enable it resets to Craft, falls back to Closed
 * unless some player character has an aAllFactor of at least 10, and jumps to Gacha when the
 * pending lose offer is Accessory, resetting that offer to Matching. MoveMenuObject records
 * whether this panel is the target, activates it if so, then starts a coroutine that slides it to
 * a screen-width offset and afterwards hides it unless it was the target. CheckAccessaryGacha is a
 * static check for any affordable gacha on an enabled page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyMenuAccGachaCraft : MonoBehaviour, PVPLobbyMgr.ILobbyMenuPanel
{

    public enum Tab
    {
        Gacha,
        Craft,
        Closed
    }

    public Animator vAnimator;
    public GameObject[] vTabContents;

    private bool testIsSame;
    private float fDestPosX;

    private Tab mCurrentTab = Tab.Craft;

    void OnEnable()
    {
        // The tab is reset without firing a trigger, so a later OnSelectTab for Craft is ignored
        // while Closed or Gacha still animate.
        mCurrentTab = Tab.Craft;

        bool bGoCraft = false;
        foreach (KeyValuePair<int, GameUserData.GameUserCharacter> entry in GameManager.main.vUserData.aPlayerCharacterDict)
        {
            if (entry.Value.vJumpCharacter.aAllFactor >= 10)
            {
                bGoCraft = true;
                break;
            }
        }
        if (!bGoCraft)
        {
            OnSelectTab((int)Tab.Closed);
        }

        if (GameManager.main.aLoseOffer == PvpButton.PvpButtonType.Accessory)
        {
            GameManager.main.SetLoseOffer(PvpButton.PvpButtonType.Matching);
            OnSelectTab((int)Tab.Gacha);
        }
    }

    public void OnSelectTab(int pTab)
    {
        // Re-selecting the current tab returns early, so the same trigger is not set twice.
        if (pTab == (int)mCurrentTab)
        {
            return;
        }
        mCurrentTab = (Tab)pTab;

        if (mCurrentTab == Tab.Craft)
        {
            vAnimator.SetTrigger("Craft");
        }
        else if (mCurrentTab == Tab.Gacha)
        {
            vAnimator.SetTrigger("Gacha");
        }
        else if (mCurrentTab == Tab.Closed)
        {
            vAnimator.SetTrigger("Closed");
        }
    }

    public void OnClickCharUpgrade()
    {
        PVPLobbyMgr.sMain.ShowLobbyCharacter(0, JumpAccSpec.Parts.None);
    }

    public void OnEvalPopup()
    {
        ObjectUtil.InstantiateComponentObject<EvalPopup>("Prefabs0/Popup/Popup_Eval");
    }

    #region ILobbyMenuPanel Interface
    public PVPLobbyMgr.ELobbyMenuType GetMenuType()
    {
        return PVPLobbyMgr.ELobbyMenuType.Accessory;
    }

    public void SetActive(bool pActive)
    {
        this.gameObject.SetActive(pActive);
    }

    private float _GetSlidePosition(int pMenuIdx)
    {
        // This works out to Screen.width times (own type minus target index). For example, with a
        // width of 1080 the result is 0 when the target is this panel, and -1080 when the target
        // index is one higher.
        return Screen.width * ((int)GetMenuType() - 2) - (Screen.width * (pMenuIdx - 2));
    }

    public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
    {
        // The result is kept in a field because MoveObject reads it after the slide to decide
        // whether the panel stays active.
        testIsSame = pMenuType == GetMenuType();

        if (testIsSame)
        {
            this.SetActive(true);
        }

        if (this.gameObject.activeSelf)
        {
            float destPosition = _GetSlidePosition((int)pMenuType);

            StartCoroutine(MoveObject(destPosition));
        }
    }

    private IEnumerator MoveObject(float pPosX)
    {
        fDestPosX = pPosX;

        Vector3 myPos = this.gameObject.transform.localPosition;
        Vector3 lVecDestPos = new Vector3(fDestPosX, 0, 0);

        float lfCnt = 0;

        while (true)
        {
            // At four times delta time the slide takes about a quarter second. lfCnt can pass 1,
            // but Vector3.Lerp clamps it, so the last step lands exactly on the destination.
            lfCnt += Time.deltaTime * 4.0f;

            this.gameObject.transform.localPosition = Vector3.Lerp(myPos, lVecDestPos, lfCnt);

            yield return null;

            if (lfCnt >= 1.0f)
            {
                break;
            }
        }
        this.SetActive(testIsSame);
    }
    #endregion

    public static bool CheckAccessaryGacha()
    {
        // The gacha check requires a max-level character, then returns true at the first button on
        // an enabled page whose gold or diamond (aTotalCash) cost the user can pay. Missing specs
        // and other cost types are skipped.
        if (!GameManager.main.vUserData.HasMaxLvCharacter())
        {
            return false;
        }

        List<JumpAccGachaPage> allGachaPageSpec = CSVTableSingleton<JumpAccGachaPageTable>.get.aAccGachaPageList;
        for (int pgIdx = 0; pgIdx < allGachaPageSpec.Count; pgIdx++)
        {
            if (!allGachaPageSpec[pgIdx].aIsOn)
            {
                continue;
            }

            for (int btnIdx = 0; btnIdx < allGachaPageSpec[pgIdx].aButtons.Length; btnIdx++)
            {
                JumpAccGachaSpec gachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.get.GetSpec(allGachaPageSpec[pgIdx].aButtons[btnIdx].aGachaIndex);

                if (gachaSpec != null)
                {
                    if (gachaSpec.aCostType == GiftItem.GIFT_TYPE.GOLD)
                    {
                        if (GameManager.main.vUserData.aGold >= gachaSpec.aCostValue)
                        {
                            return true;
                        }
                    }
                    else if (gachaSpec.aCostType == GiftItem.GIFT_TYPE.DIAMOND)
                    {
                        if (GameManager.main.vUserData.aTotalCash >= gachaSpec.aCostValue)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}
