/*
 * Generates an endless vertical map of platforms, items dropped on them, and background blocks in
 * several layers, drawing every random choice from the room's aSyncRandom. The map is built lazily
 * as play climbs. Construct advances each spec table by height, accumulates a speed scale, and
 * spawns pooled objects through _CreateNextPlatform and _CreateNextBlock. The search methods find
 * platforms by height through a coarse height index plus a walk along aPlatformList. Backup
 * snapshots the lists and the generation state, and LoadBackup rolls back to that snapshot,
 * disposing objects created since. Init must run before Construct or any search, and Backup must
 * run before LoadBackup.
 */
using System.Collections.Generic;

public class JumpMap : IJumpBackup
{
    public const int cGroundHeight = 0; //지형 높이

    public const int cTutorialGroundHeight = 250; // 튜토리얼용 지형 높이

    /// <summary>
    /// Inset from the character's horizontal movement limits used by GetPlayerSpawnMinCoord and
    /// GetPlayerSpawnMaxCoord.
    /// </summary>
    public int spwanOffset = 100;
    /// <summary>
    /// Coarse height index. Entry i is the first platform whose height bucket (aHeightY /
    /// aPlatformSearchIntervalHeight) was at least i when it was created, so entries rise in height
    /// but can lag bucket numbers when a gap skips a bucket.
    /// </summary>
    List<JumpMapPlatform> mHeightSearchPlatformList;

    /// <summary>
    /// Fractional part of the speed scale, in thousandths, carried between Construct steps so
    /// rounding down each step doesn't lose speed over time.
    /// </summary>
    int aNextPlatformSpeedScaleExtra1000;
    /// <summary>
    /// Per layer, the Y at which the next background block will be placed. It is compared against
    /// the platform height scaled by that layer's factor.
    /// </summary>
    int[] mNextBlockHeights;
    /// <summary>
    /// Per layer, the most recently created block. Its spec height sets the spacing to the next
    /// block. It stays null for a layer that had no valid spec at Init.
    /// </summary>
    JumpMapBlock[] mLastBlocks;

    /// <summary>
    /// Snapshot taken by Backup. Lists hold the same object references, and platforms and items
    /// also save their own state through their Backup calls.
    /// </summary>
    List<JumpMapBlock>[] mBackupBlockLists;
    JumpMapBlock[] mBackupLastBlocks;
    List<JumpMapPlatform> mBackupPlatformList = new List<JumpMapPlatform>();
    List<JumpMapPlatform> mBackupHeightSearchPlatformList = new List<JumpMapPlatform>();
    List<JumpMapItem> mBackupItemList = new List<JumpMapItem>();
    int[] mBackupNextBlockHeights;
    int mBackupNextPlatformSpeedScale;
    int mBackupNextPlatformSpeedScaleExtra1000;
    int mBackupNextPlatformHeight;
    int mBackupLastPlatformCoordX;
    int mBackupNextPlatformGenerationDirection;
    JumpMapPlatformSpec mBackupNextPlatformSpec;
    JumpMapMovingPlatformSpec mBackupNextMovingPlatformSpec;
    JumpMapItemSpec mBackupNextItemSpec;
    JumpMapEnvironmentSpec mBackupNextEnvironmentSpec;

    public JumpMap()
    {
        aPlatformList = new List<JumpMapPlatform>();
        mHeightSearchPlatformList = new List<JumpMapPlatform>();
        aItemList = new List<JumpMapItem>();
        aBlockLists = new List<JumpMapBlock>[GameConfig.get.aBlockLayerCount];
        for (int _layerIter = 0; _layerIter < GameConfig.get.aBlockLayerCount; ++_layerIter)
            aBlockLists[_layerIter] = new List<JumpMapBlock>();
        aBottomFlame = new JumpMapBottomFlame();
    }

    /// <summary>
    /// Platforms are only appended, each created with aIdx equal to its list position, so
    /// aPlatformList[i].aIdx == i. The search methods rely on this to step between neighbours.
    /// </summary>
    public List<JumpMapPlatform> aPlatformList { get; private set; }
    /// <summary>
    /// Item slots are set to null on destruction rather than removed, which keeps each item's
    /// creation index valid as a list position for DestroyItem.
    /// </summary>
    public List<JumpMapItem> aItemList { get; private set; }
    /// <summary>
    /// One list per block layer, sized by aBlockLayerCount.
    /// </summary>
    public List<JumpMapBlock>[] aBlockLists { get; private set; }
    public JumpMapBottomFlame aBottomFlame { get; private set; }
    public JumpRoom aRoom { get; private set; }
    public JumpMapSpec aMapSpec { get; private set; }
    public int aNextPlatformHeight { get; private set; } //다음 블럭의 Height 값이다
    public int aLastPlatformCoordX { get; private set; } //마지막 생성된 블럭의 Center coord X 값
    public int aNextPlatformGenerationDirection { get; set; } //다음 생성되는 블럭의 방향성 ( 최소한 방향이 0 이 되면 않되서 1, -1만 만들어져요)
    public JumpMapPlatformSpec aNextPlatformSpec { get; private set; }  //다음 생성되는 블럭의 스펙
    public JumpMapMovingPlatformSpec aNextMovingPlatformSpec { get; private set; }  //다음 생성되는 무빙블럭 스펙
    public JumpMapItemSpec aNextItemSpec { get; private set; }  //다음 생성되는 아이템
    public JumpMapEnvironmentSpec aNextEnvironmentSpec { get; private set; }    //다음 생성되는 환경 스펙
    public int aNextPlatformSpeedScale { get; private set; }    //각 블럭이 움직이는 속도 스케일 (처음 1000, 점점 높아짐 ^_^>)
    public int aGravityAccel { get; private set; }  //중력값

