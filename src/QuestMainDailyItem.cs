/*
 * Drives the daily quest card inside QuestPopup: shows one of three status panels, fills icon,
 * round, target and reward, and handles claiming the reward. QuestPopup calls Init with itself,
 * and the card calls back into it for sprites, round effects and refreshing. On a claim,
 * OnClickDailyQuestReward asks the server for the reward, applies gold and diamonds locally, then
 * StartRewardEffect plays the round effect, the reward count animation and the slide animation
 * before asking the popup to refresh, which calls Init again with the next quest. The round is the
 * quest id modulo 10 throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;



/***
 * @brief 퀘스트에 대한 Contents들 정의 클래스
 */
public class QuestMainDailyItem : QuestBaseUI
{
    /// <summary>
    /// Each value's integer is the index of its panel in vArrStatusObj, so the order must match the
    /// inspector array.
    /// </summary>
    public enum DAILY_QUEST_STATUS { CHALLENGE, LAST_REWARD, ALL_CLEAR };

    [Header("#####  Contents")]
    public Sprite[] vArrRewardImg;
    public GameObject[] vArrStatusObj;
    public Image vIcon;
    public Image vRound;
    public Text vTargetText;
    public Text vLastRewardValue;

    public GameObject vRewardButton;
    public GameObject vCloseButton;

    /// <summary>
    /// vAnim plays the slide after rounds 0 to 2; vAnimLast plays it after any later round.
    /// </summary>
    public Animator vAnim;
    public Animator vAnimLast;

    private JumpQuestSpec aMyQuest = null;
    private QuestPopup aQuestPopup = null;

    /***
    * @brief 초기화
    * @param pSpec 퀘스트 스펙
    * @param pCategory 카테고리
    */
    public void Init(QuestPopup pQuestPopup, JumpQuestSpec pSpec, JumpQuestSpec.QuestCategory pCategory)
    {
        // Runs first so the shared widgets are filled; base.Init returns early on a null spec, and
        // the null case is handled below.
        base.Init(pSpec);
        aMyQuest = pSpec;
        aQuestPopup = pQuestPopup;

        // The card is reused by RefreshDailyQuest, so an effect left on from an earlier quest is
        // turned off here.
        vCompleteEffect.SetActive(false);

        // No current daily quest: only the all-clear panel and the close button are shown.
        if (pSpec == null)
        {
            _SetActiveStatus(DAILY_QUEST_STATUS.ALL_CLEAR);
            
            vButtonGetReward.SetActive(false);
            vCloseButton.SetActive(true);

            return;
        }
        
        // The Quest_Complete entry is the final reward, shown with GetSignNumberComma(value, true)
        // and claimable at once.
        if(pSpec.aType == JumpQuestSpec.QuestType.Quest_Complete)
        {
            _SetActiveStatus(DAILY_QUEST_STATUS.LAST_REWARD);
            vLastRewardValue.text = StringBuilderUtil.get.GetSignNumberComma(pSpec.aRewardValue, true);

            vButtonGetReward.SetActive(true);
            vCloseButton.SetActive(false);
        }
        else
        {
            _SetActiveStatus(DAILY_QUEST_STATUS.CHALLENGE);

            vRewardIcon.sprite = vArrRewardImg[(int)pSpec.aRewardType];
            vRewardIcon.SetNativeSize();

            vIcon.sprite = aQuestPopup.GetQuestTypeImage(pSpec.aType);
            // Last decimal digit of the id; for example id 1002 gives round 2, which picks
            // vRoundSprites[2].
            int _Round = pSpec.aId % 10;
            vRound.sprite = aQuestPopup.GetRoundImage(_Round);

            GameUserData.GameUserQuest _UserQuest = GameManager.main.vUserData.GetQuest(pSpec.aId);
            if(_UserQuest == null)
            {
                vCloseButton.SetActive(true);
                Logger.LogError("GameUserQuest is NULL!");

                return;
            }

            // For example a Win quest with condition count 3 shows "3" followed by the localized
            // count word; AccumHeight uses the record's goal followed by "M".
            int _TargetCount = (pSpec.aType == JumpQuestSpec.QuestType.AccumHeight) ? _UserQuest.aCompleteGoal : pSpec.aConditionCount;
            vTargetText.text = _TargetCount + _GetUnitString(pSpec.aType);

            // A claimable quest swaps the close button for the reward button and starts this
            // class's delayed complete effect.
            if (_UserQuest.aCanReceiveReward)
            {
                vButtonGetReward.SetActive(true);
                vCloseButton.SetActive(false);

                StartCoroutine(StartCompleteEffect());
            }
            else
            {
                vButtonGetReward.SetActive(false);
                vCloseButton.SetActive(true);
            }
        }
    }

