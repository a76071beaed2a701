/*
 * Runs one room's simulation in fixed millisecond steps. UpdatePlay turns frame time into a
 * millisecond budget and, for each step that fits, advances the map, then objects, players and
 * buffs, in that order; RewindPlay forces a single step. The room owns pooled objects, player
 * slots indexed by player index, and one list of buffs that target either one player or all of
 * them. Backup snapshots time, both random generators, the map, players and buffs, and LoadBackup
 * restores them, so Backup must run before LoadBackup. Init and then StartPlay must come before
 * stepping; Reset and pool disposal empty the room.
 */
using System.Collections.Generic;
using UnityEngine;


public class JumpRoom : PoolingObject, IJumpBackup
{
    public enum RewindState
    {
        Allow,
        Prohibit,
        ProcessDelayed,
    }
    //---------------------------------------
    // public property
    //---------------------------------------
    public int          aIdx                { get; set; }
    /// <summary>
    /// Both generators get the same states and seed in Init. The current state index of aSyncRandom
    /// is sent with Jump sync events.
    /// </summary>
    public SyncRandom   aSyncRandom         { get; private set; }
    public SyncRandom   aIndividualRandom   { get; private set; }
    /// <summary>
    /// Simulated time in ms. It is -1 until StartPlay sets it to 0 (the constructor, Init and Reset
    /// all set -1), and each step adds the step length.
    /// </summary>
    public int          aSyncTime           { get; private set; }
    /// <summary>
    /// Sync time captured by the last Backup.
    /// </summary>
    public int          aBackSyncTime       { get { return mBackupSyncTime; } }
    /// <summary>
    /// Step length in ms, read from GameConfig aUpdateRate. When it is non-zero it replaces the
    /// measured frame delta as the length of every UpdatePlay step.
    /// </summary>
    public int          aFixedSyncDelta     { get; private set; }
    public bool         aIsRewinding        { get; set; }
    public bool         aIsPaused           { get; set; }   // a tutorial step holds the room: no further step runs
    public RewindState  aRewindState        { get; set; }

    public JumpMap      aMap                { get; private set; }
    public JumpMapSpec  aMapSpec            { get; private set; }

    public Dictionary<uint, JumpObject> aObjectDictionary   { get; private set; }

    /// <summary>
    /// Slots indexed by player index and sized to GameConfig aMaxPlayerCount. Empty slots are null,
    /// and every loop over them skips nulls.
    /// </summary>
    public JumpPlayer[] aPlayers            { get; private set; }
    public int          aPlayerCount        { get; private set; }
    public bool         aIsMultiPlay        { get; private set; }

    public GameMode     aGameMode           { get; private set; }
    /// <summary>
    /// Value that _UpdatePlayTimeScale writes to Unity's global Time.timeScale; Init sets it to 1.
    /// </summary>
    public float        aPlayTimeScale      { get; private set; }

    public int          aPassingVisibleRange    { get; private set; }
    public int          aPassingSlowCheckRange  { get; private set; }
    public float        aPassingSlowTimeScale   { get; private set; }
    public int          aSnapInRange            { get; private set; }
    public float        aSnapDuration           { get; private set; }

    /// <summary>
    /// Buffs live in the room, not in the players. A buff with a null aExclusiveTargetPlayer
    /// applies to all players; otherwise it applies only to that player.
    /// </summary>
    public LinkedList<JumpBuff> aBuffList       { get; private set; }

    public System.Action<JumpRoom> aOnPlayEventOnSyncTimeDelegate { get; set; }

    //---------------------------------------
    // private field
    //---------------------------------------
    // time sync
    private long    mLastUpdateTimeLong;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last StartPlay, UpdatePlay or RewindPlay, used to measure the
    /// elapsed seconds of the next frame.
    /// </summary>
    private float   mLastUpdateTime;
    /// <summary>
    /// Fraction of a millisecond left over by _UpdateSyncTime. It is carried between frames so that
    /// truncation to whole ms never loses time.
    /// </summary>
    private double  mExtraMilliUpdateDelta = 0.0;
    /// <summary>
    /// Millisecond budget built up from real time. Steps run while aSyncTime plus one step still
    /// fits under it.
    /// </summary>
    private int     mSyncUpdateTime;

    // object
    private uint                            mObjectGuidGenerator;
    /// <summary>
    /// Objects stepped each frame in insertion order; CreateObject appends each new object's
    /// aUpdateNode.
    /// </summary>
    private LinkedList<JumpObject>          mObjectList;
    /// <summary>
    /// Holds objects found finished during a walk of mObjectList, so they are disposed only after
    /// the walk ends.
    /// </summary>
    private Queue<JumpObject>               mObjectDestroyQueue;

