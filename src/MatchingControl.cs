/*
 * Runs the client side of a PvP match, with handlers called from the matching state scripts
 * (enter, find, exit, stage enter, result). It sends socket requests and reads opponent and result
 * JSON. It then updates gold, heights, quests, channel stats, win/lose counters and analytics.
 * `mOtherInfo` holds the opponent JSON and is set in Awake, by the match-info delegate, or by
 * tutorial bot creation; the getters fall back to fixed values while it is null. When `vIsTest` is
 * set, most handlers return early, and Awake sets fixed gold values instead.
 */
using UnityEngine;
using System.Collections;
using static GameUserData;
using CombatJson;

public class MatchingControl : MonoBehaviour
{
    public MatchingMgr vMatchingMgr;

    public bool vIsTest;
    public GameObject vDevButton;

    /// <summary>
    /// Opponent JSON: an id field at the top level plus a "userInfo" object. It stays null until
    /// match info arrives, except in the paths that set it in Awake.
    /// </summary>
    JSONObject mOtherInfo;
    JSONObject mResultInfo;
    /// <summary>
    /// Own gold shown on the result screen; it is re-read from user data after a result is applied.
    /// </summary>
    int mGold;

    int mOtherGold;
    int mMyHeight;
    int mOtherHeight;

    /// <summary>
    /// With no opponent info, the id looked up is the empty string.
    /// </summary>
    public bool IsFriend
    {
        get
        {
            string lOtherBribevelID = GetOtherBribevelId();
            GameUserFriend lFriend = GameManager.main.vUserData.GetFriendInfo(lOtherBribevelID);

            return lFriend != null;
        }
    }

    /// <summary>
    /// Counts the opponent as a bot when userInfo carries "jump_record", as the tutorial dummy
    /// does. This is a separate test from `IsOtherPlayerBot`, which checks the platform.
    /// </summary>
    public bool IsBot
    {
        get
        {
            if (mOtherInfo == null)
            {
                return false;
            }

            if (!mOtherInfo.HasField("userInfo"))
            {
                return false;
            }

            if (mOtherInfo.GetField("userInfo").HasField("jump_record"))
            {
                return true;
            }

            return false;
        }
    }

    public MatchingMgr.ResultType aGameResultType { get; private set; }
    /// <summary>
    /// Reset to false on entering matching and set to true once a result is applied.
    /// `OnMatchingExit` passes it to QuitToLobby.
    /// </summary>
    public bool aIsCompletedStage { get; private set; }

    void Awake()
    {
        if (vMatchingMgr == null)
        {
            // Falls back to a scene search when the field is not assigned in the inspector.
            vMatchingMgr = FindObjectOfType<MatchingMgr>();
        }
        if (vIsTest == false)
        {
            vDevButton.SetActive(false);
            mGold = GameManager.main.vUserData.aGold;

            // A new game or retry enters matching; a friend match already has its opponent info
            // here. The tutorial and the remaining case (coming back from a played stage) jump to
            // the result event and switch the phase to RetryGame, so the next Awake takes the
            // first branch.
            if (GameManager.main.aGamePhase == GamePhase.NewGame || GameManager.main.aGamePhase == GamePhase.RetryGame)
            {
                if (GameManager.main.aFriendMatch)
                {
                    mOtherInfo = new JSONObject(GameSocketNetwork.main.vOtherInfo);
                }
                vMatchingMgr.SetState(MatchingMgr.MatchingState.Enter);
            }
            else if (GameManager.main.aGameMode == GameMode.Tutorial)
            {
                vMatchingMgr.SetState(MatchingMgr.MatchingState.GameEndEvent);
                GameManager.main.SetGamePhase(GamePhase.RetryGame);
            }

            else
            {
                mOtherInfo = new JSONObject(GameSocketNetwork.main.vOtherInfo);

                // The numeric gold value is a float in JSON, and the cast truncates it.
                mOtherGold = (int)mOtherInfo.GetField("userInfo").GetField("gold").n;

                vMatchingMgr.SetState(MatchingMgr.MatchingState.GameEndEvent);
                GameManager.main.SetGamePhase(GamePhase.RetryGame);
            }
        }
        else
        {
            vDevButton.SetActive(true);

            // Fixed values so the result UI can be shown in test mode without a server.
            mGold = 200;
            mOtherGold = 300;
        }

        // 매칭정보를 받았을때 불리는 함수 셋팅
        GameSocketNetwork.main.aOnMatchInfoDelegate = delegate ()
        {
            mOtherInfo = new JSONObject(GameSocketNetwork.main.vOtherInfo);

            mOtherGold = (int)mOtherInfo.GetField("userInfo").GetField("gold").n;
            vMatchingMgr.SetState(MatchingMgr.MatchingState.Matched);
        };
    }
    