    public delegate void OnDestroyItemDelegate(JumpMapItem pItem);
    public OnDestroyItemDelegate aOnDestroyItemDelegate { get; set; }

    /// <summary>
    /// Invoked by both RevertPlatformsType and ChangePlatformsType for every platform they touch,
    /// whatever the new type is.
    /// </summary>
    public delegate void OnChangeToSpringDelegate(JumpMapPlatform pChangedPlatform);
    public OnChangeToSpringDelegate aOnChangeToSpringDelegate { get; set; }

    public bool aTestIsNoPlatform { get; set; }

    public void Init(JumpRoom pRoom, JumpMapSpec pMapSpec)
    {
        aRoom = pRoom;
        aMapSpec = pMapSpec;

        // Resets all generation state so that a map built with the same random sequence reproduces
        // the same layout.
        aNextPlatformSpeedScale = GameConfig.get.aStartSpeedScale;
        aNextPlatformSpeedScaleExtra1000 = 0;
        aNextPlatformHeight = cGroundHeight;
        aLastPlatformCoordX = GameConfig.get.aCenterX;
        // Maps a 0 or 1 draw to -1 or +1, so the direction never starts at zero.
        aNextPlatformGenerationDirection = pRoom.aSyncRandom.Range(0, 2) * 2 - 1;
        aNextPlatformSpec = aMapSpec.aPlatformSpecTable.aSpecs[0];
        aNextMovingPlatformSpec = aMapSpec.aMovingPlatformSpecTable.aSpecs[0];
        aNextItemSpec = aMapSpec.aItemSpecTable.aSpecs[0];
        aNextEnvironmentSpec = aMapSpec.aEnvironmentSpecTable.aSpecs[0];
        // The platform list is empty here, so this call creates the ground platform at index 0.
        _CreateNextPlatform();
        if (pRoom.aGameMode == GameMode.Tutorial && GameManager.main.vUserData.IsFirstTutorial())
        {
            // Set after the ground platform already exists, so it only moves the point from which
            // later random platform gaps accumulate.
            aNextPlatformHeight = cTutorialGroundHeight; //update Balloon BUG
        }

        mNextBlockHeights = new int[GameConfig.get.aBlockLayerCount];
        mLastBlocks = new JumpMapBlock[GameConfig.get.aBlockLayerCount];
        for (int _layerIter = 0; _layerIter < GameConfig.get.aBlockLayerCount; ++_layerIter)
        {
            // Every layer starts at height 0. Only layers valid in the first environment spec get
            // a block now, and that block is the layer's ground block because the list is empty.
            mNextBlockHeights[_layerIter] = 0;
            if (aNextEnvironmentSpec.aBlockSpecTable.aLayerSpecs[_layerIter].aIsValid == true)
                _CreateNextBlock(_layerIter);
        }


        aGravityAccel = GameConfig.get.aGravityAccel;

        aBottomFlame.Init(this);
    }

    public void Reset()
    {
        // The backup is emptied, as the next Backup would do.
        _DisposeBackupOnlyItems();
        mBackupItemList.Clear();
        mBackupPlatformList.Clear();
        mBackupHeightSearchPlatformList.Clear();

        // Backed-up platforms are a prefix of aPlatformList, so disposing the live list covers
        // them and the backup list is only cleared.
        for (int _platformIter = 0; _platformIter < aPlatformList.Count; ++_platformIter)
            aPlatformList[_platformIter].Dispose();
        aPlatformList.Clear();
        mHeightSearchPlatformList.Clear();

        for (int _itemIter = 0; _itemIter < aItemList.Count; ++_itemIter)
        {
            // Destroyed items leave null slots, which are skipped.
            if (aItemList[_itemIter] != null)
                aItemList[_itemIter].Dispose();
        }
        aItemList.Clear();

        for (int _blockIter = 0; _blockIter < GameConfig.get.aBlockLayerCount; ++_blockIter)
            aBlockLists[_blockIter].Clear();
    }

    public void Update(int pUpdateDelta, JumpPlayer pControlPlayer)
    {
        // Remembers the height before construction so aIsConstructed can report whether this frame
        // produced any new platform.
        int lLastNextPlatformHeight = aNextPlatformHeight;
        // Keeps the map built a fixed 6160 units above the controlled player's Y.
        Construct(pControlPlayer.aJumpObject.aCoordY + 6160);
        aIsConstructed = (lLastNextPlatformHeight != aNextPlatformHeight);
    }

