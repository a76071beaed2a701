/*
 * Drives the lobby's badges, buttons and start-package offer. Each aHas* property reads the
 * current state from GameManager.main.vUserData whenever it is read, and the Check* methods copy
 * those results onto their icons, so they should be called again after user data changes.
 * SetActiveLobbyButton switches the whole lobby button set together. It routes the mailbox and
 * attendance buttons through setters that can force them hidden, shows the friend message until a
 * PlayerPrefs flag is set, and shows the start package only outside the tutorial and review server
 * and when CheckStartPackage finds a buyable package. StartPackage holds one package's UI and the
 * shop item it currently shows.
 */
using static GameNetworkProtocol;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StartPackage
{
    public GameObject vStartPackage;
    public Button vButtonPackage;
    public Text vTextReward;
    public GameShopData.ShopItem aShopItem { get; private set; }
    public JumpRandomBoxSpecInfo aJumpRandomBoxSpecInfo { get; private set; }
    /// <summary>
    /// Checks the three references in declaration order and stops at the first missing one, so only
    /// that one is logged.
    /// </summary>
    public bool CheckInspector()
    {
        if (vStartPackage == null)
        {
            Logger.LogError("vStartPackage is empty - " + this);
            return false;
        }
        if(vButtonPackage == null)
        {
            Logger.LogError("vButtonPackage is empty - " + this);
            return false;
        }
        if(vTextReward == null)
        {
            Logger.LogError("vTextReward is empty - " + this);
            return false;
        }
        return true;
    }
    public void SetStartPackage(GameShopData.ShopItem pShopItem)
    {
        // Cleared first so that a hidden package never keeps a shop item from an earlier call.
        this.aShopItem = null;

        if (pShopItem == null)
        {
            vStartPackage.SetActive(false);
            return;
        }
        // A sold-out item hides the package: with a current count of 1 and a maximum of 1, the
        // offer is not shown.
        if(pShopItem.aCurrentBuyCount >= pShopItem.aMaxBuyCount)
        {
            vStartPackage.SetActive(false);
            return;
        }
        vStartPackage.SetActive(true);
        this.aShopItem = pShopItem;

        // The reward info depends on both the item index and the number of purchases so far, and
        // its gold string becomes the reward label.
        aJumpRandomBoxSpecInfo = JumpRandomBoxView.get.GetInfo(this.aShopItem.aShopItemIndex, this.aShopItem.aCurrentBuyCount);
        vTextReward.text = aJumpRandomBoxSpecInfo.aRewardGoldString;
    }

    /// <summary>
    /// Toggles visibility only. aShopItem, aJumpRandomBoxSpecInfo and the reward text keep whatever
    /// the ShopItem overload last set.
    /// </summary>
    public void SetStartPackage(bool pEnable)
    {
        vStartPackage.SetActive(pEnable);
    }
}