    // MatchingEnter.cs 에서 실행
    public void OnMatchingEnter()
    {
        if (vIsTest)
        {
            return;
        }

        // Resetting here means an exit before any result reports the stage as not completed.
        aIsCompletedStage = false;
        GameSocketNetwork.main.aOnNetworkErrorDelegate = null;

        vMatchingMgr.SetState(MatchingMgr.MatchingState.Find);
    }

    // MatchingInit.cs 에서 실행
    public void OnRequestMatching()
    {
        if (vIsTest)
        {
            return;
        }

        GameSocketNetwork.main.Request_Match(GameManager.main.vUserData.aPlayerCharacter, GameManager.main.vUserData.aPVPChannel);
    }

    public void OnRequestMatchingTarget(MatchingUserInfo.ReMatchingState pState)
    {
        if (vIsTest)
        {
            return;
        }

        // No target request is sent against a bot opponent.
        if (IsBot)
        {
            return;
        }

        if (GameManager.main.aFriendMatch)
        {
            Logger.LogWarning("Friend!!!!!!");
            GameManager.main.vAnalytics.LogFriendMatch();
        }

        // The rematch state is sent as its int value; the opponent id is empty when no opponent
        // info exists.
        GameSocketNetwork.main.Request_MatchTarget(GameManager.main.vUserData.aPlayerCharacter, GameManager.main.vUserData.aPVPChannel, GameManager.main.aFriendMatch, GetOtherBribevelId(), (int)pState);
    }

    public void OnRequestRequstFriend()
    {
       
    }

    // MatchingExit.cs 에서 실행
    public IEnumerator OnMatchingExit()
    {
        if (vIsTest)
        {
            yield return null;
            yield break;
        }

        // Detaches callbacks so later match-info or friend messages no longer reach this object.
        GameSocketNetwork.main.aOnMatchInfoDelegate = null;
        GameSocketNetwork.main.aOnRecvAddFriendDelegate = null;

        // Without a connection, no cancel is sent and the method goes straight to the lobby.
        if (GameSocketNetwork.main.aIsSocketConnected == false)
        {
            GameManager.main.QuitToLobby(aIsCompletedStage);
            yield break;
        }

        bool lOnClose = false;
        GameSocketNetwork.main.aOnCancelMatchDelegate = delegate ()
        {
            lOnClose = true;
        };

        GameSocketNetwork.main.Request_Cancel_Match();

        // Waits for the cancel acknowledgement or about one second of unscaled time, whichever
        // comes first. Unscaled time keeps the timeout running even when timeScale is 0. If no
        // acknowledgement arrives, the lobby is loaded roughly one second later.
        float lElapsedTime = 0;

        while (true)
        {
            yield return null;

            if (lOnClose)
            {
                break;
            }

            lElapsedTime += Time.unscaledDeltaTime;

            if (lElapsedTime > 1.0f)
            {
                break;
            }
        }

        GameManager.main.QuitToLobby(aIsCompletedStage);
    }

    // JumpLoadScene.cs 에서 실행
    public void OnStageEnter()
    {
        if (vIsTest)
        {
            return;
        }

        GameManager.main.LoadStage();
    }