    /// <summary>
    /// Per-slot flag set by NotifyPlayerBuffUpdate and consumed by _UpdatePlayer, which calls that
    /// player's UpdateBuff once and then clears the flag.
    /// </summary>
    private bool[]                          mPlayerBuffUpdateFlags;

    /// <summary>
    /// True only when both ranges given to SetPassingSlow are positive.
    /// </summary>
    private bool                            mIsCheckPassingSlow;

    // backup
    private int                             mBackupSyncTime;
    /// <summary>
    /// Copies of the time-sync fields, taken by Backup and written back by LoadBackup.
    /// </summary>
    private float                           mBackupLastUpdateTime;
    private double                          mBackupExtraMilliUpdateDelta;
    private int                             mBackupSyncUpdateTime;

    /// <summary>
    /// Created on the first Backup with the length of the live flag array. LoadBackup reads it, so
    /// it stays null until Backup has run.
    /// </summary>
    private bool[]                          mBackupPlayerBuffUpdateFlags;
    /// <summary>
    /// Holds references to the buffs that were live at the last Backup, not copies. OnDestroyBuff
    /// leaves these buffs undisposed so that LoadBackup can put them back.
    /// </summary>
    private LinkedList<JumpBuff>            mBackupBuffList = new LinkedList<JumpBuff>();


    public JumpRoom()
    {
        JumpBuff.SetUpStaticProperty();

        aSyncRandom             = new SyncRandom(this);
        aIndividualRandom       = new SyncRandom(this);
        aMap                    = new JumpMap();

        mObjectGuidGenerator    = 0;
        aObjectDictionary       = new Dictionary<uint, JumpObject>();
        mObjectList             = new LinkedList<JumpObject>();
        mObjectDestroyQueue   = new Queue<JumpObject>();

        // The player array and the buff flags are sized once to the configured maximum, so every
        // player index must be below GameConfig aMaxPlayerCount.
        aPlayers                = new JumpPlayer[GameConfig.get.aMaxPlayerCount];
        aPlayerCount            = 0;
        aIsMultiPlay            = true;

        aSyncTime               = -1;

        aBuffList               = new LinkedList<JumpBuff>(); 
        


        mPlayerBuffUpdateFlags  = new bool[GameConfig.get.aMaxPlayerCount];
        for (int i = 0; i < GameConfig.get.aMaxPlayerCount; ++i)
        {
            mPlayerBuffUpdateFlags[i] = false;
        }

        aFixedSyncDelta = GameConfig.get.aUpdateRate;
    }


    /// <summary>
    /// Prepares the room for a new match. It leaves aSyncTime at -1, so StartPlay must follow
    /// before any stepping.
    /// </summary>
    public void Init(GameMode pGameMode, JumpMapSpec pMapSpec, int[] pRandomStates, int pRandomSeed)
    {
        // Only full state arrays (SyncRandom.cStateCount long) are used for synced seeding; a null
        // array or one of any other length falls back to static seeding from the seed alone.
        if (pRandomStates != null && pRandomStates.Length == SyncRandom.cStateCount)
        {
            aSyncRandom.RandomizeSync(pRandomStates, pRandomSeed);
            aIndividualRandom.RandomizeSync(pRandomStates, pRandomSeed);
        }
        else
        {
            aSyncRandom.RandomizeStatic(pRandomSeed);
            aIndividualRandom.RandomizeStatic(pRandomSeed);
        }

        aSyncTime = -1;
        // Drops any fractional milliseconds left over from an earlier match.
        mExtraMilliUpdateDelta = 0;

        aMapSpec = pMapSpec;

        aGameMode = pGameMode;
        aPlayTimeScale = 1;

        // Passing-slow and camera snap-in start disabled; SetPassingSlow and SetCamSnapIn turn
        // them on.
        mIsCheckPassingSlow = false;
        aPassingVisibleRange = 0;
        aPassingSlowCheckRange = 0;
        aPassingSlowTimeScale = 1;

        aSnapInRange = 0;
        aSnapDuration = 0;

        aMap.Init(this, pMapSpec);
    }