    /// <summary>
    /// True when the last Update generated at least one platform, because Construct changes
    /// aNextPlatformHeight only by adding gaps.
    /// </summary>
    public bool aIsConstructed { get; private set; } = false;

    public void Construct(int pConstructionHeightY)
    {
        // Each pass creates one platform, so a single call can create many when the target is far
        // above the current top.
        while (aNextPlatformHeight < pConstructionHeightY)
        {
            // The gap comes from the spec in effect before this step. The spec loops below then
            // pick specs for the new height.
            int lPlatformGenHeight = aRoom.aSyncRandom.Range(aNextPlatformSpec.aBalanceSpec.aNextPlatformHeightMin, aNextPlatformSpec.aBalanceSpec.aNextPlatformHeightMax);
            aNextPlatformHeight += lPlatformGenHeight;

            // Moves to the next spec while its threshold lies strictly below the new height. For
            // thresholds 0, 1000 and 3000 and a height of 2500, the spec moves from index 0 to 1
            // and stops, because 3000 >= 2500. The other three tables below advance the same way.
            for (; ; )
            {
                if (aNextPlatformSpec.aIdx == aMapSpec.aPlatformSpecTable.aLastSpecIdx)
                    break;
                JumpMapPlatformSpec lNextPlatformSpec = aMapSpec.aPlatformSpecTable.aSpecs[aNextPlatformSpec.aIdx + 1];
                if (lNextPlatformSpec.aHeight >= aNextPlatformHeight)
                    break;

                aNextPlatformSpec = lNextPlatformSpec;
            }

            for (; ; )
            {
                if (aNextMovingPlatformSpec.aIdx == aMapSpec.aMovingPlatformSpecTable.aLastSpecIdx)
                    break;
                JumpMapMovingPlatformSpec lNextPlatformSpec = aMapSpec.aMovingPlatformSpecTable.aSpecs[aNextMovingPlatformSpec.aIdx + 1];
                if (lNextPlatformSpec.aHeight >= aNextPlatformHeight)
                    break;

                aNextMovingPlatformSpec = lNextPlatformSpec;
            }

            for (; ; )
            {
                if (aNextItemSpec.aIdx == aMapSpec.aItemSpecTable.aLastSpecIdx)
                    break;
                JumpMapItemSpec lNextItemSpec = aMapSpec.aItemSpecTable.aSpecs[aNextItemSpec.aIdx + 1];
                if (lNextItemSpec.aBalanceSpec.aHeight >= aNextPlatformHeight)
                    break;

                aNextItemSpec = lNextItemSpec;
            }

            for (; ; )
            {
                if (aNextEnvironmentSpec.aIdx == aMapSpec.aEnvironmentSpecTable.aLastSpecIdx)
                    break;
                JumpMapEnvironmentSpec lNextEnvironmentSpec = aMapSpec.aEnvironmentSpecTable.aSpecs[aNextEnvironmentSpec.aIdx + 1];
                if (lNextEnvironmentSpec.aHeight >= aNextPlatformHeight)
                    break;

                aNextEnvironmentSpec = lNextEnvironmentSpec;
            }

            // aSpeedScaleCorrection is applied per thousand units of gap. With a gap of 350 and a
            // correction of 7, the product is 2450, so 2 is added now and 450 goes to the
            // fraction.
            int lSpeedScaleCorrection = lPlatformGenHeight * (aNextPlatformSpec.aBalanceSpec.aSpeedScaleCorrection);
            int lSpeedScaleCorrectionInt = lSpeedScaleCorrection / 1000;
            // Integer division truncates toward zero, so a negative correction leaves a negative
            // remainder and can pull the fraction below zero.
            aNextPlatformSpeedScaleExtra1000 += lSpeedScaleCorrection - lSpeedScaleCorrectionInt * 1000;    //-999~999까지 올 수 있음
            // Carries whole units once the fraction passes 1000. From 900, adding 450 gives 1350,
            // which carries 1 and leaves 350. Exactly 1000 does not carry until more is added.
            if (aNextPlatformSpeedScaleExtra1000 > 1000)
            {
                int lSpeedScaleExtraInt = aNextPlatformSpeedScaleExtra1000 / 1000;
                lSpeedScaleCorrectionInt += lSpeedScaleExtraInt;
                aNextPlatformSpeedScaleExtra1000 -= lSpeedScaleExtraInt * 1000;
            }
            aNextPlatformSpeedScale += lSpeedScaleCorrectionInt;

            // Created after the spec and speed updates, so the new platform is made with the
            // updated map state.
            _CreateNextPlatform();

            for (int _layerIter = 0; _layerIter < GameConfig.get.aBlockLayerCount; ++_layerIter)
            {
                // Scales the platform height by the layer's factor out of 10000, using long so the
                // product can't overflow int. A height of 5000 with a factor of 5000 gives a layer
                // height of 2500.
                int lBlockLayerHeight = (int)((long)aNextPlatformHeight * (long)GameConfig.get.aBlockLayerScrollPercentInts[_layerIter] / 10000L);
                if (aNextEnvironmentSpec.aBlockSpecTable.aLayerSpecs[_layerIter].aIsValid == true)
                {
                    // Stacks blocks upward. Each new block sits one previous-block height above
                    // the last, until the layer reaches its scaled height.
                    while (mNextBlockHeights[_layerIter] < lBlockLayerHeight)
                    {
                        if (mLastBlocks[_layerIter].aBlockSpec != null)
                            mNextBlockHeights[_layerIter] += mLastBlocks[_layerIter].aBlockSpec.aBlockHeight;
                        else
                            mNextBlockHeights[_layerIter] = lBlockLayerHeight;
                        _CreateNextBlock(_layerIter);
                    }
                }
                else
                {
                    // Keeps a disabled layer's position current, so that when it becomes valid it
                    // doesn't emit a backlog of blocks from far below.
                    mNextBlockHeights[_layerIter] = lBlockLayerHeight;
                }
            }
        }
    }