[Serializable]
public class LobbyManagerContents
{
    /// <summary>
    /// Evaluated again on every read; nothing is cached.
    /// </summary>
    public bool aHasNewMail { get { return GameManager.main.vUserData.CheckIsNewGift(); } }
    public bool aHasRewardChallenge
    {
        get
        {
            // Only the current daily quest is considered; with none, there is no badge.
            GameUserData.GameUserQuest userQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
            if (userQuest == null)
            {
                return false;
            }
            else
            {
                JumpQuestSpec questSpec = CSVTableSingleton<JumpQuestSpecTable>.get.GetSpec(userQuest.aId);
                // The user's quest entry is looked up again through the spec's id, and true needs
                // that entry to exist and be claimable.
                GameUserData.GameUserQuest achievement = GameManager.main.vUserData.GetQuest(questSpec.aId);
                if(achievement != null && achievement.aCanReceiveReward)
                {
                    return true;
                }
            }
            return false;
        }
    }
    public bool aHasRewardAchievement
    {
        get
        {
            // True as soon as any achievement-category quest can be claimed.
            List<GameUserData.GameUserQuest> species = GameManager.main.vUserData.GetQuests(global::JumpQuestSpec.QuestCategory.Achievement);
            for (int j = 0; j < species.Count; j++)
            {
                if (species[j].aCanReceiveReward == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
    public bool aHasRewardAttendance
    {
        get
        {
            GameUserData.GameUserDailyReward reward = GameManager.main.vUserData.GetRecentDailyRewardData();
            if (reward != null) 
            {
                // The record for the day before the most recent one decides whether a time check
                // applies.
                GameUserData.GameUserDailyReward previousRewardData = GameManager.main.vUserData.GetDailyRewardData(reward.vDayCount - 1);
                if(previousRewardData == null)
                {
                    // With no previous day, the reward is claimable exactly when it has not been
                    // received yet.
                    if (reward.IsRewardRecv())
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    DateTime time = GameManager.main.vUserData.aServerZoneTime;
                    // Otherwise it must also be past the previous day's next check time in server
                    // zone time. For example, if day 3 is unreceived and day 2 allows the next
                    // check at 09:00, the result at 08:00 server time is false.
                    if (!reward.IsRewardRecv() && previousRewardData.GetNextCheckTime() <= time)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// A missing free-reward record counts as available. The box badge is on if either the normal
    /// or the ad-video reward is available.
    /// </summary>
    public bool aHasRewardFreeBox
    {
        get
        {
            bool lHasNormalBoxAbleReceive = false;
            bool lHasAdVideoAbleReceive = false;
            GameUserData.GameFreeRewardData lNormalRewardData = GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.FREE);
            GameUserData.GameFreeRewardData lAdVideoRewardData = GameManager.main.vUserData.GetFreeRewardData(GameUserData.GameFreeRewardData.FREE_REWARD_TYPE.AD_MOVIE);

            // 일반 조건 검사.
            if (lNormalRewardData != null)
            {
                // The comparison is strict, so at exactly nextRewardTime the reward is still
                // treated as unavailable.
                if (lNormalRewardData.nextRewardTime < GameManager.main.vUserData.aServerUTCTime)
                {
                    lHasNormalBoxAbleReceive = true;
                }
                else

                {
                    lHasNormalBoxAbleReceive = false;
                }
            }
            else
            {
                lHasNormalBoxAbleReceive = true;
            }
            // 광고 보상 조건 검사
            if (lAdVideoRewardData != null)
            {
                if (lAdVideoRewardData.nextRewardTime < GameManager.main.vUserData.aServerUTCTime)
                {
                    lHasAdVideoAbleReceive = true;
                }
                else

                {
                    lHasAdVideoAbleReceive = false;
                }
            }
            else
            {
                lHasAdVideoAbleReceive = true;
            }

            if (lHasNormalBoxAbleReceive || lHasAdVideoAbleReceive)
            {
                return true;
            }
            return false;
        }
    }
    public bool aHasRewardTrerasureBox
    { 
        get 
        {
            // Box ids are read as 0 through GetBoxDictCount()-1. Missing entries are skipped, and
            // the first claimable box returns true.
            for (byte i = 0; i < GameManager.main.vUserData.GetBoxDictCount(); i++)
            {
                GameUserData.GameBoxRewardData data = GameManager.main.vUserData.GetBoxRewardById(i);
                if (data == null)
                {
                    continue;
                }
                if (data.aCanReceiveReward == true)
                {
                    return true;
                }
            }
            return false;
        } 
    }
    /// <summary>
    /// PlayerPrefs key. A stored value of 0, which is also the default, keeps the friend message
    /// visible in SetActiveLobbyButton.
    /// </summary>
    public readonly string cFriendButtonFirstClick = "FRIEND_BUTTON_FIRST_CLICK";
    public GameObject vFreeChargeNewIcon;
    public GameObject vFreeChargeFlag;
    public GameObject vFreeChargeEffect;
    public GameObject vMailNewIcon;
    public GameObject vChallengeNewIcon;
    public GameObject vAchievementNewIcon;
    public GameObject vAttendanceNewIcon;
    public GameObject vTreasureBoxNewIcon;
    public GameObject vTreasureBoxGiftIcon;
    public GameObject vTreasureBoxCoolTime;
    public Animator vTreasureBoxAnim;
    public Text vCurrentBoxCooltime;

    public GameObject vButtonFreeCharge;
    public GameObject vButtonQuest;
    public GameObject vButtonAchievement;
    public GameObject vButtonAttendance;
    public GameObject vButtonMailBox;
    public GameObject vButtonTreasureBox;
    public StartPackage vStartPackage;
    public TutorialTrainingProgress vTutorialProgress;
    public GameObject vFriendMsgObj;

    public List<GameObject> vUnderButtonPos;
    public List<PvpButtonUnder> vUnderButtons;

    public List<GameObject> vMenuPanel;

    public GameObject vBottomCharacterNewIcon;
    public GameObject vBottomAccessaryNewIcon;
    public GameObject vBottomShopNewIcon;

    public void CheckNewMail()
    {
        vMailNewIcon.SetActive(aHasNewMail);
    }
    public void CheckNewChallenge()
    {
        vChallengeNewIcon.SetActive(aHasRewardChallenge);
    }
    public void CheckNewAchievement()
    {
        vAchievementNewIcon.SetActive(aHasRewardAchievement);
    }
    public void CheckNewAttendance()
    {
        vAttendanceNewIcon.SetActive(aHasRewardAttendance);
    }
    /// <summary>
    /// The icon and effect follow the check directly, while the flag also requires the tutorial to
    /// be cleared.
    /// </summary>
    public void CheckNewFreeCharge()
    {
        bool lCheck = aHasRewardFreeBox;
        vFreeChargeNewIcon.SetActive(lCheck);
        vFreeChargeEffect.SetActive(lCheck);

        if(GameManager.main.vUserData.IsClearTutorial())
        {
            vFreeChargeFlag.SetActive(lCheck);
        }
        else
        {
            vFreeChargeFlag.SetActive(false);
        }
    }
    public void CheckNewRewardTreasureBox()
    {
        vTreasureBoxGiftIcon.SetActive(aHasRewardTrerasureBox);
    }

    public void SetActiveGift(bool pActive)
    {
        // With no gifts, the mailbox stays hidden even when pActive is true.
        if(GameManager.main.vUserData.GetDictGiftCount() == 0)
        {
            vButtonMailBox.SetActive(false);
            return;
        }

        vButtonMailBox.SetActive(pActive);

    }
    public void SetActiveAttendance(bool pActive)
    {
        // When GetRecentDailyRewardDay returns int.MaxValue, the attendance button stays hidden
        // whatever pActive is.
        if(GameManager.main.vUserData.GetRecentDailyRewardDay() == int.MaxValue)
        {
            vButtonAttendance.SetActive(false);
            return;
        }

        vButtonAttendance.SetActive(pActive);
    }

    public void SetActiveLobbyButton(bool pActive)
    {
        vButtonQuest.SetActive(pActive);
        // Attendance and mailbox go through their own setters so that their extra hide conditions
        // still apply.
        SetActiveAttendance(pActive);
        SetActiveGift(pActive);
        vButtonAchievement.SetActive(pActive);
        vButtonTreasureBox.SetActive(pActive);
        vButtonFreeCharge.SetActive(pActive);

        int lClick = PlayerPrefs.GetInt(cFriendButtonFirstClick, 0);
        if(lClick == 0)
        {
            vFriendMsgObj.SetActive(pActive);
        }
        else
        {
            vFriendMsgObj.SetActive(false);
        }

        //다음 비주얼을 위해서 시작 패키지 조건 추가
        if (GameManager.main.vTutorialMgr.aIsExcuteTutorial || GameManager.main.aIsReviewServer)
        {
            // The null literal selects the ShopItem overload, which clears aShopItem and hides the
            // package.
            vStartPackage.SetStartPackage(null);
        }
        else
        {
            // The bool overload only shows or hides the package; it does not refresh the shop item
            // or the reward text.
            vStartPackage.SetStartPackage(pActive && CheckStartPackage());
        }

        vTutorialProgress.CheckSetActive(pActive);
    }

    /// <summary>
    /// Counts packages that still have purchases left: special offer 40000 plus each map spec's
    /// start package. It returns true if at least one is found.
    /// </summary>
    public bool CheckStartPackage()
    {
        
        int lCount = 0;
        GameShopData.ShopItem lShopItem = GameManager.main.vGameShopData.GetSpecialOfferItem(40000);
        if (lShopItem != null)
        {
            if (lShopItem.aCurrentBuyCount < lShopItem.aMaxBuyCount)
            {
                lCount++;
            }
        }

        // Map index of the user's last open channel, which limits the packages checked in the
        // loop.
        int maxChannel = GameManager.main.vUserData.GetLastOpenChannel().vJumpMapSpec.aIdx;
        JumpMapSpec[] lSpecs = JumpMapSpecTable.get.aSpecs;
        for (int i = 0; i < lSpecs.Length; i++)
        {
            
            // Packages numbered above 40003 are skipped on maps past that index. For example, with
            // maxChannel 3, a map of index 5 with package 40005 is skipped, while one with 40002
            // is still checked.
            if(lSpecs[i].aStartPackage > 40003 && maxChannel < lSpecs[i].aIdx)
            {
                continue;
            }

            lShopItem = GameManager.main.vGameShopData.GetSpecialOfferItem(lSpecs[i].aStartPackage);
            if (lShopItem == null)
            {
                continue;
            }
            if (lShopItem.aCurrentBuyCount >= lShopItem.aMaxBuyCount)
            {
                continue;
            }

            lCount++;
        }
        return lCount != 0;
    }
    public void CheckBottomNewIcon()
    {
        vBottomCharacterNewIcon.SetActive(_CheckBottomCharacter());
        // The accessory icon is always switched off here.
        vBottomAccessaryNewIcon.SetActive(false);
        vBottomShopNewIcon.SetActive(_CheckBottomShop());
    }

    private bool _CheckBottomCharacter()
    {
       // True when either LobbyMenuCharacter check passes.
       if(LobbyMenuCharacter.CheckMyCharacterNonEquip())
        {
            return true;
        }
        if(LobbyMenuCharacter.CheckMyCharacterUpgrade())
        {
            return true;
        }
        return false;
    }
    private bool _CheckBottomAccessary()
    {
        //장착 가능한 악세사리가 있다면 
        if (LobbyMenuCharacter.CheckMyCharacterNonEquip())
        {
            return true;
        }
        if (LobbyMenuAccGachaCraft.CheckAccessaryGacha())
        {
            return true;
        }
        return false;
    }

    private bool _CheckBottomShop()
    {
        // Compares the device's UtcNow with the reset time, not aServerUTCTime as the free-box
        // check does.
        if(System.DateTime.UtcNow >= GameManager.main.vGameShopData.aFreeGoldResetTime)
        {
            return true;
        }
        return false;
    }
}