    /// <summary>
    /// Empties the room for reuse but keeps the allocated containers, generators and map object.
    /// </summary>
    public void Reset()
    {
        aSyncTime = -1;

        aMap.Reset();

        mObjectGuidGenerator = 0;
        aObjectDictionary.Clear();
        mObjectList.Clear();
        mObjectDestroyQueue.Clear();

        for (int i = 0; i < aPlayers.Length; ++i)
        {
            if (aPlayers[i] != null)
            {
                aPlayers[i].Dispose();
            }
        }

        // This must run before the live list is emptied. _ClearBackupBuffs disposes only snapshot
        // buffs that are missing from aBuffList, so live buffs are left for the loop below and no
        // buff is disposed twice.
        _ClearBackupBuffs();

        // The loop always disposes the current first entry, so it ends only if disposing a buff
        // takes it out of aBuffList.
        while (aBuffList.First != null)
        {
            aBuffList.First.Value.Dispose();
        }
        aBuffList.Clear();

        for (int i = 0; i < GameConfig.get.aMaxPlayerCount; ++i)
        {
            mPlayerBuffUpdateFlags[i] = false;
        }
    }


    /// <summary>
    /// Starts the clock. Sync time and the millisecond budget both begin at 0, and the frame timer
    /// starts at the current level time, so the first UpdatePlay measures only the time since this
    /// call.
    /// </summary>
    public void StartPlay()
    {
        aSyncTime = 0;
        mSyncUpdateTime = 0;
        mLastUpdateTime = Time.timeSinceLevelLoad;
    }


    /// <summary>
    /// Called once per frame with the locally controlled player. That player must be non-null,
    /// because its game-over state is read on every step.
    /// </summary>
    public void UpdatePlay(JumpPlayer pControlPlayer)
    {
        float aSecondUpdateDelta = 0;
        // Outside the tutorial, elapsed time is the difference between two Time.timeSinceLevelLoad
        // readings. The tutorial uses Time.deltaTime instead but still updates mLastUpdateTime.
        if(aGameMode != GameMode.Tutorial)
        {
            aSecondUpdateDelta = Time.timeSinceLevelLoad - mLastUpdateTime;
            mLastUpdateTime = Time.timeSinceLevelLoad;

        }
        else
        {
            aSecondUpdateDelta = Time.deltaTime;
            mLastUpdateTime = Time.timeSinceLevelLoad;

        }
        int aUpdateDelta = _UpdateSyncTime(aSecondUpdateDelta);
        // A non-zero fixed step replaces the measured delta as the step length. The measured delta
        // has still been added to mSyncUpdateTime above.
        if (aFixedSyncDelta != 0)
        {
            aUpdateDelta = aFixedSyncDelta;
        }

        // Example: with aFixedSyncDelta 20, aSyncTime 0 and mSyncUpdateTime 45, steps run from 0
        // and from 20. Then 40 + 20 = 60 exceeds 45, so the loop stops and the 5 ms left over
        // carry to the next frame. While the room is paused no steps run, but the budget keeps
        // growing.
        while (!aIsPaused && aSyncTime + aUpdateDelta <= mSyncUpdateTime)
        {
            // After the control player's game over, the world stops changing, but aSyncTime and
            // the delegate still advance on each step.
            if (pControlPlayer.aGameOverState == JumpPlayer.GameOverState.None)
            {
                aMap.Update(aUpdateDelta, pControlPlayer);

                _UpdateObjectList(aUpdateDelta);
                _UpdatePlayer(aUpdateDelta, pControlPlayer);
                _UpdateBuff(aUpdateDelta);

                _UpdatePlayTimeScale(pControlPlayer);
            }

            aSyncTime += aUpdateDelta;

            // Runs once per completed step, after aSyncTime has moved, so listeners see the new
            // time.
            if(aOnPlayEventOnSyncTimeDelegate != null)
            {
                aOnPlayEventOnSyncTimeDelegate.Invoke(this);
            }

            // A zero-length step would never move aSyncTime, so this break keeps the loop from
            // spinning forever.
            if (aUpdateDelta == 0)
            {
                break;
            }
        }
    }


    /// <summary>
    /// Runs exactly one step of pUpdateDelta ms whatever the pause state, game-over state or
    /// budget. It moves aSyncTime and mSyncUpdateTime together, so the gap between them stays the
    /// same. It skips the sync-time delegate and the time-scale update.
    /// </summary>
    public void RewindPlay(JumpPlayer pControlPlayer, int pUpdateDelta)
    {
        // Resetting the frame timer keeps the wall time spent rewinding out of the next
        // UpdatePlay's measurement.
        mLastUpdateTime = Time.timeSinceLevelLoad;

        aMap.Update(pUpdateDelta, pControlPlayer);

        _UpdateObjectList(pUpdateDelta);
        _UpdatePlayer(pUpdateDelta, pControlPlayer);
        _UpdateBuff(pUpdateDelta);

        aSyncTime += pUpdateDelta;
        mSyncUpdateTime += pUpdateDelta;
    }