    public void OnClickDailyQuestReward()
    {
        List<int> lQuestIDs = new List<int>();
        lQuestIDs.Add(aMyQuest.aId);

        // Only error code 0 is handled; any other code leaves the card as it is, with the reward
        // button still enabled.
        GameManager.main.vHttpNetwork.Request_GetQuestReward(
            lQuestIDs,
            delegate (int pError, object pRewardInfo)
            {
                if (pError == 0)
                {
                    // Analytics are logged only for rounds 0 to 2.
                    if (aMyQuest.aId % 10 < 3)
                        GameManager.main.vAnalytics.LogQuestClearTodayPlayCount(aMyQuest.aId);

                    Dictionary<string, object> lRewardInfo = (Dictionary<string, object>)pRewardInfo;

                    // A missing key or a non-numeric value throws inside the callback, before any
                    // local balance changes.
                    int lRewardGold = int.Parse(lRewardInfo["rewardgold"].ToString());
                    int lRewardDiamond = int.Parse(lRewardInfo["rewarddiamond"].ToString());
                    
                    // 받은 퀘스트 정보 업데이트
                    GameManager.main.vUserData.UpdateQuest(lRewardInfo["list"]);

                    // 골드, 다이아 보상을 적용 시키기 전에 수치를 저장해 놓는다. "애니메이션"을 보여줄 시작 값을 이 값으로 보여줘야 크리티컬 상황을 막을 수 있다.
                    int lPrevGold = GameManager.main.vUserData.aGold;
                    // Balances are read before ChangeGold and ChangeCash, so the count animation
                    // starts from the old amount.
                    int lPrevCash = GameManager.main.vUserData.aTotalCash;

                    // 클라이언트에선 바로 골드, 다이아 적용
                    GameManager.main.vUserData.ChangeGold(lRewardGold);
                    GameManager.main.vUserData.ChangeCash(lRewardDiamond);

                    // "애니메이션"의 종류를 선택하기 위한 값을 결정!
                    int lRewardValue = 0;
                    // Type 0 is gold and 1 is diamond; diamonds win when both are positive. For
                    // example 100 gold and 5 diamonds animate +5 from the previous cash total.
                    int lRewardType = 0;
                    int lNumAnimStartCount = lPrevGold;

                    if (lRewardDiamond > 0)
                    {
                        lRewardValue = lRewardDiamond;
                        lRewardType = 1;
                        lNumAnimStartCount = lPrevCash;
                    }

                    StartCoroutine(StartRewardEffect(lRewardValue, lRewardType, lNumAnimStartCount));
                }
            }
        );
    }

    /// <summary>
    /// Left empty so the base class effect coroutine is not started for this card.
    /// </summary>
    public override void StartQuestCompleteEffect(int pDiamondValue = 0)
    {
    }

    /// <summary>
    /// Timeline: lock the button and gray its text effects, play the round effect, wait 2 s, show
    /// the reward count, wait 1 s, slide with sound, wait 0.25 s, refresh, then unlock and turn the
    /// effects blue.
    /// </summary>
    IEnumerator StartRewardEffect(int pValue, int pType, int pNumAnimStartCount)
    {
        Button lButton = vRewardButton.GetComponent<Button>();
        Text lText = lButton.GetComponentInChildren<Text>();
        Outline[] lOutline = lText.GetComponents<Outline>();
        Shadow[] lShadow = lText.GetComponents<Shadow>();

        if (lButton != null)
        {
            // Disabling the Button blocks a second claim while the sequence runs.
            lButton.enabled = false;

            for (int i = 0; i < lOutline.Length; i++)
            {
                lOutline[i].effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
            }

            for (int i = 0; i < lShadow.Length; i++)
            {
                lShadow[i].effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_GRAY);
            }
        }

        // The round item matching the claimed quest plays its animated completion.
        aQuestPopup.StartRoundEffect(aMyQuest.aId % 10);

        yield return new WaitForSeconds(2f);

        RewardEffect.ShowRewardffect(pNumAnimStartCount, pValue, pType);

        yield return new WaitForSeconds(1f);
        if (aMyQuest.aId % 10 < 3)
            vAnim.SetTrigger("Action");
        else
            vAnimLast.SetTrigger("Action");

        AssetInfo lAssetInfo = new AssetInfo("QUEST_NEXT_SLIDE", "Sounds0");
        SoundManager.main.PlayFx(lAssetInfo);

        yield return new WaitForSeconds(0.25f);

        // Loads the next current quest into this card through Init.
        aQuestPopup.RefreshDailyQuest(aMyQuest.aId);

        // Re-enabled only after the refresh, so the new quest's buttons are set before the button
        // can be pressed again.
        lButton.enabled = true;

        for (int i = 0; i < lOutline.Length; i++)
        {
            lOutline[i].effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_BLUE);
        }

        for (int i = 0; i < lShadow.Length; i++)
        {
            lShadow[i].effectColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_OUTLINE_BLUE);
        }
    }

    /// <summary>
    /// Waits 0.15 s, shows the effect, then plays the sound 1.2 s later; unlike the base version it
    /// never runs aEffectEndDelegate.
    /// </summary>
    public override IEnumerator StartCompleteEffect()
    {
        yield return new WaitForSeconds(0.15f);

        vCompleteEffect.SetActive(true);

        yield return new WaitForSeconds(1.2f);

        AssetInfo vCompleteAssetInfo = new AssetInfo("SFX_ATTENDANCE_COMPLETE", "Sounds0");

        SoundManager.main.PlayFx(vCompleteAssetInfo);
    }

    /// <summary>
    /// For example LAST_REWARD (1) turns on element 1 and turns off every other element.
    /// </summary>
    private void _SetActiveStatus(DAILY_QUEST_STATUS pType)
    {
        for (int i = 0; i < vArrStatusObj.Length; ++i)
        {
            vArrStatusObj[i].SetActive((int)pType == i);
        }
    }

    /// <summary>
    /// An unknown type logs an error and returns an empty string, so the target text shows only the
    /// number.
    /// </summary>
    private string _GetUnitString(JumpQuestSpec.QuestType pType)
    {
        switch (pType)
        {
            case JumpQuestSpec.QuestType.Win:
            case JumpQuestSpec.QuestType.WinningStreak: return LocalizingTable.get.GetLocalizingText("Daily_Quest_Count");
            case JumpQuestSpec.QuestType.AccumHeight: return "M";
        }

        Logger.LogError("_GetUnitString Unknown Type!");

        return string.Empty;
    }
}