    /// <summary>
    /// Finds the platform just below the first one above pMaxHeight, generating up to pMaxHeight
    /// first so the answer isn't cut short by ungenerated map.
    /// </summary>
    public JumpMapPlatform SearchHighestPlatform(int pMaxHeight)
    {
        if (aNextPlatformHeight < pMaxHeight)
            Construct(pMaxHeight);

        // With an interval of 1000 and entries at 0, 1300 and 3500, a limit of 2500 starts at
        // entry 2 (3500), steps down to entry 1 (1300), then walks forward. The next platform,
        // 3500, exceeds the limit, so 1300 is returned.
        int lIndex = pMaxHeight / GameConfig.get.aPlatformSearchIntervalHeight;
        // Clamps to the last entry, since the bucket for pMaxHeight may lie beyond the buckets
        // reached so far.
        if (lIndex >= mHeightSearchPlatformList.Count)
            lIndex = mHeightSearchPlatformList.Count - 1;
        while (lIndex >= 0)
        {
            JumpMapPlatform lPlatform = mHeightSearchPlatformList[lIndex];
            if (lPlatform == null || pMaxHeight < lPlatform.aHeightY)
            {
                --lIndex;
                continue;
            }

            for (int _platformIter = lPlatform.aIdx + 1; _platformIter < aPlatformList.Count; ++_platformIter)
            {
                if (aPlatformList[_platformIter].aHeightY > pMaxHeight)
                {
                    lPlatform = aPlatformList[_platformIter - 1];
                    break;
                }
            }
            return lPlatform;
        }

        // No indexed platform lies at or below the limit, for example when the limit is below the
        // ground platform.
        return null;
    }

    /// <summary>
    /// Same result as SearchHighestPlatform, but it walks from a nearby hint platform instead of
    /// using the height index. The hint must not be null.
    /// </summary>
    public JumpMapPlatform SearchNextHighestPlatform(int pMaxHeight, JumpMapPlatform pSearchHintPlatform)
    {
        if (aNextPlatformHeight < pMaxHeight)
            Construct(pMaxHeight);

        JumpMapPlatform lPlatform = pSearchHintPlatform;
        if (pMaxHeight < pSearchHintPlatform.aHeightY)
        {
            // The hint is above the limit, so the search steps down one platform at a time. Index
            // 0 is checked, and only after it fails is the error logged.
            while (lPlatform.aIdx > 0)
            {
                lPlatform = aPlatformList[lPlatform.aIdx - 1];

                if (lPlatform.aHeightY <= pMaxHeight)
                    return lPlatform;
            }
            Logger.LogError("SearchNextHighestPlatform() invalid height:" + pMaxHeight);
            return null;
        }

        // The hint is at or below the limit, so the search climbs until the next platform exceeds
        // the limit. If the top is reached, the top platform is returned.
        while (lPlatform.aIdx < aPlatformList.Count - 1)
        {
            lPlatform = aPlatformList[lPlatform.aIdx + 1];
            if (lPlatform.aHeightY > pMaxHeight)
                return aPlatformList[lPlatform.aIdx - 1];
        }
        return lPlatform;
    }