    /// <summary>
    /// Parsed from the result's "endtype". Draw turns the outcome into Draw on both the winning and
    /// losing side.
    /// </summary>
    public enum GameEndType
    {
        Normal = 0,
        Draw = 1,
        Etc = 2,
    }
    // MatchingResult.cs 에서 실행
    public void OnResultEvent()
    {
        if (vIsTest)
        {
            return;
        }

        if (GameManager.main.aGameMode == GameMode.Tutorial)
        {
            // The tutorial has no server result. Its outcome comes from PlayerPrefs, and only the
            // exact string "Win" counts as a win.
            CreateTutorialBotInfo();

            int lBetGold = GetBetGold();
            int lBetGoldResult = GetBetGoldResult();

            string lGameResult = PlayerPrefs.GetString("Tutorial_MatchResult");
            aGameResultType = lGameResult == "Win" ? MatchingMgr.ResultType.Win : MatchingMgr.ResultType.Lose;

            if (aGameResultType == MatchingMgr.ResultType.Win)
            {
                SetTutorialBotCharResultInfo(true);
                // Gains the pot minus own stake. With a betting price of 100 the pot is 200, so
                // gold changes by +100.
                GameManager.main.vUserData.ChangeGold(GameNetworkProtocol.GoldChangeType.PVPReward, lBetGoldResult - lBetGold);
                mOtherGold = 0;
            }
            else
            {
                SetTutorialBotCharResultInfo(false);
                mGold = 0;
                // On a loss the bot is shown gaining the same amount, e.g. 100 for a price of 100.
                mOtherGold = lBetGoldResult - lBetGold;
            }

            // PlayerPrefs.GetInt returns 0 when the key is missing.
            int lMyHeight = PlayerPrefs.GetInt("Tutorial_MyInfo_Height");
            int lOtherHeight = PlayerPrefs.GetInt("Tutorial_BotInfo_Height");

            mMyHeight = lMyHeight;
            mOtherHeight = lOtherHeight;

          // Re-read after ChangeGold, so the shown gold comes from user data in both branches.
          mGold       = GameManager.main.vUserData.aGold;
        }
        else
        {
            mResultInfo = new JSONObject(GameSocketNetwork.main.vResultInfo);

            // The end type arrives as a string; int.Parse throws if it is not numeric.
            GameEndType lEndType = (GameEndType)int.Parse(mResultInfo.GetField("endtype").s);

            JSONObject lWinUser = new JSONObject(mResultInfo.GetField("win").ToString());
            JSONObject lLoseUser = new JSONObject(mResultInfo.GetField("lose").ToString());

            JSONObject lQuests = new JSONObject(mResultInfo.GetField("quests").ToString());

            System.Collections.Generic.List<JSONObject> lWinQuestList = lQuests.GetField("win").GetField("quests").list;
            System.Collections.Generic.List<JSONObject> lLoseQuestList = lQuests.GetField("lose").GetField("quests").list;

            JSONObject lStatus = new JSONObject(mResultInfo.GetField("stats").ToString());
            System.Collections.Generic.List <JSONObject> lWinStatusList = lStatus.GetField("win").GetField("channel").list;
            System.Collections.Generic.List <JSONObject> lLoseStatusList = lStatus.GetField("lose").GetField("channel").list;

            int BettingGold = (int)mResultInfo.GetField("betgold").n;
            int RewardGold = (int)mResultInfo.GetField("rewardgold").n;
            bool isWin = false;
            // The local player is on the win side when its id matches the account guid. In a draw
            // the server still fills both a win and a lose entry.
            if (string.Compare(lWinUser.GetField("pmangid").s, GameManager.main.aAccountGuid) == 0)
            {
                isWin = true;
                aGameResultType = lEndType == GameEndType.Draw ? MatchingMgr.ResultType.Draw : MatchingMgr.ResultType.Win;
                // The opponent is shown losing the stake, clamped at 0. For example, 300 gold with
                // a bet of 100 gives 200, and 50 gold gives 0.
                mOtherGold -= BettingGold;
                if (mOtherGold <= 0)
                {
                    mOtherGold = 0;
                }

                mMyHeight = (int)lWinUser.GetField("height").n;
                mOtherHeight = (int)lLoseUser.GetField("height").n;

                if (GameManager.main.aFriendMatch == false)
                {
                    // Friend matches never change gold. The winner gets the reward minus the
                    // stake, so a reward of 180 with a bet of 100 gives +80.
                    GameManager.main.vUserData.ChangeGold(GameNetworkProtocol.GoldChangeType.PVPReward, RewardGold - BettingGold);
                }
            }
            else
            {
                aGameResultType = lEndType == GameEndType.Draw ? MatchingMgr.ResultType.Draw : MatchingMgr.ResultType.Lose;
                // Mirror of the winner's case: the opponent is shown gaining the reward minus the
                // stake.
                mOtherGold += RewardGold - BettingGold;

                mMyHeight = (int)lLoseUser.GetField("height").n;
                mOtherHeight = (int)lWinUser.GetField("height").n;

                if (GameManager.main.aFriendMatch == false)
                {
                    GameManager.main.vUserData.ChangeGold(GameNetworkProtocol.GoldChangeType.PVPReward, -BettingGold);
                }
            }

            // LogAnalytics
            if (!GameManager.main.aFriendMatch)
            {
                string lJumpCharName = GameManager.main.vUserData.aPlayerCharacter.aJumpCharacterSpec.aSpecName;
                if (IsOtherPlayerBot())
                {
                    GameManager.main.vAnalytics.LogResultBotWinLose(lJumpCharName, aGameResultType);
                }
                else
                {
                    GameManager.main.vAnalytics.LogResultUserWinLose(lJumpCharName, aGameResultType);
                }
                GameManager.main.vAnalytics.LogCharacterHeight(lJumpCharName, mMyHeight);
                GameManager.main.vAnalytics.LogCharacterStrengthHeight(lJumpCharName, GameManager.main.vUserData.aPlayerCharacter.aAllFactor, mMyHeight);

                // Equipment-based height logs only run when aAllFactor is at least 10.
                if (GameManager.main.vUserData.aPlayerCharacter.aAllFactor >= 10)
                {
                    GameManager.main.vAnalytics.LogCharacterAccEquipGradeHeight(lJumpCharName, GameManager.main.vUserData.aPlayerCharacter, mMyHeight);
                    GameManager.main.vAnalytics.LogCharacterAccEquipIDHeight(lJumpCharName, GameManager.main.vUserData.aPlayerCharacter, mMyHeight);
                }
                GameManager.main.vAnalytics.LogHeightByPlayCount(mMyHeight);
            }
            // Takes the local player's side of the quest list and copies each entry into a
            // dictionary of ints, the shape `UpdateQuest` receives.
            var lQuestMe = !isWin ? lLoseQuestList : lWinQuestList;

            System.Collections.Generic.List<object> questList = new System.Collections.Generic.List<object>();

            for (int i = 0; i < lQuestMe.Count; i++)
            {
                var lQuestData = lQuestMe[i];

                System.Collections.Generic.Dictionary<string, object> dic = new System.Collections.Generic.Dictionary<string, object>();
                dic.Add("quest_id", (int)lQuestData.GetField("quest_id").n);
                dic.Add("current_count", (int)lQuestData.GetField("current_count").n);
                dic.Add("complete", (int)lQuestData.GetField("complete").n);
                dic.Add("complete_count", (int)lQuestData.GetField("complete_count").n);
                dic.Add("complete_goal", (int)lQuestData.GetField("complete_goal").n);
                dic.Add("optional_data", (int)lQuestData.GetField("optional_data").n);
                dic.Add("quest_category", (int)lQuestData.GetField("quest_category").n);
                dic.Add("quest_type", (int)lQuestData.GetField("quest_type").n);
                dic.Add("quest_group", (int)lQuestData.GetField("quest_group").n);
                dic.Add("reward", (int)lQuestData.GetField("reward").n);
                questList.Add(dic);
            }

            GameManager.main.vUserData.UpdateQuest(questList);

            // Same side selection for channel stats; the list is wrapped under "list" before being
            // handed to `OnRecvChannelData`.
            var lStatusMe = !isWin ? lLoseStatusList : lWinStatusList;
            System.Collections.Generic.List<object> statusList = new System.Collections.Generic.List<object>();

            for (int i = 0; i < lStatusMe.Count; i++)
            {
                var lStatusData = lStatusMe[i];

                System.Collections.Generic.Dictionary<string, object> dic = new System.Collections.Generic.Dictionary<string, object>();
                dic.Add("channel", (int)lStatusData.GetField("channel").n);
                dic.Add("open", (int)lStatusData.GetField("open").n);
                dic.Add("win", (int)lStatusData.GetField("win").n);
                dic.Add("recv_reward", (int)lStatusData.GetField("recv_reward").n);
                statusList.Add(dic);
            }

            System.Collections.Generic.Dictionary<string, object> statusDic = new System.Collections.Generic.Dictionary<string, object>();
            statusDic.Add("list", statusList);

            GameManager.main.vUserData.OnRecvChannelData(statusDic);

            // Read after ChangeGold so the result screen shows the updated balance.
            mGold = GameManager.main.vUserData.aGold;

            // A losing side with "lose_state" equal to 5 gets a popup with the INVALID_PLAY_RESULT
            // key. The popup is re-parented under the friend popup's parent so it shows in the
            // matching UI.
            if (isWin == false && lLoseUser.HasField("lose_state") && int.Parse(lLoseUser.GetField("lose_state").s) == 5)
            {
                CommonPopup lPopup = CommonPopup.MessageBox(string.Empty,
                                                            "INVALID_PLAY_RESULT",
                                                            UIPopupState.OK,
                                                            UIPopupImageList.NONE);
                lPopup.transform.SetParent(vMatchingMgr.vChooseFriendPopup.transform.parent);
            }
        }

        aIsCompletedStage = true;

        // Friend matches stop here: no win, lose or draw counters and no achievements.
        if (GameManager.main.aFriendMatch)
        {
            return;
        }

        System.Action lAction = null;

        // A win is counted only after the tutorial is cleared. A loss is always counted, and any
        // other result (Draw) adds a draw.
        if (aGameResultType == MatchingMgr.ResultType.Win)
        {
            if (GameManager.main.vUserData.IsClearTutorial())
            {
                lAction = GameManager.main.vUserData.AddWinCount;
            }
        }
        else if (aGameResultType == MatchingMgr.ResultType.Lose)
        {
            lAction = GameManager.main.vUserData.AddLoseCount;
        }
        else
        {
            lAction = GameManager.main.vUserData.AddDrawCount;
        }

        if (lAction != null)
        {
            lAction();
        }

        // 업적 : 승리 갯수
        // 일관성 - 전체 승수목표
        if (aGameResultType == MatchingMgr.ResultType.Win)
        {
            // Uses the win count after the increment above.
            GameManager.main.vGameCenter.UpdateAchievementWinCount(GameManager.main.vUserData.aWinCount);
        }
    }

