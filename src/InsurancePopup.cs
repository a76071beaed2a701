/*
 * Shows an insurance gold reward described by the JumpMapSpec given to Init, and turns the close
 * action into a server request for that reward. On success it reads the added gold from the
 * response, stores an optional reset date as UTC, credits the gold and plays a reward effect
 * before closing. On failure it closes at once and shows a warning message box. Either way the
 * game alarm is unpaused and a special-offer flow alarm is sent, so the lobby popup flow carries
 * on. Init must run before closing, because the request reads aJumpMapSpec.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class InsurancePopup : PopUpManagerObject
{
    public Image vGoldBanner;
    public Text vReward;


    public JumpMapSpec aJumpMapSpec { get; private set; }
    public bool aIsRequesting { get; private set; }

    private void Awake()
    {
        if(vGoldBanner == null) Logger.LogError("vGoldBanner is empty - " + this);
        if(vReward == null) Logger.LogError("vReward is empty - " + this);

        aIsRequesting = false;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override void OnClickDestroy()
    {
        // Once a request is sent, later clicks return here, so only one request goes out per
        // popup.
        if(aIsRequesting)
            return;

        aIsRequesting = true;
        Logger.Log("OnClickDestroy() - " + this);
        GameManager.main.vHttpNetwork.Request_Insurance(aJumpMapSpec.aInsuranceReward, delegate(int pError, object pResult)
        {
            Logger.Log(this.name + " : Request_Insurance : request insurance Response Delegate");
            Dictionary<string, object> vResult = (System.Collections.Generic.Dictionary<string, object>)pResult;
            if(pError == 0)
            {
                // Response values arrive as objects and are parsed through their string form.
                int vAddGold = int.Parse(vResult["addgold"].ToString());
                int vGold = int.Parse(vResult["gold"].ToString());

                Logger.Log("Insurance - add gold - " + vAddGold + " - gold - " + vGold);

                if(vResult.ContainsKey("reset_date"))
                {
                    DateTime vDateTime = DateTime.Parse(vResult["reset_date"].ToString()).ToUniversalTime();
                    GameManager.main.vUserData.SetLastInsurance(vDateTime);
                }
                // The balance is read before ChangeGold so the effect gets the old value; with
                // 1000 gold and 500 added, it receives 1000 and 500.
                int vStartGold = GameManager.main.vUserData.aGold;
                GameManager.main.vUserData.ChangeGold(vAddGold);

                StartCoroutine(ShowRewardEffect(vAddGold, vStartGold));
            }
            else
            {
                // The base close skips this override, so no new request is made.
                base.OnClickDestroy();

                // The same callback is passed for both message box buttons, so closing the box
                // either way resumes the flow.
                onClickCallback vButtonCallback = delegate(UIPopupState state)
                {
                    GameManager.main.vGameAlarm.ExecutePause(false);
                    GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SPECIAL_OFFER));
                };

                CommonPopup.MessageBox("지원금 지급이 실패하였습니다.", "Popup_Insurance_Fail", UIPopupState.OK, UIPopupImageList.WARNING, null,
                    vButtonCallback, vButtonCallback, null);
            }

        });

    }

    public void Init(JumpMapSpec pJumpMapSpec)
    {
        aJumpMapSpec = pJumpMapSpec;
        vGoldBanner.sprite = Spawner.sGetShopIcon(aJumpMapSpec.aInsuranceIcon);
        vReward.text = StringBuilderUtil.get.GetNumberComma(aJumpMapSpec.aInsuranceReward);
    }

    /// <summary>
    /// Waits 0.5 s, shows the effect, then 1.2 s more, so the flow resumes about 1.7 s after
    /// success.
    /// </summary>
    public IEnumerator ShowRewardEffect(int pAddGold, int pStartGold)
    {
        yield return new WaitForSeconds(0.5f);

        RewardEffect.ShowRewardffect(pStartGold, pAddGold, 0);

        yield return new WaitForSeconds(1.2f);

        GameManager.main.vGameAlarm.ExecutePause(false);
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_SPECIAL_OFFER));
        base.OnClickDestroy();
    }
}