    /// <summary>
    /// Takes an object from the pool and gives it the next GUID. The counter is pre-incremented, so
    /// GUIDs start at 1 after each Reset. Collider size and mass come from the character spec, and
    /// the object is then appended to the step list.
    /// </summary>
    public JumpObject CreateObject(JumpCharacter pCharacter, CoordXY pCoord, int pVelocityX, bool pIsNetworkUpdating, bool pIsBot)
    {
        JumpObject aObject = ObjectPool< JumpObject >.get.Allocate();

        aObject.OnCreateObject(this,
            ++mObjectGuidGenerator,
            pCharacter,
            pCoord,
            pCharacter.aJumpCharacterSpec.aColliderHalfWidth,
            pCharacter.aJumpCharacterSpec.aColliderHeight,
            pCharacter.aJumpCharacterSpec.aMass,
            pVelocityX,
            pIsNetworkUpdating,
            pIsBot);

        mObjectList.AddLast(aObject.aUpdateNode);

        return aObject;
    }
    /// <summary>
    /// Takes the object out of the step list; LinkedList.Remove(T) removes its first matching
    /// entry, if there is one.
    /// </summary>
    public void OnDestroyObject(JumpObject pObject)
    {
        mObjectList.Remove(pObject);
    }

    public JumpPlayer CreatePlayer(int pPlayerIdx, string pBribevelID, string pCountry, string pPlayerName, 
                                    string pPlatform, string pPlatformID ,string pProfileUrl, JumpCharacter pCharacter,
                                    bool pIsNetworkUpdating, bool pIsBot)
    {
        // Both checks only log an error and creation goes on, so callers must pass an empty slot
        // index below the configured maximum.
        if (aPlayerCount >= GameConfig.get.aMaxPlayerCount) Logger.LogError("aPlayerCount exceeds the limit:" + GameConfig.get.aMaxPlayerCount);
        if (aPlayers[pPlayerIdx] != null) Logger.LogError("CreatePlayer() aPlayers[" + pPlayerIdx + "] is not empty");

        // Player index 0 spawns at the map's minimum spawn coordinate; every other index spawns at
        // the maximum.
        CoordXY aSpawnCoord = pPlayerIdx != 0 ? aMap.GetPlayerSpawnMaxCoord(pCharacter.aJumpCharacterSpec) : aMap.GetPlayerSpawnMinCoord(pCharacter.aJumpCharacterSpec);

        JumpPlayer aNewPlayer = ObjectPool< JumpPlayer >.get.Allocate();
        aNewPlayer.OnCreatePlayer(this, pPlayerIdx, pBribevelID, pCountry, pPlayerName, pPlatform, pPlatformID, pProfileUrl, pCharacter, aSpawnCoord, pIsNetworkUpdating, pIsBot);

        aPlayerCount += 1;
        aPlayers[pPlayerIdx] = aNewPlayer;

        return aNewPlayer;
    }

    /// <summary>
    /// Destroys only the buffs aimed exclusively at this player, notifying it with JustRemove, and
    /// then frees its slot. Shared buffs stay.
    /// </summary>
    public void OnDestroyPlayer(JumpPlayer pPlayer)
    {
        RemovePlayerBuffs(pPlayer, JumpPlayer.BuffRemoveType.JustRemove);

        aPlayers[pPlayer.aPlayerIdx] = null;
        aPlayerCount -= 1;
    }