    /// <summary>
    /// In test mode this returns the player's own character. Otherwise it builds one from the
    /// "char_selection" spec id and binds the eight factor and accessory ints in that order.
    /// </summary>
    public JumpCharacter GetOtherCharacter()
    {
        if (vIsTest)
        {
            return GameManager.main.vUserData.aPlayerCharacter;
        }

        if (mOtherInfo == null)
        {
            return null;
        }

        JumpCharacterSpec lJumpCharacterSpec = JumpCharacterSpecTable.get.FindSpec((int)mOtherInfo.GetField("userInfo").GetField("char_selection").n);

        JumpCharacter lJumpCharacter = JumpCharacter.NewIntance(lJumpCharacterSpec);

        lJumpCharacter.Bind((int)mOtherInfo.GetField("userInfo").GetField("jump_factor").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("spring_factor").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("skillA_factor").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("skillB_factor").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("delay_factor").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("acc_necklace").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("acc_left_ring").n,
                                 (int)mOtherInfo.GetField("userInfo").GetField("acc_right_ring").n);

        return lJumpCharacter;
    }

    /// <summary>
    /// While there is no opponent info, this getter and the ones below return fixed fallbacks.
    /// </summary>
    public string GetOtherPlatform()
    {
        if (mOtherInfo == null)
        {
            return "guest";
        }

        return mOtherInfo.GetField("userInfo").GetField("platform").s;
    }