    /// <summary>
    /// Like SearchNextHighestPlatform, but from the platform found it keeps descending to the first
    /// one where CheckIsStaticInRange(pCoordX) holds. If none qualifies, the hint itself is
    /// returned.
    /// </summary>
    public JumpMapPlatform SearchNextHighestStaticPlatform(int pCoordX, int pMaxHeight, JumpMapPlatform pSearchHintPlatform)
    {
        if (aNextPlatformHeight < pMaxHeight)
            Construct(pMaxHeight);

        JumpMapPlatform lPlatform = pSearchHintPlatform;
        if (pMaxHeight < pSearchHintPlatform.aHeightY)
        {
            while (lPlatform.aIdx > 0)
            {
                lPlatform = aPlatformList[lPlatform.aIdx - 1];

                if (lPlatform.aHeightY <= pMaxHeight)
                {
                    // The scan includes the platform just found and goes down to index 0.
                    for (int _platformIter = lPlatform.aIdx; _platformIter >= 0; --_platformIter)
                    {
                        if (aPlatformList[_platformIter].CheckIsStaticInRange(pCoordX) == true)
                            return aPlatformList[_platformIter];
                    }
                }
            }
            Logger.LogError("SearchNextHighestPlatform() invalid height:" + pMaxHeight);
            return null;
        }

        while (lPlatform.aIdx < aPlatformList.Count - 1)
        {
            lPlatform = aPlatformList[lPlatform.aIdx + 1];
            if (lPlatform.aHeightY > pMaxHeight)
            {
                for (int _platformIter = lPlatform.aIdx - 1; _platformIter >= 0; --_platformIter)
                {
                    if (aPlatformList[_platformIter].CheckIsStaticInRange(pCoordX) == true)
                        return aPlatformList[_platformIter];
                }
            }
        }
        // The top platform sits exactly on the limit, and the scan for a static platform starts
        // one below it.
        if (lPlatform.aHeightY == pMaxHeight)
        {
            for (int _platformIter = lPlatform.aIdx - 1; _platformIter >= 0; --_platformIter)
            {
                if (aPlatformList[_platformIter].CheckIsStaticInRange(pCoordX) == true)
                    return aPlatformList[_platformIter];
            }
        }

        return pSearchHintPlatform;
    }

    /// <summary>
    /// Returns the next platform up by index, or the same platform when it is the highest one
    /// generated so far.
    /// </summary>
    public JumpMapPlatform SearchUpperPlatform(JumpMapPlatform pSearchPlatform)
    {
        if (pSearchPlatform.aIdx < aPlatformList.Count - 1)
            return aPlatformList[pSearchPlatform.aIdx + 1];

        return pSearchPlatform;
    }

    public CoordXY GetPlayerSpawnRandomCoord(JumpCharacterSpec pCharacterSpec)
    {
        // The +1 lets aMoveMaxX itself be drawn when Range excludes its upper bound, as the
        // direction draw in Init implies.
        int lSpawnCoordX = aRoom.aSyncRandom.Range(pCharacterSpec.aMoveMinX, pCharacterSpec.aMoveMaxX + 1);
        return new CoordXY(lSpawnCoordX, 0);
    }

    public CoordXY GetPlayerSpawnMinCoord(JumpCharacterSpec pCharacterSpec)
    {
        int lSpawnCoordX = pCharacterSpec.aMoveMinX + spwanOffset;
        return new CoordXY(lSpawnCoordX, 0);
    }

    public CoordXY GetPlayerSpawnMaxCoord(JumpCharacterSpec pCharacterSpec)
    {
        int lSpawnCoordX = pCharacterSpec.aMoveMaxX - spwanOffset;
        return new CoordXY(lSpawnCoordX, 0);
    }

    public void DestroyItem(int pItemIdx)
    {
        // A null slot means the item was already destroyed, so repeated calls are ignored.
        if (aItemList[pItemIdx] == null)
            return;

        // Fired before the item is released, so the handler still sees the live item.
        if (aOnDestroyItemDelegate != null)
            aOnDestroyItemDelegate(aItemList[pItemIdx]);

        if (pItemIdx < mBackupItemList.Count)   //능력 사용해서 나중에 리버트할 블럭 (잔상 남기는 PathSmoke도 아이템처럼 풀에 렌더에 해제된 리스트로 관리중 여기에 들어오면 널참조 에러남)
            aItemList[pItemIdx].OnDestroyMapItem();
        else    //원본 블럭
            aItemList[pItemIdx].Dispose();

        // The slot is set to null rather than removed so that other items' indices stay valid.
        aItemList[pItemIdx] = null;
    }

    public void RevertPlatformsType(int pHeightYMin, int pHeightYMax)
    {
        // Takes the highest platform at or below the minimum and steps up one if it lies strictly
        // below. With platforms at 900, 1100, 1400 and 1800 and a range of 1000 to 1500, the
        // platforms at 1100 and 1400 are reverted.
        JumpMapPlatform lPlatform = SearchHighestPlatform(pHeightYMin);
        if (lPlatform.aHeightY < pHeightYMin && lPlatform.aIdx < aPlatformList.Count - 1)
            lPlatform = aPlatformList[lPlatform.aIdx + 1];
        // Only platforms already generated are walked, and the loop stops at the top platform even
        // if pHeightYMax is higher.
        while (lPlatform.aHeightY <= pHeightYMax)
        {
            lPlatform.RevertType();
            if (aOnChangeToSpringDelegate != null)
                aOnChangeToSpringDelegate(lPlatform);

            if (lPlatform.aIdx < aPlatformList.Count - 1)
                lPlatform = aPlatformList[lPlatform.aIdx + 1];
            else
                break;
        }
    }

