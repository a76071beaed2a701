/*
 * Drives a treasure-box button through four states. Each state shows one child object and applies
 * one pair of button sprites. Init looks up a box by id together with the currently active box and
 * picks a state; SetButtonState then applies the visuals. For the opening state, SetButtonState
 * starts a coroutine that refreshes the countdown, skip cost and ad message every 0.5 s until the
 * cooldown ends, then switches to complete. The tutorial entry points build their own box data or
 * run a local countdown. Awake must run before any state is applied, because it builds the two
 * lookup arrays the state indexes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxRewardButton : MonoBehaviour
{
    /// <summary>
    /// The numeric values index mArrButtonObj and mArrSprites, so this order must match the arrays
    /// built in Awake.
    /// </summary>
    public enum BOX_BUTTON_STATE
    {
        WAIT = 0,
        OPENING,
        COMPLETE,
        LOCK,
    }

    public BOX_BUTTON_STATE vButtonState;
    public Image vBoxImg;

    /// <summary>
    /// In each sprite array, [0] is the normal image and [1] serves as both hover and press, so at
    /// least two entries are needed.
    /// </summary>
    public Sprite[] vBtnSpriteWait;
    public Sprite[] vBtnSpriteOpening;
    public Sprite[] vBtnSpriteComplete;
    public Sprite[] vBtnSpriteLock;

    public Sprite[] vFrontBoxSprite;
    public ButtonMain vButton;
    public GameObject vAdMsg;
    public Text vReduceCooltime;
    public GameObject vWaitObj;
    public GameObject vOpenObj;
    public Text vTimer;
    public Text vSkipCost;
    public GameObject vCompleteObj;
    public Animator vAnim;
    public GameObject vLockObj;

    private Sprite[][] mArrSprites;
    private GameObject[] mArrButtonObj;
    private byte mButtonIdx;
    private GameUserData.GameBoxRewardData mData;

    private void Awake()
    {
        mArrButtonObj = new GameObject[]
        {
            vWaitObj,
            vOpenObj,
            vCompleteObj,
            vLockObj
        };

        mArrSprites = new Sprite[][]
        {
            vBtnSpriteWait,
            vBtnSpriteOpening,
            vBtnSpriteComplete,
            vBtnSpriteLock,
        };
    }

    public void Init(byte pIdx)
    {
        mButtonIdx = pIdx;
        GameUserData.GameBoxRewardData lActiveData = GameManager.main.vUserData.GetNowActiveBox();
        GameUserData.GameBoxRewardData lData = GameManager.main.vUserData.GetBoxRewardById(pIdx);
        // If the lookup by id finds no box, nothing below runs and the button keeps its previous
        // state.
        bool isOpenedAnyBox = GameManager.main.vUserData.GetCanRewardBox();

        if (lData != null)
        {
            mData = lData;
            vBoxImg.sprite = Spawner.sGetTreasureBoxSpriteFront(lData.aImgPrefabID);
            // The cooldown is checked first, so a box that is cooling shows as opening whatever
            // its other flags say.
            if (lData.aIsCoolTime)
            {
                vButtonState = BOX_BUTTON_STATE.OPENING;
                JumpBoxRewardSpec lSpec = CSVTableSingleton<JumpBoxRewardSpecTable>.@get.GetSpec(lData.aBoxRewardID);
                vReduceCooltime.text = StringBuilderUtil.@get.GetSecToTimeString(lSpec.aReduceTimeSec);
            }
            else if (lData.aCanReceiveReward)
            {
                vButtonState = BOX_BUTTON_STATE.COMPLETE;
                vAdMsg.SetActive(false);
            }
            else
            {
                // A box that is not ready is locked while another box is active. With no active
                // box, it waits only if GetCanRewardBox returns false.
                if (lActiveData != null)
                {
                    vButtonState = BOX_BUTTON_STATE.LOCK;
                    vAdMsg.SetActive(false);
                }
                else
                {
                    vAdMsg.SetActive(false);
                    if(isOpenedAnyBox)
                        vButtonState = BOX_BUTTON_STATE.LOCK;
                    else
                        vButtonState = BOX_BUTTON_STATE.WAIT;
                }
            }

            SetButtonState();
        }
    }

    public void InitTutorial()
    {
        vBoxImg.sprite = Spawner.sGetTreasureBoxSpriteFront(0);
        vButtonState = BOX_BUTTON_STATE.WAIT;
        SetButtonState();
    }

    public void InitTutorialProgress()
    {
        vBoxImg.sprite = Spawner.sGetTreasureBoxSpriteFront(0);
        JumpBoxRewardSpec lSpec = CSVTableSingleton<JumpBoxRewardSpecTable>.@get.GetSpec(0);
        // Fake box data whose cooldown ends at server UTC time plus the spec's cooldown seconds.
        mData = new GameUserData.GameBoxRewardData(2, -1, -1, GameManager.main.vUserData.aServerUTCTime.AddSeconds(lSpec.aCooltimeSec), 0);
        vButtonState = BOX_BUTTON_STATE.OPENING;
        // SetButtonState is not called here; the tutorial coroutine applies the same visuals
        // itself.
        StartCoroutine(_StartTutorialTimer(lSpec.aCooltimeSec));
        
    }

    public void InitTutorialComplete()
    {
        vBoxImg.sprite = Spawner.sGetTreasureBoxSpriteFront(0);
        mData = new GameUserData.GameBoxRewardData(2, -1, -1, GameManager.main.vUserData.aServerUTCTime, 0);
        vButtonState = BOX_BUTTON_STATE.COMPLETE;
        SetButtonState();
    }

    public void SetButtonState()
    {
        for (int i = 0; i < mArrButtonObj.Length; i++)
        {
            // Only the child whose index equals the state stays active.
            mArrButtonObj[i].SetActive(i == (int)vButtonState);
            if (i == (int)vButtonState)
            {
                vButton.vNormalImg = mArrSprites[i][0];
                Image lImage = vButton.GetComponent<Image>();
                if (lImage != null)
                {
                    lImage.sprite = vButton.vNormalImg;
                }
                vButton.vHoverImg = mArrSprites[i][1];
                vButton.vPressImg = mArrSprites[i][1];
            }
        }

        switch (vButtonState)
        {
            case BOX_BUTTON_STATE.WAIT:
                break;
            case BOX_BUTTON_STATE.OPENING:
				
                // Entering the opening state starts a timer coroutine.
                StopCoroutine(_StartBoxTimer());
                StartCoroutine(_StartBoxTimer());
                break;
            case BOX_BUTTON_STATE.COMPLETE:
                break;
            case BOX_BUTTON_STATE.LOCK:
                break;
        }
    }

    public void MoveTreasureBox()
    {
        vAnim.SetTrigger("MoveAction");
        StartCoroutine(_WaitMoveAction());
    }

    private IEnumerator _WaitMoveAction()
    {
        yield return new WaitForSeconds(3f);
    }

    IEnumerator _StartBoxTimer()
    {
        vOpenObj.SetActive(true);

        while (true)
        {
            // The loop stops once mData is null or its cooldown flag is false. Each tick re-reads
            // mData, so the countdown uses whatever mData holds at that moment.
            if (mData == null || mData.aIsCoolTime == false)
                break;
            vTimer.text = StringBuilderUtil.@get.GetRemainTimeString(mData.vCooltime);
            vSkipCost.text = StringBuilderUtil.@get.GetNumberComma(mData.aSkipCost);
            // The ad message is shown only while vWatchAd is 0.
            vAdMsg.SetActive(mData.vWatchAd == 0);

            yield return new WaitForSeconds(0.5f);
        }

        // Reaching the end of the cooldown moves the button to complete and reapplies the visuals.
        vButtonState = BOX_BUTTON_STATE.COMPLETE;
        SetButtonState();
    }

    private IEnumerator _StartTutorialTimer(int pAddSec)
    {
        for (int i = 0; i < mArrButtonObj.Length; i++)
        {
            mArrButtonObj[i].SetActive(i == (int)vButtonState);
            if (i == (int)vButtonState)
            {
                vButton.vNormalImg = mArrSprites[i][0];
                Image lImage = vButton.GetComponent<Image>();
                if (lImage != null)
                {
                    lImage.sprite = vButton.vNormalImg;
                }
                vButton.vHoverImg = mArrSprites[i][1];
                vButton.vPressImg = mArrSprites[i][1];
            }
            
        }

        vOpenObj.SetActive(true);
        
        // This counts against the device UTC clock, not server time. Example: with pAddSec 60, the
        // text refreshes every 0.1 s for about 60 s before switching to complete.
        System.DateTime lTargetTime = System.DateTime.UtcNow.AddSeconds(pAddSec);
        while (true)
        {
            TimeSpan ts = lTargetTime - System.DateTime.UtcNow;
            if (ts.TotalMilliseconds <= 0)
                break;
			
            vTimer.text = StringBuilderUtil.@get.GetRemainTimeString(lTargetTime);
            // The tutorial always displays a skip cost of 1.
            vSkipCost.text = StringBuilderUtil.@get.GetNumberComma(1);
            vAdMsg.SetActive(false);
            
            yield return new WaitForSeconds(0.1f);
        }

        vButtonState = BOX_BUTTON_STATE.COMPLETE;
        SetButtonState();
    }
    
}
