/*
 * Holds one player's game-side state in a jump room. That state covers the JumpObject it drives,
 * its height record, its combo count and combo-skill progress, item pickups, game-over detection
 * and the passing-slow time-scale effect against a rival. OnCreatePlayer must run first: it
 * creates the JumpObject through the room and hooks four of its callbacks, so landings,
 * accessory-option lookups, normal-jump counts and tile changes flow back into this class. Update
 * takes a delta each tick and advances play time, the camera center, max height, game-over checks,
 * item pickup and queued accessory combo changes. Every combo change goes through
 * _UpdateComboCount, which triggers combo skills via _UpdateNextComboCount. Backup and LoadBackup
 * snapshot and restore this state together with the JumpObject's, and the tutorial helpers branch
 * on room mode, player index 0 and GameConfig's aUseBETutorialVersion2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled object that implements IJumpBackup through Backup and LoadBackup. Outside code can only
/// read most state; the exceptions are the delegate hooks and the speed and slow settings, which
/// other code assigns.
/// </summary>
public class JumpPlayer : PoolingObject, IJumpBackup
{
    #region properties
    /// <summary>
    /// None means the player is still in play. OnCreatePlayer, Update, SetGameOverState and
    /// LoadBackup are the only writers in this class.
    /// </summary>
    public enum GameOverState
    {
        None,
        TimeUp,              //제한 시간 초과
        Falling,             //바닥에 닿음
        FlameTouch,          //불길에 닿음
        GiveUp,              //항복
    }
    /// <summary>
    /// Passed along when buffs are removed and handed on to aOnBuffRemoveDelegate listeners. This
    /// class itself uses only JustRemove, when an item replaces a buff of its type, and BuffInvoke,
    /// when a barrier is spent to prevent game over.
    /// </summary>
    public enum BuffRemoveType
    {
        JustRemove,
        BuffEnd,
        BuffInvoke,
        None,
    }

    /// <summary>
    /// Stages of UpdatePassingSlow: None before the start checks pass, Slow once they do, and Snap
    /// once the height gap closes or widens. The int value of the stage is sent to
    /// aOnChangeTimeScaleDelegate.
    /// </summary>
    public enum SlowState
    {
        None,
        Slow,
        Snap
    }

    public JumpRoom aRoom { get; private set; }
    public int aPlayerIdx { get; private set; }
    public string aBribevelID { get; private set; }
    public string aCountry { get; private set; }
    public string aPlayerName { get; private set; }
    public string aPlatform { get; private set; }
    public string aPlatformID { get; private set; }
    public string aProfileUrl { get; private set; }

    public JumpCharacter aCharacter { get; private set; }
    public JumpCharacterSpec aCharacterSpec { get; private set; }
    /// <summary>
    /// When this is true for a non-bot player, Update still sets the game-over state but does not
    /// fire aOnDieDelegate.
    /// </summary>
    public bool aIsNetworkUpdating { get; private set; }
    public bool aIsBot { get; private set; }
    public string aSyncEventJumpRecord { get; set; }
    public JumpObject aJumpObject { get; private set; }

    /// <summary>
    /// The highest value aPlayCenterCoordY has reached, starting at the spawn Y. UpdatePassingSlow
    /// compares it with the rival's.
    /// </summary>
    public int aMaxJumpHeight { get; private set; }
    public int aRecordHeight { get; private set; }                  //10의 자리까지 올림

    public int aPlayCenterCoordY { get; private set; }              //카메라 흔들림 방지용 속도 내려간 후 올라갈 때까지 grid 고정용
    public bool aIsPlayCenterIsDown { get; private set; }          //카메라 흔들림 방지용 속도 내려 갔는지 체크

    /// <summary>
    /// One counter per combo skill spec, using the same indexing as
    /// aCharacterSpec.aComboSkillSpecs. A counter is incremented every time combo triggers that
    /// skill, even when the tutorial holds the skill back.
    /// </summary>
    public int[] aSkillCounts { get; private set; }

    public GameOverState aGameOverState { get; private set; }
    /// <summary>
    /// mChargeStartTime holds -1 when idle and a room sync time while charging.
    /// </summary>
    public bool aIsCharging { get { return mChargeStartTime >= 0; } }
    /// <summary>
    /// True while the JumpObject plays a skill with Combo activation. In single play this pauses
    /// play time, and it gates the start of the passing slow.
    /// </summary>
    public bool aIsInComboSkill { get { return aJumpObject.aPlayingSkillSpec != null && aJumpObject.aPlayingSkillSpec.aActivationType == JumpSkillActivationType.Combo; } }
    public bool aIsPlaying { get; private set; }

    public int aPlayTime { get; private set; }                  //end 체크 위한 시간
    public int aRewardGold { get; private set; }
    public int aMaxComboCount { get; private set; }
    public int aItemUseCount { get; private set; }
    public bool aIsComboSkill { get; private set; }
    public int aComboCount { get; private set; }
    public int aPrevComboCount { get; private set; }          //스킬 발동 또는 콤보 실패시 0으로 리셋 됨
    /// <summary>
    /// _UpdateNextComboCount sets these together: aNextComboCount is the next combo value at which
    /// some combo skill triggers, aReadyToSkillIdx is that skill's index, and aReadyToSkillPercent
    /// is the progress toward it from aPrevComboCount.
    /// </summary>
    public int aNextComboCount { get; private set; }
    public int aReadyToSkillIdx { get; private set; }
    public int aReadyToSkillPercent { get; private set; }
    public int aMissComboCount { get; private set; }       //Combo 실패 회수, 씬 전환시에도 xml에서 읽어오는 정보
    /// <summary>
    /// Counts combo failures absorbed by a ComboBarrier accessory effect; it is also passed to
    /// accessory conditions.
    /// </summary>
    public int aComboBarrierCount { get; private set; }
    /// <summary>
    /// Changed only through the JumpObject's normal-jump-count callback; it is also an accessory
    /// condition value.
    /// </summary>
    public int aNormalJumpCount { get; private set; }
    #endregion

    #region delegates
    public delegate void OnItemCaptureDelegate(JumpMapItem pMapItem);
    public OnItemCaptureDelegate aOnItemCaptureDelegate { get; set; }
    public delegate void OnComboCountUpdateDelegate(bool pComboFail);
    public OnComboCountUpdateDelegate aOnComboCountUpdateDelegate { get; set; }
    public delegate void OnBuffAddDelegate(JumpBuffType pBuffType);
    public OnBuffAddDelegate aOnBuffAddDelegate { get; set; }
    public delegate void OnBuffAlarmDelegate(JumpBuffType pBuffType);
    public OnBuffAlarmDelegate aOnBuffAlarmDelegate { get; set; }
    public delegate void OnBuffRemoveDelegate(JumpBuffType pBuffType, BuffRemoveType pBuffRemoveType);
    public OnBuffRemoveDelegate aOnBuffRemoveDelegate { get; set; }
    public delegate void OnDieDelegate();
    public OnDieDelegate aOnDieDelegate { get; set; }
    /// <summary>
    /// pIsPassingSlow carries a SlowState as an int and pMilliTimeScale the scale in thousandths.
    /// pPlayer is passed only when entering Snap.
    /// </summary>
    public delegate void OnChangeTimeScaleDelegate(int pIsPassingSlow, int pMilliTimeScale, JumpPlayer pPlayer = null);
    public OnChangeTimeScaleDelegate aOnChangeTimeScaleDelegate { get; set; }
    public delegate void OnUpdateRewardGoldDelegate(int pRewardGold);
    public OnUpdateRewardGoldDelegate aOnUpdateRewardGoldDelegate { get; set; }

    #endregion

    //speed
    
    public bool aIsReadyToPlay { get; set; }
    /// <summary>
    /// Time scales are in thousandths, so 1000 is normal speed and 500 is half speed.
    /// </summary>
    private const int cNormalMilliTimeScale = 1000;
    /// <summary>
    /// The current passing-slow scale reported to listeners; it returns to 1000 whenever the slow
    /// ends or the rival is null.
    /// </summary>
    public int aPassingSlowMilliTimeScale { get; set; }
    public int aPassingStartSlowMilliTimeScale { get; set; }
    public int aSlowMinMilliTimeScale { get; set; }
    public int aSlowMaxMilliTimeScale { get; set; }
    public int aSlowSnapMilliTimeScale { get; set; }
    public SlowState aPassingSlowState { get; set; }
    /// <summary>
    /// UtcNow ticks taken when Snap began; 0 means the snap timer has not started.
    /// </summary>
    public long aPassingSlowStartTicks { get; set; }
    /// <summary>
    /// The gap between the two max heights seen on the previous passing-slow evaluation, used to
    /// notice the gap growing.
    /// </summary>
    public int aLastDistance { get; set; }
    /// <summary>
    /// When set, a normal-jump landing on a platform of the same height breaks the combo the same
    /// way a lower landing does. This class only resets it; other code sets it.
    /// </summary>
    public bool aIsResetComboOnSamePlatformLanding { get; set; }

    //testDebug
    public bool aTestIsBarrierOn { get; set; }

    /// <summary>
    /// Cached from the room at creation; Update reads the platform list and the bottom flame from
    /// it.
    /// </summary>
    private JumpMap mMap;
    private List<JumpMapPlatform> mPlatformList;

    //charge
    private int mChargeStartTime;

    //combo
    private JumpMapPlatform mLastComboUpItemBottomPlatform;
    private int mLastComboUpCount;

    /// <summary>
    /// The platform and tile index last reported by the JumpObject through
    /// _UpdateLastBottomPlatformTile.
    /// </summary>
    private JumpMapPlatform mLastBottomPlatform;
    private int mLastBottomPlatformTileIdx;

    /// <summary>
    /// Where the last accessory combo change was granted, used to stop TrapBlock and TrapHole
    /// effects repeating on the same spot. int.MinValue is a tile index that matches no reported
    /// tile, including -1.
    /// </summary>
    private JumpMapPlatform mLastAccComboUpBottomPlatform;
    private int mLastAccComboUpBottomPlatformTileIdx = int.MinValue;
    /// <summary>
    /// Combo change queued by accessory effects and applied at the end of Update.
    /// </summary>
    private int mAccComboUpCount;

    public override string ToString()
    {
        return string.Format("JumpPlayer[{0}:{1}] - {2}", aPlayerIdx, aPlayerName, aJumpObject);
    }
    public string ToWorldString()
    {
        return string.Format("JumpPlayer[{0}:{1}] - {2}", aPlayerIdx, aPlayerName, aJumpObject.ToWorldString());
    }

    /// <summary>
    /// Initializes a pooled instance for a room. Other members rely on aRoom, mMap and aJumpObject
    /// set here, and the resets below also cover a reused pool instance.
    /// </summary>
    public void OnCreatePlayer(JumpRoom pRoom, int pPlayerIdx, string pBribevelID, string pCountry, string pPlayerName, string pPlatform, string pPlatformID, string pProfileUrl,  JumpCharacter pCharacter, CoordXY pSpawnCoord, bool pIsNetworkUpdating, bool pIsBot)
    {
        aRoom = pRoom;
        mMap = pRoom.aMap;
        mPlatformList = mMap.aPlatformList;

        aPlayerIdx = pPlayerIdx;
        aBribevelID = pBribevelID;
        aCountry = pCountry;
        aPlatformID = pPlatformID;
        aProfileUrl = pProfileUrl;
        aPlatform = pPlatform;
        
        aPlayerName = pPlayerName;

        aCharacter = pCharacter;
        aCharacterSpec = aCharacter.aJumpCharacterSpec;
        aIsNetworkUpdating = pIsNetworkUpdating;
        aIsBot = pIsBot;

        //creation
        int aMoveRightSpeed = aCharacterSpec.aMoveSpeed;
        // The horizontal speed is negated for a spawn right of aCenterX, so such a player starts
        // with the opposite move direction to one spawned at or left of it. For example, speed 300
        // becomes -300.
        if (pSpawnCoord.x > GameConfig.get.aCenterX)
        {
            aMoveRightSpeed = -aMoveRightSpeed;
        }
        aJumpObject = aRoom.CreateObject(aCharacter, pSpawnCoord, aMoveRightSpeed, pIsNetworkUpdating, pIsBot);
        // These hooks route landings, accessory-option lookups, normal-jump counting and tile
        // tracking from the JumpObject back into this player.
        aJumpObject.aOnBottomPlatformLandingDelegate = _OnBottomPlatformLanding;
        aJumpObject.aOnGetAccOptionEffectAccumDelegate = _GetAccOptionEffectAccum;
        aJumpObject.aOnUpdateNormalJumpCountDelegate = _UpdateNormalJumpCount;
        aJumpObject.aOnUpdateLastBottomPlatformTileDelegate = _UpdateLastBottomPlatformTile;

        // Max height and the camera center both start at the spawn Y, so the first rise above it
        // counts as a new record.
        aMaxJumpHeight = aJumpObject.aCoordY;
        aRecordHeight = GameConfig.get.GetRecordHeight(aMaxJumpHeight);

        aPlayCenterCoordY = aJumpObject.aCoordY;
        aIsPlayCenterIsDown = false;

        aSkillCounts = new int[aCharacterSpec.aComboSkillSpecs.Length];
        for (int i = 0; i < aSkillCounts.Length; i++)
        {
            aSkillCounts[i] = 0;
        }

        aGameOverState = GameOverState.None;

        // -1 marks "not charging", which aIsCharging and Update test for.
        mChargeStartTime = -1;

        aComboCount = 0;
        aPrevComboCount = 0;
        aMissComboCount = 0;

        // Passive skills apply at creation, before aIsComboSkill is computed.
        for (int i = 0; i < aCharacterSpec.aPassiveSkillSpecs.Length; i++)
        {
            if (aCharacterSpec.aPassiveSkillSpecs[i] != null)
            {
                aCharacterSpec.aPassiveSkillSpecs[i].AffectPlayer(this);
            }
        }

        aIsComboSkill = false;
        for (int i = 0; i < aCharacterSpec.aComboSkillSpecs.Length; i++)
        {
            if (aCharacterSpec.aComboSkillSpecs[i] != null)
            {
                aIsComboSkill = true;
                break;
            }
        }
        // Called with 0, once aIsComboSkill is known, to set the first skill target and progress
        // before any combo.
        _UpdateNextComboCount(0);

        // Play time only starts counting once StartPlay or the first Jump sets aIsPlaying.
        aIsPlaying = false;
        aPlayTime = 0;
        aRewardGold = 0;
        aMaxComboCount = 0;
        aItemUseCount = 0;
        aComboBarrierCount = 0;
        aNormalJumpCount = 0;
        
        aIsReadyToPlay = false;
        // The passing slow starts at normal scale. The min, max and snap scales come from
        // GameConfig but stay publicly settable.
        aPassingSlowMilliTimeScale = cNormalMilliTimeScale;
        mIsPassingSlowCheckStarted = false;
        aSlowMinMilliTimeScale = (GameConfig.get.aSlowMin);
        aSlowMaxMilliTimeScale = (GameConfig.get.aSlowMax);
        aSlowSnapMilliTimeScale = GameConfig.get.aSlowSnap;
        aPassingSlowState = SlowState.None;
        aIsResetComboOnSamePlatformLanding = false;

        //testDebug
        aTestIsBarrierOn = false;
    }

    /// <summary>
    /// On return to the pool, this disposes the JumpObject, tells the room to drop this player, and
    /// clears every external delegate so a reused instance does not call old listeners.
    /// </summary>
    protected override void OnPoolingDispose()
    {
        if (aJumpObject != null)
        {
            aJumpObject.Dispose();
        }
        if (aRoom != null)
        {
            aRoom.OnDestroyPlayer(this);
        }
        aRoom = null;

        aOnItemCaptureDelegate = null;
        aOnComboCountUpdateDelegate = null;
        aOnBuffAddDelegate = null;
        aOnBuffAlarmDelegate = null;
        aOnBuffRemoveDelegate = null;
        aOnDieDelegate = null;
        aOnChangeTimeScaleDelegate = null;
        aOnUpdateRewardGoldDelegate = null;

        // Clears the last ComboUp platform so that a landing after reuse cannot match it.
        mLastComboUpItemBottomPlatform = null;
    }
    /// <summary>
    /// Per-tick step, and the order matters. Play time and the time limits come first, then the
    /// camera center, which both the max-height update and the game-over test read. Charging and
    /// item pickup follow, and the queued accessory combo is applied last.
    /// </summary>
    public void Update(int pUpdateDelta)
    {
        if (aIsPlaying)
        {
            //스킬 재생 동안에는 play time 안 흐름, 점수도 증가하지 않음.  
            if (!aIsInComboSkill || aRoom.aIsMultiPlay)
            {
                aPlayTime += pUpdateDelta;
            }
        }

        //TimeAttack Mode Check
        if (aRoom.aGameMode == GameMode.TimeAttack)
        {
            if (aPlayTime >= GameConfig.get.aTimeAttackModeTimeLimit)
            {
                aGameOverState = GameOverState.TimeUp;
            }            
        }
        // TutorialMode에서 aTutorialLimitTime가 넘어가면 MainGame으로 이동
        else if (aRoom.aGameMode == GameMode.Tutorial)
        {
            if (aPlayTime >= GameConfig.get.aTutorialLimitTime)
            {
                aGameOverState = JumpPlayer.GameOverState.TimeUp;
            }
        }

        //카메라 흔들림 방지용
        aIsPlayCenterIsDown = false;
        // The center follows the object upward and stays put while it drops. The exception is a
        // falling big jump: then the center follows it down, and aIsPlayCenterIsDown is raised for
        // this tick only, since it is cleared above on every tick.
        if (aPlayCenterCoordY <= aJumpObject.aCoordY)
        {
            aPlayCenterCoordY = aJumpObject.aCoordY;
        }
        else if (aJumpObject.aVelocityY < 0 && aJumpObject.aIsBigJump)
        {
            aPlayCenterCoordY = aJumpObject.aCoordY;
            aIsPlayCenterIsDown = true;
        }

        //Update Max Jump Record
        if (aMaxJumpHeight < aPlayCenterCoordY)
        {
            aMaxJumpHeight = aPlayCenterCoordY;
            int aRecordHeight_temp = GameConfig.get.GetRecordHeight(aMaxJumpHeight);
            if (aRecordHeight != aRecordHeight_temp)
            {
                aRecordHeight = aRecordHeight_temp;
            }
        }
        //Check GameOver
        else if (aJumpObject.aPlayingSkillSpec == null)
        {
            // There are two causes: falling at least aGameOverHeightOffset below the center, or
            // reaching the bottom flame's Y. For example, with center 5000, Y 3900 and offset
            // 1000, the gap of 1100 is at least 1000, so the fall case applies.
            if (aPlayCenterCoordY - aJumpObject.aCoordY >= GameConfig.get.aGameOverHeightOffset || aJumpObject.aCoordY <= mMap.aBottomFlame.aCoordY)
            {
                // A Barrier buff absorbs the death: it is removed with BuffInvoke and the barrier
                // jump skill plays, leaving aGameOverState at None.
                if (aRoom.FindPlayerBuff(JumpBuffType.Barrier, this))
                {
                    aRoom.RemovePlayerBuffs(JumpBuffType.Barrier, this, BuffRemoveType.BuffInvoke);
                    _PlaySkill(aCharacterSpec.aBarrierJumpSkillSpec); 
                }
                else
                {
                    // A tutorial revive returns early, skipping the charge, item and queued-combo
                    // steps for this tick.
                    if (_TutorialReviveCheck())
                    {
                        return;
                    }

                    // When both causes hold, Falling takes precedence over FlameTouch.
                    if (aPlayCenterCoordY - aJumpObject.aCoordY >= GameConfig.get.aGameOverHeightOffset)
                    {
                        aGameOverState = GameOverState.Falling;
                    }
                    else
                    {
                        aGameOverState = GameOverState.FlameTouch;
                    }

                    // The die callback fires only for locally simulated players and bots;
                    // network-updated players only get the state.
                    if (!aIsNetworkUpdating || aIsBot)
                    {
                        if (aOnDieDelegate != null)
                        {
                            aOnDieDelegate.Invoke();
                        }
                    }
                }
            }
        }

        //Update Charging
        if (mChargeStartTime >= 0 && !aJumpObject.aIsBottomLanding)
        {
            mChargeStartTime = aRoom.aSyncTime;
        }


        //HoldMove Check
        if (aJumpObject.aJumpState != JumpObject.JumpState.SkillJump &&
            !aJumpObject.aIsHoldingMove &&
            aGameOverState == GameOverState.None)
        {
            int aStartIdx = aJumpObject.aBottomPlatform.aIdx - 1;
            if (aStartIdx < 0)
            {
                aStartIdx = 0;
            }

            int aEndIdx = aJumpObject.aBottomPlatform.aIdx + 1;
            if (aEndIdx >= mPlatformList.Count)
            {
                aEndIdx = mPlatformList.Count - 1;
            }

            for (int i = aStartIdx; i <= aEndIdx; i++)
            {
                if (mPlatformList[i].aDropItem != null)
                {
                    JumpMapItem aMapItem = mPlatformList[i].aDropItem;
                    // Overlap test on both axes: Y is treated as the bottom edge with the height
                    // above it, and X as the center with half widths. Any separation on either
                    // axis skips the item.
                    if (aMapItem.aCoordY > aJumpObject.aCoordY + aJumpObject.aHeight)
                    {
                        continue;
                    }

                    if (aMapItem.aCoordY + aMapItem.aHeight < aJumpObject.aCoordY)
                    {
                        continue;
                    }

                    int aItemCoordX = aMapItem.aCoordX;
                    if (aItemCoordX - aMapItem.aHalfWidth > aJumpObject.aCoordX + aJumpObject.aHalfWidth)
                    {
                        continue;
                    }

                    if (aItemCoordX + aMapItem.aHalfWidth < aJumpObject.aCoordX - aJumpObject.aHalfWidth)
                    {
                        continue;
                    }

                    UseItem(aMapItem);
                }
            }
        }
        // The queue is cleared before it is applied, and UpdateComboCount clamps at 0, so combo 3
        // with a queued -5 becomes 0.
        if (mAccComboUpCount != 0)
        {
            int aCombo = mAccComboUpCount;
            mAccComboUpCount = 0;
            UpdateComboCount(aCombo);
        }
    }

    public void StartPlay()
    {
        aIsPlaying = true;
    }

    public void StopPlay()
    {
        aIsPlaying = false;
    }

    /// <summary>
    /// Records the current sync time; Jump clears it again.
    /// </summary>
    public void StartCharge()
    {
        mChargeStartTime = aRoom.aSyncTime;
    }

    /// <summary>
    /// GetChargePercent always gives 100 here. Jump clears the charge state, marks play as started
    /// so play time begins counting, and returns NormalJump's result.
    /// </summary>
    public bool Jump()
    {
        int aChargePercent = GetChargePercent();
        bool result = aJumpObject.NormalJump(aChargePercent, false);
        mChargeStartTime = -1;
        aIsPlaying = true;
        return result;
    }

    public int GetChargePercent()
    {
        return 100; //100% charge
    }

    /// <summary>
    /// Every pickup is counted and reported first, then its effect is applied by type, and finally
    /// the item is removed from the map by its index.
    /// </summary>
    public void UseItem(JumpMapItem pMapItem)
    {
        aItemUseCount += 1;
        
        if (aOnItemCaptureDelegate != null)
        {
            aOnItemCaptureDelegate.Invoke(pMapItem);
        }

        switch (pMapItem.aType)
        {
            // Spring creates a room buff at the item's height and is not tied to this player.
            case JumpMapItemType.Spring:
                JumpBuff.CreateSpringBuff(aRoom, pMapItem.aCoordY, 
                                          pMapItem.aItemSpec.aSpringDurationTime,
                                          pMapItem.aItemSpec.aSpringChangeRange);
                break;
            // For these buff items an existing buff of the same type is removed with JustRemove
            // first, so a new pickup replaces the old one rather than stacking.
            case JumpMapItemType.Slow:
                //기존의 슬로우를 삭제
                aRoom.RemovePlayerBuffs(JumpBuffType.Slow, this, BuffRemoveType.JustRemove);
                JumpBuff.CreateSlowBuff(aRoom, this, pMapItem.aItemSpec.aSlowDurationTime, 
                                        pMapItem.aItemSpec.aSlowSpeedDownScale);
                break;
            // ComboUp adds its count immediately and remembers the platform and amount.
            case JumpMapItemType.ComboUp:
                mLastComboUpItemBottomPlatform = pMapItem.aBottomPlatform;
                mLastComboUpCount = pMapItem.aComboUpCount;
                _UpdateComboCount(aComboCount + pMapItem.aComboUpCount, false);
                break;
            case JumpMapItemType.ComboBoost:
                aRoom.RemovePlayerBuffs(JumpBuffType.ComboBoost, this, BuffRemoveType.JustRemove);
                JumpBuff.CreateComboBoostBuff(aRoom, this, pMapItem.aItemSpec.aComboBoostDurationTime, 
                                              pMapItem.aItemSpec.aComboBoostValue);
                break;
            case JumpMapItemType.Barrier:
                aRoom.RemovePlayerBuffs(JumpBuffType.Barrier, this, BuffRemoveType.JustRemove);
                JumpBuff.CreateBarrierBuff(aRoom, this, pMapItem.aItemSpec.aBarrierDurationTime);
                break;
            case JumpMapItemType.JumpBoost:
                aRoom.RemovePlayerBuffs(JumpBuffType.JumpBoost, this, BuffRemoveType.JustRemove);
                JumpBuff.CreateJumpBoostBuff(aRoom, this, pMapItem.aItemSpec.aJumpBoostDurationTime, 
                                             pMapItem.aItemSpec.aJumpBoostScale);
                break;
        }

        mMap.DestroyItem(pMapItem.aIdx);
    }

    /// <summary>
    /// Rebuilds buff stats from scratch: the JumpObject's buff stats are reset, then every non-null
    /// buff in the room's list is applied to this player. Each buff decides whether it changes
    /// anything.
    /// </summary>
    public void UpdateBuff()
    {
        aJumpObject.ResetBuffStat();

        foreach (JumpBuff aBuff in aRoom.aBuffList)
        {

            if (aBuff != null)
            {
                aBuff.AffectPlayer(this);
            }
        }
    }

    /// <summary>
    /// A public relative change, clamped so the combo never goes below 0. It is not treated as a
    /// failure, so no barrier or miss counting happens.
    /// </summary>
    public void UpdateComboCount(int pChange)
    {
        int aUpdateComboCount = aComboCount + pChange;
        if (aUpdateComboCount < 0)
        {
            aUpdateComboCount = 0;
        }

        _UpdateComboCount(aUpdateComboCount, false);
    }

    public void SetGameOverState(GameOverState pGameOverState)
    {
        aGameOverState = pGameOverState;
    }

    private bool mIsPassingSlowCheckStarted;
    private bool mIsVisibleStarting;
    private JumpPlayer mTempLowerPlayer;

    /// <summary>
    /// Decides on each call whether to start, snap or end the passing slow between this player and
    /// a rival, and reports scale changes through aOnChangeTimeScaleDelegate. The three range
    /// arguments are height distances compared against max heights; pSnapDuration is in seconds of
    /// real time.
    /// </summary>
    public void UpdatePassingSlow(JumpPlayer pRivalPlayer, int pPassingVisibleRange, int pPassingSlowCheckRange, int pSnapInRange, float pSnapDuration)
    {
        // 상태 초기화
        if (pRivalPlayer == null)
        {
            aPassingSlowState = SlowState.None;
            aPassingSlowMilliTimeScale = cNormalMilliTimeScale;
            return;
        }

        //passing Slow 시작 전
        if (aPassingSlowState.Equals(SlowState.None))
        {
            #region Passing Start Check
            //check ComboSkill
            if (!aIsInComboSkill || pRivalPlayer.aIsInComboSkill)
            {
                return;
            }

            //check rival high höehe
            if (aMaxJumpHeight >= pRivalPlayer.aMaxJumpHeight)
            {
                return;
            }

            //check goind up behevior
            if (aJumpObject.aVelocityY <= 0)
            {
                mIsPassingSlowCheckStarted = false;
                return;
            }

            // On the first rising call, the player records whether it is already within
            // pPassingVisibleRange of the rival's max; if so, the slow stays off for the whole
            // rise. For example, with rival max 10000 and range 1500, Y 9000 is at least 8500, so
            // no slow.
            if (mIsPassingSlowCheckStarted == false)
            {
                mIsPassingSlowCheckStarted = true;
                mIsVisibleStarting = aJumpObject.aCoordY >= pRivalPlayer.aMaxJumpHeight - pPassingVisibleRange;
            }

            if (mIsVisibleStarting)
            {
                return;
            }

            //check maxHeight
            int aMaxHeightLimitMin = aMaxJumpHeight - pPassingSlowCheckRange;
            int aMaxHeightLimitMax = aMaxJumpHeight + pPassingSlowCheckRange;
            if (pRivalPlayer.aMaxJumpHeight < aMaxHeightLimitMin || pRivalPlayer.aMaxJumpHeight > aMaxHeightLimitMax)
            {
                return;
            }
            //check Velocity
            int aActVelocityY = aJumpObject.aVelocityY;
            if (pRivalPlayer.aJumpObject.aVelocityY > 0)
            {
                aActVelocityY -= pRivalPlayer.aJumpObject.aVelocityY;
            }

            if (aActVelocityY <= aCharacterSpec.aPassingSlowStartVelocity)
            {
                return;
            }

            // The expected rise must clear the rival's max by at least the check range.
            if (aJumpObject.aJumpUpExpectationY < pRivalPlayer.aMaxJumpHeight + pPassingSlowCheckRange)
            {
                return;
            }
            #endregion

            #region Enable Passing Slow Active Process
            // The start velocity is widened to long before being multiplied by 1000000, so the
            // product cannot overflow int. Faster rises give smaller values: start velocity 500,
            // velocity 1000 and scale 1 give 500000000 / 1000 = 500000 before the two bounds
            // below.
            aPassingSlowMilliTimeScale = ((int)(((long)aCharacterSpec.aPassingSlowStartVelocity * 1000000) / (aJumpObject.aVelocityY * aCharacterSpec.aPassingSlowScale)));
            aPassingSlowMilliTimeScale = Mathf.Min(aSlowMinMilliTimeScale, aPassingSlowMilliTimeScale);
            aPassingSlowMilliTimeScale = Mathf.Max(aSlowMaxMilliTimeScale, aPassingSlowMilliTimeScale);

            aPassingSlowState = SlowState.Slow;
            if (aMaxJumpHeight < pRivalPlayer.aMaxJumpHeight)
            {
                mTempLowerPlayer = this;
            }
            else
            {
                mTempLowerPlayer = pRivalPlayer;
            }

            // The start scale is kept separately. aLastDistance and a zero tick count prepare the
            // snap phase.
            aPassingStartSlowMilliTimeScale = aPassingSlowMilliTimeScale;
            if (aOnChangeTimeScaleDelegate != null)
            {
                aOnChangeTimeScaleDelegate.Invoke((int)aPassingSlowState, aPassingSlowMilliTimeScale);
            }
            aLastDistance = Mathf.Abs(pRivalPlayer.aMaxJumpHeight - aMaxJumpHeight);
            aPassingSlowStartTicks = 0;

            #endregion
        }
        // passingSlow 진행 중
        else
        {
            JumpPlayer aMoreHightPlayer;
            JumpPlayer aLowHightPlayer;

            if (aMaxJumpHeight < pRivalPlayer.aMaxJumpHeight)
            {
                aMoreHightPlayer = this;
                aLowHightPlayer = pRivalPlayer;
            }
            else
            {
                aMoreHightPlayer = pRivalPlayer;
                aLowHightPlayer = this;
            }

            JumpObject aMoreHightObj = aMoreHightPlayer.aJumpObject;
            JumpObject aLowHightObj = aLowHightPlayer.aJumpObject;

            // Nothing changes while this player is not rising, including the snap timeout.
            if (aJumpObject.aVelocityY > 0)
            {
                // Given how the two players are assigned above, aActHeightDiff is never negative:
                // it is the gap between the two max heights, the same measure stored in
                // aLastDistance.
                int aActHeightDiff = aLowHightPlayer.aMaxJumpHeight - aMoreHightPlayer.aMaxJumpHeight;

                //SnapTime 진행 중
                if (aPassingSlowStartTicks > 0)
                {
                    DateTime aTempTime = DateTime.UtcNow;
                    TimeSpan aConsumptionTime = new TimeSpan(aTempTime.Ticks - aPassingSlowStartTicks);

                    //slowSnap 중간에 중지해야 할 경우 처리
                    if (aConsumptionTime.TotalSeconds > pSnapDuration)
                    {
                        mIsPassingSlowCheckStarted = false;
                        aPassingSlowStartTicks = 0;
                        aPassingSlowMilliTimeScale = cNormalMilliTimeScale;
                        
                        aPassingSlowState = SlowState.None;
                        if (aOnChangeTimeScaleDelegate != null)
                        {
                            aOnChangeTimeScaleDelegate.Invoke((int)aPassingSlowState, aPassingSlowMilliTimeScale);
                        }

                        return;
                    }
                }

                // Snap starts when the gap drops below pSnapInRange or has grown since the last
                // call; for example, last 300 and now 350 gives -50, which is below 0. It starts
                // only once, and later calls just refresh aLastDistance.
                if (aActHeightDiff < pSnapInRange || aLastDistance - aActHeightDiff < 0)
                {
                    //SnapTime 시작 처리
                    if (aPassingSlowStartTicks <= 0)
                    {
                        aPassingSlowStartTicks = DateTime.UtcNow.Ticks;
                        //snap TimeScale 설정
                        aPassingSlowMilliTimeScale = aSlowSnapMilliTimeScale;
                        aPassingSlowState = SlowState.Snap;
                        if (aOnChangeTimeScaleDelegate != null)
                        {
                            // Only the Snap notification passes mTempLowerPlayer.
                            aOnChangeTimeScaleDelegate.Invoke((int)aPassingSlowState, aPassingSlowMilliTimeScale, mTempLowerPlayer);
                        }
                    }
                }

                aLastDistance = aActHeightDiff;
            }
        }
    }

    #region back-up & load back-up
    private int mBackupMaxJumpHeight;
    private int mBackupRecordHeight;
    private int mBackupPlayCenterCoordY;
    private bool mBackupIsPlayCenterIsDown;
    private int[] mBackupSkillCounts;
    private GameOverState mBackupGameOverState;
    private int mBackupRewardGold;
    private int mBackupMaxComboCount;
    private int mBackupItemUseCount;
    private int mBackupPlayTime;
    private bool mBackupIsComboSkill;
    private int mBackupComboCount;
    private int mBackupPrevComboCount;
    private int mBackupNextComboCount;
    private int mBackupReadyToSkillIdx;
    private int mBackupReadyToSkillPercent;
    private int mBackupChargeStartTime;
    private JumpMapPlatform mBackupLastComboUpItemBottomPlatform;
    private int mBackupLastComboUpCount;
    private int mBackupComboBarrierCount;
    private int mBackupaNormalJumpCount;

    private int mBackupAccComboUpCount;
    private JumpMapPlatform mBackupLastBottomPlatform;
    private int mBackupLastBottomPlatformTileIdx;
    private JumpMapPlatform mBackupLastAccComboUpBottomPlatform;
    private int mBackupLastAccComboUpBottomPlatformTileIdx;
    private int mBackupMissComboCount;

    /// <summary>
    /// Snapshot for IJumpBackup: the JumpObject's own backup first, then the counters, combo fields
    /// and platform-tracking fields. Passing-slow state, aIsPlaying, aIsReadyToPlay and the
    /// held-back tutorial skill are not included.
    /// </summary>
    public void Backup()
    {
        aJumpObject.Backup();

        mBackupMaxJumpHeight = aMaxJumpHeight;
        mBackupRecordHeight = aRecordHeight;

        mBackupPlayCenterCoordY = aPlayCenterCoordY;
        mBackupIsPlayCenterIsDown = aIsPlayCenterIsDown;
        mBackupGameOverState = aGameOverState;

        mBackupRewardGold = aRewardGold;
        mBackupMaxComboCount = aMaxComboCount;
        mBackupItemUseCount = aItemUseCount;
        mBackupPlayTime = aPlayTime;

        mBackupIsComboSkill = aIsComboSkill;
        mBackupComboCount = aComboCount;
        mBackupPrevComboCount = aPrevComboCount;
        mBackupNextComboCount = aNextComboCount;
        mBackupReadyToSkillIdx = aReadyToSkillIdx;
        mBackupReadyToSkillPercent = aReadyToSkillPercent;

        mBackupChargeStartTime = mChargeStartTime;

        mBackupLastComboUpItemBottomPlatform = mLastComboUpItemBottomPlatform;
        mBackupLastComboUpCount = mLastComboUpCount;

        mBackupComboBarrierCount = aComboBarrierCount;
        mBackupaNormalJumpCount = aNormalJumpCount;
        
        mBackupAccComboUpCount = mAccComboUpCount;
        mBackupLastBottomPlatform = mLastBottomPlatform;
        mBackupLastBottomPlatformTileIdx = mLastBottomPlatformTileIdx;
        mBackupLastAccComboUpBottomPlatform = mLastAccComboUpBottomPlatform;
        mBackupLastAccComboUpBottomPlatformTileIdx = mLastAccComboUpBottomPlatformTileIdx;

        // The skill-count buffer is allocated on the first Backup and reused after that.
        if (mBackupSkillCounts == null)
        {
            mBackupSkillCounts = new int[aSkillCounts.Length];
        }
        for (int i = 0; i < aSkillCounts.Length; i++)
        {
            mBackupSkillCounts[i] = aSkillCounts[i];
        }

        mBackupMissComboCount = aMissComboCount;
    }
    /// <summary>
    /// Restores the snapshot. Backup must have run at least once before this, because the
    /// skill-count buffer is created there.
    /// </summary>
    public void LoadBackup()
    {
        aJumpObject.LoadBackup();

        aMaxJumpHeight = mBackupMaxJumpHeight;
        aRecordHeight = mBackupRecordHeight;

        aPlayCenterCoordY = mBackupPlayCenterCoordY;
        aIsPlayCenterIsDown = mBackupIsPlayCenterIsDown;
        aGameOverState = mBackupGameOverState;

        aRewardGold = mBackupRewardGold;
        aMaxComboCount = mBackupMaxComboCount;
        aItemUseCount = mBackupItemUseCount;
        aPlayTime = mBackupPlayTime;

        aIsComboSkill = mBackupIsComboSkill;
        aComboCount = mBackupComboCount;
        aPrevComboCount = mBackupPrevComboCount;
        aNextComboCount = mBackupNextComboCount;
        aReadyToSkillIdx = mBackupReadyToSkillIdx;
        aReadyToSkillPercent = mBackupReadyToSkillPercent;

        mChargeStartTime = mBackupChargeStartTime;

        mLastComboUpItemBottomPlatform = mBackupLastComboUpItemBottomPlatform;
        mLastComboUpCount = mBackupLastComboUpCount;

        aComboBarrierCount = mBackupComboBarrierCount;
        aNormalJumpCount = mBackupaNormalJumpCount;

        mAccComboUpCount = mBackupAccComboUpCount;
        mLastBottomPlatform = mBackupLastBottomPlatform;
        mLastBottomPlatformTileIdx = mBackupLastBottomPlatformTileIdx;
        mLastAccComboUpBottomPlatform = mBackupLastAccComboUpBottomPlatform;
        mLastAccComboUpBottomPlatformTileIdx = mBackupLastAccComboUpBottomPlatformTileIdx;
        
        for (int i = 0; i < aSkillCounts.Length; i++)
        {
            aSkillCounts[i] = mBackupSkillCounts[i];
        }

        aMissComboCount = mBackupMissComboCount;

    }

    #endregion

    /// <summary>
    /// Landing callback from the JumpObject and the main source of combo growth and failure.
    /// </summary>
    private void _OnBottomPlatformLanding(JumpMapPlatform pLastBottomPlatform, JumpMapPlatform pLandingBottomPlatform, JumpObject.JumpState pLastJumpState, bool pIsComboUpJump)
    {
        //check WorkCategory & Effect
        switch(pLastJumpState)
        {
            case JumpObject.JumpState.NormalJump:
                // On a normal jump, a higher platform adds 1 plus the buff bonus, so combo 4 with
                // bonus 1 becomes 6. A lower platform, or the same height when
                // aIsResetComboOnSamePlatformLanding is set, breaks the combo unless the tutorial
                // check takes over; the same height otherwise leaves it unchanged.
                if (pLastBottomPlatform.aHeightY < pLandingBottomPlatform.aHeightY)
                {
                    _UpdateComboCount(aComboCount + 1 + aJumpObject.aBuffJumpCountAdd, false);
                }
                else if (pLastBottomPlatform.aHeightY > pLandingBottomPlatform.aHeightY || aIsResetComboOnSamePlatformLanding)
                {
                    if (!_TutorialJumpCheck())
                    {
                        _UpdateComboCount(0, true);
                    }
                }
                // In the first tutorial, phase 0 advances on any normal landing by player 0,
                // unless the stage's control tutorial has ended.
                if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
                {
                    if (GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 0)
                    {
                        Stage sstage = GameObject.FindObjectOfType<Stage>();
                        if(sstage != null && GameManager.main.vTutorialMgr.aActiveTutorial != null && GameManager.main.vTutorialMgr.aActiveTutorial.aNowIdx == 0)
                        {
                            if (sstage.aControlTutorialEnd == true)
                            {
                                return;
                            }
                            sstage.aControlPlayer.aHud.vMyPlayerArrow.SetActive(false);
                            GameManager.main.vTutorialMgr.aActiveTutorial.PlayNextPhase();
                            sstage.ChangeLayerCharacter();
                            sstage.ChangeLayerBlock();
                            sstage.aTutorialPause = true;
                        }
                    }
                }
                    break;
                
            case JumpObject.JumpState.SkillJump:
                //콤보업 스킬 점프일 경우만....
                if (pIsComboUpJump)
                {
                    _UpdateComboCount(aComboCount + 1 + aJumpObject.aBuffJumpCountAdd, false);
                }

                _TutorialSkillJumpCheck();

                break;
            default:
                if (pLastJumpState == JumpObject.JumpState.NormalJump)
                {
                    //점프 아이템과 관계 없는 블럭에 착지
                    if (mLastComboUpItemBottomPlatform != pLandingBottomPlatform)
                    {
                        if (!_TutorialJumpCheck())
                        {
                            _UpdateComboCount(0, true);
                        }
                        if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
                        {
                            if (GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 0)
                            {
                                Stage sstage = GameObject.FindObjectOfType<Stage>();
                                if (sstage != null && GameManager.main.vTutorialMgr.aActiveTutorial != null && GameManager.main.vTutorialMgr.aActiveTutorial.aNowIdx == 1)
                                {
                                    if (sstage.aControlTutorialEnd == true)
                                    {
                                        return;
                                    }
                                    //무조건 First 튜토리얼 인 경우임!!!
                                    _UpdateComboCount(0, true);
                                    sstage.ChangeLayerCharacter();
                                    sstage.ChangeLayerBlock();
                                    GameManager.main.vTutorialMgr.aActiveTutorial.PlayNextPhase();
                                    sstage.aTutorialPause = true;
                                }
                            }
                        }
                    }
                    //콤보업 아이템을 먹은 블럭에 착지
                    else
                    {
                        //콤보업한 아이템 블럭에 착지하면 다시 잡을 수 없으며 점프 실패 처리
                        mLastComboUpItemBottomPlatform = null;
                        if (!_TutorialJumpCheck())
                        {
                            _UpdateComboCount(mLastComboUpCount, true);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Central combo setter. A ComboBarrier accessory effect can absorb a failure: it is counted
    /// and the combo is left untouched. Otherwise the failure counts as a miss and processing goes
    /// on to the max combo, next-skill progress, the UI callback and any triggered skill, in that
    /// order.
    /// </summary>
    private void _UpdateComboCount(int pUpdateComboCount, bool pComboFail)
    {
        //20160425 combo fail check
        if (pComboFail)
        {
            int aComboBarrierCount = aJumpObject.GetAccOptionEffect(JumpAccSpec.WorkCategory.ComboBarrier, JumpAccOptionEffect.EffectType.ComboBarrier);
            if (aComboBarrierCount != 0)
            {
                this.aComboBarrierCount += 1;
                return;
            }
            else
            {
                aMissComboCount += 1;
            }
        }
        
        if (aMaxComboCount < pUpdateComboCount)
        {
            aMaxComboCount = pUpdateComboCount;
        }

        // The old count is passed so _UpdateNextComboCount scans only the values this change
        // crossed.
        int aPrevComboCount = this.aComboCount;
        aComboCount = pUpdateComboCount;

        int aComboSpecIdx = _UpdateNextComboCount(aPrevComboCount);

        //Update UI
        if (aOnComboCountUpdateDelegate != null)
        {
            aOnComboCountUpdateDelegate.Invoke(pComboFail);
        }

        //호출~
        if (aComboSpecIdx >= 0)
        {
            if (!_TutorialSkillUseCheck(aCharacterSpec.aComboSkillSpecs[aComboSpecIdx]))
            {
                _PlaySkill(aCharacterSpec.aComboSkillSpecs[aComboSpecIdx]);
            }
            aSkillCounts[aComboSpecIdx] += 1;
        }

        // MissionMode Combo
        if(GameManager.main.aGameMode == GameMode.Tutorial)
        {
            if (GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 2 && aPlayerIdx == 0)
            {
                if(mStage == null)
                {
                    mStage = GameObject.FindObjectOfType<Stage>();
                }
                if (mStage != null)
                {
                    mStage.aTutorialMission.CheckCombo(aComboCount);
                }
            }
        }
    }
    private Stage mStage;
    /// <summary>
    /// Returns the index of the combo skill to trigger for the values crossed from pLastComboCount
    /// up to aComboCount, or -1. It also refreshes aPrevComboCount, aNextComboCount,
    /// aReadyToSkillIdx and aReadyToSkillPercent. Without combo skills it returns -1 and leaves
    /// those untouched.
    /// </summary>
    private int _UpdateNextComboCount(int pLastComboCount)
    {
        if (!aIsComboSkill)
        {
            return -1;
        }

        // A drop, such as a reset to 0, resets aPrevComboCount and makes the scan below empty.
        if(pLastComboCount > aComboCount)
        {
            aPrevComboCount = 0;
            pLastComboCount = aComboCount;
        }
        int aTempSpecIdx = -1;
        int aMaxComboBoundary = 0;
        // A spec triggers at a crossed value when that value is a multiple of its aComboCount; the
        // largest such count wins, with the later index winning ties. For example, with specs of 5
        // and 10 going from 8 to 10, both match at 10, the spec of 10 wins, and aPrevComboCount
        // becomes 10.
        for (int i = pLastComboCount+1; i <= aComboCount; i++)
        {
            for (int j = 0; j < aCharacterSpec.aComboSkillSpecs.Length; j++)
            {
                if (aCharacterSpec.aComboSkillSpecs[j] != null && i % aCharacterSpec.aComboSkillSpecs[j].aComboCount == 0
                    && aMaxComboBoundary <= aCharacterSpec.aComboSkillSpecs[j].aComboCount)
                {
                    aTempSpecIdx = j;
                    aMaxComboBoundary = aCharacterSpec.aComboSkillSpecs[j].aComboCount;
                    aPrevComboCount = i;
                }
            }
        }

        aReadyToSkillIdx = -1;
        aNextComboCount = aComboCount + 1;
        // Searches upward from aComboCount + 1 for the first value that some non-null spec
        // divides; the last matching index there becomes aReadyToSkillIdx. Starting from 10 with
        // specs of 5 and 10, the search stops at 15 on the spec of 5.
        while(true)
        {
            for (int i = 0; i < aCharacterSpec.aComboSkillSpecs.Length; i++)
            {
                if (aCharacterSpec.aComboSkillSpecs[i] != null && aNextComboCount % aCharacterSpec.aComboSkillSpecs[i].aComboCount == 0)
                {
                    aReadyToSkillIdx = i;
                }
            }

            if (aReadyToSkillIdx >= 0)
            {
                break;
            }

            aNextComboCount += 1;
        }

        // Progress between the last trigger and the next one: combo 12, prev 10 and next 15 give 2
        // * 100 / 5 = 40.
        aReadyToSkillPercent = (aComboCount - aPrevComboCount) * 100 / (aNextComboCount - aPrevComboCount);

        return aTempSpecIdx;
    }

    private void _PlaySkill(JumpSkillSpec pSkillSpec)
    {
        pSkillSpec.AffectPlayer(this);
    }

	//20160418
    private JumpAccOptionEffectAccum _GetAccOptionEffectAccum(JumpAccSpec.WorkCategory pWorkCategory)
    {
        // Accessory lookup for the JumpObject: it collects the options of the category whose
        // condition passes and returns null when there are none. One random draw with argument 100
        // is taken per option, in list order.
        List<JumpAccSpec> aAccOptions = aCharacter.GetAccOptions(pWorkCategory);
        if (aAccOptions == null)
        {
            return null;
        }

		// The condition values are indexed by ConditionType. Num sizes the array, so every type
		// below Num gets a slot, and the ones not set here stay 0.
		int[] aValue = new int[(int)JumpAccOptionCondition.ConditionType.Num];
		aValue[(int)JumpAccOptionCondition.ConditionType.Height] = aRecordHeight;
		aValue[(int)JumpAccOptionCondition.ConditionType.ComboCount] = aComboCount;
		aValue[(int)JumpAccOptionCondition.ConditionType.ComboBarrierCount] = aComboBarrierCount;
		aValue[(int)JumpAccOptionCondition.ConditionType.NormalJumpCount] = aNormalJumpCount;

		JumpAccOptionEffectAccum aAccEffectAccum = null;
        for (int i = 0; i < aAccOptions.Count; i++)
        {
            JumpAccSpec aAccOptionSpec = aAccOptions[i];
			if (aAccOptionSpec.aCondition.CheckCondition(aRoom.aIndividualRandom.Range(100), aValue))
			{
                if (aAccEffectAccum == null)
                {
                    aAccEffectAccum = new JumpAccOptionEffectAccum();
                }
                aAccEffectAccum.Accumulate(aAccOptionSpec);
			}
        }

        // A combo effect is not applied here; it is queued through _UpdateComboCountByAccEffect
        // and applied at the end of Update.
        if (aAccEffectAccum != null)
        {
            int aComboChange = aAccEffectAccum.Get(JumpAccOptionEffect.EffectType.Combo);
            if (aComboChange != 0)
            {
                _UpdateComboCountByAccEffect(pWorkCategory, aAccEffectAccum, aComboChange);
            }
        }

        return aAccEffectAccum;
    }

    private void _UpdateNormalJumpCount(int pChange)
    {
        aNormalJumpCount += pChange;
    }

    //20160307
    private void _UpdateComboCountByAccEffect(JumpAccSpec.WorkCategory pWorkCategory, JumpAccOptionEffectAccum pAccEffectAccum, int pChange)
    {
        //WorkCategory에 대한 예외 처리
        if (pWorkCategory == JumpAccSpec.WorkCategory.TrapHole)
        {
            // TrapHole repeats are blocked on the same platform and tile, and TrapBlock repeats on
            // the same platform regardless of tile. _UpdateLastBottomPlatformTile loosens these
            // guards when the player moves.
            if (mLastAccComboUpBottomPlatform == mLastBottomPlatform && mLastAccComboUpBottomPlatformTileIdx == mLastBottomPlatformTileIdx)
            {
                return;
            }
        }
        else if (pWorkCategory == JumpAccSpec.WorkCategory.TrapBlock)
        {
            if (mLastAccComboUpBottomPlatform == mLastBottomPlatform)
            {
                return;
            }
        }

        // Records where this grant happened and queues it; several grants before the next Update
        // add up, so +1 and +2 queue 3.
        mLastAccComboUpBottomPlatform = mLastBottomPlatform;
        mLastAccComboUpBottomPlatformTileIdx = mLastBottomPlatformTileIdx;
        
        mAccComboUpCount += pChange;

        if (aJumpObject.aOnAccOptionActivationDelegate != null)
        {
            aJumpObject.aOnAccOptionActivationDelegate.Invoke(pWorkCategory, pAccEffectAccum, JumpAccOptionEffect.EffectType.Combo, pChange);
        }
    }

    /// <summary>
    /// Tracks the player's current platform and tile. A null platform, or falling with tile -1, is
    /// ignored, so leaving a platform keeps the last one recorded.
    /// </summary>
    private void _UpdateLastBottomPlatformTile(JumpMapPlatform pLastBottomPlatform, int pLastTileIdx)
    {
        if(pLastBottomPlatform == null 
            || (aJumpObject.aJumpState == JumpObject.JumpState.Fall && pLastTileIdx == -1))
        {
            return;
        }

        // Moving off the platform of the last accessory grant clears both guard fields.
        if(mLastBottomPlatform == mLastAccComboUpBottomPlatform && mLastBottomPlatform != pLastBottomPlatform)
        {
            mLastAccComboUpBottomPlatform = null;
            mLastAccComboUpBottomPlatformTileIdx = int.MinValue; //이동을 했다면 조건을 의심하지 않음
        }

        if(pLastTileIdx != -1 && mLastBottomPlatformTileIdx != pLastTileIdx)
        {
            mLastAccComboUpBottomPlatformTileIdx = int.MinValue; //타일의 변했다면 조건을 의심하지 않음
        }

        mLastBottomPlatform = pLastBottomPlatform;
        mLastBottomPlatformTileIdx = pLastTileIdx;
    }

    /// <summary>
    /// 튜토리얼 중 사망 시 부활 처리
    /// </summary>
    private bool _TutorialReviveCheck()
    {
        // Returns true when a tutorial death is absorbed, which makes Update return before setting
        // a game-over state. Only player 0 in a tutorial room qualifies, and only with a stage
        // running StageLocalProtocol whose bot check does not report true.
        if(aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
        {
            if (GameConfig.get.aUseBETutorialVersion2 == 0 || GameConfig.get.aUseBETutorialVersion2 == 2)
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();
                if (sstage == null)
                {
                    return false;
                }

                //소켓번호 : 스크립트 타입
                if (sstage.aJumpProtocol.GetType() != typeof(StageLocalProtocol))
                {
                    return false;
                }

                //rival을 잘못찾았을대 부활 방지.
                if (((StageLocalProtocol)sstage.aJumpProtocol).TutorialReviveCheckBotPlayer() == true)
                {
                    return false;
                }
                
                // The no-pause revive message is created once per stage and then reused. An open
                // combo-miss message is hidden so the two do not show together.
                if( GameManager.main.vUserData.GetTempClearTutorialID( TUTORIAL_ID.TUTORIAL_BE_REVIVAL_NO_PAUSE ) == 0 )
                {
                    //부활 튜토리얼 메시지 추가
                    if (GameConfig.get.aUseBETutorialVersion2 == 0 || GameConfig.get.aUseBETutorialVersion2 == 2)
                    {
                        if (sstage.aReviveMsg == null)
                        {
                            string sPrefabPath = "Prefabs0/Tutorial/Tutorial_Prefab_v2_Revive_NoPause";
                            GameObject sAsset = Resources.Load(sPrefabPath) as GameObject;
                            GameObject canvas = GameObject.Find("CanvasTransRoot");
                            sstage.aReviveMsg = ObjectUtil.AddChild(canvas, sAsset);
                        }
                        sstage.aReviveMsg.SetActive(true);

                        if (sstage.aComboMissMsg != null)
                        {
                            if (sstage.aComboMissMsg.activeSelf)
                            {
                                sstage.aComboMissMsg.SetActive(false);
                            }
                        }
                    }
                }
                
                OnTutorialRevive();
                return true;
            }
            else
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();
                if (sstage == null)
                {
                    return false;
                }

                //소켓번호 : 스크립트 타입
                if (sstage.aJumpProtocol.GetType() != typeof(StageLocalProtocol))
                {
                    return false;
                }

                //rival을 잘못찾았을대 부활 방지.
                if (((StageLocalProtocol)sstage.aJumpProtocol).TutorialReviveCheckBotPlayer() == true)
                {
                    return false;
                }

                // In the first tutorial, the first death only opens the revive prefab and pauses,
                // returning true without OnTutorialRevive. During the combo-10-fail tutorial it
                // returns true and does nothing else.
                if (GameManager.main.vUserData.IsFirstTutorial())
                {
                    //처음 사망시에 튜토리얼 메시지 출력
                    if (sstage.aTutorialFirstDie == false)
                    {
                        if(GameManager.main.vTutorialMgr.aActiveTutorial != null)
                        {
                            if(GameManager.main.vTutorialMgr.aActiveTutorial.vTutorialID == (int)TUTORIAL_ID.TUTORIAL_V2_BE_COMBO_10_FAIL)
                            {
                                return true;
                            }
                        }
                        GameManager.main.vTutorialMgr.CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_v2_Revive", false);
                        sstage.aTutorialPause = true;
                        sstage.aTutorialTouch = true;
                        return true;
                    }
                }
                // firstTuto가 아닌 두번째, 세번째(기본적인 튜토리얼만) 튜토리얼일 경우
                else
                {
                    // In later tutorials with one win, a living bot means an immediate revive;
                    // otherwise the message is shown once per stage before reviving. With two wins
                    // only the message step differs, and other win counts just revive.
                    if (GameManager.main.vUserData.aTutorialWinCount == 1)
                    {
                        if (((StageLocalProtocol)sstage.aJumpProtocol).IsDeadBotPlayer() == false)
                        {
                            OnTutorialRevive();
                            return true;
                        }
                        else
                        {
                            if (sstage.aTutorialFirstDie == false)
                            {
                                sstage.aTutorialFirstDie = true;
                                string sPrefabPath = "Prefabs0/Tutorial/Tutorial_Prefab_v2_Revive_NoPause";
                                GameObject sAsset = Resources.Load(sPrefabPath) as GameObject;
                                GameObject canvas = GameObject.Find("CanvasTransRoot");
                                sstage.aReviveMsg = ObjectUtil.AddChild(canvas, sAsset);
                            }
                        }
                    }
                    else if (GameManager.main.vUserData.aTutorialWinCount == 2)
                    {
                        if (sstage.aTutorialFirstDie == false)
                        {
                            sstage.aTutorialFirstDie = true;
                            string sPrefabPath = "Prefabs0/Tutorial/Tutorial_Prefab_v2_Revive_NoPause";
                            GameObject sAsset = Resources.Load(sPrefabPath) as GameObject;
                            GameObject canvas = GameObject.Find("CanvasTransRoot");
                            sstage.aReviveMsg = ObjectUtil.AddChild(canvas, sAsset);
                        }
                    }
                }

                OnTutorialRevive();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Revival plays the barrier jump skill, and only for player 0 in a tutorial room.
    /// </summary>
    public void OnTutorialRevive()
    {
        if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
        {
            _PlaySkill(aCharacterSpec.aBarrierJumpSkillSpec);
        }
    }

    private bool _TutorialJumpCheck()
    {
        // Returns true for player 0 in a tutorial room whatever else happens, which makes callers
        // skip the combo reset. The rest only shows tutorial messages.
        bool isTutorial = false;

        if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
        {
            isTutorial = true;
        }

        if (isTutorial && GameConfig.get.aUseBETutorialVersion2 == 1)
        {
            string sPrefabPath = string.Empty;
            // The combo-10-fail prefab shows when the combo plus the buff bonus was at least 10 at
            // the moment of the miss.
            if (GameManager.main.vUserData.IsFirstTutorial()
                && (aComboCount + aJumpObject.aBuffJumpCountAdd >= 10)
                && GameManager.main.vUserData.GetTempClearTutorialID(TUTORIAL_ID.TUTORIAL_V2_BE_COMBO_10_FAIL) == 0)
            {
                sPrefabPath = "Prefabs0/Tutorial/Tutorial_Prefab_v2_Combo10Fail";
            }

            if (!string.IsNullOrEmpty(sPrefabPath))
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();

                if (sstage != null)
                {
                    GameManager.main.vTutorialMgr.CreateTutorialPrefab(sPrefabPath, false);
                    sstage.aTutorialPause = true;
                    sstage.aTutorialTouch = true;
                }
            }
        }
        else if(isTutorial)
        {
            if (GameConfig.get.aUseBETutorialVersion2 == 2 || GameConfig.get.aUseBETutorialVersion2 == 0)
            {
                if (!GameManager.main.vUserData.IsClearTutorial())
                {
                    Stage sstage = GameObject.FindObjectOfType<Stage>();
                    if (sstage == null)
                    {
                        return false;
                    }

                    //소켓번호 : 스크립트 타입
                    if (sstage.aJumpProtocol.GetType() != typeof(StageLocalProtocol))
                    {
                        return false;
                    }
                    
                    if(GameConfig.get.aUseBETutorialVersion2 == 0 && GameManager.main.vTutorialMgr.aActiveTutorial != null)
                    {
                        return false;
                    }
                    if (sstage.aComboMissMsg == null)
                    {
                        string sPrefabPath = "Prefabs0/Tutorial/Tutorial_Prefab_v3_ComboMiss_NoPause";
                        GameObject sAsset = Resources.Load(sPrefabPath) as GameObject;
                        GameObject canvas = GameObject.Find("CanvasTransRoot");
                        sstage.aComboMissMsg = ObjectUtil.AddChild(canvas, sAsset);
                        sstage.aComboMissMsg.SetActive(false);
                    }

                    // The combo-miss message is shown only while no revive message is visible.
                    if (sstage.aReviveMsg == null || (sstage.aReviveMsg != null && !sstage.aReviveMsg.activeSelf))
                    {
                        sstage.aComboMissMsg.SetActive(true);
                    }
                }
            }
        }
        
        return isTutorial;
    }

    private bool _TutorialSkillUseCheck(JumpSkillSpec pSkill)
    {
        // In tutorial version 1, holds back the first combo skill until the skill-info prefab is
        // done. It returns true even when no stage is found, and in that case nothing is saved for
        // OnActiveTutorialSkill.
        if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0
             && !GameManager.main.vUserData.IsClearTutorial() && GameConfig.get.aUseBETutorialVersion2 == 1)
        {
            if( GameManager.main.vUserData.GetTempClearTutorialID( TUTORIAL_ID.TUTORIAL_V2_BE_FIRST_USE_SKILL ) == 0 )
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();

                if (sstage != null)
                {
                    GameManager.main.vTutorialMgr.CreateTutorialPrefab("Prefabs0/Tutorial/Tutorial_Prefab_v2_SkillInfo", false);
                    sstage.aTutorialPause = true;
                    sstage.aTutorialTouch = true;

                    mTutorialSaveSkill = pSkill;
                }

                return true; //Active 안함.
            }
        }

        return false;
    }

    /// <summary>
    /// Plays and clears the skill held back by _TutorialSkillUseCheck; does nothing when no skill
    /// is saved.
    /// </summary>
    public void OnActiveTutorialSkill()
    {
        if (mTutorialSaveSkill != null)
        {
            mTutorialSaveSkill.AffectPlayer(this);
            mTutorialSaveSkill = null;
        }
    }

    private JumpSkillSpec mTutorialSaveSkill; 

    private void _TutorialSkillJumpCheck()
    {
        // After a skill-jump landing in a tutorial, this hides the revive message. In the first
        // tutorial of version 0, phases 3 and 4 instead advance and pause; in version 2 the
        // mission center display is also turned off.
        if (aRoom.aGameMode == GameMode.Tutorial && aPlayerIdx == 0)
        {
            if (GameManager.main.vUserData.IsFirstTutorial() && GameConfig.get.aUseBETutorialVersion2 == 0)
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();
                if (sstage != null && GameManager.main.vTutorialMgr.aActiveTutorial != null)
                {
                    if (GameManager.main.vTutorialMgr.aActiveTutorial.aNowIdx == 3 || GameManager.main.vTutorialMgr.aActiveTutorial.aNowIdx == 4)
                    {
                        //무조건 First 튜토리얼 인 경우임!!!
                        if (sstage.aControlTutorialEnd == true)
                        {
                            return;
                        }
                        GameManager.main.vTutorialMgr.aActiveTutorial.PlayNextPhase();
                        sstage.aTutorialPause = true;
                        return;
                    }
                }
                if (sstage != null && sstage.aReviveMsg != null)
                {
                    sstage.aReviveMsg.SetActive(false);
                }
                return;
            }
            else if (GameConfig.get.aUseBETutorialVersion2 == 1)
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();
                if (sstage != null && sstage.aReviveMsg != null)
                {
                    sstage.aReviveMsg.SetActive(false);
                }
                
                return;
            }
            else if(GameConfig.get.aUseBETutorialVersion2 == 2)
            {
                Stage sstage = GameObject.FindObjectOfType<Stage>();
                if(sstage != null && sstage.aTutorialMission != null)
                {
                    sstage.aTutorialMission.SetInActiveCenter();
                }

                if (sstage != null && sstage.aReviveMsg != null)
                {
                    sstage.aReviveMsg.SetActive(false);
                }
                return;
            }
            
        }
    }
}
