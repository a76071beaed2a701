/*
 * Simulates one jumping object on a platform map in integer units, which ToWorldString scales by
 * 0.001 for display. It covers horizontal walking that bounces between the character's X limits,
 * gravity-driven normal jumps, scripted skill rises, falling through platforms, landing, conveyors
 * and platform traps. The room calls OnCreateObject to register and set up a pooled instance, then
 * calls Update once per tick with the elapsed delta. NormalJump and SkillJump start jumps, and
 * Update picks horizontal, flying or landed vertical motion from aIsBottomLanding, a hold-move
 * timer and a position lock. Outcomes are reported through the public delegates and the platform's
 * tile callbacks, and Backup and LoadBackup copy the mutable state to and from a single in-object
 * snapshot.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Pooled object that is reused across OnCreateObject and OnPoolingDispose cycles, so
/// OnCreateObject resets every per-use field.
/// </summary>
public class JumpObject : PoolingObject, IJumpBackup
{
    /// <summary>
    /// Jump phase. None covers standing and also walking off an edge without jumping; landing
    /// always resets it to None, and only _ProcessTrapEvent sets Fall.
    /// </summary>
    public enum JumpState
    {
        None         = 0,
        NormalJump   = 1,
        SkillJump    = 2,
        Fall         = 3,
    }

    /// <summary>
    /// The update node wraps this instance once and is kept across pooling reuse. aIsValid stays
    /// false until OnCreateObject registers the object, so Update does nothing before then.
    /// </summary>
    public JumpObject()
    {
        aUpdateNode = new LinkedListNode<JumpObject>(this);
        aIsValid = false;
    }

    public JumpRoom aRoom { get; private set; }

    public uint aGuid { get; private set; }

    /// <summary>
    /// True from OnCreateObject until Destroy; while false, Update returns false without moving
    /// anything.
    /// </summary>
    public bool aIsValid { get; private set; }

    public JumpCharacter aCharacter { get; set; }

    public JumpCharacterSpec aCharacterSpec { get; set; }

    public bool aIsNetworkUpdating { get; private set; }

    public bool aIsBot { get; private set; }

    public string aName { get; set; }

    public LinkedListNode<JumpObject> aUpdateNode { get; private set; }

    /// <summary>
    /// Platform the object stands on, or the one it is currently falling towards. The flying step
    /// replaces it as the object rises past platforms or falls below them.
    /// </summary>
    public JumpMapPlatform aBottomPlatform { get; private set; }

    /// <summary>
    /// True while standing on aBottomPlatform; Update uses it to choose between the flying and the
    /// landed vertical step.
    /// </summary>
    public bool aIsBottomLanding { get; private set; }

    public JumpState aJumpState { get; private set; }
    /// <summary>
    /// Set once a rising object is at least GameConfig aBigJumpHeightOffset above mJumpStartY.
    /// While it is set, falling pulls the map's bottom flame scroll down, and landing clears it.
    /// </summary>
    public bool aIsBigJump { get; private set; }

    /// <summary>
    /// True while a hold-move delay runs; during that delay Update skips all horizontal and
    /// vertical stepping.
    /// </summary>
    public bool aIsHoldingMove
    {
        get
        {
            return mHoldMoveTimer > 0;
        }
    }

    public CoordXY aCoord
    {
        get
        {
            return mCoord;
        }
    }

    public int aCoordX
    {
        get
        {
            return mCoord.x;
        }
    }

    public int aCoordY
    {
        get
        {
            return mCoord.y;
        }
    }

    public CoordXY aLastCoord
    {
        get
        {
            return mLastCoord;
        }
    }

    public int aLastCoordX
    {
        get
        {
            return mLastCoord.x;
        }
    }

    public int aLastCoordY
    {
        get
        {
            return mLastCoord.y;
        }
    }

    /// <summary>
    /// Update copies mCoord into mLastCoord before moving, so these min/max pairs bound the path
    /// covered in the last tick. For example, a last x of 500 and a current x of 800 give a minimum
    /// of 500 and a maximum of 800.
    /// </summary>
    public int aMinMoveCoordX
    {
        get
        {
            return mCoord.x > mLastCoord.x ? mLastCoord.x : mCoord.x;
        }
    }

    public int aMaxMoveCoordX
    {
        get
        {
            return mCoord.x < mLastCoord.x ? mLastCoord.x : mCoord.x;
        }
    }

    public int aMinMoveCoordY
    {
        get
        {
            return mCoord.y > mLastCoord.y ? mLastCoord.y : mCoord.y;
        }
    }

    public int aMaxMoveCoordY
    {
        get
        {
            return mCoord.y < mLastCoord.y ? mLastCoord.y : mCoord.y;
        }
    }

    public int aHalfWidth { get; private set; }

    public int aHeight { get; private set; }

    public int aMass { get; private set; }

    /// <summary>
    /// Unsigned horizontal speed after platform, bonus and buff scaling, recomputed on each
    /// horizontal step; the sign of aVelocityX alone gives the direction.
    /// </summary>
    public int aObjectSpeedX { get; private set; }

    public int aVelocityX { get; private set; }

    /// <summary>
    /// Positive values rise. During a skill rise this holds the average rise speed, while the
    /// position itself follows the skill curve.
    /// </summary>
    public int aVelocityY { get; private set; }

    /// <summary>
    /// Predicted rise height and apex Y, both computed when a normal or skill jump starts.
    /// </summary>
    public int aJumpUpDistance { get; private set; }

    public int aJumpUpExpectationY { get; private set; }

    /// <summary>
    /// Percent applied to jump speed on Spring platforms; OnCreateObject sets it to 100, which
    /// leaves the speed unchanged.
    /// </summary>
    public int aSpringJumpBonusPercent { get; set; }

    public int aPassiveJumpSpeedAdd { get; set; }

    /// <summary>
    /// Buff scales are per-mille, where 1000 leaves a value unchanged; the Add values are flat.
    /// ResetBuffStat restores these neutral values.
    /// </summary>
    public int aBuffMoveSpeedScale { get; set; }

    public int aBuffJumpSpeedScale { get; set; }

    public int aBuffMoveSpeedAdd { get; set; }

    public int aBuffJumpSpeedAdd { get; set; }

    public int aBuffJumpCountAdd { get; set; }

    /// <summary>
    /// Every callback is optional: each one is checked for null before it is invoked, and
    /// OnPoolingDispose clears all of them.
    /// </summary>
    public delegate void OnJumpingDelegate(JumpSkillSpec pSkillSpec, int pJumpCount);
    public OnJumpingDelegate aOnJumpingDelegate { get; set; }

    public delegate void OnTakingOffDelegate(JumpSkillSpec pSkillSpec);
    public OnTakingOffDelegate aOnTakingOffDelegate { get; set; }

    public delegate void OnFallingDelegate();
    public OnFallingDelegate aOnFallingDelegate { get; set; }

    public delegate void OnPreLandingDelegate();
    public OnPreLandingDelegate aOnPreLandingDelegate { get; set; }

    public delegate void OnLandingDelegate(JumpSkillSpec pSkillSpec);
    public OnLandingDelegate aOnLandingDelegate { get; set; }

    public delegate void OnSkillCastingDelegate(JumpSkillSpec pSkillSpec);
    public OnSkillCastingDelegate aOnSkillCastingDelegate { get; set; }

    public delegate int OnGetSkillJumpCountDelegate(JumpSkillSpec pSkillSpec);
    public OnGetSkillJumpCountDelegate aOnGetSkillJumpCountDelegate { get; set; }

    public delegate void OnSkillActivationDelegate(JumpSkillSpec pSkillSpec);
    public OnSkillActivationDelegate aOnSkillActivationDelegate { get; set; }

    public delegate void OnBottomPlatformLandingDelegate(JumpMapPlatform pLastBottomPlatform, JumpMapPlatform pLandingBottomPlatform, JumpState pLastJumpState, bool pIsComboUpJump);
    public OnBottomPlatformLandingDelegate aOnBottomPlatformLandingDelegate { get; set; }

    public delegate void OnFallDownDelegate();
    public OnFallDownDelegate aOnFallDownDelegate { get; set; }

    public System.Func<JumpAccSpec.WorkCategory, JumpAccOptionEffectAccum> aOnGetAccOptionEffectAccumDelegate { get; set; }

    public System.Action<int> aOnUpdateNormalJumpCountDelegate { get; set; }
    public System.Action<JumpMapPlatform, int> aOnUpdateLastBottomPlatformTileDelegate { get; set; }
    public System.Action<JumpAccSpec.WorkCategory, JumpAccOptionEffectAccum, JumpAccOptionEffect.EffectType, int> aOnAccOptionActivationDelegate { get; set; }

    /// <summary>
    /// Skill being cast or played; it is null during a normal jump. After landing it is kept only
    /// for skills with aIsLandingMovement, and only until their post-landing hold ends in Update.
    /// </summary>
    public JumpSkillSpec aPlayingSkillSpec { get; private set; }

    public int aNetworkingJumpInputCount { get; set; }
    public bool aUseNetworkingJumpInput { get; set; }

    /// <summary>
    /// Trap event currently in effect, set by _ProcessTrapEvent and cleared on landing. While it is
    /// not None, the rising scan and the landed step skip new trap checks.
    /// </summary>
    public JumpMapPlatformTrapEvent aMapPlatformTrapEvent { get; private set; }

    /// <summary>
    /// When set, _InitSkillJump passes the apex Y, the horizontal velocity and
    /// aSafeSkillJumpLandingLimit to the map.
    /// </summary>
    public bool aIsSafeSkillJumpLanding { get; set; }
    public int aSafeSkillJumpLandingLimit { get; set; }

    /// <summary>
    /// While true, Update skips horizontal and vertical stepping; it is driven by the jump-up
    /// interval timers during skill playback.
    /// </summary>
    public bool aIsPositionLock { get; private set; }

    /// <summary>
    /// The values are raw internal integers, so the 0.00 formats always print zero fractional
    /// digits.
    /// </summary>
    public override string ToString()
    {
        return string.Format("JumpObject<Coord:({0:0.00},{1:0.00}) Size:({2:0.00},{3:0.00}) Velocity:({4:0.00},{5:0.00})>",
                             mCoord.x, mCoord.y, aHalfWidth * 2, aHeight, aVelocityX, aVelocityY);
    }

    /// <summary>
    /// Gives the same text as ToString, with every value multiplied by 0.001 to turn internal units
    /// into world units.
    /// </summary>
    public string ToWorldString()
    {
        return string.Format("JumpObject<Coord:({0:0.00},{1:0.00}) Size:({2:0.00},{3:0.00}) Velocity:({4:0.00},{5:0.00})>",
                             mCoord.x * 0.001f, mCoord.y * 0.001f, aHalfWidth * 2 * 0.001f, aHeight * 0.001f, aVelocityX * 0.001f, aVelocityY * 0.001f);
    }

    /// <summary>
    /// Must run before Update. It registers the object under pGuid in the room's object dictionary
    /// and starts it landed, with no jump, neutral buffs and zero vertical speed, on the platform
    /// that mMap.SearchHighestPlatform returns for its Y. pVelocityX sets both the base horizontal
    /// speed and its direction.
    /// </summary>
    public void OnCreateObject(JumpRoom pRoom, uint pGuid, JumpCharacter pCharacter, CoordXY pCoord, int pHalfWidth, int pHeight, int pMass, int pVelocityX, bool pIsNetworkUpdating, bool pIsBot)
    {
        aRoom = pRoom;
        mMap = pRoom.aMap;

        aGuid = pGuid;
        aRoom.aObjectDictionary.Add(aGuid, this);

        aIsValid = true;

        aCharacter = pCharacter;
        aCharacterSpec = aCharacter.aJumpCharacterSpec;

        aIsNetworkUpdating = pIsNetworkUpdating;
        aIsBot = pIsBot;

        aName = string.Empty;

        mCoord = pCoord;
        if (mCoord.y < 0)
        {
            mCoord.y = 0;
        }
        // Setting mLastCoord here makes the first tick's movement span start at the spawn point.
        mLastCoord = mCoord;
        aHalfWidth = pHalfWidth;
        aHeight = pHeight;
        aMass = pMass;
        aObjectSpeedX = pVelocityX;
        aVelocityX = pVelocityX;
        mSpeedXExtra1000 = 0;
        aVelocityY = 0;
        mGravityAccelExtra1000000 = 0;
        mSpeedYExtra1000 = 0;
        mConveyerXExtra1000 = 0;
        mSkillJumpUpTimer = 0;
        mAccEffectJumpUpDistance = 0;

        aSpringJumpBonusPercent = 100;
        aPassiveJumpSpeedAdd = 0;

        ResetBuffStat();

        aBottomPlatform = mMap.SearchHighestPlatform(mCoord.y);
        mLastBottomPlatform = aBottomPlatform;

        // The index is reset to -1 before the update call, so no leave callback is sent for a tile
        // index left over from a previous use of this pooled instance.
        mLastBottomPlatformTileIdx = -1;
        _UpdateLastBottomPlatformTileIdx(aBottomPlatform.GetTileIdx(mCoord.x, aCharacterSpec));

        // The object starts landed, so the first moving Update runs the landed step and checks the
        // start tile at once.
        aIsBottomLanding = true;

        mIsTakingOff = false;
        mIsLandingJump = false;
        mIsPreLandingInvoked = false;
        mPreLandingJumpTimer = 0;

        aJumpState = JumpState.None;
        aIsBigJump = false;
        aJumpUpDistance = 0;
        aJumpUpExpectationY = mCoord.y;

        mHoldMoveTimer = 0;
        mIsJumpHoldMoveTimer = false;

        mJumpUpIdx = 0;
        mJumpUpIntervalPositionLockTimer = 0;
        mJumpUpIntervalPositionUnLockTimer = 0;

        aPlayingSkillSpec = null;

        aMapPlatformTrapEvent = JumpMapPlatformTrapEvent.None;

        aIsPositionLock = false;

        aUseNetworkingJumpInput = false;
        aNetworkingJumpInputCount = 0;
    }

    /// <summary>
    /// Teardown runs in this order: leave the current tile while aBottomPlatform is still set,
    /// unregister through Destroy, notify the room, then drop the platform references and every
    /// callback so the pooled instance keeps nothing from this use.
    /// </summary>
    protected override void OnPoolingDispose()
    {
        if (aBottomPlatform != null)
        {
            _UpdateLastBottomPlatformTileIdx(-1);
        }

        Destroy();

        if (aRoom != null)
        {
            aRoom.OnDestroyObject(this);
        }
        aRoom = null;

        mMap = null;
        aBottomPlatform = null;
        mLastBottomPlatform = null;

        aOnJumpingDelegate = null;
        aOnTakingOffDelegate = null;
        aOnFallingDelegate = null;
        aOnPreLandingDelegate = null;
        aOnLandingDelegate = null;
        aOnSkillCastingDelegate = null;
        aOnGetSkillJumpCountDelegate = null;
        aOnSkillActivationDelegate = null;
        aOnBottomPlatformLandingDelegate = null;
        aOnFallDownDelegate = null;
        aOnGetAccOptionEffectAccumDelegate = null;
        aOnUpdateNormalJumpCountDelegate = null;
        aOnUpdateLastBottomPlatformTileDelegate = null;
        aOnAccOptionActivationDelegate = null;
    }

    /// <summary>
    /// Unregisters only once; later calls return early because aIsValid is already false. The room
    /// reference stays until OnPoolingDispose.
    /// </summary>
    public void Destroy()
    {
        if (aIsValid == false)
        {
            return;
        }
            
        aIsValid = false;
        if (aRoom != null)
        {
            aRoom.aObjectDictionary.Remove(aGuid);
        }
    }

    /// <summary>
    /// Advances the object by one tick of pUpdateDelta and returns false only for an invalid
    /// object. Each tick it records the last coordinates, advances the skill position-lock timers,
    /// and then either moves (when no hold runs and no lock is set) or counts the hold down. Last,
    /// it counts down the buffered pre-landing jump.
    /// </summary>
    public bool Update(int pUpdateDelta)
    {
        if (aIsValid == false)
        {
            return false;
        }

        mLastCoord = mCoord;

        // Position-lock cycle for skills with aIsJumpUpIntervalPositionLock. When the lock timer
        // expires, the object freezes for the next aJumpUpIntervalTimes entry; when that expires,
        // the object is freed and the lock timer restarts while gaps remain. With mSkillJumpCount
        // 3, the pauses use entries 0 and 1; after the second unlock mJumpUpIdx is 2, which is not
        // below 2, so the cycle stops.
        if (aPlayingSkillSpec != null)
        {
            if (mJumpUpIntervalPositionLockTimer > 0)
            {
                mJumpUpIntervalPositionLockTimer -= pUpdateDelta;
                if (mJumpUpIntervalPositionLockTimer <= 0)
                {
                    aIsPositionLock = true;
                    
                    mJumpUpIntervalPositionUnLockTimer = aPlayingSkillSpec.aSkillJumpParam.aJumpUpIntervalTimes[mJumpUpIdx];

                    mJumpUpIdx += 1;
                }
            }
            
            if (mJumpUpIntervalPositionUnLockTimer > 0)
            {
                mJumpUpIntervalPositionUnLockTimer -= pUpdateDelta;
                if (mJumpUpIntervalPositionUnLockTimer <= 0)
                {
                    aIsPositionLock = false;
                    
                    if (mJumpUpIdx < mSkillJumpCount - 1)
                    {
                        mJumpUpIntervalPositionLockTimer = aPlayingSkillSpec.aSkillJumpParam.aJumpUpTime;
                    }
                }
            }
        }

        // Nothing moves while position-locked, including the skill rise, because its timer only
        // counts down inside the flying step.
        if (mHoldMoveTimer <= 0)
        {
            if (aIsPositionLock == false)
            {
                // JumpBalancePlatformSpec decides whether the active trap event blocks walking;
                // vertical motion continues either way.
                if (JumpBalancePlatformSpec.CheckBlockHorizontalMove(aMapPlatformTrapEvent) == false)
                {
                    _UpdateHorizontalMove(pUpdateDelta);
                }

                if (aIsBottomLanding == false)
                {
                    _UpdateVerticalFlyingMove(pUpdateDelta);
                }
                else
                {
                    _UpdateVerticalLandingMove(pUpdateDelta);
                }
            }
        }
        else
        {
            // End-of-hold handling runs in a fixed order: the normal-jump takeoff notice comes
            // first, then the landing-movement skill is ended, then a still-pending skill is
            // activated.
            mHoldMoveTimer -= pUpdateDelta;
            if (mHoldMoveTimer <= 0)
            {
                // A normal jump sets this flag; the takeoff callback fires only when its hold ends
                // and flying actually begins.
                if (mIsTakingOff == true)
                {
                    mIsTakingOff = false;

                    if (aOnTakingOffDelegate != null)
                    {
                        aOnTakingOffDelegate(aPlayingSkillSpec);
                    }
                }

                // A hold started by landing a landing-movement skill ends that skill here. Any
                // spec still set afterwards comes from SkillJump's pre-activation hold.
                if (mIsJumpHoldMoveTimer == true)
                {
                    mIsJumpHoldMoveTimer = false;
                    aPlayingSkillSpec = null;
                }

                if (aPlayingSkillSpec != null)
                {
                    if (aOnSkillActivationDelegate != null)
                    {
                        aOnSkillActivationDelegate(aPlayingSkillSpec);
                    }

                    // Interval playback restarts from the first aJumpUpIntervalTimes entry.
                    mJumpUpIdx = 0;

                    if (aPlayingSkillSpec.aSkillJumpParam.aIsJumpUpIntervalPositionLock == true)
                    {
                        mJumpUpIntervalPositionLockTimer = aPlayingSkillSpec.aSkillJumpParam.aJumpUpTime;

                        Logger.Log("mJumpUpIntervalPositionLockTimer=" + mJumpUpIntervalPositionLockTimer, false);
                    }
                }
            }
            else if (mIsHoldMoveOnPlatform == true && aBottomPlatform != null)
            {
                mCoord.x = aBottomPlatform.aCenterX + mHoldMovePlatformOffset;
            }
        }

        // The buffer counts down on every tick, holds included. The landed step fires the buffered
        // jump only if the buffer is still positive when that step runs.
        if (mPreLandingJumpTimer > 0)
        {
            mPreLandingJumpTimer -= pUpdateDelta;
        }

        return true;
    }

    public void ResetBuffStat()
    {
        aBuffMoveSpeedScale = 1000;
        aBuffJumpSpeedScale = 1000;
        aBuffMoveSpeedAdd = 0;
        aBuffJumpSpeedAdd = 0;
        aBuffJumpCountAdd = 0;
    }

    /// <summary>
    /// Counts as a boost when the jump scale is above 1000 (×1.0) or the flat jump add is positive.
    /// </summary>
    public bool CheckIsJumpBoost()
    {
        return aBuffJumpSpeedScale > 1000 || aBuffJumpSpeedAdd > 0;
    }

    /// <summary>
    /// Returns true both when a jump starts and when an airborne press is only buffered for
    /// landing.
    /// </summary>
    public bool NormalJump(int pChargePercent, bool pIsForceJump)
    {
        return _InitNormalJump(pChargePercent, pIsForceJump);
    }

    /// <summary>
    /// The object leaves the ground at once, but the rise waits for the pre-activation hold.
    /// Setting mSkillJumpCount to 0 and mSkillJumpUpTimer to int.MaxValue makes the first flying
    /// step after the hold call _InitSkillJump. Any buffered normal jump is dropped.
    /// </summary>
    public void SkillJump(JumpSkillSpec pSkillSpec)
    {
        mPreLandingJumpTimer = 0;
        mSkillJumpCount = 0;
        mIsJumpHoldMoveTimer = false;

        _SetHoldMoveTimer(pSkillSpec.aPreActivationDelay, false);

        mJumpStartY = mCoord.y;

        aPlayingSkillSpec = pSkillSpec;

        // The skill starts with no downward speed; an upward speed is kept.
        if (aVelocityY < 0)
        {
            aVelocityY = 0;
        }

        aJumpState = JumpState.SkillJump;

        aIsBottomLanding = false;

        mSkillJumpUpTimer = int.MaxValue;

        // Rewind stays prohibited until the landing turns this into ProcessDelayed.
        aRoom.aRewindState = JumpRoom.RewindState.Prohibit;

        if (aOnSkillCastingDelegate != null)
        {
            aOnSkillCastingDelegate(aPlayingSkillSpec);
        }

        // Combo skills read their jump-distance bonus now: SkillA for the SuperJump visual
        // handler, SkillB otherwise. _InitSkillJump adds it once and clears it, and a non-zero
        // read also fires aOnAccOptionActivationDelegate.
        if (aPlayingSkillSpec != null && aPlayingSkillSpec.aActivationType == JumpSkillActivationType.Combo)
        {
            if (aPlayingSkillSpec.aVisualHandlerName == "SuperJump")
            {
                mAccEffectJumpUpDistance = GetAccOptionEffect(JumpAccSpec.WorkCategory.SkillA, JumpAccOptionEffect.EffectType.JumpDistance);
            }
            else
            {
                mAccEffectJumpUpDistance = GetAccOptionEffect(JumpAccSpec.WorkCategory.SkillB, JumpAccOptionEffect.EffectType.JumpDistance);
            }
        }
    }

    /// <summary>
    /// Gives the apex height for launch speed pVelocityY under map gravity scaled by aMass
    /// per-mille, using t = v/-g and d = v·t + g·t²/2 with t in thousandths. With scaled gravity
    /// -10000 and v 5000, t is 500 and d = (2,500,000 − 1,250,000)/1000 = 1250, which equals
    /// v²/(2|g|). A non-positive speed returns 0, and a positive result needs negative scaled
    /// gravity.
    /// </summary>
    public int GetJumpUpDistance(int pVelocityY)
    {
        if (pVelocityY <= 0)
        {
            return 0;
        }

        // Long arithmetic keeps the products of gravity, mass and squared time from overflowing
        // int.
        long gravityAccel = (long) mMap.aGravityAccel * aMass / 1000L;
        long durationTimeCoeff = pVelocityY * 1000L / -gravityAccel;
        long jumpUpDistance = (durationTimeCoeff * pVelocityY + gravityAccel * durationTimeCoeff * durationTimeCoeff / 2000L) / 1000L;

        return (int) jumpUpDistance;
    }

    /// <summary>
    /// Returns one effect type's accumulated value for a category, or 0 when there is no
    /// accumulator. Every non-zero value other than Combo fires aOnAccOptionActivationDelegate on
    /// each call, so a per-tick query such as the mud check notifies on every tick.
    /// </summary>
    public int GetAccOptionEffect(JumpAccSpec.WorkCategory pWorkCategory, JumpAccOptionEffect.EffectType pEffectType)
    {
        JumpAccOptionEffectAccum effectAccum = GetAccOptionEffect(pWorkCategory);
        if (effectAccum == null)
        {
            return 0;
        }

        int value = effectAccum.Get(pEffectType);
        if (value != 0 && pEffectType != JumpAccOptionEffect.EffectType.Combo)
        {
            if (aOnAccOptionActivationDelegate != null)
            {
                aOnAccOptionActivationDelegate(pWorkCategory, effectAccum, pEffectType, value);
            }
        }

        return value;
    }

    /// <summary>
    /// Overwrites the single snapshot with the mutable simulation state, including private timers
    /// and the sub-unit remainders, so a restore resumes with the same carries. Room, map,
    /// character, character spec, name, spring bonus, passive jump add, the network input fields
    /// and the delegates are not copied.
    /// </summary>
    public void Backup()
    {
        mBackupBottomPlatform = aBottomPlatform;
        mBackupIsBottomLanding = aIsBottomLanding;
        mBackupJumpState = aJumpState;
        mBackupIsBigJump = aIsBigJump;

        mBackupObjectSpeedX = aObjectSpeedX;
        mBackupVelocityX = aVelocityX;
        mBackupVelocityY = aVelocityY;
        mBackupJumpUpDistance = aJumpUpDistance;
        mBackupJumpUpExpectationY = aJumpUpExpectationY;

        mBackupBuffMoveSpeedScale = aBuffMoveSpeedScale;
        mBackupBuffJumpSpeedScale = aBuffJumpSpeedScale;
        mBackupBuffMoveSpeedAdd = aBuffMoveSpeedAdd;
        mBackupBuffJumpSpeedAdd = aBuffJumpSpeedAdd;
        mBackupBuffJumpCountAdd = aBuffJumpCountAdd;

        mBackupPlayingSkillSpec = aPlayingSkillSpec;
        mBackupMapPlatformTrapEvent = aMapPlatformTrapEvent;

        mBackupIsSafeSkillJumpLanding = aIsSafeSkillJumpLanding;
        mBackupSafeSkillJumpLandingLimit = aSafeSkillJumpLandingLimit;

        mBackupIsPositionLock = aIsPositionLock;

        mBackupCoord = mCoord;
        mBackupLastCoord = mLastCoord;
        mBackupSpeedXExtra1000 = mSpeedXExtra1000;
        mBackupGravityAccelExtra1000000 = mGravityAccelExtra1000000;
        mBackupSpeedYExtra1000 = mSpeedYExtra1000;
        mBackupConveyerXExtra1000 = mConveyerXExtra1000;
        mBackupLastBottomPlatform = mLastBottomPlatform;
        mBackupLastBottomPlatformTileIdx = mLastBottomPlatformTileIdx;

        mBackupIsTakingOff = mIsTakingOff;
        mBackupIsLandingJump = mIsLandingJump;
        mBackupIsPreLandingInvoked = mIsPreLandingInvoked;
        mBackupPreLandingJumpTimer = mPreLandingJumpTimer;
        mBackupPreLandingJumpChargePercent = mPreLandingJumpChargePercent;

        mBackupHoldMoveTimer = mHoldMoveTimer;
        mBackupHoldMovePlatformOffset = mHoldMovePlatformOffset;
        mBackupIsHoldMoveOnPlatform = mIsHoldMoveOnPlatform;
        mBackupIsJumpHoldMoveTimer = mIsJumpHoldMoveTimer;

        mBackupJumpUpIdx = mJumpUpIdx;
        mBackupJumpUpIntervalPositionLockTimer = mJumpUpIntervalPositionLockTimer;
        mBackupJumpUpIntervalPositionUnLockTimer = mJumpUpIntervalPositionUnLockTimer;

        mBackupJumpStartY = mJumpStartY;
        mBackupSkillJumpCount = mSkillJumpCount;
        mBackupSkillJumpUpDistance = mSkillJumpUpDistance;
        mBackupSkillJumpUpDelay = mSkillJumpUpDelay;
        mBackupSkillJumpUpTimer = mSkillJumpUpTimer;

        mBackupAccEffectJumpUpDistance = mAccEffectJumpUpDistance;
    }

    /// <summary>
    /// Restores fields only. No tile enter or leave, landing or other callback fires, so platforms
    /// hear nothing about a tile change caused by the restore. Before the first Backup it restores
    /// default field values.
    /// </summary>
    public void LoadBackup()
    {
        aBottomPlatform = mBackupBottomPlatform;
        aIsBottomLanding = mBackupIsBottomLanding;
        aJumpState = mBackupJumpState;
        aIsBigJump = mBackupIsBigJump;

        aObjectSpeedX = mBackupObjectSpeedX;
        aVelocityX = mBackupVelocityX;
        aVelocityY = mBackupVelocityY;
        aJumpUpDistance = mBackupJumpUpDistance;
        aJumpUpExpectationY = mBackupJumpUpExpectationY;

        aBuffMoveSpeedScale = mBackupBuffMoveSpeedScale;
        aBuffJumpSpeedScale = mBackupBuffJumpSpeedScale;
        aBuffMoveSpeedAdd = mBackupBuffMoveSpeedAdd;
        aBuffJumpSpeedAdd = mBackupBuffJumpSpeedAdd;
        aBuffJumpCountAdd = mBackupBuffJumpCountAdd;

        aPlayingSkillSpec = mBackupPlayingSkillSpec;
        aMapPlatformTrapEvent = mBackupMapPlatformTrapEvent;

        aIsSafeSkillJumpLanding = mBackupIsSafeSkillJumpLanding;
        aSafeSkillJumpLandingLimit = mBackupSafeSkillJumpLandingLimit;

        aIsPositionLock = mBackupIsPositionLock;

        mCoord = mBackupCoord;
        mLastCoord = mBackupLastCoord;
        mSpeedXExtra1000 = mBackupSpeedXExtra1000;
        mGravityAccelExtra1000000 = mBackupGravityAccelExtra1000000;
        mSpeedYExtra1000 = mBackupSpeedYExtra1000;
        mConveyerXExtra1000 = mBackupConveyerXExtra1000;
        mLastBottomPlatform = mBackupLastBottomPlatform;
        mLastBottomPlatformTileIdx = mBackupLastBottomPlatformTileIdx;

        mIsTakingOff = mBackupIsTakingOff;
        mIsLandingJump = mBackupIsLandingJump;
        mIsPreLandingInvoked = mBackupIsPreLandingInvoked;
        mPreLandingJumpTimer = mBackupPreLandingJumpTimer;
        mPreLandingJumpChargePercent = mBackupPreLandingJumpChargePercent;

        mHoldMoveTimer = mBackupHoldMoveTimer;
        mHoldMovePlatformOffset = mBackupHoldMovePlatformOffset;
        mIsHoldMoveOnPlatform = mBackupIsHoldMoveOnPlatform;
        mIsJumpHoldMoveTimer = mBackupIsJumpHoldMoveTimer;

        mJumpUpIdx = mBackupJumpUpIdx;
        mJumpUpIntervalPositionLockTimer = mBackupJumpUpIntervalPositionLockTimer;
        mJumpUpIntervalPositionUnLockTimer = mBackupJumpUpIntervalPositionUnLockTimer;

        mJumpStartY = mBackupJumpStartY;
        mSkillJumpCount = mBackupSkillJumpCount;
        mSkillJumpUpDistance = mBackupSkillJumpUpDistance;
        mSkillJumpUpDelay = mBackupSkillJumpUpDelay;
        mSkillJumpUpTimer = mBackupSkillJumpUpTimer;

        mAccEffectJumpUpDistance = mBackupAccEffectJumpUpDistance;
    }

    private bool _InitNormalJump(int pChargePercent, bool pIsForceJump)
    {
        // An unforced jump is refused during a landing-movement skill's post-landing hold. In the
        // air it only buffers the press and its charge for GameConfig aPreLandingJumpDelay and
        // reports success. On the ground it is refused unless the jump state is None. Forced jumps
        // skip all three checks.
        if (pIsForceJump == false)
        {
            if (mIsJumpHoldMoveTimer == true && mHoldMoveTimer > 0)
            {
                return false;
            }
            
            if (aIsBottomLanding == false)
            {
                mPreLandingJumpTimer = GameConfig.get.aPreLandingJumpDelay;
                mPreLandingJumpChargePercent = pChargePercent;

                return true;
            }

            if (aJumpState != JumpState.None)
            {
                return false;
            }
        }

        if (aOnUpdateNormalJumpCountDelegate != null)
        {
            aOnUpdateNormalJumpCountDelegate(1);
        }

        mPreLandingJumpTimer = 0;

        // Spring platforms use the spring speed pair. For example, min 3000, max 5000, charge 50
        // and gauge percent 100 give 3000 + 5000·50·100/10000 = 5500 before the flat adds.
        int minJumpSpeed  = (aBottomPlatform.aType == JumpMapPlatformType.Spring) ? aCharacter.aSpringJumpSpeedMin : aCharacter.aNormalJumpSpeedMin;
        int jumpMaxSpeed  = (aBottomPlatform.aType == JumpMapPlatformType.Spring) ? aCharacter.aSpringJumpSpeedMax : aCharacter.aNormalJumpSpeedMax;
        int baseJumpSpeed = minJumpSpeed + jumpMaxSpeed * pChargePercent * GameConfig.get.aJumpGaugePercent / 10000 + aPassiveJumpSpeedAdd + aBuffJumpSpeedAdd;

        int jumpSpeedScale = aBuffJumpSpeedScale;
        // The option is a percent, and ×10 turns it into per-mille added to the buff scale. A buff
        // of 1000 plus an option of 20 gives 1200, which turns 5500 into 6600.
        int optionEffect = GetAccOptionEffect(JumpAccSpec.WorkCategory.NormalJump, (aBottomPlatform.aType != JumpMapPlatformType.Spring) ? JumpAccOptionEffect.EffectType.JumpSpeedPercent : JumpAccOptionEffect.EffectType.SpringSpeedPercent) * 10;
        jumpSpeedScale += optionEffect;

        baseJumpSpeed = baseJumpSpeed * jumpSpeedScale / 1000;

        if (baseJumpSpeed < 0)
        {
            baseJumpSpeed = 0;
        }

        // The spring bonus percent applies first, then the platform's jump bonus percent. MudPass
        // overrides a Mud platform's bonus with 100.
        if (aBottomPlatform.aType == JumpMapPlatformType.Spring)
        {
            baseJumpSpeed = (baseJumpSpeed * aSpringJumpBonusPercent) / 100;
        }

        int jumpBonusPercent = aBottomPlatform.aJumpBonusPercent;

        if (aBottomPlatform.aType == JumpMapPlatformType.Mud && GetAccOptionEffect(JumpAccSpec.WorkCategory.Mud, JumpAccOptionEffect.EffectType.MudPass) != 0)
        {
            jumpBonusPercent = 100;
        }

        // Long arithmetic keeps speed × percent from overflowing int before the division by 100.
        int tJumpSpeed = (int) ((long) baseJumpSpeed * jumpBonusPercent / 100);

        aVelocityY = tJumpSpeed;
        aJumpUpDistance = GetJumpUpDistance(aVelocityY);

        aJumpUpExpectationY = mCoord.y + aJumpUpDistance;
        // The conveyor carry is cleared so that the next landing starts without a leftover
        // sub-unit drift.
        mConveyerXExtra1000 = 0;

        // The jump-tile callback must run before the index is cleared below, because it needs the
        // tile being left.
        if (aBottomPlatform.aOnObjectJumpTile != null && mLastBottomPlatformTileIdx >= 0)
        {
            aBottomPlatform.aOnObjectJumpTile(mLastBottomPlatformTileIdx);
        }

        aIsBottomLanding = false;
        mIsTakingOff = true;
        mIsLandingJump = false;

        // Leaving the ground sends a leave callback for the current tile; the index stays -1 while
        // airborne.
        _UpdateLastBottomPlatformTileIdx(-1);

        aJumpState = JumpState.NormalJump;

        // The Delay option percent shortens the takeoff hold: 400 with option 10 gives
        // 400×900/1000 = 360. Until the hold ends, the object stays put, riding the platform when
        // aIsPlatformMoveOnJumping is set.
        int delayScale = GetAccOptionEffect(JumpAccSpec.WorkCategory.Delay, JumpAccOptionEffect.EffectType.Delay) * 10;
        int holdMoveDelay = aCharacter.aJumpDelayFactor.aHoldMoveDelayOnJumping * (1000 - delayScale) / 1000;
        _SetHoldMoveTimer(holdMoveDelay, aCharacterSpec.aIsPlatformMoveOnJumping);

        // mJumpStartY is the reference height for the big-jump test and for skill rise curves.
        mJumpStartY = mCoord.y;

        aPlayingSkillSpec = null;

        if (aOnJumpingDelegate != null)
        {
            aOnJumpingDelegate(null, 1);
        }

        return true;
    }

    /// <summary>
    /// Runs on the first flying step after a skill's pre-activation hold. It fixes the jump count,
    /// the rise height and the duration, then sets the average rise speed that the flying step
    /// plays back.
    /// </summary>
    private void _InitSkillJump(JumpSkillSpec pSkillSpec, int pUpgradeValue)
    {
        if (aOnGetSkillJumpCountDelegate != null)
        {
            // The count is capped at aMaxJumpCount. Without the delegate, the cap itself becomes
            // the count, because Min with int.MaxValue leaves it unchanged.
            mSkillJumpCount = Mathf.Min(aOnGetSkillJumpCountDelegate(pSkillSpec), pSkillSpec.aSkillJumpParam.aMaxJumpCount);
        }
        else
        {
            mSkillJumpCount = Mathf.Min(pSkillSpec.aSkillJumpParam.aMaxJumpCount, int.MaxValue);
        }

        // With no jump count there is no rise and no callback; the flying step then zeroes the
        // timer and gravity takes over.
        if (mSkillJumpCount <= 0)
        {
            return;
        }

        int jumpUpDistance = pSkillSpec.aSkillJumpParam.GetJumpUpDistance(mSkillJumpCount, pSkillSpec.aSkillJumpParam.aBaseJumpUpDistance, pSkillSpec.aSkillJumpParam.aTouchJumpUpDistance);

        // The upgrade index maps 1 to 0 and 2 or more to 1, and negative values also give 0. The
        // chosen value replaces both the base and the touch distance.
        if (pUpgradeValue != 0 && pSkillSpec.aUpgradeValueSepc != null)
        {
            JumpUpgradeSkillValueSpec lUpgradeSkillValueSpec = pSkillSpec.aUpgradeValueSepc;

            int i = pUpgradeValue - 1;
            i = Mathf.Max(0, i);
            i = Mathf.Min(i, 1);

            jumpUpDistance = pSkillSpec.aSkillJumpParam.GetJumpUpDistance(mSkillJumpCount, lUpgradeSkillValueSpec.aUpgradeValue[i], lUpgradeSkillValueSpec.aUpgradeValue[i]);
        }

        // The Combo bonus read in SkillJump is consumed here, so it applies to one rise only.
        if (pSkillSpec.aActivationType == JumpSkillActivationType.Combo && mAccEffectJumpUpDistance != 0)
        {
            jumpUpDistance += GameConfig.get.GetJumpHeight(mAccEffectJumpUpDistance);
            mAccEffectJumpUpDistance = 0;
        }

        int duration = pSkillSpec.aSkillJumpParam.GetTotalJumpUpTime(mSkillJumpCount);

        mIsLandingJump = pSkillSpec.aMovementType == JumpSkillMovementType.AcceleratedLanding || pSkillSpec.aMovementType == JumpSkillMovementType.ConstantLanding;
        if (mIsLandingJump == true)
        {
            // Landing-type skills replace the computed height with the height of the highest static
            // platform under the object up to the expected apex, so the rise ends on that platform.
            // One below the start (cast from a moving platform, a platform's edge or in the air) gives
            // no rise: a rise downwards would land while the rise timer runs, and a later flight would
            // then run the rise without its skill.
            int expectedJumpHeightY = mJumpStartY + jumpUpDistance;
            JumpMapPlatform nextHighestStaticPlatform = mMap.SearchNextHighestStaticPlatform(mCoord.x, expectedJumpHeightY, mLastBottomPlatform);
            jumpUpDistance = Mathf.Max(0, nextHighestStaticPlatform.aHeightY - mJumpStartY);
        }

        // Average rise speed: a rise of 3000 over 500 gives 6000.
        aVelocityY = jumpUpDistance * 1000 / duration;

        // mSkillJumpUpTimer counts down from the duration, and the flying step derives the
        // position from the remaining fraction.
        mSkillJumpUpDistance = jumpUpDistance;
        mSkillJumpUpDelay = duration;
        mSkillJumpUpTimer = mSkillJumpUpDelay;

        aJumpUpDistance = mSkillJumpUpDistance;
        aJumpUpExpectationY = mCoord.y + aJumpUpDistance;

        if (aIsSafeSkillJumpLanding == true)
        {
            mMap.SetSafeSkillJumpLanding(mCoord.x, mJumpStartY + mSkillJumpUpDistance, aVelocityX, aSafeSkillJumpLandingLimit);
        }

        mConveyerXExtra1000 = 0;

        if (aBottomPlatform.aOnObjectJumpTile != null && mLastBottomPlatformTileIdx >= 0)
        {
            aBottomPlatform.aOnObjectJumpTile(mLastBottomPlatformTileIdx);
        }

        _UpdateLastBottomPlatformTileIdx(-1);

        if (aOnJumpingDelegate != null)
        {
            aOnJumpingDelegate(pSkillSpec, mSkillJumpCount);
        }
    }

    /// <summary>
    /// Skill jumps never walk. Speed is built as |vx| plus the buff add (floored at 0), times the
    /// platform speed scale per-mille, times the move bonus percent only when landed (100 on Mud
    /// with MudPass), times the buff move scale per-mille.
    /// </summary>
    private void _UpdateHorizontalMove(int pUpdateDelta)
    {
        if (aJumpState == JumpState.SkillJump)
        {
            return;
        }

        int absoluteVelocityX = aVelocityX < 0 ? -aVelocityX : aVelocityX;
        absoluteVelocityX += aBuffMoveSpeedAdd;

        if (absoluteVelocityX < 0)
        {
            absoluteVelocityX = 0;
        }

        absoluteVelocityX = absoluteVelocityX * aBottomPlatform.aSpeedScale / 1000;

        if (aIsBottomLanding == true)
        {
            int moveBonusPercent = aBottomPlatform.aMoveBonusPercent;
            if (aBottomPlatform.aType == JumpMapPlatformType.Mud && GetAccOptionEffect(JumpAccSpec.WorkCategory.Mud, JumpAccOptionEffect.EffectType.MudPass) != 0)
            {
                moveBonusPercent = 100;
            }

            absoluteVelocityX = absoluteVelocityX * moveBonusPercent / 100;
        }

        aObjectSpeedX = absoluteVelocityX * aBuffMoveSpeedScale / 1000;

        // Sub-unit motion carries over between ticks: 1234 × 16 = 19744 moves 19 and keeps 744.
        // The next tick's carry of 1488 adds 1 more unit and leaves 488.
        int speedXWithExBySec = aObjectSpeedX * pUpdateDelta;
        int speedX = speedXWithExBySec / 1000;

        mSpeedXExtra1000 += speedXWithExBySec - (speedX * 1000);
        if (mSpeedXExtra1000 > 1000)
        {
            int speedXExAdd = mSpeedXExtra1000 / 1000;

            speedX += speedXExAdd;
            mSpeedXExtra1000 -= (speedXExAdd * 1000);
        }

        // The sign of aVelocityX picks the direction, and zero counts as rightward.
        if (aVelocityX >= 0)
        {
            mCoord.x += speedX;
        }
        else
        {
            mCoord.x -= speedX;
        }

        // Overshoot past a limit reflects back and flips the direction. With a maximum of 10000
        // and x 10300, x becomes 9700. An overshoot larger than the whole range is clamped to the
        // other limit.
        if (aVelocityX > 0)
        {
            if (mCoord.x >= aCharacterSpec.aMoveMaxX)
            {
                mCoord.x = aCharacterSpec.aMoveMaxX - (mCoord.x - aCharacterSpec.aMoveMaxX);

                if (mCoord.x < aCharacterSpec.aMoveMinX)
                {
                    mCoord.x = aCharacterSpec.aMoveMinX;
                }

                aVelocityX = -aVelocityX;
            }
        }
        else if (aVelocityX < 0)
        {
            if (mCoord.x <= aCharacterSpec.aMoveMinX)
            {
                mCoord.x = aCharacterSpec.aMoveMinX + (aCharacterSpec.aMoveMinX - mCoord.x);

                if (mCoord.x > aCharacterSpec.aMoveMaxX)
                {
                    mCoord.x = aCharacterSpec.aMoveMaxX;
                }

                aVelocityX = -aVelocityX;
            }
        }
    }

    /// <summary>
    /// Airborne step: it checks traps on platforms the object rises into, applies gravity or the
    /// skill rise, flags big jumps, then runs the falling loop that finds a landing platform.
    /// </summary>
    private void _UpdateVerticalFlyingMove(int pUpdateDelta)
    {
        // With no skill and no active trap, platforms above aBottomPlatform are walked in aIdx
        // order while the object's top (y + aHeight) has reached them. A trap that stops motion
        // ends this step. The walk stops at the first platform above the top.
        if (aPlayingSkillSpec == null && aMapPlatformTrapEvent == JumpMapPlatformTrapEvent.None)
        {
            JumpMapPlatformTrapEvent eventTrap = JumpMapPlatformTrapEvent.None;

            JumpMapPlatform nextRisingPlatform = aBottomPlatform;
            while (nextRisingPlatform.aIdx < mMap.aPlatformList.Count - 1)
            {
                nextRisingPlatform = mMap.aPlatformList[nextRisingPlatform.aIdx + 1];

                if (mCoord.y + aHeight < nextRisingPlatform.aHeightY)
                {
                    break;
                }

                eventTrap = nextRisingPlatform.CheckTrapEvent(this);
                if (eventTrap != JumpMapPlatformTrapEvent.None && _ProcessTrapEvent(eventTrap, nextRisingPlatform))
                {
                    return;
                }
            }
        }

        // When the object is not exactly at its platform's height, the platform is searched again
        // from the current Y.
        if (mCoord.y != aBottomPlatform.aHeightY)
        {
            aBottomPlatform = mMap.SearchNextHighestPlatform(mCoord.y, aBottomPlatform);
        }

        int lastVelocityY = aVelocityY;
        // Gravity per tick is built in millionths with its own carry, and vertical speed then
        // integrates with a thousandths carry, as the horizontal step does.
        if (mSkillJumpUpTimer <= 0)
        {
            long gravityAccelWithEx = -(long) mMap.aGravityAccel * aMass * pUpdateDelta;
            long gravityAccel = gravityAccelWithEx / 1000000L;

            mGravityAccelExtra1000000 += (int) (gravityAccelWithEx - gravityAccel * 1000000L);

            if (mGravityAccelExtra1000000 > 1000000)
            {
                int gravityAccelExAdd = mGravityAccelExtra1000000 / 1000000;

                gravityAccel += gravityAccelExAdd;
                mGravityAccelExtra1000000 -= (gravityAccelExAdd * 1000000);
            }

            aVelocityY -= (int) gravityAccel;

            int absoluteVelocityY = aVelocityY < 0 ? -aVelocityY : aVelocityY;
            int velocityYWithExBySec = absoluteVelocityY * pUpdateDelta;
            int velocityY = velocityYWithExBySec / 1000;

            mSpeedYExtra1000 += velocityYWithExBySec - (velocityY * 1000);
            if (mSpeedYExtra1000 > 1000)
            {
                int velocityYExAdd = mSpeedYExtra1000 / 1000;

                velocityY += velocityYExAdd;
                mSpeedYExtra1000 -= (velocityYExAdd * 1000);
            }

            if (aVelocityY >= 0)
            {
                mCoord.y += velocityY;
            }
            else
            {
                mCoord.y -= velocityY;
            }
        }
        else
        {
            // The skill rise is set up on the first flying step after the hold.
            if (mSkillJumpCount <= 0)
            {
                int upgradeLevel = aCharacter.GetUpgradeFactor(aPlayingSkillSpec);
                _InitSkillJump(aPlayingSkillSpec, upgradeLevel);
            }

            if (mSkillJumpCount > 0)
            {
                // When the timer reaches 0, the rise ends at its apex with zero speed, and gravity
                // applies from the next tick.
                mSkillJumpUpTimer -= pUpdateDelta;
                if (mSkillJumpUpTimer <= 0)
                {
                    mSkillJumpUpTimer = 0;
                    aVelocityY = 0;
                }

                switch (aPlayingSkillSpec.aMovementType)
                {
                    case JumpSkillMovementType.Accelerated:
                    case JumpSkillMovementType.AcceleratedLanding:
                    {
                        // Ease-out curve from progress p in per-mille: accRate = 1000 −
                        // (p−1000)²/1000. Halfway, p is 500, so accRate is 1000 − 250 = 750 and
                        // the object sits at 75% of the rise.
                        int accRateWithSec = 1000 - (mSkillJumpUpTimer * 1000 / mSkillJumpUpDelay);
                        int accRate1000Less = accRateWithSec - 1000;
                        int accRate = -accRate1000Less * accRate1000Less / 1000 + 1000;
                        mCoord.y = mJumpStartY + (accRate * mSkillJumpUpDistance / 1000);
                        break;
                    }

                    case JumpSkillMovementType.Constant:
                    case JumpSkillMovementType.ConstantLanding:
                    {
                        // Linear rise: a distance of 3000 with 250 of 500 left gives 3000 − 1500 =
                        // 1500 above the start.
                        int ceilHeight = mSkillJumpUpDistance - (mSkillJumpUpDistance * mSkillJumpUpTimer / mSkillJumpUpDelay);
                        mCoord.y = mJumpStartY + ceilHeight;
                        break;
                    }
                }
            }
            else
            {
                // Without a jump count the timer is zeroed, so the next tick takes the gravity
                // branch.
                mSkillJumpUpTimer = 0;
            }
        }

        if (aVelocityY > 0)
        {
            if (aIsBigJump == false)
            {
                if (mCoord.y - mJumpStartY >= GameConfig.get.aBigJumpHeightOffset)
                {
                    aIsBigJump = true;
                }
            }
        }

        // Each pass breaks while the object is above its platform, lands, returns on a trap, or
        // steps aBottomPlatform down one platform and tries again. A fast fall can therefore pass
        // several platforms in one tick.
        while (aVelocityY < 0)
        {
            // The falling callback fires once, on the tick the speed turns negative; updating
            // lastVelocityY stops later passes from repeating it.
            if (lastVelocityY >= 0)
            {
                lastVelocityY = aVelocityY;

                if (aOnFallingDelegate != null)
                {
                    aOnFallingDelegate();
                }
            }

            // The pre-landing callback fires once per fall, when within aPreLandingDistance above
            // a horizontally overlapping platform; landing re-arms it.
            if (mIsPreLandingInvoked == false)
            {
                int preLandingCoordY = mCoord.y - aCharacterSpec.aPreLandingDistance;
                if (preLandingCoordY <= aBottomPlatform.aHeightY)
                {
                    int coordX = mCoord.x;
                    if (coordX + aCharacterSpec.aColliderHalfWidth >= aBottomPlatform.aMinX && coordX - aCharacterSpec.aColliderHalfWidth <= aBottomPlatform.aMaxX)
                    {
                        mIsPreLandingInvoked = true;
                        if (aOnPreLandingDelegate != null)
                        {
                            aOnPreLandingDelegate();
                        }
                    }
                }
            }

            if (aIsBigJump == true)
            {
                mMap.aBottomFlame.PullDownScroll(aCoordY);
            }

            if (mCoord.y <= aBottomPlatform.aHeightY)
            {
                // Landing-type skills skip trap checks. A new trap event is processed, while the
                // event already in effect returns without landing this tick.
                JumpMapPlatformTrapEvent eventTrap = (aBottomPlatform.aTrapType != JumpMapPlatformTrapType.None && mIsLandingJump == false) ? aBottomPlatform.CheckTrapEvent(this) : JumpMapPlatformTrapEvent.None;
                if (eventTrap != JumpMapPlatformTrapEvent.None)
                {
                    if (eventTrap != aMapPlatformTrapEvent)
                    {
                        if (_ProcessTrapEvent(eventTrap, aBottomPlatform))
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // The collider half width is tested against the platform's extents; a miss falls
                // through to the next platform below.
                if (mCoord.x + aCharacterSpec.aColliderHalfWidth >= aBottomPlatform.aMinX && mCoord.x - aCharacterSpec.aColliderHalfWidth <= aBottomPlatform.aMaxX)
                {
                    // The jump state and the combo flag are captured before landing resets them,
                    // so the platform-landing callback still sees them.
                    JumpState lastJumpState = aJumpState;
                    bool isComboUpJump = aPlayingSkillSpec == null || aPlayingSkillSpec.aIsComboUpJump == true;

                    mCoord.y = aBottomPlatform.aHeightY;
                    aIsBottomLanding = true;

                    mIsLandingJump = false;
                    aIsBigJump = false;
                    _UpdateLastBottomPlatformTileIdx(aBottomPlatform.GetTileIdx(mCoord.x, aCharacterSpec));

                    mIsPreLandingInvoked = false;
                    aJumpState = JumpState.None;
                    aMapPlatformTrapEvent = JumpMapPlatformTrapEvent.None;

                    aVelocityY = 0;
                    mGravityAccelExtra1000000 = 0;
                    mSpeedYExtra1000 = 0;

                    if (aBottomPlatform.aOnObjectLandTile != null)
                    {
                        if (aPlayingSkillSpec == null || aPlayingSkillSpec.aIsLandingMovement == false)
                        {
                            aBottomPlatform.aOnObjectLandTile(mLastBottomPlatformTileIdx);
                        }
                    }

                    // After landing, a skill holds for its post-activation delay and a normal jump
                    // for the landing delay. Only a normal jump may ride the platform during that
                    // hold.
                    int holdMoveDelay = aPlayingSkillSpec != null ? aPlayingSkillSpec.aPostActivationDelay : aCharacter.aJumpDelayFactor.aHoldMoveDelayOnLanding;
                    bool isHoldMoveOnPlatform = aPlayingSkillSpec == null && aCharacterSpec.aIsPlatformMoveOnJumping;
                    _SetHoldMoveTimer(holdMoveDelay, isHoldMoveOnPlatform);

                    // This marks the hold so that Update ends the landing-movement skill when the
                    // hold expires.
                    mIsJumpHoldMoveTimer = aPlayingSkillSpec != null && aPlayingSkillSpec.aIsLandingMovement;

                    // A rewind blocked by a skill jump is processed on landing. Any other state
                    // goes back to allowed.
                    aRoom.aRewindState = aRoom.aRewindState == JumpRoom.RewindState.Prohibit ? JumpRoom.RewindState.ProcessDelayed : JumpRoom.RewindState.Allow;

                    if (aOnLandingDelegate != null)
                    {
                        aOnLandingDelegate(aPlayingSkillSpec);
                    }

                    // Skills without landing movement end here; landing-movement skills stay until
                    // their hold ends.
                    if (aPlayingSkillSpec != null && aPlayingSkillSpec.aIsLandingMovement == false)
                    {
                        aPlayingSkillSpec = null;
                    }

                    // The callback gets the platform stood on before the jump, and the new one is
                    // recorded afterwards.
                    if (aOnBottomPlatformLandingDelegate != null)
                    {
                        aOnBottomPlatformLandingDelegate(mLastBottomPlatform, aBottomPlatform, lastJumpState, isComboUpJump);
                    }

                    mLastBottomPlatform = aBottomPlatform;
                    break;
                }

                // Searching one unit below the current platform's height selects the next platform
                // underneath.
                aBottomPlatform = mMap.SearchNextHighestPlatform(aBottomPlatform.aHeightY - 1, aBottomPlatform);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Grounded step: it runs one trap check, conveyor drift, tile tracking and walk-off detection,
    /// then fires any buffered jump.
    /// </summary>
    private void _UpdateVerticalLandingMove(int pUpdateDelta)
    {
        JumpMapPlatformTrapEvent eventTrap;
        if (aMapPlatformTrapEvent == JumpMapPlatformTrapEvent.None)
        {
            eventTrap = aBottomPlatform.aTrapType != JumpMapPlatformTrapType.None ? aBottomPlatform.CheckTrapEvent(this) : JumpMapPlatformTrapEvent.None;
            if (eventTrap != JumpMapPlatformTrapEvent.None && _ProcessTrapEvent(eventTrap, aBottomPlatform) == true)
            {
                return;
            }
        }

        // Conveyor drift uses the same carry scheme as walking: speed 1500 over a delta of 16
        // moves 24 units with no remainder.
        if (aBottomPlatform.aConveyerSpeed != 0)
        {
            int absoluteConveyerSpeed = aBottomPlatform.aConveyerSpeed < 0 ? -aBottomPlatform.aConveyerSpeed : aBottomPlatform.aConveyerSpeed;
            int conveyerSpeedWithExBySec = absoluteConveyerSpeed * pUpdateDelta;
            int conveyerSpeed = conveyerSpeedWithExBySec / 1000;

            mConveyerXExtra1000 += conveyerSpeedWithExBySec - (conveyerSpeed * 1000);
            if (mConveyerXExtra1000 > 1000)
            {
                int conveyerSpeedExAdd = mConveyerXExtra1000 / 1000;

                conveyerSpeed += conveyerSpeedExAdd;
                mConveyerXExtra1000 -= (conveyerSpeedExAdd * 1000);
            }

            if (aBottomPlatform.aConveyerSpeed >= 0)
            {
                mCoord.x += conveyerSpeed;
            }
            else
            {
                mCoord.x -= conveyerSpeed;
            }
        }

        // A changed tile sends leave and enter callbacks; a negative index means the object is
        // past the platform's tiles.
        int tileIdx = aBottomPlatform.GetTileIdx(mCoord.x, aCharacterSpec);
        if (mLastBottomPlatformTileIdx != tileIdx)
        {
            _UpdateLastBottomPlatformTileIdx(tileIdx);
        }

        // After a walk-off, the jump state stays None and vertical speed is 0, so the next flying
        // step falls under gravity. The platform changes only after the tile reset, so the leave
        // callback reached the old platform.
        if (mLastBottomPlatformTileIdx < 0)
        {
            aIsBottomLanding = false;
            aBottomPlatform = mMap.SearchNextHighestPlatform(aBottomPlatform.aHeightY - 1, aBottomPlatform);

            if (aOnFallDownDelegate != null)
            {
                aOnFallDownDelegate();
            }
        }

        // The buffered jump is tried unforced, so it starts only when the jump state is None and
        // no landing-movement hold runs.
        if (mPreLandingJumpTimer > 0)
        {
            NormalJump(mPreLandingJumpChargePercent, false);
        }
    }

    /// <summary>
    /// Records the event, notifies the platform, and returns true when the caller must stop this
    /// step's motion.
    /// </summary>
    private bool _ProcessTrapEvent(JumpMapPlatformTrapEvent pMapPlatformTrapEvent, JumpMapPlatform pEventPlatform)
    {
        aMapPlatformTrapEvent = pMapPlatformTrapEvent;

        if (pEventPlatform.aOnTrapEvent != null)
        {
            pEventPlatform.aOnTrapEvent(pMapPlatformTrapEvent, false);
        }

        switch (aMapPlatformTrapEvent)
        {
            case JumpMapPlatformTrapEvent.Fall:
            {
                aJumpState = JumpState.Fall;

                // Only upward speed is cancelled, so a Fall begins from rest or keeps its current
                // downward speed.
                if (aVelocityY > 0)
                {
                    aVelocityY = 0;
                    mGravityAccelExtra1000000 = 0;
                    mSpeedYExtra1000 = 0;
                }

                aIsBottomLanding = false;
                _UpdateLastBottomPlatformTileIdx(-1);
                return true;
            }

            // The SuperJump event casts the character's super spring skill through the normal
            // SkillJump path.
            case JumpMapPlatformTrapEvent.SuperJump:
            {
                SkillJump(aCharacterSpec.aSuperSpringJumpSkillSpec);
                return true;
            }
        }

        // Other events stay recorded until landing but let motion continue.
        return false;
    }

    /// <summary>
    /// The leave callback goes to aBottomPlatform as it is at call time, so callers reset the index
    /// before switching platforms and set it after a landing. Enter callbacks are suppressed during
    /// landing-movement skills, while aOnUpdateLastBottomPlatformTileDelegate always fires, even
    /// with -1.
    /// </summary>
    private void _UpdateLastBottomPlatformTileIdx(int pLastBottomPlatformTileIdx)
    {
        if (mLastBottomPlatformTileIdx >= 0 && aBottomPlatform != null && aBottomPlatform.aOnObjectLeaveTile != null)
        {
            aBottomPlatform.aOnObjectLeaveTile(mLastBottomPlatformTileIdx);
        }

        mLastBottomPlatformTileIdx = pLastBottomPlatformTileIdx;

        if (mLastBottomPlatformTileIdx >= 0 && aBottomPlatform != null && aBottomPlatform.aOnObjectEnterTile != null)
        {
            if (aPlayingSkillSpec == null || aPlayingSkillSpec.aIsLandingMovement == false)
            {
                aBottomPlatform.aOnObjectEnterTile(mLastBottomPlatformTileIdx);
            }
        }

        if (aOnUpdateLastBottomPlatformTileDelegate != null)
        {
            aOnUpdateLastBottomPlatformTileDelegate(aBottomPlatform, mLastBottomPlatformTileIdx);
        }
    }

    /// <summary>
    /// The offset is measured from the platform centre. Without a platform, the previous offset is
    /// kept.
    /// </summary>
    private void _SetHoldMoveTimer(int pHoldMoveDelay, bool pIsHoldMoveOnPlatform)
    {
        mHoldMoveTimer = pHoldMoveDelay;

        if (aBottomPlatform != null)
        {
            mHoldMovePlatformOffset = mCoord.x - aBottomPlatform.aCenterX;
        }

        mIsHoldMoveOnPlatform = pIsHoldMoveOnPlatform;
    }

    /// <summary>
    /// Returns null when no accumulator delegate is set.
    /// </summary>
    private JumpAccOptionEffectAccum GetAccOptionEffect(JumpAccSpec.WorkCategory pWorkCategory)
    {
        JumpAccOptionEffectAccum effectAccum = null;

        if (aOnGetAccOptionEffectAccumDelegate != null)
        {
            effectAccum = aOnGetAccOptionEffectAccumDelegate(pWorkCategory);
        }

        return effectAccum;
    }

    /// <summary>
    /// mMap is cached from the room in OnCreateObject and cleared on dispose.
    /// </summary>
    private JumpMap mMap;
    private CoordXY mCoord;
    private CoordXY mLastCoord;
    /// <summary>
    /// These sub-unit carries hold thousandths (gravity uses millionths). Landing clears the
    /// gravity and vertical carries, and jumping clears the conveyor carry.
    /// </summary>
    private int mSpeedXExtra1000;
    private int mGravityAccelExtra1000000;
    private int mSpeedYExtra1000;
    private int mConveyerXExtra1000;
    private JumpMapPlatform mLastBottomPlatform;
    /// <summary>
    /// -1 means the object is on no tile: airborne, not yet placed, or past the platform's tiles.
    /// </summary>
    private int mLastBottomPlatformTileIdx;
    private bool mIsTakingOff;
    private bool mIsLandingJump;
    private bool mIsPreLandingInvoked;
    /// <summary>
    /// Buffered airborne jump press and its charge, fired by the landed step while the timer is
    /// positive.
    /// </summary>
    private int mPreLandingJumpTimer;
    private int mPreLandingJumpChargePercent;
    /// <summary>
    /// A positive value freezes motion; mHoldMovePlatformOffset and mIsHoldMoveOnPlatform let the
    /// object ride its platform meanwhile.
    /// </summary>
    private int mHoldMoveTimer;
    private int mHoldMovePlatformOffset;
    private bool mIsHoldMoveOnPlatform;
    /// <summary>
    /// Marks a hold started by landing a landing-movement skill, so Update clears the skill and
    /// _InitNormalJump refuses unforced jumps during it.
    /// </summary>
    private bool mIsJumpHoldMoveTimer;
    private int mJumpUpIdx;
    private int mJumpUpIntervalPositionLockTimer;
    private int mJumpUpIntervalPositionUnLockTimer;
    private int mJumpStartY;
    private int mSkillJumpCount;
    private int mSkillJumpUpDistance;
    private int mSkillJumpUpDelay;
    /// <summary>
    /// Holds int.MaxValue between SkillJump and _InitSkillJump, counts down during a rise, and 0
    /// means gravity drives the object.
    /// </summary>
    private int mSkillJumpUpTimer;
    private int mAccEffectJumpUpDistance;

    /// <summary>
    /// Single snapshot mirroring the live fields; each Backup overwrites it.
    /// </summary>
    private JumpMapPlatform mBackupBottomPlatform;
    private bool mBackupIsBottomLanding;
    private JumpState mBackupJumpState;
    private bool mBackupIsBigJump;
    private int mBackupObjectSpeedX;
    private int mBackupVelocityX;
    private int mBackupVelocityY;
    private int mBackupJumpUpDistance;
    private int mBackupJumpUpExpectationY;
    private int mBackupBuffMoveSpeedScale;
    private int mBackupBuffJumpSpeedScale;
    private int mBackupBuffMoveSpeedAdd;
    private int mBackupBuffJumpSpeedAdd;
    private int mBackupBuffJumpCountAdd;
    private JumpSkillSpec mBackupPlayingSkillSpec;
    private JumpMapPlatformTrapEvent mBackupMapPlatformTrapEvent;
    private bool mBackupIsSafeSkillJumpLanding;
    private int mBackupSafeSkillJumpLandingLimit;
    private bool mBackupIsPositionLock;
    private CoordXY mBackupCoord;
    private CoordXY mBackupLastCoord;
    private int mBackupSpeedXExtra1000;
    private int mBackupGravityAccelExtra1000000;
    private int mBackupSpeedYExtra1000;
    private int mBackupConveyerXExtra1000;
    private JumpMapPlatform mBackupLastBottomPlatform;
    private int mBackupLastBottomPlatformTileIdx;
    private bool mBackupIsTakingOff;
    private bool mBackupIsLandingJump;
    private bool mBackupIsPreLandingInvoked;
    private int mBackupPreLandingJumpTimer;
    private int mBackupPreLandingJumpChargePercent;
    private int mBackupHoldMoveTimer;
    private int mBackupHoldMovePlatformOffset;
    private bool mBackupIsHoldMoveOnPlatform;
    private bool mBackupIsJumpHoldMoveTimer;
    private int mBackupJumpUpIdx;
    private int mBackupJumpUpIntervalPositionLockTimer;
    private int mBackupJumpUpIntervalPositionUnLockTimer;
    private int mBackupJumpStartY;
    private int mBackupSkillJumpCount;
    private int mBackupSkillJumpUpDistance;
    private int mBackupSkillJumpUpDelay;
    private int mBackupSkillJumpUpTimer;
    private int mBackupAccEffectJumpUpDistance;
}
