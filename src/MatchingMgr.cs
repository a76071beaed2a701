/*
 * Runs the matching screen as a coroutine state machine and then shows the end-of-game and result
 * screens. FSMMain starts the coroutine whose name equals the current matchingState, so each state
 * method runs until SetState raises isNewState or the method returns. Buttons, MatchingControl
 * callbacks and popups drive the transitions through SetState, FindPlayer, ExitMatching, Remaching
 * and RematchingResponse. In the shown code Matched moves to BettingEvent and then StartEvent, and
 * GameEndEvent moves to ResultEvent and then Rematch. The two MatchingUserInfo slots, indexed by
 * InfoTarget, hold each side's rematch and add-friend states. CheckUserState and CheckAgreeRematch
 * compare those states. After a result, a chain of offer, quest, stage-open and evaluation popups
 * runs.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MatchingMgr : MonoBehaviour
{
    /// <summary>
    /// Each value except None is also the name of a coroutine method. FSMMain starts them by
    /// string, so renaming a value or its method without the other breaks the state machine.
    /// </summary>
    public enum MatchingState
    {
        None,
        Enter,
        Find,
        Matched,

        BettingEvent,
        StartEvent,
        GameEndEvent,
        ResultEvent,

        Exit,
        Rematch,
    }

    public enum ResultType
    {
        Clear,
        Win,
        Lose,
        Draw,
    }

    /// <summary>
    /// Used as an index into vUserInfo, so the inspector array must hold the local player at 0 and
    /// the opponent at 1.
    /// </summary>
    public enum InfoTarget
    {
        MyInfo,
        OppInfo
    }

    /// <summary>
    /// Index into vArrPlayerInfo; GameEndInitialize decides which player takes the FIRST slot from
    /// the game result.
    /// </summary>
    public enum GAME_END_PLAYER_INFO
    {
        FIRST,
        SECOND
    }

    public GameObject vMatching;
    public GameObject vGameEnd;
    public GameObject vGameEndContent;

    public MatchingState matchingState;

    public Image vMatchBG;
    public GameObject findIcon;
    public GameObject findPortrait;
    public GameObject vFindTime;

    public MatchingUserInfo[] vUserInfo;

    public GameObject sentRequestFriend;
    public GameObject myChallenge;
    public GameObject questNotice;

    public GameObject rewardCountRoot;
    public Text rewardCount;
    public Text rewardCountEffect;
    public Text stageName;

    [Header("#####  Buttons")]
    public GameObject buttonRematch;
    public GameObject buttonFind;
    public GameObject buttonCancle;
    public GameObject buttonAddFriend;

    public float winOffset;
    public float loseOffset;

    public GameObject fadeScreen;
    public Animator fadeScreenAnim;
    public Animator boxAnim;
    public GameObject buttonshade;

    public GameObject vfxBox;
    public GameObject vfxCoinA;

    /// <summary>
    /// Set by SetState only when the state really changes, and cleared by FSMMain just before it
    /// starts the next state coroutine. The waiting loops inside states poll it to know when to
    /// return.
    /// </summary>
    bool isNewState = false;

    public MatchingControl vMatchingControl;

    [Header("#####  Sound Info")]
    public SoundRelayInspector vSoundBGMRelay;
    public AssetInfo vAssetInfoMatchFindFx;
    public AssetInfo vAssetInfoMatchingEnter;
    public AssetInfo vAssetInfoMatchingGoldEnter;
    public AssetInfo vAssetInfoMatchingGoldEffect;
    public AssetInfo vAssetInfoGameEndWin;
    public AssetInfo vAssetInfoGameEndLose;
    public AssetInfo vAssetInfoMatchResult;

    [Header("#####  Popups")]
    public ChooseFriendPopup vChooseFriendPopup;
    public EvalPopup vEvalPopup;

    // GameEnd
    [Header("#####  GameEnd")]
    public Image vBGInner;
    public Image vGold;
    public Text vGoldValue;

    public Sprite vGoldWin;
    public Sprite vGoldLose;

    public Font vFontWin;
    public Font vFontLose;

    /// <summary>
    /// End-screen player panels, read through GAME_END_PLAYER_INFO indices, so the array needs at
    /// least two entries.
    /// </summary>
    public GameEndPlayerInfo[] vArrPlayerInfo;

    public GameObject vModelRoot;
    /// <summary>
    /// End-screen copy of the local character model, separate from the models in vUserInfo. Its
    /// GameObject name doubles as a cache key against the character spec name.
    /// </summary>
    GameObject aMyMesh = null;
    public FJ3DUI_MatchBoxControl vMatchBoxControl;
    public Animator vAnimUI;
    public Animator vAnimResult;
    public GameObject vParticleBG;

    /// <summary>
    /// Inner background tints for the end screen, chosen in GameEndInitialize by Win, Draw or Lose.
    /// </summary>
    Color32 aColorWinInnerBG = new Color32(40, 81, 134, 255);
    Color32 aColorDrawInnerBG = new Color32(63, 80, 109, 255);
    Color32 aColorLoseInnerBG = new Color32(55, 64, 76, 255);

    /// <summary>
    /// Shared buffer for GetHeightString and GetGoldValue; each call clears it before use and
    /// returns a new string, so results do not alias each other.
    /// </summary>
    StringBuilder mStringBuilder = null;

    /// <summary>
    /// Once true, ExitMatching skips its guard against leaving mid-game. Only ForceExitMatching
    /// sets it, and nothing in this class clears it afterwards.
    /// </summary>
    bool mForceExit = false;

    [Header("#####  Matching Anim Delay")]
    public float boxOpenDelay = 0.433f;
    public float boxCloseDelay = 0.5f;
    public float bettingDelay = 2.0f;
    /// <summary>
    /// ResultEvent waits half of this before starting the result animations and the full value
    /// after, so the default adds about 0.98 s plus 1.967 s.
    /// </summary>
    public float resultDelay = 1.967f;
    public float vfxCoinDelay = 0.6f;

    /// <summary>
    /// Shorthands for the two slots; they index vUserInfo on every access instead of caching the
    /// element.
    /// </summary>
    MatchingUserInfo aMyInfo => vUserInfo[(int)InfoTarget.MyInfo];
    MatchingUserInfo aOppInfo => vUserInfo[(int)InfoTarget.OppInfo];


    private void Start()
    {
        // Clears any special-offer map left from an earlier session; ResultEvent sets it again
        // when the player cannot afford the next bet.
        GameManager.main.vUserData.SetSpecialOfferMapSpec(null);

        for (int i = 0; i < vUserInfo.Length; i++)
        {
            vUserInfo[i].ClearUserInfo();
        }

        buttonRematch.SetActive(false);
        buttonFind.SetActive(false);
        buttonCancle.SetActive(false);
        findIcon.SetActive(false);
        findPortrait.SetActive(false);
        fadeScreen.SetActive(false);

        rewardCount.text = "0";

        // Looked up at runtime, overriding any inspector value; every state and handler below
        // calls into this control, so the scene must contain one.
        vMatchingControl = FindObjectOfType<MatchingControl>();

        // 매칭 시 배경 스프라이트 출력
        AssetKey vMatchBGkey = GameManager.main.vUserData.aPlayerJumpMapSpec.aMatchBGKey;
        vMatchBG.sprite = AssetManager.get.Load<Sprite>(vMatchBGkey);

        // Started by name; FSMMain then runs for the whole life of this component and starts the
        // None state first, since matchingState defaults to None.
        StartCoroutine("FSMMain");
        buttonshade.SetActive(false);

        // 종료시 호출
        PopUpManager.main.aOnQuitDelegate += ExitMatching;
    }

    private void OnDestroy()
    {
        // The manager is checked before unsubscribing because teardown order between objects is
        // not fixed.
        if (PopUpManager.main != null)
        {
            // 종료시 호출
            PopUpManager.main.aOnQuitDelegate -= ExitMatching;
        }

        // Pairs with the banner requested in GameEndEvent and hidden in ResultEvent.
        GameManager.main.vFyber.DestroyBanner();
    }

    private void OnApplicationPause(bool pause)
    {
        // pause is false when the app resumes; resuming while still searching abandons the search
        // instead of continuing it.
        if (!pause && matchingState == MatchingState.Find)
        {
            ForceExitMatching();
        }
    }

    // 상태 변경 체크
    public void SetState(MatchingState newState)
    {
        // Setting the same state again does not restart its coroutine; only the buttons are
        // refreshed. CheckAgreeRematch relies on this when it asks for Find while already in Find.
        if (matchingState != newState)
        {
            isNewState = true;
            matchingState = newState;
        }

        ButtonSwitch();
    }

    #region State
    /// <summary>
    /// If a state coroutine returns while matchingState is unchanged (StartEvent, Exit, or the tail
    /// of Find), the loop starts the same coroutine again. For example, Exit clears the result and
    /// then waits one second on each pass.
    /// </summary>
    IEnumerator FSMMain()
    {
        while (Application.isPlaying)
        {
            isNewState = false;
            yield return StartCoroutine(matchingState.ToString());
        }
    }

    IEnumerator None()
    {
        // Resets both slots and the result marks before waiting; nothing in this state advances on
        // its own.
        ShowGameResult(ResultType.Clear);

        for (int i = 0; i < vUserInfo.Length; i++)
        {
            vUserInfo[i].ClearUserInfo();
        }

        while (true)
        {
            yield return null;
            if (isNewState) break;
        }
    }

    IEnumerator Enter()
    {
        SetActiveGameEnd(false);
        // Sets the localizing key on the stage label from the current map, the same step
        // ResultEvent repeats after the end screen.
        stageName.gameObject.GetComponent<LocalizingText>().vLocalizingKey = GameManager.main.vUserData.aPlayerJumpMapSpec.aLabelKey;
        stageName.gameObject.SetActive(true);
        SetUserInfo(InfoTarget.MyInfo);
        ShowGameResult(ResultType.Clear);

        // MatchingControl is told to begin; the state only changes when some caller invokes
        // SetState later.
        vMatchingControl.OnMatchingEnter();

        while (true)
        {
            yield return null;
            if (isNewState) break;
        }
    }

    IEnumerator Matched()
    {
        // Stops the search BGM and the looping find effect started in Find before playing the
        // match-found sounds.
        SoundManager.main.StopBgm();
        SoundManager.main.StopExclusiveFx();

        SoundManager.main.PlayFx(vAssetInfoMatchingEnter);
        SoundManager.main.PlayFx(vAssetInfoMatchingGoldEffect);

        ShowGameResult(ResultType.Clear);
        // The opponent's data is read from MatchingControl here, so it must already hold the
        // matched player.
        SetUserInfo(InfoTarget.OppInfo);

        yield return new WaitForSeconds(1.0f);
        // The last statement of the coroutine, so FSMMain moves straight on to BettingEvent.
        SetState(MatchingState.BettingEvent);
    }

    IEnumerator BettingEvent()
    {
        fadeScreen.SetActive(true);
        for (int i = 0; i < vUserInfo.Length; i++)
        {
            vUserInfo[i].StartResultAnim(ResultType.Clear);
            // Each slot gets the bet amount and 0; ResultEvent later passes 0 and the destination
            // gold, the reverse pair.
            vUserInfo[i].SetEffectCash(vMatchingControl.GetBetGold(), 0);
            vUserInfo[i].StartEffectCash();
            vUserInfo[i].StartGoldFlicker();
            vUserInfo[i].RefreshUserAccessory();
        }

        boxAnim.SetTrigger("MatchingStart");

        yield return new WaitForSeconds(bettingDelay);

        // The pot text is set only after bettingDelay so it lines up with the box animation
        // started above.
        rewardCount.text = vMatchingControl.GetBetGoldStr();
        rewardCountEffect.text = vMatchingControl.GetBetGoldStr();
        rewardCountRoot.SetActive(true);
        SoundManager.main.PlayFx(vAssetInfoMatchingGoldEnter);

        // BettingEvent is not listed in ButtonSwitch, so buttons keep whatever state they had when
        // this state began.
        SetState(MatchingState.StartEvent);
    }

    IEnumerator Find()
    {
        // ButtonSwitch hides the cancel button on entering Find; it reappears after two seconds
        // only if the search is still running.
        Invoke("ShowCancelButton", 2.0f);

        SoundManager.main.PlayBgm(vSoundBGMRelay.vAssetInfo, true);
        ShowGameResult(ResultType.Clear);
        SetUserInfo(InfoTarget.MyInfo);

        aOppInfo.ClearUserInfo();

        findIcon.SetActive(true);
        // The portrait and looping search sound appear only once the tutorial is cleared; the
        // tutorial bot path below runs without them.
        if(GameManager.main.vUserData.IsClearTutorial())
        {
            findPortrait.SetActive(true);
            SoundManager.main.PlayExclusiveFx(vAssetInfoMatchFindFx, true);
        }
        yield return new WaitForSeconds(1.0f);

        // 친구 대전
        if (GameManager.main.aFriendMatch)
        {
            // A friend match skips the server search. The local side is marked Request, and the
            // opponent takes the state stored on GameManager. CheckAgreeRematch then clears the
            // result marks when both are Request.
            aMyInfo.aRematchingState = MatchingUserInfo.ReMatchingState.Request;
            
            aOppInfo.aRematchingState = GameManager.main.aFriendMatchMatchingState;
            CheckAgreeRematch();

            vMatchingControl.OnRequestMatchingTarget(MatchingUserInfo.ReMatchingState.Request);
        }
        else
        {
            // 튜토리얼 봇
            if (!GameManager.main.vUserData.IsClearTutorial())
            {
                yield return new WaitForSeconds(1.5f);
                // The tutorial always plays on the map at index 0 against a generated bot, and
                // moves to Matched without any server call.
                GameManager.main.vUserData.SetPlayerJumpMap(JumpMapSpecTable.get.GetSpecByIdx(0));
                vMatchingControl.CreateTutorialBotInfo();
                SetState(MatchingState.Matched);
            }
            else
            {
                // Waits until the socket exists, is connected and is logged in, and sends one
                // matching request. If the state changes first, no request is sent.
                while (!isNewState)
                {
                    if (GameSocketNetwork.main == null || !GameSocketNetwork.main.aIsSocketConnected || !GameSocketNetwork.main.aIsLogined)
                    {
                        yield return null;
                    }
                    else
                    {
                        vMatchingControl.OnRequestMatching();
                        break;
                    }
                }
            }
        }
        // 매칭 종료시 체크
        while (true)
        {
            // A missing socket manager does not end the search; only an existing one that reports
            // disconnected forces an exit.
            if(GameSocketNetwork.main != null && !GameSocketNetwork.main.aIsSocketConnected)
            {
                ForceExitMatching();
                break;
            }
            yield return null;
            if (isNewState) break;
        }
    }

    void ShowCancelButton()
    {
        // Guards the delayed Invoke from Find so the button is not shown after the search has
        // ended.
        if (matchingState == MatchingState.Find)
        {
            buttonCancle.SetActive(true);
        }
    }

    IEnumerator StartEvent()
    {
        yield return new WaitForSeconds(1.0f);
        // Called after one second; if the state has not changed when this returns, FSMMain starts
        // StartEvent and calls OnStageEnter again.
        vMatchingControl.OnStageEnter();
    }

    IEnumerator GameEndEvent()
    {
        // Starts a banner for the end screen; ResultEvent hides it and OnDestroy destroys it.
        GameManager.main.vFyber.RequestBanner();

        vMatchingControl.OnResultEvent();
        // SetActiveGameEnd must run before GameEndInitialize so the end-screen model exists and
        // its panel is visible while the triggers are set.
        SetActiveGameEnd(true);
        GameEndInitialize();
        yield return new WaitForSeconds(3.0f);

        SetState(MatchingState.ResultEvent);
    }

    IEnumerator ResultEvent()
    {
        SoundManager.main.PlayFx(vAssetInfoMatchResult);

        SetActiveGameEnd(false);
        // Back on the matching panel, the stage label and both character slots are rebuilt because
        // the end screen hid the matching models.
        stageName.gameObject.GetComponent<LocalizingText>().vLocalizingKey = GameManager.main.vUserData.aPlayerJumpMapSpec.aLabelKey;
        stageName.gameObject.SetActive(true);

        // 캐릭터 정보 갱신
        SetUserInfo(InfoTarget.MyInfo);
        SetUserInfo(InfoTarget.OppInfo);

        for (int i = 0; i < vUserInfo.Length; i++)
        {
            // SetUserInfo just wrote the bet into each cash text; it is zeroed so the count-up
            // below starts from 0.
            vUserInfo[i].cashCount.text = "0";
        }

        int lDestMyGold = 0;
        int lDestOtherGold = 0;

        // Destination gold per result: a win gives the local side the reward and the opponent 0; a
        // loss is the mirror. A draw returns the bet to both, so with a bet of 100 each side
        // counts up to 100.
        if (vMatchingControl.aGameResultType == ResultType.Win)
        {
            ShowGameResult(ResultType.Win);
            // 승리 결과
            lDestMyGold = vMatchingControl.GetRewardGold();
            lDestOtherGold = 0;
        }
        else if (vMatchingControl.aGameResultType == ResultType.Draw)
        {
            ShowGameResult(ResultType.Draw);
            lDestMyGold = vMatchingControl.GetBetGold();
            lDestOtherGold = vMatchingControl.GetBetGold();
        }
        else
        {
            ShowGameResult(ResultType.Lose);
            lDestMyGold = 0;
            lDestOtherGold = vMatchingControl.GetRewardGold();
        }

        yield return new WaitForSeconds(1.0f);

        fadeScreen.SetActive(true);

        if (vMatchingControl.aGameResultType == ResultType.Win)
        {
            boxAnim.SetTrigger("Win");
        }
        else if (vMatchingControl.aGameResultType == ResultType.Draw)
        {
            boxAnim.SetTrigger("Win"); // 비기더라도 승리자측 상자는 오픈
        }
        else
        {
            boxAnim.SetTrigger("Lose");
        }

        // Only loads the start and end values; the count runs when StartEffectCash,
        // StartResultAnim or NumberAction.Init is called after the half-delay below.
        aMyInfo.SetEffectCash(0, lDestMyGold);
        aOppInfo.SetEffectCash(0, lDestOtherGold);

        yield return new WaitForSeconds((resultDelay / 2.0f));

        if (vMatchingControl.aGameResultType == ResultType.Win)
        {
            aMyInfo.StartResultAnim(ResultType.Win);
        }
        else if (vMatchingControl.aGameResultType == ResultType.Draw)
        {
            aMyInfo.StartEffectCash();
            aOppInfo.StartEffectCash();
        }
        else
        {
            aMyInfo.StartResultAnim(ResultType.Lose);
            // On a loss the opponent's counter is driven directly through its NumberAction from 0
            // to the reward.
            aOppInfo.cashCount.GetComponent<NumberAction>().Init(0, lDestOtherGold); ;
        }

        yield return new WaitForSeconds(resultDelay);

        // Clears the box effects and the draw mark, and resets the local result animation, before
        // the rematch screen appears.
        vfxBox.SetActive(false);
        vfxCoinA.SetActive(false);
        aMyInfo.StartResultAnim(ResultType.Clear);
        aMyInfo.resultDraw.SetActive(false);
        aMyInfo.RefreshUserAccessory();
        aOppInfo.RefreshUserAccessory();

        yield return new WaitForSeconds(0.02f);

        GameManager.main.vFyber.HideBanner();
        
        // 튜토리얼 첫 승리 후 미션 미완료 시 강제 종료
        if(GameManager.main.vUserData.aTutorialWinCount == 1 && !GameManager.main.vUserData.GetTutorialClearInfo(50))
        {
            ForceExitMatching();
            yield break;
        }
        if(GameManager.main.vUserData.IsClearTutorial() && !GameManager.main.vUserData.GetTutorialClearInfo(90))
        {
            ForceExitMatching();
            yield break;
        }

        // Friend matches go to Rematch before the gold check and the popups, so they never get the
        // special offer or the quest chain.
        if (GameManager.main.aFriendMatch)
        {
            SetState(MatchingState.Rematch);

            yield break;
        }

        // 코인이 부족한 경우
        if (vMatchingControl.GetBetGold() > vMatchingControl.GetMyGold())
        {
            GameManager.main.vUserData.SetSpecialOfferMapSpec(GameManager.main.vUserData.aPlayerJumpMapSpec);
            ForceExitMatching();
            yield break;
        }

        // 튜토리얼 클리어 후 오퍼 및 퀘스트 팝업 체크
        if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(90))
        {
            // After a loss CheckOffer may show an offer first; its cancel callback opens the quest
            // popup itself, so OpenQuestPopup runs here only when no offer was shown.
            if(vMatchingControl.aGameResultType == ResultType.Lose)
            {
                if (!CheckOffer())
                {
                   OpenQuestPopup();
                }
            }
            else
            {
                OpenQuestPopup();
            }
        }
        // Reached even while those popups are open; the rematch buttons are enabled underneath
        // them.
        SetState(MatchingState.Rematch);

        if (GameManager.main.aGameMode == GameMode.Tutorial)
        {
            if (vMatchingControl.aGameResultType == ResultType.Lose)
            {
                GameManager.main.vTutorialMgr.CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_1", true);
            }
        }
    }

    IEnumerator Rematch()
    {
        // The fade screen object is deactivated 0.2 s after the fade trigger, which leaves the
        // fade-in that long to play.
        fadeScreenAnim.SetTrigger("FadeIn");
        yield return new WaitForSeconds(0.2f);
        fadeScreen.SetActive(false);

        // 친구가 아니라면 친구 추가 버튼을 제거한다.
        if (!vMatchingControl.IsFriend)
        {
            buttonAddFriend.SetActive(false);
            aMyInfo.aAddFriendState = MatchingUserInfo.AddFriendState.Idle;
        }

        // 가짜 리매칭 처리
        if (vMatchingControl.IsBot)
        {
            // A bot never sends a real rematch answer, so BotExit fakes an opponent leaving after
            // a random delay.
            StartCoroutine(BotExit());
        }

        while (true)
        {
            yield return null;
            // 리매칭 요청에 대한 답
            if (isNewState) break;
        }
    }

    IEnumerator BotExit()
    {
        yield return new WaitForSeconds(Random.Range(2.0f, 5.0f));
        
        // Only acts if the player is still on the rematch screen and the bot's state is still
        // Idle. pFromServer is false so RematchingResponse stores the Exit even though the
        // opponent is a bot.
        if(matchingState == MatchingState.Rematch && aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Idle)
        {
            RematchingResponse(MatchingUserInfo.ReMatchingState.Exit, false);
        }
    }

    IEnumerator Exit()
    {
        // Clears the result marks; MatchingControl.OnMatchingExit, started by ExitMatching, runs
        // alongside this state.
        ShowGameResult(ResultType.Clear);
        yield return new WaitForSeconds(1.0f);
    }
    #endregion

    /// <summary>
    /// The bool passed to SetWinLose is true for the local slot and false for the opponent slot in
    /// every case. Win and Lose mirror each other across the two slots. Clear also hides the search
    /// icon, portrait and timer.
    /// </summary>
    public void ShowGameResult(ResultType result)
    {
        switch (result)
        {
            case ResultType.Clear:
                aMyInfo.SetWinLose(ResultType.Clear, true);
                aOppInfo.SetWinLose(ResultType.Clear, false);
                findIcon.SetActive(false);
                findPortrait.SetActive(false);
                vFindTime.SetActive(false);
                break;
            case ResultType.Win:
                aMyInfo.SetWinLose(ResultType.Win, true);
                aOppInfo.SetWinLose(ResultType.Lose, false);
                break;
            case ResultType.Lose:
                aMyInfo.SetWinLose(ResultType.Lose, true);
                aOppInfo.SetWinLose(ResultType.Win, false);
                break;
            case ResultType.Draw:
                aMyInfo.SetWinLose(ResultType.Draw, true);
                aOppInfo.SetWinLose(ResultType.Draw, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Enter, Find and the group below all hide the same six objects; only Rematch shows rematch,
    /// find, cancel and the shade. States not listed, such as BettingEvent, leave the buttons
    /// untouched.
    /// </summary>
    public void ButtonSwitch()
    {
        switch (matchingState)
        {
            case MatchingState.Enter:
                buttonRematch.SetActive(false);
                buttonFind.SetActive(false);
                buttonCancle.SetActive(false);
                buttonshade.SetActive(false);
                buttonAddFriend.SetActive(false);
                sentRequestFriend.SetActive(false);
                break;
            case MatchingState.Find:
                buttonRematch.SetActive(false);
                buttonFind.SetActive(false);
                buttonCancle.SetActive(false);
                buttonshade.SetActive(false);
                buttonAddFriend.SetActive(false);
                sentRequestFriend.SetActive(false);
                break;
            case MatchingState.None:
            case MatchingState.Matched:
            case MatchingState.StartEvent:
            case MatchingState.GameEndEvent:
            case MatchingState.ResultEvent:
            case MatchingState.Exit:
                buttonRematch.SetActive(false);
                buttonFind.SetActive(false);
                buttonCancle.SetActive(false);
                buttonshade.SetActive(false);
                buttonAddFriend.SetActive(false);
                sentRequestFriend.SetActive(false);
                break;
            case MatchingState.Rematch:
                buttonRematch.SetActive(true);
                buttonFind.SetActive(true);
                buttonCancle.SetActive(true);
                buttonshade.SetActive(true);
                buttonAddFriend.SetActive(false);
                sentRequestFriend.SetActive(false);
                break;
            default:
                break;
        }

        // In friend matches the find button stays visible in Rematch but its Button component is
        // disabled, so it cannot start a random search.
        buttonFind.GetComponent<Button>().enabled = !GameManager.main.aFriendMatch;
    }

    /// <summary>
    /// Collects name, flag, login id, platform and profile URL for the chosen side, then fills that
    /// slot's widgets and model. The local side reads user data and the login info; the opponent
    /// side reads MatchingControl.
    /// </summary>
    public void SetUserInfo(InfoTarget pTarget)
    {
        int lIndex = (int)pTarget;
        vUserInfo[lIndex].infoRoot.SetActive(true);
        vUserInfo[lIndex].modelRoot.SetActive(true);

        JumpCharacter lJumpChar = null;
        JumpCharacterSpec lJumpCharacter = null;
        string lName = string.Empty;
        Sprite lFlagIcon = null;
        string lBribevelId = string.Empty;
        GamePlatformProtocol.PLATFORM_TYPE lProfileUrlPlatform = GamePlatformProtocol.PLATFORM_TYPE.GUEST;
        string lProfileUrl = string.Empty;

        if (pTarget == InfoTarget.MyInfo)
        {
            lJumpChar = GameManager.main.vUserData.aPlayerCharacter;
            lJumpCharacter = lJumpChar.aJumpCharacterSpec;
            lName = GameManager.main.vUserData.aDisplayName;
            lFlagIcon = Spawner.sGetCountryIcon(GameManager.main.aAccountCountry);
            lBribevelId = GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aLoginId;
            lProfileUrlPlatform = GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType;

            // Once the tutorial and clear info 90 are done, the challenge line shows the current
            // daily quest, or the map's main quest when there is no daily quest.
            if (GameManager.main.vUserData.IsClearTutorial() 
                && GameManager.main.vUserData.GetTutorialClearInfo(90)) // 튜토리얼 완료 후
            {
                GameUserData.GameUserQuest lQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
                if (lQuest != null)
                {
                    myChallenge.SetActive(true);
                    Text lQuestInfoText = myChallenge.GetComponentInChildren<Text>();
                    lQuestInfoText.text = string.Format("{0} {1}", GameUserData.GameUserQuest.GetDescText(lQuest), GameUserData.GameUserQuest.GetProgressText(lQuest));
                }
                else
                {
                    _ShowStageQuestInfo();
                }
            }
            else
            {
                myChallenge.SetActive(false);
            }
        }
        else if (pTarget == InfoTarget.OppInfo)
        {
            lJumpChar = vMatchingControl.GetOtherCharacter();
            lJumpCharacter = lJumpChar.aJumpCharacterSpec;
            lName = vMatchingControl.GetOtherNickname();
            lFlagIcon = Spawner.sGetCountryIcon(vMatchingControl.GetOtherCountry());
            lBribevelId = vMatchingControl.GetOtherPlatformID();
            lProfileUrlPlatform = GamePlatform.ConvertPlatformType(vMatchingControl.GetOtherPlatform());

            // Before the tutorial is cleared the opponent (the tutorial bot) gets an empty profile
            // URL.
            lProfileUrl = GameManager.main.vUserData.IsClearTutorial() ? vMatchingControl.GetOtherProfileUrl() : string.Empty;
        }

        // 캐릭터 모델 셋팅
        if (lJumpCharacter != null)
        {
            // 첫 로딩시
            if (vUserInfo[lIndex].aMesh == null)
            {
                vUserInfo[lIndex].aMesh = SetRenderMesh(lJumpChar.aMatchingPrefabAssetKey, vUserInfo[lIndex].modelRoot.transform);
                vUserInfo[lIndex].aMesh.gameObject.name = lJumpCharacter.aSpecName;
            }

            else if (string.Compare(vUserInfo[lIndex].aMesh.gameObject.name, lJumpCharacter.aSpecName) != 0)
            {
                Destroy(vUserInfo[lIndex].aMesh);
                vUserInfo[lIndex].aMesh = SetRenderMesh(lJumpChar.aMatchingPrefabAssetKey, vUserInfo[lIndex].modelRoot.transform);
                vUserInfo[lIndex].aMesh.gameObject.name = lJumpCharacter.aSpecName;
            }

            // The Animator is looked up again on each call, including when the model was reused.
            vUserInfo[lIndex].vCharacterAnim = vUserInfo[lIndex].aMesh.GetComponentInChildren<Animator>();
        }

        vUserInfo[lIndex].vName.text = lName;
        vUserInfo[lIndex].cashCount.text = StringBuilderUtil.get.GetNumberComma(vMatchingControl.GetBetGold());

        // A null icon hides the flag; the non-null branch only assigns the sprite and does not
        // change the flag's active state.
        if (lFlagIcon == null)
        {
            vUserInfo[lIndex].flag.gameObject.SetActive(false);
        }
        else
        {
            vUserInfo[lIndex].flag.sprite = lFlagIcon;
        }

        DownloadProfileImage lDownload = vUserInfo[lIndex].portrait.gameObject.GetComponent<DownloadProfileImage>();
        // The profile image is fetched from the login id, platform and URL; for the local side the
        // URL stays empty.
        lDownload.SetProfileData(lBribevelId, lProfileUrlPlatform, lProfileUrl);

        vUserInfo[lIndex].aJumpCharacter = lJumpChar;

        vUserInfo[lIndex].RefreshUserAccessory();
    }

    /// <summary>
    /// Instantiates the asset under target and resets its local position, rotation and scale, so
    /// the model sits exactly on the root's origin at unit scale.
    /// </summary>
    GameObject SetRenderMesh(AssetKey assetKey, Transform target)
    {
        GameObject obj;
        obj = AssetManager.get.InstantiateObject<GameObject>(assetKey);
        obj.transform.SetParent(target);

        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);

        return obj;
    }

    /// <summary>
    /// Called when the quest popup closes. It refreshes the challenge line the same way SetUserInfo
    /// does and continues the popup chain to the stage-open check. When the tutorial conditions
    /// fail, the chain stops here.
    /// </summary>
    public void CloseQuestPopup()
    {
        if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(90))
        {
            GameUserData.GameUserQuest lQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
            if (lQuest != null)
            {
                myChallenge.SetActive(true);
                Text lQuestInfoText = myChallenge.GetComponentInChildren<Text>();
                lQuestInfoText.text = string.Format("{0} {1}", GameUserData.GameUserQuest.GetDescText(lQuest), GameUserData.GameUserQuest.GetProgressText(lQuest));
            }
            else
            {
                _ShowStageQuestInfo();
            }
            OpenStageOpenPopup();
        }
        else
        {
            myChallenge.SetActive(false);
        }
    }

    public void CloseStageOpenPopup()
    {
        // Resumes the alarm system paused when the quest or stage-open popup opened, and registers
        // the quest notice alarm.
        GameManager.main.vGameAlarm.ExecutePause(false);
        IGameAlarmExecutor needEval = questNotice.GetComponent<IGameAlarmExecutor>();
        needEval.RegistAlarm();

        if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(90))
        {
            GameUserData.GameUserQuest lQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
            if (lQuest != null)
            {
                // The evaluation popup needs CheckNeedEvaluate in both branches; with a daily
                // quest it also needs quest type 10.
                if (lQuest.aType == 10 && GameManager.main.vUserData.CheckNeedEvaluate())
                {
                    vEvalPopup.gameObject.SetActive(true);
                }
            }
            else
            {
                if (GameManager.main.vUserData.CheckNeedEvaluate())
                {
                    vEvalPopup.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Jumps straight to StartEvent, the same transition BettingEvent makes by itself.
    /// </summary>
    public void GameStart()
    {
        SetState(MatchingState.StartEvent);
        Logger.Log("Start 코루틴 실행");
    }

    public void ForceExitMatching()
    {
        // Sets the flag first so ExitMatching does not return early while a match is in progress.
        mForceExit = true;
        ExitMatching();
    }

    // 상태값 변경 
    public void ExitMatching()
    {
        // During Matched through ResultEvent an ordinary exit, such as the popup manager's quit
        // delegate, is ignored; only ForceExitMatching gets through.
        if ((matchingState == MatchingState.Matched) ||
            (matchingState == MatchingState.BettingEvent) ||
            (matchingState == MatchingState.StartEvent) ||
            (matchingState == MatchingState.GameEndEvent) ||
            (matchingState == MatchingState.ResultEvent))
        {
            if (!mForceExit)
            {
                return;
            }
        }

        SoundManager.main.StopExclusiveFx();

        // 매칭중에 나간 것으로 간주
        vMatchingControl.OnRequestMatchingTarget(MatchingUserInfo.ReMatchingState.Exit);
        SetState(MatchingState.Exit);

        Logger.Log("Exit 코루틴 실행");
        // The control's exit coroutine runs on this component, so it stops if this object is
        // destroyed.
        StartCoroutine(vMatchingControl.OnMatchingExit());
    }

    // 상태값 변경 
    public void FindPlayer()
    {
        // Leaving the current opponent: the add-friend state goes to None and an Exit is sent
        // before the search restarts.
        ShowGameResult(ResultType.Clear);
        Logger.Log("Find 코루틴 실행");

        // 리매칭 초기화
        aMyInfo.aAddFriendState = MatchingUserInfo.AddFriendState.None;

        vMatchingControl.OnRequestMatchingTarget(MatchingUserInfo.ReMatchingState.Exit);
        SetState(MatchingState.Find);
    }

    /// <summary>
    /// A second press while already Request does nothing, so the server gets one request per
    /// rematch screen.
    /// </summary>
    public void Remaching()
    {
        if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request)
        {
            return;
        }

        aMyInfo.aRematchingState = MatchingUserInfo.ReMatchingState.Request;
        // Evaluates the pair of rematch states at once, so if the opponent already asked, this
        // press completes the agreement.
        CheckUserState();
        vMatchingControl.OnRequestMatchingTarget(MatchingUserInfo.ReMatchingState.Request);
        Logger.Log("Matched 코루틴 실행");
    }

    public void RematchingResponse(MatchingUserInfo.ReMatchingState pState, bool pFromServer)
    {
        // Outside friend matches, responses are ignored unless the rematch screen is showing;
        // friend matches also accept them while searching.
        if(!GameManager.main.aFriendMatch && matchingState != MatchingState.Rematch)
        {
            return;
        }

        // 상대가 Bot이고 서버로부터 받은 이벤트라면 상태 갱신 무시
        if (!(vMatchingControl.IsBot && pFromServer))
        {
            // Server events about a bot are dropped, so only BotExit sets a bot opponent's state.
            aOppInfo.aRematchingState = pState;
        }

        if(matchingState == MatchingState.Rematch)
        {
            // On the rematch screen all state pairs go through CheckUserState; elsewhere only
            // mutual agreement is checked.
            CheckUserState();
        }
        else
        {
            CheckAgreeRematch();
        }
    }

    /// <summary>
    /// Shows the progress of the current map's main quest. Nothing changes when there is no map, no
    /// main quest or no matching user quest, so the challenge line keeps its previous state.
    /// </summary>
    private void _ShowStageQuestInfo()
    {
        JumpMapSpec lStageSpec = GameManager.main.vUserData.aPlayerJumpMapSpec;
        if (lStageSpec != null)
        {
            JumpQuestSpec lMapQuestSpec = CSVTableSingleton<JumpQuestSpecTable>.get.GetMainQuestByMap(lStageSpec.aSpecNo);
            if (lMapQuestSpec != null)
            {
                GameUserData.GameUserQuest lDailyChallenge = GameManager.main.vUserData.GetQuest(lMapQuestSpec.aId);
                if (lDailyChallenge != null)
                {
                    myChallenge.SetActive(true);
                    Text lQuestInfoText = myChallenge.GetComponentInChildren<Text>();
                    lQuestInfoText.text = string.Format("{0} {1}", GameUserData.GameUserQuest.GetDescText(lDailyChallenge), GameUserData.GameUserQuest.GetProgressText(lDailyChallenge));
                }
            }
        }
    }

    private void CheckAgreeRematch()
    {
        // Mutual agreement clears the result marks. From any state other than Rematch it asks for
        // Find; while already in Find, SetState only refreshes the buttons.
        if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request &&
            aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request)
        {
            ShowGameResult(ResultType.Clear);

            if (matchingState != MatchingState.Rematch)
            {
                SetState(MatchingState.Find);
            }
        }
    }

    // 리매칭 체크 
    public void CheckUserState()
    {
        // Five state pairs are handled. One side Request against Idle shows a bubble on the
        // requesting side. Request and Exit clears the opponent's result, hides add-friend and,
        // outside friend matches, starts a new search after 1.5 s. Idle and Exit also hides
        // rematch and clears the opponent slot. Other pairs do nothing.
        if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request &&
            aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Idle)
        {
            aMyInfo.ShowBubbleMessage();
        }
        else if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Idle &&
            aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request)
        {
            aOppInfo.ShowBubbleMessage();
        }
        else if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request &&
            aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request)
        {
            CheckAgreeRematch();
        }
        else if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Request &&
           aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Exit)
        {
            aOppInfo.aResultType = ResultType.Clear;
            buttonAddFriend.SetActive(false);
            aOppInfo.ShowBubbleMessage();

            if (!GameManager.main.aFriendMatch)
            {
                StartCoroutine(StartAutoFindPlayer());
            }
        }
        else if (aMyInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Idle &&
            aOppInfo.aRematchingState == MatchingUserInfo.ReMatchingState.Exit)
        {
            aOppInfo.aResultType = ResultType.Clear;
            buttonRematch.SetActive(false);
            buttonAddFriend.SetActive(false);
            aOppInfo.ClearUserInfo();
        }
    }

    public void AddFriend()
    {
        // The Sent state blocks repeat requests until FindPlayer resets it to None.
        if (aMyInfo.aAddFriendState == MatchingUserInfo.AddFriendState.Sent)
        {
            //이미 보냈다면.
            return;
        }

        aMyInfo.aAddFriendState = MatchingUserInfo.AddFriendState.Sent;
        vMatchingControl.OnRequestRequstFriend();
        buttonAddFriend.SetActive(false);

        Logger.Log("AddFriend - " + this);
    }

    // 친구 요청하기 오픈
    public void OnRecvAddFriend()
    {
        Logger.Log("OnRecvAddFriend - " + this);
        // Accepted only in the Idle state, which Rematch sets when the opponent is not a friend;
        // any other state drops the request.
        if (aMyInfo.aAddFriendState != MatchingUserInfo.AddFriendState.Idle)
        {
            return;
        }

        //Popup
        GameUserData.GameUserFriend lFriend = GameManager.main.vUserData.GetFriendInfo(vMatchingControl.GetOtherBribevelId());
        if (lFriend == null)
        {
            //문제있음. 생기면 안됨
            Logger.Log("OnRecvAddFriend GameUserFriend is empty - " + this);
            return;
        }

        sentRequestFriend.SetActive(false);
        vChooseFriendPopup.gameObject.SetActive(true);
        vChooseFriendPopup.Init(this, lFriend);
    }

    /// <summary>
    /// Coroutine that shows the friend-request result line for one second. On success the
    /// opponent's nickname is wrapped in a rich-text colour tag inside the localized message.
    /// </summary>
    public IEnumerator OnSentRequestFriend(bool pIsSent)
    {
        sentRequestFriend.SetActive(true);

        // 결과 text
        string lSentResult;
        if (pIsSent)
        {
            lSentResult = string.Format(
                LocalizingTable.get.GetLocalizingText("Popup_ReuqestFriend_Success"),
                string.Format("<color=#FFC000FF>{0}</color>", vMatchingControl.GetOtherNickname()));
        }
        else
        {
            lSentResult = LocalizingTable.get.GetLocalizingText("Popup_ReuqestFriend_Fail");
        }

        Text lTextResult = sentRequestFriend.GetComponentInChildren<Text>();
        lTextResult.text = lSentResult;
        
        // 팝업 시간 1초
        yield return new WaitForSeconds(1.0f);
        sentRequestFriend.SetActive(false);
    }

    private IEnumerator StartAutoFindPlayer()
    {
        // After 1.5 s it starts a new search unless something else has already moved the screen
        // into Find.
        yield return new WaitForSeconds(1.5f);
        if (matchingState != MatchingState.Find) FindPlayer();
    }

    /// <summary>
    /// Context-menu entries run from the component's inspector menu to jump to the end screen or
    /// re-run the rematch check by hand.
    /// </summary>
    [ContextMenu("OnTestChagneState")]
    public void OnTestChagneState()
    {
        SetState(MatchingState.GameEndEvent);
    }
    [ContextMenu("OnTestExcuteState")]
    public void OnTestExcuteState()
    {
        CheckUserState();
    }


    #region GameEnd
    /// <summary>
    /// Builds the end screen. SetMyGameEndInfo prepares the model first, then the two panels are
    /// assigned and filled. The gold line is tinted and labelled by the result.
    /// </summary>
    public void GameEndInitialize()
    {
        SetMyGameEndInfo();

        GameEndPlayerInfo lMyInfo;
        GameEndPlayerInfo lOtherInfo;

        // The loser's panel slot depends on the result: on a loss the opponent takes FIRST and the
        // local player SECOND. A win or a draw puts the local player in FIRST.
        if (vMatchingControl.aGameResultType == ResultType.Lose)
        {
            lOtherInfo = vArrPlayerInfo[(int)GAME_END_PLAYER_INFO.FIRST];
            lMyInfo = vArrPlayerInfo[(int)GAME_END_PLAYER_INFO.SECOND];
            SoundManager.main.PlayFx(vAssetInfoGameEndLose);

        }
        else
        {
            lMyInfo = vArrPlayerInfo[(int)GAME_END_PLAYER_INFO.FIRST];
            lOtherInfo = vArrPlayerInfo[(int)GAME_END_PLAYER_INFO.SECOND];
            SoundManager.main.PlayFx(vAssetInfoGameEndWin);
        }

        lMyInfo.Init(
            GameManager.main.vUserData.aDisplayName,
            GetHeightString(vMatchingControl.GetMyHeight()),
            true,
            GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aLoginId,
            GameManager.main.vBribevelPlus.aBribevelLoginInfo.aGamePlatformProtocol.aPlatformType,
            Spawner.sGetCountryIcon(GameManager.main.aAccountCountry));

        lOtherInfo.Init(vMatchingControl.GetOtherNickname(),
            GetHeightString(vMatchingControl.GetOtherHeight()),
            false,
            vMatchingControl.GetOtherPlatformID(),
            GamePlatform.ConvertPlatformType(vMatchingControl.GetOtherPlatform()),
            Spawner.sGetCountryIcon(vMatchingControl.GetOtherCountry()),
            vMatchingControl.GetOtherProfileUrl());

        if (vMatchingControl.aGameResultType == ResultType.Win)
        {
            vBGInner.color = aColorWinInnerBG;
            vGold.sprite = vGoldWin;
            // A win shows the signed positive GetBetGoldResult. A draw shows the bet as positive
            // and a loss shows the bet as negative, through the sign flag of GetSignNumberComma.
            vGoldValue.text = StringBuilderUtil.get.GetSignNumberComma(vMatchingControl.GetBetGoldResult(), true);
            vGoldValue.font = vFontWin;

            vAnimUI.SetTrigger("Win");
            vAnimResult.SetTrigger("WinBravo");

        }
        else if (vMatchingControl.aGameResultType == ResultType.Draw)
        {
            vBGInner.color = aColorDrawInnerBG;
            vGold.sprite = vGoldWin;
            vGoldValue.text = StringBuilderUtil.get.GetSignNumberComma(vMatchingControl.GetBetGold(), true);
            vGoldValue.font = vFontWin;

            vAnimUI.SetTrigger("Draw");
            vAnimResult.SetTrigger("WinBravo");
        }
        else
        {
            vBGInner.color = aColorLoseInnerBG;
            vGold.sprite = vGoldLose;
            vGoldValue.text = StringBuilderUtil.get.GetSignNumberComma(vMatchingControl.GetBetGold(), false);
            vGoldValue.font = vFontLose;

            vAnimUI.SetTrigger("Lose");
            vAnimResult.SetTrigger("LoseMotion");
        }
    }

    /// <summary>
    /// Keeps the end-screen model in step with the player's character using the same name-as-key
    /// caching as SetUserInfo. It then hands the model's Animator to the match box control.
    /// </summary>
    public void SetMyGameEndInfo()
    {
        JumpCharacter lJumpChar = GameManager.main.vUserData.aPlayerCharacter;
        JumpCharacterSpec lJumpCharacterSpec = lJumpChar.aJumpCharacterSpec;
        if (lJumpCharacterSpec != null)
        {
            // 첫 로딩시
            if (aMyMesh == null)
            {
                aMyMesh = SetRenderMesh(lJumpChar.aMatchingPrefabAssetKey, vModelRoot.transform);
                aMyMesh.gameObject.name = lJumpCharacterSpec.aSpecName;
            }
            else if (string.Compare(aMyMesh.gameObject.name, lJumpCharacterSpec.aSpecName) != 0)
            {
                Destroy(aMyMesh);
                aMyMesh = SetRenderMesh(lJumpChar.aMatchingPrefabAssetKey, vModelRoot.transform);
                aMyMesh.gameObject.name = lJumpCharacterSpec.aSpecName;
            }
            vMatchBoxControl.SetBravoCharacter(aMyMesh.GetComponentInChildren<Animator>());
        }
    }

    /// <summary>
    /// The end screen and the matching screen are mutually exclusive. The end-screen model follows
    /// pActive, while the matching panel, both matching models and the particle background take the
    /// opposite.
    /// </summary>
    public void SetActiveGameEnd(bool pActive)
    {
        if (aMyMesh != null)
        {
            aMyMesh.gameObject.SetActive(pActive);
        }

        vGameEnd.SetActive(pActive);
        vGameEndContent.SetActive(pActive);
        vMatching.SetActive(!pActive);
     

        aMyInfo.modelRoot.SetActive(!pActive);
        aOppInfo.modelRoot.SetActive(!pActive);
        vParticleBG.SetActive(!pActive);
    }

    /// <summary>
    /// Formats the absolute height with digit grouping and a metre suffix. For example, -1234
    /// becomes "1,234m" under a culture that groups with commas, since "#,##0" uses the current
    /// culture's separator.
    /// </summary>
    private string GetHeightString(int pHeight)
    {
        if (mStringBuilder == null)
        {
            mStringBuilder = new StringBuilder();
        }

        mStringBuilder.Length = 0;
        mStringBuilder.Append(Mathf.Abs(pHeight).ToString("#,##0"));
        mStringBuilder.Append("m");
        return mStringBuilder.ToString();
    }

    /// <summary>
    /// Prefixes the already formatted gold text with a sign, so (true, "1,000") gives "+1,000" and
    /// (false, "1,000") gives "-1,000".
    /// </summary>
    public string GetGoldValue(bool pIsWin, string pGoldStr)
    {
        if (mStringBuilder == null)
        {
            mStringBuilder = new StringBuilder();
        }

        mStringBuilder.Length = 0;

        if (pIsWin)
        {
            mStringBuilder.Append("+");
        }
        else
        {
            mStringBuilder.Append("-");
        }

        mStringBuilder.Append(pGoldStr);
        return mStringBuilder.ToString();
    }
    #endregion

    /// <summary>
    /// Picks one loss offer from the character's aAllFactor. At 10 or more it checks the accessory
    /// offer, and below 10 the character upgrade offer. For example, 12 leads to the accessory
    /// check and 9 to the upgrade check. It returns whether a popup was shown.
    /// </summary>
    public bool CheckOffer()
    {
        bool lNeedOffer = false;

        string lCheckText = string.Empty;
        string lOkButtonText = string.Empty;
        string lCancelButtonText = string.Empty;

        PvpButton.PvpButtonType lPvpButtonType = PvpButton.PvpButtonType.Matching;

        if (aMyInfo.aJumpCharacter.aAllFactor >= 10)
        {
            if (GameManager.main.vUserData.CheckNeedAccOffer())
            {
                lNeedOffer = true;
                lCheckText = "Offer_Acc_Upgrade_Contents";
                lOkButtonText = "Offer_Acc_Upgrade_Button_OK";
                lCancelButtonText = "Offer_Acc_Upgrade_Button_Cancel";
                lPvpButtonType = PvpButton.PvpButtonType.Accessory;
            }
        }
        else
        {
            if (GameManager.main.vUserData.CheckNeedCharUpgradeOffer())
            {
                lNeedOffer = true;
                lCheckText = "Offer_Character_Upgrade_Contents";
                lOkButtonText = "Offer_Character_Upgrade_Button_OK";
                lCancelButtonText = "Offer_Character_Upgrade_Button_Cancel";
                lPvpButtonType = PvpButton.PvpButtonType.CharacterInfo;
            }
        }

        if (lNeedOffer)
        {
            // The popup is parented under the canvas named MainCanvas_Depth0, which must exist in
            // the scene.
            Transform parent = GameObject.Find("MainCanvas_Depth0").transform;
            CommonPopup lackGold = CommonPopup.MessageBox("패배 오퍼", lCheckText,
                UIPopupState.CANCEL, UIPopupImageList.NONE, parent,
                new onClickCallback((UIPopupState okstate) =>
                {
                    GameManager.main.SetLoseOffer(lPvpButtonType);
                    GameManager.main.SetStartMenu(lPvpButtonType);

                    ForceExitMatching();

                    return;
                }),
                new onClickCallback((UIPopupState cancelstate) =>
                {
                    OpenQuestPopup();
                    return;
                }));

            // The OK and cancel buttons are relabelled with the offer's localizing keys after
            // creation.
            lackGold.SetChangeLabelButton(UIPopupState.OK, null, lOkButtonText);
            lackGold.SetChangeLabelButton(UIPopupState.CANCEL, null, lCancelButtonText);
        }

        return lNeedOffer;
    }

    public void OpenQuestPopup()
    {
        GameUserData.GameUserQuest lQuest = GameManager.main.vUserData.GetCurrentDailyQuest();
        // The quest popup opens when quests were reset or the daily quest has a reward to collect,
        // and only after the tutorial and clear info 90. If the first condition holds but the
        // tutorial check fails, nothing opens and the chain ends.
        if (GameManager.main.vUserData.aIsReset || (lQuest != null && lQuest.aCanReceiveReward))
        {
            if (GameManager.main.vUserData.IsClearTutorial() && GameManager.main.vUserData.GetTutorialClearInfo(90))
            {
                GameManager.main.vGameAlarm.ExecutePause(true);
                // An existing QuestPopup in the scene is reactivated instead of creating a second
                // one.
                QuestPopup lPopup = FindObjectOfType<QuestPopup>();
                if (lPopup == null)
                {
                    AssetInfo lAsset = new AssetInfo("Quest/Quest_Popup", "Prefabs0");
                    AssetKey lPopupKey = AssetManager.get.CreateAssetKey(lAsset);
                    lPopup = AssetManager.get.InstantiateComponentObject<QuestPopup>(lPopupKey);
                    Transform parent = GameObject.Find("MainCanvas_Depth0").transform;
                    lPopup.SetTransform(lPopup.gameObject, parent);
                }
                else
                {
                    lPopup.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            OpenStageOpenPopup();
        }
    }

    public void OpenStageOpenPopup()
    {
        GameUserData.GameUserChannel lChannel = GameManager.main.vUserData.GetCanRecvRewardChannel();
        // Only the channel for the next map number counts: with the current map numbered 3, a
        // receivable channel numbered 4 opens the popup and one numbered 5 does not. Without the
        // popup, the chain goes straight to CloseStageOpenPopup.
        if (lChannel != null && lChannel.vJumpMapSpec.aSpecNo == (GameManager.main.vUserData.aPlayerJumpMapSpec.aSpecNo + 1))
        {
            // Alarms stay paused until CloseStageOpenPopup runs, which happens when the popup
            // closes or directly when no popup is needed.
            GameManager.main.vGameAlarm.ExecutePause(true);
            AssetInfo lAsset = new AssetInfo("Popup/Popup_StageOpen", "Prefabs0");
            AssetKey lPopupKey = AssetManager.get.CreateAssetKey(lAsset);
            StageOpenPopup lScript = AssetManager.get.InstantiateComponentObject<StageOpenPopup>(lPopupKey);
            lScript.Init(lChannel.vJumpMapSpec);
            Transform parent = GameObject.Find("MainCanvas_Depth0").transform;
            lScript.SetTransform(lScript.gameObject, parent);
        }
        else
        {
            CloseStageOpenPopup();
        }
    }
}