    /// <summary>
    /// Only the exact platform string "BOT" counts.
    /// </summary>
    public bool IsOtherPlayerBot()
    {
        if (mOtherInfo == null)
        {
            return false;
        }

        if (mOtherInfo.GetField("userInfo").GetField("platform").s == "BOT")
        {
            return true;
        }

        return false;
    }

    public string GetOtherPlatformID()
    {
        if (mOtherInfo == null)
        {
            return string.Empty;
        }

        return mOtherInfo.GetField("userInfo").GetField("platform_id").s;
    }

    public string GetOtherNickname()
    {
        if (mOtherInfo == null)
        {
            return "Prave";
        }

        return mOtherInfo.GetField("userInfo").GetField("nickname").s;
    }

    public string GetOtherCountry()
    {
        if (mOtherInfo == null)
        {
            return "AX";
        }

        return mOtherInfo.GetField("userInfo").GetField("country").s;
    }

    public string GetOtherProfileUrl()
    {
        if (mOtherInfo == null)
        {
            return string.Empty;
        }

        return mOtherInfo.GetField("userInfo").GetField("profile_image_url").s;
    }

    public string GetOtherBribevelId()
    {
        return mOtherInfo != null ? mOtherInfo.GetField("pmangid").s : string.Empty;
    }

    public int GetOtherGold()
    {
        return mOtherGold;
    }

