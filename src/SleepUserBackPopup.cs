/*
 * Shows the returning-player reward as either gold or diamonds, using a reward slot stored on the
 * user data and reward tables in the game config. Init runs from Awake. When the popup is
 * destroyed, it unpauses the alarm manager and queues the insurance step of the lobby popup flow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SleepUserBackPopup : PopUpManagerObject
{
    public GameObject vGoldPanel;
    public GameObject vDiamondPanel;

    public Text vRewardGoldValue;
    public Text vRewardDiamondValue;



    /************************************************
    MonoBehavior function
    ************************************************/
    void Awake()
    {
        Init();
    }

    private void OnDestroy()
    {
        GameManager.main.vGameAlarm.ExecutePause(false);
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_INSURANCE));
    }

    /************************************************
    class public function
    ************************************************/
    public void Init()
    {
        // -1 means no reward slot, and the panels then keep their prefab state.
        if (GameManager.main.vUserData.aIsSleepUser == -1)
            return;

        List<int> lRewardType = GameConfig.get.aSleepUserRewardType;
        List<int> lRewardValue = GameConfig.get.aSleepUserRewardValue;

        int lIndex = GameManager.main.vUserData.aIsSleepUser;
        // The user value is used directly as an index into both config lists, so it must be within
        // their length.
        int lTargetRewardType = lRewardType[lIndex];
        int lTargetRewardValue = lRewardValue[lIndex];

        // Type 0 is gold; any other type value shows the diamond panel instead.
        if (lTargetRewardType == 0)
        {
            vGoldPanel.SetActive(true);
            vDiamondPanel.SetActive(false);
            vRewardGoldValue.text = StringBuilderUtil.get.GetNumberComma(lTargetRewardValue);
        }
        else
        {
            vGoldPanel.SetActive(false);
            vDiamondPanel.SetActive(true);
            vRewardDiamondValue.text = StringBuilderUtil.get.GetNumberComma(lTargetRewardValue);
        }
    }
}