    public void ChangePlatformsType(int pHeightYMin, int pHeightYMax, JumpMapPlatformType pPlatformType)
    {
        // Generates up to the top of the range first, so platforms not yet built are also changed.
        if (aNextPlatformHeight < pHeightYMax)
            Construct(pHeightYMax);

        JumpMapPlatform lPlatform = SearchHighestPlatform(pHeightYMin);
        if (lPlatform.aHeightY < pHeightYMin && lPlatform.aIdx < aPlatformList.Count - 1)
            lPlatform = aPlatformList[lPlatform.aIdx + 1];
        while (lPlatform.aHeightY <= pHeightYMax)
        {
            lPlatform.ChangeType(pPlatformType);
            if (aOnChangeToSpringDelegate != null)
                aOnChangeToSpringDelegate(lPlatform);

            if (lPlatform.aIdx < aPlatformList.Count - 1)
                lPlatform = aPlatformList[lPlatform.aIdx + 1];
            else
                break;
        }
    }

    public void UpdatePlayerBuff(int pPlayerIdx)
    {
    }

    public void SetSafeSkillJumpLanding(int pCoordX, int pCoordY, int pVelocity, int pSafeSkillJumpLandingLimit)
    {
        // Starts from the highest platform at or below pCoordY and walks down, looking for a
        // landing within pSafeSkillJumpLandingLimit of that height.
        JumpMapPlatform lPlatform = SearchHighestPlatform(pCoordY);
        int lMinCoordY = pCoordY - pSafeSkillJumpLandingLimit;
        int lMinCoordX = pCoordX;
        // Widens the X range by the margin only on the side the player is moving toward.
        if (pVelocity < 0)
            lMinCoordX -= GameConfig.get.aSafeLandingMarginX;
        int lMaxCoordX = pCoordX;
        if (pVelocity > 0)
            lMaxCoordX += GameConfig.get.aSafeLandingMarginX;

        // Stops before index 0, so the ground platform is never examined or marked.
        for (int _platformIter = lPlatform.aIdx; _platformIter > 0; --_platformIter)
        {
            lPlatform = aPlatformList[_platformIter];
            // A platform with zero round-trip time, not a Hole trap and covering the whole X range
            // is already a landing spot, so nothing is marked.
            if (lPlatform.aRoundTripTime == 0 && lPlatform.aTrapType != JumpMapPlatformTrapType.Hole
                && lMinCoordX >= lPlatform.aMinX && lMaxCoordX <= lPlatform.aMaxX)
                break;

            // When the platform below falls under the limit, this platform is the lowest one still
            // within range and becomes the safe landing. With pCoordY 5000 and a limit of 1200,
            // the minimum is 3800. For platforms at 4300 and 3600, the one at 4300 is marked.
            if (aPlatformList[_platformIter - 1].aHeightY < lMinCoordY)
            {
                aPlatformList[_platformIter].SetSafeLanding(pCoordX);
                break;
            }
        }
    }

    public void Backup()
    {
        // Each platform saves its own mutable state. The list copy below holds only references.
        for (int _platformIter = 0; _platformIter < aPlatformList.Count; ++_platformIter)
            aPlatformList[_platformIter].Backup();
        mBackupPlatformList.Clear();
        mBackupPlatformList.AddRange(aPlatformList);

        mBackupHeightSearchPlatformList.Clear();
        mBackupHeightSearchPlatformList.AddRange(mHeightSearchPlatformList);

        // Must run before mBackupItemList is overwritten, while it still lists the previous
        // snapshot's items.
        _DisposeBackupOnlyItems();
        for (int _itemIter = 0; _itemIter < aItemList.Count; ++_itemIter)
            if (aItemList[_itemIter] != null)
                aItemList[_itemIter].Backup();
        mBackupItemList.Clear();
        mBackupItemList.AddRange(aItemList);

        // Backup arrays are allocated lazily on the first Backup, so LoadBackup needs at least one
        // Backup before it.
        if (mBackupBlockLists == null)
            mBackupBlockLists = new List<JumpMapBlock>[GameConfig.get.aBlockLayerCount];
        if (mBackupNextBlockHeights == null)
            mBackupNextBlockHeights = new int[GameConfig.get.aBlockLayerCount];
        if (mBackupLastBlocks == null)
            mBackupLastBlocks = new JumpMapBlock[GameConfig.get.aBlockLayerCount];
        for (int _layerIter = 0; _layerIter < aBlockLists.Length; ++_layerIter)
        {
            if (mBackupBlockLists[_layerIter] == null)
                mBackupBlockLists[_layerIter] = new List<JumpMapBlock>();
            mBackupBlockLists[_layerIter].Clear();
            // Blocks carry no state beyond what OnCreateBlock set, so copying references is enough
            // to restore them.
            mBackupBlockLists[_layerIter].AddRange(aBlockLists[_layerIter]);
        }
        for (int _blockIter = 0; _blockIter < mNextBlockHeights.Length; ++_blockIter)
            mBackupNextBlockHeights[_blockIter] = mNextBlockHeights[_blockIter];
        for (int _blockIter = 0; _blockIter < mLastBlocks.Length; ++_blockIter)
            mBackupLastBlocks[_blockIter] = mLastBlocks[_blockIter];
        aBottomFlame.Backup();

        mBackupNextPlatformSpeedScale = aNextPlatformSpeedScale;
        mBackupNextPlatformSpeedScaleExtra1000 = aNextPlatformSpeedScaleExtra1000;
        mBackupNextPlatformHeight = aNextPlatformHeight;
        mBackupLastPlatformCoordX = aLastPlatformCoordX;
        mBackupNextPlatformGenerationDirection = aNextPlatformGenerationDirection;
        mBackupNextPlatformSpec = aNextPlatformSpec;
        mBackupNextMovingPlatformSpec = aNextMovingPlatformSpec;
        mBackupNextItemSpec = aNextItemSpec;
        mBackupNextEnvironmentSpec = aNextEnvironmentSpec;
    }