    public int GetMyGold()
    {
        return mGold;
    }

    public int GetMyHeight()
    {
        return mMyHeight;
    }

    public int GetOtherHeight()
    {
        return mOtherHeight;
    }

    public string GetBetGoldStr()
    {
        // Pattern "0,0" groups thousands and shows at least two digits, so 5 gives "05" and 1500
        // gives "1,500" (the separator depends on the culture).
        return string.Format("{0:0,0}", GetBetGoldResult());
    }

    public int GetBetGold()
    {
        return GameManager.main.vUserData.aPlayerJumpMapSpec.aBettingPrice;
    }

    public int GetBetGoldResult()
    {
        // The pot holds both players' stakes, twice the betting price.
        return GameManager.main.vUserData.aPlayerJumpMapSpec.aBettingPrice * 2;
    }

    public int GetRewardGold()
    {
        // Subtracts a percentage fee and truncates it. A prize of 1000 with a fee of 5 gives a fee
        // of 50 and a result of 950; a prize of 999 gives 49.95, truncated to 49, and again 950.
        int lTex = (int)(GameManager.main.vUserData.aPlayerJumpMapSpec.aMatchPrize * (GameManager.main.vUserData.aPlayerJumpMapSpec.aMatchTex / 100f));
        return GameManager.main.vUserData.aPlayerJumpMapSpec.aMatchPrize - lTex;
    }

    #region Tutorial용
    public void CreateTutorialBotInfo()
    {
        // Fixed bot record. It has "jump_record", so IsBot is true, and platform "BOT", so
        // IsOtherPlayerBot is true. It is stored on the network object and re-parsed so both hold
        // the same data.
        string lDevDummy = "{\"pmangid\":\"bot_032\",\"userInfo\":{\"nickname\":\"Tutor Lancelot \",\"char_selection\":1001,\"jump_factor\":0,\"spring_factor\":0,\"skillA_factor\":0,\"skillB_factor\":0,\"delay_factor\":0,\"acc_necklace\":0,\"acc_left_ring\":0,\"acc_right_ring\":0,\"gold\":0,\"play_count\":0,\"country\":\"ph\",\"platform\":\"BOT\",\"platform_id\":\"\",\"profile_image_url\":\"PT_0164\",\"jump_record\":\"352,2384,4144,5728,7136,8576,9840,11264,12384,13504,16208,18576,19824,20800,22560,24560,31280,32256,33296,34480,35392,35888,36992,38432,39632,40752,41968,43568,\"}}";
        GameSocketNetwork.main.SetTutorial_OtherInfo(lDevDummy);
        mOtherInfo = new JSONObject(GameSocketNetwork.main.vOtherInfo);


        // Replaces the dummy's name, image, country and character with the tutorial manager's
        // entry 0.
        SetTutorialUserInfo(mOtherInfo.GetField("userInfo"));
    }

    public void SetTutorialBotCharResultInfo(bool isWin)
    {
        JSONObject lOtherUserInfo = mOtherInfo.GetField("userInfo");

        // Passes 0 to the tutorial manager after a loss and -1 after a win, to pick the bot's
        // character and name.
        int lWinResult = !isWin ? 0 : -1;
        lOtherUserInfo.SetField("char_selection", GameManager.main.vTutorialMgr.GetTutorialBotInfo_CharacterID(lWinResult));
        lOtherUserInfo.SetField("nickname", JSONObject.CreateStringObject(GameManager.main.vTutorialMgr.GetTutorialBotInfo_Name(lWinResult)));
    }

    private void SetTutorialUserInfo(JSONObject pUserInfo)
    {
        pUserInfo.SetField("nickname", JSONObject.CreateStringObject(GameManager.main.vTutorialMgr.GetTutorialBotInfo_Name(0)));
        pUserInfo.SetField("profile_image_url", JSONObject.CreateStringObject(string.Empty));
        pUserInfo.SetField("country", JSONObject.CreateStringObject(string.Empty));
        pUserInfo.SetField("char_selection", GameManager.main.vTutorialMgr.GetTutorialBotInfo_CharacterID(0));
    }
    #endregion
}