    /// <summary>
    /// Marks which players need UpdateBuff on the next step: only the target for an exclusive buff,
    /// or every slot for a shared one. Add notifications go out at once to those same players that
    /// have a delegate.
    /// </summary>
    public void NotifyPlayerBuffUpdate(JumpBuff pBuff, bool pIsAddBuff)
    {
        if (pBuff.aExclusiveTargetPlayer != null)
        {
            mPlayerBuffUpdateFlags[pBuff.aExclusiveTargetPlayer.aPlayerIdx] = true;

            if (pIsAddBuff && pBuff.aExclusiveTargetPlayer.aOnBuffAddDelegate != null)
            {
                pBuff.aExclusiveTargetPlayer.aOnBuffAddDelegate(pBuff.aType);
            }
        }
        else
        {
            for (int i = 0; i < aPlayers.Length; ++i)
            {
                mPlayerBuffUpdateFlags[i] = true;

                if (pIsAddBuff && aPlayers[i] != null && aPlayers[i].aOnBuffAddDelegate != null)
                {
                    aPlayers[i].aOnBuffAddDelegate(pBuff.aType);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every buff of pBuffType. A null pExclusiveTargetPlayer matches buffs of any target;
    /// otherwise only buffs aimed at that player match, and shared buffs do not.
    /// BuffRemoveType.None destroys the buffs without calling the remove delegates.
    /// </summary>
    public void RemovePlayerBuffs(JumpBuffType pBuffType, JumpPlayer pExclusiveTargetPlayer, JumpPlayer.BuffRemoveType pPlayerBuffRemoveType)
    {
        LinkedListNode<JumpBuff> aNode = aBuffList.First;
        while (aNode != null)
        {
            JumpBuff aBuff = aNode.Value;
            // The next node is taken before the buff can be destroyed, so destroying it cannot
            // break the walk.
            aNode = aNode.Next;

            if (aBuff.aType == pBuffType)
            {
                if (pExclusiveTargetPlayer == null || aBuff.aExclusiveTargetPlayer == pExclusiveTargetPlayer)
                {
                    if (pPlayerBuffRemoveType != JumpPlayer.BuffRemoveType.None)
                    {
                        _CallPlayerBuffRemoveDelegates(aBuff, pPlayerBuffRemoveType);
                    }

                    OnDestroyBuff(aBuff);
                }
            }
        }
    }

    /// <summary>
    /// Destroys only buffs whose exclusive target is pPlayer; a null pPlayer therefore matches the
    /// shared buffs.
    /// </summary>
    public void RemovePlayerBuffs(JumpPlayer pPlayer, JumpPlayer.BuffRemoveType pPlayerBuffRemoveType)
    {
        LinkedListNode<JumpBuff> aNode = aBuffList.First;
        while (aNode != null)
        {
            JumpBuff aBuff = aNode.Value;
            aNode = aNode.Next;

            if (aBuff.aExclusiveTargetPlayer == pPlayer)
            {
                if (pPlayerBuffRemoveType != JumpPlayer.BuffRemoveType.None)
                {
                    _CallPlayerBuffRemoveDelegates(aBuff, pPlayerBuffRemoveType);
                }

                OnDestroyBuff(aBuff);
            }
        }
    }

    /// <summary>
    /// Returns true if a buff of that type targets pTargetPlayer or all players, so shared buffs
    /// count for every player.
    /// </summary>
    public bool FindPlayerBuff(JumpBuffType pBuffType, JumpPlayer pTargetPlayer)
    {
        LinkedListNode<JumpBuff> aNode = aBuffList.First;
        while (aNode != null)
        {
            JumpBuff aBuff = aNode.Value;
            aNode = aNode.Next;

            if (aBuff.aType == pBuffType)
            {
                if (aBuff.aExclusiveTargetPlayer == pTargetPlayer || aBuff.aExclusiveTargetPlayer == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetPassingSlow(int pPvpVisibleRange, int pPassingSlowCheckRange)
    {
        mIsCheckPassingSlow = pPvpVisibleRange > 0 && pPassingSlowCheckRange > 0;
        aPassingVisibleRange = pPvpVisibleRange;
        aPassingSlowCheckRange = pPassingSlowCheckRange;
    }

    public void SetCamSnapIn(int pSnapInRange, float pSnapDuration)
    {
        aSnapInRange = pSnapInRange;
        aSnapDuration = pSnapDuration;
    }

    /// <summary>
    /// Snapshots the room for a later LoadBackup. The generators, map, players and buffs each save
    /// their own state, and the room records which buffs are live.
    /// </summary>
    public void Backup()
    {
        mBackupSyncTime = aSyncTime;
        mBackupLastUpdateTime = mLastUpdateTime;
        mBackupExtraMilliUpdateDelta = mExtraMilliUpdateDelta;
        mBackupSyncUpdateTime = mSyncUpdateTime;

        aSyncRandom.Backup();
        aIndividualRandom.Backup();

        aMap.Backup();

        for (int i = 0; i < aPlayers.Length; ++i)
        {
            if (aPlayers[i] != null)
            {
                aPlayers[i].Backup();
            }
        }

        if (mBackupPlayerBuffUpdateFlags == null)
        {
            mBackupPlayerBuffUpdateFlags = new bool[mPlayerBuffUpdateFlags.Length];
        }

        for(int i = 0; i < mPlayerBuffUpdateFlags.Length; ++i)
        {
            mBackupPlayerBuffUpdateFlags[i] = mPlayerBuffUpdateFlags[i];
        }

        // The previous snapshot is dropped first, which disposes the buffs only it still held,
        // before the current live buffs are recorded.
        _ClearBackupBuffs();

        LinkedListNode<JumpBuff> aBackupBuffNode = aBuffList.First;
        while (aBackupBuffNode != null)
        {
            JumpBuff aBuff = aBackupBuffNode.Value;
            // Each buff saves its own state and is kept by reference, so LoadBackup restores this
            // same object.
            aBuff.Backup();
            mBackupBuffList.AddLast(aBuff);
            aBackupBuffNode = aBackupBuffNode.Next;
        }
    }

    /// <summary>
    /// Buffs from the previous snapshot that are no longer live are owned only by the backup list,
    /// so they are disposed here, and the list is emptied.
    /// </summary>
    private void _ClearBackupBuffs()
    {
        LinkedListNode<JumpBuff> aBackupBuffNode = mBackupBuffList.First;
        while (aBackupBuffNode != null)
        {
            JumpBuff aBackupBuff = aBackupBuffNode.Value;
            aBackupBuffNode = aBackupBuffNode.Next;

            // A buff still in aBuffList is live and is kept; only buffs that are gone from it are
            // disposed here.
            if (aBuffList.Find(aBackupBuff) == null)
            {
                aBackupBuff.Dispose();
            }
        }
        mBackupBuffList.Clear();
    }

    /// <summary>
    /// Returns the room to the last Backup. Backup must have run first, or copying the flags below
    /// dereferences a null array.
    /// </summary>
    public void LoadBackup()
    {
        aSyncTime = mBackupSyncTime;
        mLastUpdateTime = mBackupLastUpdateTime;
        mExtraMilliUpdateDelta = mBackupExtraMilliUpdateDelta;
        mSyncUpdateTime = mBackupSyncUpdateTime;
        
        for (int i = 0; i < aPlayers.Length; ++i)
        {
            if(aPlayers[i] != null)
            {
                aPlayers[i].LoadBackup();
            }
        }

        for (int i = 0; i < mPlayerBuffUpdateFlags.Length; ++i)
        {
            mPlayerBuffUpdateFlags[i] = mBackupPlayerBuffUpdateFlags[i];
        }

        bool aNotifyRemoveBoostBuff = false;
        bool aNotifyRemoveBarrierBuff = false;

        // destroy all disabled buffs
        LinkedListNode<JumpBuff> aNode1 = aBuffList.First;
        while (aNode1 != null)
        {
            JumpBuff aBuff = aNode1.Value;
            aNode1 = aNode1.Next;

            // A live buff that is not in the snapshot was added after Backup and is disposed.
            // Buffs that are in the snapshot are kept for the rebuild below.
            if (mBackupBuffList.Find(aBuff) == null)
            {
                if (aBuff.aType == JumpBuffType.JumpBoost)
                {
                    aNotifyRemoveBoostBuff = true;
                }
                else if (aBuff.aType == JumpBuffType.Barrier)
                {
                    aNotifyRemoveBarrierBuff = true;
                }

                aBuff.Dispose();


            }
        }
        // The list is rebuilt from the snapshot in its recorded order. This also brings back buffs
        // destroyed after Backup, because OnDestroyBuff left them undisposed.
        aBuffList.Clear();

        aNode1 = mBackupBuffList.First;
        while (aNode1 != null)
        {
            JumpBuff aBuff = aNode1.Value;
            aBuff.LoadBackup();

            aBuffList.AddLast(aBuff);
            aNode1 = aNode1.Next;

            // A remove notice goes out only if no snapshot buff has the dropped buff's type.
            // Example: a JumpBoost added after Backup is dropped, but if the snapshot also holds a
            // JumpBoost, the flag is cleared here and no notice is sent.
            if (aBuff.aType == JumpBuffType.JumpBoost)
            {
                aNotifyRemoveBoostBuff = false;
            }
            else if (aBuff.aType == JumpBuffType.Barrier)
            {
                aNotifyRemoveBarrierBuff = false;
            }
        }

        // Notices go to every player that has a delegate, even for buffs that targeted one player,
        // and always with JustRemove.
        for (int i = 0; i < aPlayers.Length; ++i)
        {
            if (aPlayers[i] != null && aPlayers[i].aOnBuffRemoveDelegate != null)
            {
                if (aNotifyRemoveBoostBuff)
                {
                    aPlayers[i].aOnBuffRemoveDelegate(JumpBuffType.JumpBoost, JumpPlayer.BuffRemoveType.JustRemove);
                }

                if (aNotifyRemoveBarrierBuff)
                {
                    aPlayers[i].aOnBuffRemoveDelegate(JumpBuffType.Barrier, JumpPlayer.BuffRemoveType.JustRemove);
                }
            }
        }

        aMap.LoadBackup();

        aSyncRandom.LoadBackup();
        aIndividualRandom.LoadBackup();
    }


    //---------------------------------------
    // private function
    //---------------------------------------
    int _UpdateSyncTime(double pSecondUpdateDelta)
    {
        // Converts frame seconds into whole milliseconds, adds them to mSyncUpdateTime and returns
        // how many were added. Example: 0.0166 s gives 16 ms with 0.6 carried. The next such frame
        // adds 16, the carry reaches 1.2, so one more ms is added (17 in all) and 0.2 is kept.
        int CurrentUpdateTime = mSyncUpdateTime;

        var MillisecondUpdateDelta = pSecondUpdateDelta * 1000;
        var millisecondIntValue = (int)MillisecondUpdateDelta;
        mSyncUpdateTime += millisecondIntValue;

        mExtraMilliUpdateDelta += MillisecondUpdateDelta - millisecondIntValue;
        while (mExtraMilliUpdateDelta >= 1d)
        {
            ++mSyncUpdateTime;
            --mExtraMilliUpdateDelta;
        }

        int aUpdateDelta = mSyncUpdateTime - CurrentUpdateTime;
        return aUpdateDelta;
    }


    void _UpdateObjectList(int pUpdateDelta)
    {
        for (LinkedListNode<JumpObject> aNode = mObjectList.First; aNode != null; aNode = aNode.Next)
        {
            JumpObject aObject = aNode.Value;

            // Objects that are already invalid, or whose Update returns false, are queued instead
            // of being disposed in place.
            if (aObject.aIsValid == false || aObject.Update(pUpdateDelta) == false)
            {
                mObjectDestroyQueue.Enqueue(aObject);
            }
        }

        // Disposal waits until the walk is over, so whatever it does to mObjectList cannot disturb
        // the iteration.
        while (mObjectDestroyQueue.Count > 0)
        {
            JumpObject aObject = mObjectDestroyQueue.Dequeue();

            aObject.Dispose();
        }
    }

    void _UpdatePlayer(int pUpdateDelta, JumpPlayer pControlPlayer)
    {
        for (int i = 0; i < aPlayers.Length; ++i)
        {
            if (aPlayers[i] != null)
            {
                // A pending buff change is applied once, before the player's own step, and the
                // flag is then cleared.
                if (mPlayerBuffUpdateFlags[i])
                {
                    aPlayers[i].UpdateBuff();
                    mPlayerBuffUpdateFlags[i] = false;
                }

                aPlayers[i].Update(pUpdateDelta);
            }
        }

        // Only the control player drives the bottom flame scroll. It does not drive it during a
        // big jump, or while a skill is playing with holding move set.
        if (pControlPlayer != null)
        {
            if (pControlPlayer.aJumpObject.aIsBigJump == false)
            {
                if (pControlPlayer.aJumpObject.aPlayingSkillSpec == null || pControlPlayer.aJumpObject.aIsHoldingMove == false)
                {
                    if (pControlPlayer.aJumpObject.aPlayingSkillSpec == null)
                    {
                        aMap.aBottomFlame.UpdateScroll(pControlPlayer.aJumpObject.aCoordY, pUpdateDelta);
                    }
                    else
                    {
                        // During a skill the flame is given its own current scroll Y, so time
                        // passes for it without it following the player's height.
                        aMap.aBottomFlame.UpdateScroll(aMap.aBottomFlame.aScrollY, pUpdateDelta);
                    }
                }
            }
        }

    }

    void _UpdateBuff(int pUpdateDelta)
    {
        foreach (JumpBuff aBuff in aBuffList)
        {
            if(aBuff == null) 
            {
                continue;
            }
            // A buff aimed at a player who is playing a skill is not advanced, so its time stands
            // still during the skill. Shared buffs always advance.
            if(aBuff.aExclusiveTargetPlayer == null || aBuff.aExclusiveTargetPlayer.aJumpObject.aPlayingSkillSpec == null)
            {
                aBuff.Update(pUpdateDelta);
                // The alarm fires once the remaining duration has dropped to the alarm time or
                // below, and SetAlarmed is called right after the delegates.
                if (aBuff.aAlarmTime > 0 && aBuff.aAlarmTime >= aBuff.aDurationTime)
                {
                    _CallPlayerBuffAlarmDelegates(aBuff);
                    aBuff.SetAlarmed();
                }
            }
        }

        {
            // Expired buffs are removed in a second pass because the foreach above cannot allow
            // the list to change. The next node is taken first, as in RemovePlayerBuffs.
            LinkedListNode<JumpBuff> aNode = aBuffList.First;
            while (aNode != null)
            {
                JumpBuff aBuff = aNode.Value;
                aNode = aNode.Next;

                if (aBuff.aDurationTime <= 0)
                {
                    // Only player buffs send BuffEnd notices; other expired buffs are destroyed
                    // without notice.
                    if (aBuff.aIsPlayerBuff)
                    {
                        _CallPlayerBuffRemoveDelegates(aBuff, JumpPlayer.BuffRemoveType.BuffEnd);
                    }

                    OnDestroyBuff(aBuff);
                }
            }
        }
    }

    /// <summary>
    /// Same routing as NotifyPlayerBuffUpdate: only the exclusive target, or every occupied slot
    /// that has a delegate for a shared buff.
    /// </summary>
    void _CallPlayerBuffAlarmDelegates(JumpBuff pBuff)
    {
        if (pBuff.aExclusiveTargetPlayer != null)
        {
            if (pBuff.aExclusiveTargetPlayer.aOnBuffAlarmDelegate != null)
            {
                pBuff.aExclusiveTargetPlayer.aOnBuffAlarmDelegate(pBuff.aType);
            }
        }
        else
        {
            for (int i = 0; i < aPlayers.Length; ++i)
            {
                if (aPlayers[i] != null && aPlayers[i].aOnBuffAlarmDelegate != null)
                {
                    aPlayers[i].aOnBuffAlarmDelegate(pBuff.aType);
                }
            }
        }
    }

    /// <summary>
    /// Routes the notice like the alarm delegates and passes the removal reason through.
    /// </summary>
    void _CallPlayerBuffRemoveDelegates(JumpBuff pBuff, JumpPlayer.BuffRemoveType pPlayerBuffRemoveType)
    {
        if (pBuff.aExclusiveTargetPlayer != null)
        {
            if (pBuff.aExclusiveTargetPlayer.aOnBuffRemoveDelegate != null)
            {
                pBuff.aExclusiveTargetPlayer.aOnBuffRemoveDelegate(pBuff.aType, pPlayerBuffRemoveType);
            }
        }
        else
        {
            for (int i = 0; i < aPlayers.Length; ++i)
            {
                if (aPlayers[i] != null && aPlayers[i].aOnBuffRemoveDelegate != null)
                {
                    aPlayers[i].aOnBuffRemoveDelegate(pBuff.aType, pPlayerBuffRemoveType);
                }
            }
        }
    }

    /// <summary>
    /// Writes Unity's global Time.timeScale, which affects all scaled time in the game. The update
    /// is skipped when the network drives the control player.
    /// </summary>
    void _UpdatePlayTimeScale(JumpPlayer pControlPlayer)
    {
        if (pControlPlayer.aIsNetworkUpdating) return;

        if (mIsCheckPassingSlow && aPlayers[aIdx] != null)
        {
        }
        else
        {
            // Whenever the passing-slow check is off or the slot at aIdx is empty, the scale goes
            // back to 1.
            aPlayTimeScale = 1;
        }

        Time.timeScale = aPlayTimeScale;
    }

    /// <summary>
    /// A buff held by the current snapshot is only deactivated through its OnDestroyBuff, not
    /// disposed, so LoadBackup can reuse it. _ClearBackupBuffs disposes it later if it is still not
    /// live.
    /// </summary>
    void OnDestroyBuff(JumpBuff pBuff)
    {
        if (mBackupBuffList.Find(pBuff) == null)
        {
            pBuff.Dispose();
        }
        else
        {
            pBuff.OnDestroyBuff();
        }
    }


    /// <summary>
    /// Pool disposal runs Reset, so a reused room starts empty.
    /// </summary>
    protected override void OnPoolingDispose()
    {
        Reset();
    }
}