    /// <summary>
    /// Items from the previous backup that are no longer on the map can't be restored after this
    /// point, so they are returned to the pool before the backup is replaced or emptied.
    /// </summary>
    private void _DisposeBackupOnlyItems()
    {
        for (int _itemIter = 0; _itemIter < mBackupItemList.Count; ++_itemIter)
        {
            JumpMapItem lItem = mBackupItemList[_itemIter];
            if (lItem == null)
                continue;
            // Compares by reference. Find returns null only when lItem is absent, because lItem
            // itself is non-null.
            if (aItemList.Find(t => { return t == lItem; }) == null)
                lItem.Dispose();
        }
    }

    public void LoadBackup()
    {
        List<JumpMapPlatform> lNewAlloacatedPlatforms = new List<JumpMapPlatform>();

        // Platforms past the backup's count were generated after Backup. They are collected before
        // the list is replaced, since afterward nothing else references them.
        for (int _platformIter = mBackupPlatformList.Count; _platformIter < aPlatformList.Count; ++_platformIter)
        {
            lNewAlloacatedPlatforms.Add(aPlatformList[_platformIter]);
        }
        for (int _platformIter = 0; _platformIter < mBackupPlatformList.Count; ++_platformIter)
        {
            // Each backed-up platform restores its own saved state, undoing ChangeType and similar
            // edits.
            if (mBackupPlatformList[_platformIter] != null)
                mBackupPlatformList[_platformIter].LoadBackup();
        }
        aPlatformList.Clear();
        aPlatformList.AddRange(mBackupPlatformList);
        mHeightSearchPlatformList.Clear();
        mHeightSearchPlatformList.AddRange(mBackupHeightSearchPlatformList);

        for (int _platformIter = 0; _platformIter < lNewAlloacatedPlatforms.Count; ++_platformIter)
        {
            lNewAlloacatedPlatforms[_platformIter].Dispose();
            lNewAlloacatedPlatforms[_platformIter] = null;
        }

        // Items not in the snapshot were created after Backup and are returned to the pool.
        for (int _itemIter = 0; _itemIter < aItemList.Count; ++_itemIter)
        {
            JumpMapItem lItem = aItemList[_itemIter];
            if (lItem == null)
                continue;
            if (mBackupItemList.Find(t => { return t == lItem; }) == null)
                lItem.Dispose();
        }
        // Restoring the backup items brings back any that DestroyItem only detached with
        // OnDestroyMapItem, and the list copy restores their slots from null.
        for (int _itemIter = 0; _itemIter < mBackupItemList.Count; ++_itemIter)
            if (mBackupItemList[_itemIter] != null)
                mBackupItemList[_itemIter].LoadBackup();
        aItemList.Clear();
        aItemList.AddRange(mBackupItemList);

        for (int _layerIter = 0; _layerIter < aBlockLists.Length; ++_layerIter)
        {
            // Blocks past the backup's count were created after Backup and are disposed before the
            // list is replaced.
            for (int _blockIter = mBackupBlockLists[_layerIter].Count; _blockIter < aBlockLists[_layerIter].Count; ++_blockIter)
                aBlockLists[_layerIter][_blockIter].Dispose();
            aBlockLists[_layerIter].Clear();
            aBlockLists[_layerIter].AddRange(mBackupBlockLists[_layerIter]);
        }
        for (int _blockIter = 0; _blockIter < mNextBlockHeights.Length; ++_blockIter)
            mNextBlockHeights[_blockIter] = mBackupNextBlockHeights[_blockIter];
        for (int _blockIter = 0; _blockIter < mLastBlocks.Length; ++_blockIter)
            mLastBlocks[_blockIter] = mBackupLastBlocks[_blockIter];
        aBottomFlame.LoadBackup();

        // Restores generation state, so the next Construct continues from the snapshot's top
        // height and specs.
        aNextPlatformSpeedScale = mBackupNextPlatformSpeedScale;
        aNextPlatformSpeedScaleExtra1000 = mBackupNextPlatformSpeedScaleExtra1000;
        aNextPlatformHeight = mBackupNextPlatformHeight;
        aLastPlatformCoordX = mBackupLastPlatformCoordX;
        aNextPlatformGenerationDirection = mBackupNextPlatformGenerationDirection;
        aNextPlatformSpec = mBackupNextPlatformSpec;
        aNextMovingPlatformSpec = mBackupNextMovingPlatformSpec;
        aNextItemSpec = mBackupNextItemSpec;
        aNextEnvironmentSpec = mBackupNextEnvironmentSpec;
    }

    void _CreateNextPlatform()
    {
        // The new platform's index is the current list count, which keeps aPlatformList[i].aIdx ==
        // i.
        JumpMapPlatform lCreatedPlatform = ObjectPool<JumpMapPlatform>.get.Allocate();
        int lLastPlatformIndex = aPlatformList.Count;
        if (lLastPlatformIndex == 0)
            lCreatedPlatform.OnCreateGroundPlatform(this, lLastPlatformIndex);
        else
            lCreatedPlatform.OnCreateRandomPlatform(this, lLastPlatformIndex);
        // Recorded so the following platform can be placed relative to this one's generation
        // center.
        aLastPlatformCoordX = lCreatedPlatform.aGenerationCenterX;
        aPlatformList.Add(lCreatedPlatform);

        int lIndex = lCreatedPlatform.aHeightY / GameConfig.get.aPlatformSearchIntervalHeight;
        // Only the first platform to reach a new bucket is indexed. It is appended at the list's
        // end, not at its bucket number, so a skipped bucket makes later positions lag.
        if (mHeightSearchPlatformList.Count <= lIndex)
        {
            mHeightSearchPlatformList.Add(lCreatedPlatform);
        }

        // The ground platform never carries an item. The others get one with the current item
        // spec's drop probability.
        if (lLastPlatformIndex > 0)
        {
            if (aRoom.aSyncRandom.CheckProb(aNextItemSpec.aBalanceSpec.aItemDropProb) == true)
            {
                JumpMapItem lCreatedItem = ObjectPool<JumpMapItem>.get.Allocate();
                int lLastItemIndex = aItemList.Count;
                lCreatedItem.OnCreateRandomItem(lLastItemIndex, lCreatedPlatform);
                aItemList.Add(lCreatedItem);
            }
        }
    }

    void _CreateNextBlock(int pLayer)
    {
        JumpMapBlock lCreatedBlock = ObjectPool<JumpMapBlock>.get.Allocate();
        int lLastBlockIndex = aBlockLists[pLayer].Count;
        JumpMapBlockSpec lBlockSpec;
        // A layer's first block uses the layer's ground spec, and later blocks use a random spec
        // from the current environment.
        if (lLastBlockIndex == 0)
            lBlockSpec = aNextEnvironmentSpec.aBlockSpecTable.aLayerSpecs[pLayer].aGroundBlockSpec;
        else
            lBlockSpec = aNextEnvironmentSpec.aBlockSpecTable.aLayerSpecs[pLayer].GetRandomBlockSpec(aRoom.aSyncRandom);
        lCreatedBlock.OnCreateBlock(this, pLayer, lLastBlockIndex, aNextEnvironmentSpec, lBlockSpec, mNextBlockHeights[pLayer]);
        aBlockLists[pLayer].Add(lCreatedBlock);
        // Recorded so the next Construct pass spaces the following block by this block's spec
        // height.
        mLastBlocks[pLayer] = lCreatedBlock;
    }
}

/// <summary>
/// Pooled record of where a background block sits: its layer, its index in that layer and its Y,
/// fixed when OnCreateBlock runs.
/// </summary>
public class JumpMapBlock : PoolingObject
{
    public JumpMapBlock()
    {
    }

    public JumpMap aMap { get; private set; }
    public int aLayerIdx { get; private set; }
    public int aIdx { get; private set; }
    public int aHeightY { get; private set; }
    public JumpMapEnvironmentSpec aEnvironmentSpec { get; private set; }
    public JumpMapBlockSpec aBlockSpec { get; private set; }

    public override string ToString()
    {
        // The 0.00 custom format applied to the integer height prints it with two zero decimals.
        return string.Format("JumpMapBlock[{0}:{1}]<{2} Y:{3:0.00}>", aLayerIdx, aIdx, aBlockSpec, aHeightY);
    }

    public void OnCreateBlock(JumpMap pMap, int pLayerIdx, int pIdx, 
        JumpMapEnvironmentSpec pEnvironmentSpec, JumpMapBlockSpec pBlockSpec, int pHeightY)
    {
        aMap = pMap;
        aLayerIdx = pLayerIdx;
        aIdx = pIdx;
        aEnvironmentSpec = pEnvironmentSpec;
        aBlockSpec = pBlockSpec;
        aHeightY = pHeightY;
    }

    protected override void OnPoolingDispose()
    {
        // Only the map reference is cleared. The other fields keep their values until
        // OnCreateBlock overwrites all of them on reuse.
        aMap = null;

    }
}
