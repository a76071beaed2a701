/*
 * Models one platform of the jump map, built either from the map's next-platform specs using the
 * room's SyncRandom, or as the ground that spans the side walls. A static platform keeps a fixed X
 * range. A moving one bounces between the side walls, and its position is worked out on each read
 * from the room's sync time plus a random phase. ChangeType and RevertType swap the platform type
 * and recompute conveyor, bonus, asset and trap data. CheckTrapEvent tests an object against the
 * trap range, and Backup/LoadBackup snapshot and restore the mutable state.
 */
using UnityEngine;
using System;

public class JumpMapPlatform : PoolingObject, IJumpBackup
{
	public const int cStaticTypeCount = 9;
	public const int cStaticSubTypeCount = 2;

	public const int cLastStaticRandomTypeIdx = 7;
	public const JumpMapPlatformType cLastStaticRandomType = JumpMapPlatformType.TrapSpring;

	public const int cMovingTypeCount = 5;
	public const int cLastMovingRandomTypeIdx = 4;
	public const JumpMapPlatformType cLastMovingRandomType = JumpMapPlatformType.ConveyerRight;

	public const int cTrapEventCount = 4;

	public delegate void OnObjectEnterTile(int pTileIdx);
	public delegate void OnObjectLeaveTile(int pTileIdx);
	public delegate void OnObjectJumpTile(int pTileIdx);
	public delegate void OnObjectLandTile(int pTileIdx);
	public delegate void OnTrapEvent(JumpMapPlatformTrapEvent pTrapEvent, bool pAccEffect);
	public delegate void OnUpdatePosition();

	/// <summary>
	/// Type given at creation, which RevertType restores; mChangeCount counts ChangeType calls that
	/// RevertType has not yet matched.
	/// </summary>
	private JumpMapPlatformType mRevertType;
	private int mChangeCount;

	private int mGenerationMinX;
	private int mGenerationMaxX;

	/// <summary>
	/// Range the platform center travels while moving, its length, and the time of one leg (half a
	/// round trip); all stay at the generation center or zero for static platforms.
	/// </summary>
	private int mMoveCenterMinX;
	private int mMoveCenterMaxX;
	private int mMoveLength;
	private int mHalfRoundTripTime;

	// backup

	private JumpMapItem mBackupDropItem;

	/// <summary>
	/// Written by Backup and copied back by LoadBackup; aHeightY, aRoundTripOffset and the
	/// move-range fields are not part of the snapshot.
	/// </summary>
	private int mBackupConveyerSpeed;
	private int mBackupMoveBonusPercent;
	private int mBackupJumpBonusPercent;

	private AssetKey mBackupAssetKey;

	private JumpMapPlatformTrapType mBackupTrapType;
	private int mBackupTrapMinX;
	private int mBackupTrapMaxX;

	private int mBackupChangeCount;
	private JumpMapPlatformType mBackupType;
	private JumpMapPlatformType mBackupRevertType;

	private int mBackupRoundTripTime;
	private int mBackupGenerationCenterX;
	private int mBackupGenerationMinX;
	private int mBackupGenerationMaxX;

	public JumpMap aMap { get; private set; }
	public int aIdx { get; private set; }
	
	public JumpMapPlatformType aType { get; private set; }
	public int aSubTypeIdx { get; private set; }

	public int aTileCount { get; private set; }
	public int aWidth { get; private set; }
	public int aHalfWidth { get; private set; }

	public int aGenerationCenterX { get; private set; }
	/// <summary>
	/// A moving platform's center is computed from the current sync time, so two reads at different
	/// times can differ.
	/// </summary>
	public int aCenterX { get { return aRoundTripTime == 0 ? aGenerationCenterX : _GetMoveCenterX(); } }
	public int aMinX { get { return aRoundTripTime == 0 ? mGenerationMinX : _GetMoveMinX(); } }
	public int aMaxX { get { return aRoundTripTime == 0 ? mGenerationMaxX : _GetMoveMaxX(); } }
	
	public JumpMapPlatformTrapType aTrapType { get; private set; }
	public int aTrapMinX { get; private set; }
	public int aTrapMaxX { get; private set; }

	public int aHeightY { get; private set; }

	public JumpMapPlatformSpec aPlatformSpec { get; private set; }
	public JumpMapMovingPlatformSpec aMovingPlatformSpec { get; private set; }

	public int aRoundTripTime { get; private set; }

	public bool aIsMoving { get { return aRoundTripTime > 0; } }

	public int aRoundTripOffset { get; private set; }

	public int aConveyerSpeed { get; private set; }
	public int aMoveBonusPercent { get; private set; }
	public int aJumpBonusPercent { get; private set; }
	public int aSpeedScale { get; private set; }
	
	public AssetKey aAssetKey { get; private set; }

	public JumpMapItem aDropItem { get; private set; }
	public int aDropItemIdx { get; private set; }

	public OnObjectEnterTile aOnObjectEnterTile { get; set; }
	public OnObjectLeaveTile aOnObjectLeaveTile { get; set; }

	public OnObjectJumpTile aOnObjectJumpTile { get; set; }
	public OnObjectLandTile aOnObjectLandTile { get; set; }

	public OnTrapEvent aOnTrapEvent { get; set; }

	public OnUpdatePosition aOnUpdatePosition { get; set; }

	public override string ToString()
	{
		if (aRoundTripTime <= 0)
		{
			return string.Format("JumpMapPlatform[{0}]<{1}{2} X:{3:0.00} Y:{4:0.00}>",
			aIdx, aType, aTileCount, aCenterX, aHeightY);
		}
		else
		{
			return string.Format("JumpMapPlatform[{0}]<{1}{2} X:{3:0.00} Y:{4:0.00} M:{5:0.00}/{6:0.00}>",
			aIdx, aType, aTileCount, aCenterX, aHeightY, aRoundTripOffset, aRoundTripTime);
		}
	}

	/// <summary>
	/// Scales coordinates by 0.001, so a center of 1500 prints as X:1.50, while ToString would
	/// print 1500.00.
	/// </summary>
	public string ToWorldString()
	{
		const float cScale = 0.001f;

		if (aRoundTripTime <= 0)
		{
			return string.Format("JumpMapPlatform[{0}]<{1}{2} X:{3:0.00} Y:{4:0.00}>",
			aIdx, aType, aTileCount, (aCenterX * cScale), (aHeightY * cScale));
		}
		else
		{
			return string.Format("JumpMapPlatform[{0}]<{1}{2} X:{3:0.00} Y:{4:0.00} M:{5:0.00}/{6:0.00}>",
			aIdx, aType, aTileCount, (aCenterX * cScale), (aHeightY * cScale), (aRoundTripOffset * cScale), (aRoundTripTime * cScale));
		}
	}

	/// <summary>
	/// Draws come from the room's SyncRandom in a fixed order: moving check, type, subtype (static
	/// only), tile count, then distance. Adding, removing or reordering a draw changes every later
	/// value from that source.
	/// </summary>
	public void OnCreateRandomPlatform(JumpMap pMap, int pIdx)
	{
		SyncRandom lSyncRandom = pMap.aRoom.aSyncRandom;
		
		aMap = pMap;
		aIdx = pIdx;

		bool isMoving = lSyncRandom.CheckProb(pMap.aNextPlatformSpec.aBalanceSpec.aMovingPlatformProb);

		aType = isMoving ? pMap.aNextMovingPlatformSpec.aBalanceSpec.GetRandomMovingPlatformType(lSyncRandom) : pMap.aNextPlatformSpec.aBalanceSpec.GetRandomStaticPlatformType(lSyncRandom);
		aSubTypeIdx = isMoving ? 0 : lSyncRandom.Range(0, cStaticSubTypeCount);
		aTileCount = pMap.aNextPlatformSpec.aBalanceSpec.GetRandomTileCount(lSyncRandom, aType);
		aWidth = aTileCount * GameConfig.get.aPlatformTileWidth;
		aHalfWidth = aWidth / 2;

		int lCenterX = pMap.aLastPlatformCoordX;

		int lDistance = lSyncRandom.Range(pMap.aNextPlatformSpec.aBalanceSpec.aNextPlatformXDistanceMin, pMap.aNextPlatformSpec.aBalanceSpec.aNextPlatformXDistanceMax);

		// The offset goes in the map's current generation direction; _SetGenerationCenterX may
		// clamp the result against a wall and flip that direction.
		if (pMap.aNextPlatformGenerationDirection > 0)
		{
			lCenterX += lDistance;
		}
		else
		{
			lCenterX -= lDistance;
		}

		_SetGenerationCenterX(lCenterX);
		_OnCreatePlatform(isMoving);
	}

	/// <summary>
	/// Builds the full-width floor between the side walls and sets its bounds directly, so unlike
	/// random platforms it is never clamped and never changes the generation direction.
	/// </summary>
	public void OnCreateGroundPlatform(JumpMap pMap, int pIdx)
	{
		aMap = pMap;
		aIdx = pIdx;

		aType = JumpMapPlatformType.Ground;
		aSubTypeIdx = 0;

		// (벽의 사이 거리) / (타일 너비)
		int lTileCount = (int)((GameConfig.get.aSideWallMaxX - GameConfig.get.aSideWallMinX) * 100 / GameConfig.get.aPlatformTileWidth);
		// The tile count is scaled by 100 so it can be rounded to the nearest whole tile: walls
		// 0..10000 with tile width 300 give 3333, remainder 33 < 50, so 33 tiles. Then the half
		// width is 4950, the center 5000, and the bounds 50..9950.
		int lTileMod	= lTileCount % 100;
		int lExInt = lTileCount/100;

		int lGroundTileNumber;
		if (lTileMod < 50)
			lGroundTileNumber = 0;
		else
			lGroundTileNumber = 1;

		lTileCount = lExInt + lGroundTileNumber; // 소수점을 버림하고 다시 더해줌.

		aTileCount = (int)lTileCount;

		int lWidth = aTileCount * GameConfig.get.aPlatformTileWidth;
		aHalfWidth = lWidth / 2;

		aGenerationCenterX = (GameConfig.get.aSideWallMinX + GameConfig.get.aSideWallMaxX) / 2;
		mGenerationMinX = aGenerationCenterX - aHalfWidth;
		mGenerationMaxX = aGenerationCenterX + aHalfWidth;

		_OnCreatePlatform(false);
	}

	/// <summary>
	/// Drops every callback and the drop item so a pooled instance reused for a new platform does
	/// not notify old subscribers.
	/// </summary>
	protected override void OnPoolingDispose()
	{
		aOnObjectEnterTile = null;
		aOnObjectLeaveTile = null;

		aOnObjectJumpTile = null;
		aOnObjectLandTile = null;

		aOnTrapEvent = null;
		aOnUpdatePosition = null;

		aOnObjectEnterTile = null;
		aOnObjectLeaveTile = null;

		aDropItem = null;
	}

	public void SetDropItem(JumpMapItem pDropItem)
	{
		aDropItem = pDropItem;
	}

	public void RevertType()
	{
		// aType returns to the creation type unless it already is that type with changes still
		// outstanding; attributes are recomputed only once the count falls to zero or below.
		mChangeCount--;

		if (aType == mRevertType && mChangeCount > 0)
			return;

		aType = mRevertType;

		if (mChangeCount <= 0)
		{
			_UpdateTypeAttributes(aRoundTripTime > 0);
		}
	}

	public void ChangeType(JumpMapPlatformType pPlatformType)
	{
		// The count grows even when the type is already the requested one, so each ChangeType is
		// balanced by one RevertType.
		mChangeCount++;

		if (aType == pPlatformType)
			return;

		aType = pPlatformType;

		_UpdateTypeAttributes(aRoundTripTime > 0);
	}

	/// <summary>
	/// Returns -1 when the character's collider lies wholly past either edge. A collider that only
	/// overhangs is clamped to the first or last tile. For example, with minX 1000, tile width 300
	/// and 3 tiles, X 1650 gives tile 2, and X 1950 with half width 100 also gives 2.
	/// </summary>
	public int GetTileIdx(int pCoordX, JumpCharacterSpec pCharacterSpec)
	{
		int lMinX = aMinX;
		if (pCoordX < lMinX)
		{
			if (pCoordX + pCharacterSpec.aColliderHalfWidth < lMinX)
				return -1; // out

			return 0; // edge
		}

		if (pCoordX - pCharacterSpec.aColliderHalfWidth > aMaxX)
			return -1; // out

		int lTileIdx = (pCoordX - lMinX) / GameConfig.get.aPlatformTileWidth;
		if (lTileIdx >= aTileCount)
			return aTileCount - 1; // edge

		return lTileIdx;
	}

	/// <summary>
	/// Only Fall and SuperJump are returned; a Reaction is reported through aOnTrapEvent and the
	/// method then returns None. The X and Y tests use the object's move range for this step.
	/// </summary>
	public JumpMapPlatformTrapEvent CheckTrapEvent(JumpObject pObject)
	{
		if (aTrapType == JumpMapPlatformTrapType.None)
			return JumpMapPlatformTrapEvent.None;

		switch (aTrapType)
		{
			case JumpMapPlatformTrapType.Block:
			{
				// Skips the block when the object's swept box misses the trap in X, lies outside
				// the vertical band set by the two config offsets, or rests at its bottom
				// platform's height.
				if (pObject.aMaxMoveCoordX + pObject.aHalfWidth < aTrapMinX ||
					pObject.aMinMoveCoordX - pObject.aHalfWidth > aTrapMaxX ||
					pObject.aMaxMoveCoordY + pObject.aHeight < aHeightY + GameConfig.get.aTrapBlockBottomHeightOffset ||
					pObject.aMinMoveCoordY >= aHeightY + GameConfig.get.aTrapBlockTopHeightOffset ||
					pObject.aCoordY == pObject.aBottomPlatform.aHeightY)
						break;

				pObject.aOnUpdateLastBottomPlatformTileDelegate(this, GetTileIdx(pObject.aCoordX, pObject.aCharacterSpec));

				// A TrapBlockPass accessory effect turns the fall into a Reaction event with
				// pAccEffect true.
				if (pObject.GetAccOptionEffect(JumpAccSpec.WorkCategory.TrapBlock, JumpAccOptionEffect.EffectType.TrapBlockPass) != 0)
				{
					if (aOnTrapEvent != null)
					{
						aOnTrapEvent(JumpMapPlatformTrapEvent.Reaction, true);
					}
				}
				else
				{
					return JumpMapPlatformTrapEvent.Fall;
				}

			} break;

			case JumpMapPlatformTrapType.Hole:
			{
				if (pObject.aMaxMoveCoordX < aTrapMinX ||
					pObject.aMinMoveCoordX > aTrapMaxX)
						break;

				// Falling case: it triggers only when the object crosses the platform height
				// during this step (last Y at or above it, current Y at or below it).
				if (pObject.aVelocityY <= 0)
				{
					if (pObject.aLastCoordY >= aHeightY &&
						pObject.aCoordY <= aHeightY)
					{
						pObject.aOnUpdateLastBottomPlatformTileDelegate(this, GetTileIdx(pObject.aCoordX, pObject.aCharacterSpec));

						if (pObject.GetAccOptionEffect(JumpAccSpec.WorkCategory.TrapHole, JumpAccOptionEffect.EffectType.TrapHoleFix) != 0)
						{
							if (aOnTrapEvent != null)
							{
								aOnTrapEvent(JumpMapPlatformTrapEvent.Reaction, true);
							}
						}
						else
						{
							return JumpMapPlatformTrapEvent.Fall;
						}
					}
				}
				else if (pObject.aVelocityY > 0)
				{
					if (pObject.aMaxMoveCoordY + pObject.aHeight >= aHeightY &&
						pObject.aMinMoveCoordY <= aHeightY)
					{
						pObject.aOnUpdateLastBottomPlatformTileDelegate(this, GetTileIdx(pObject.aCoordX, pObject.aCharacterSpec));

						if (pObject.GetAccOptionEffect(JumpAccSpec.WorkCategory.TrapHole, JumpAccOptionEffect.EffectType.Combo) != 0)
						{
							if (aOnTrapEvent != null)
							{
								aOnTrapEvent(JumpMapPlatformTrapEvent.Reaction, true);
							}
						}

						else if (aOnTrapEvent != null)
						{
							aOnTrapEvent(JumpMapPlatformTrapEvent.Reaction, false);
						}
					}
				}

			} break;

			case JumpMapPlatformTrapType.Spring:
			{
				// A spring fires only for an object standing exactly at the platform height within
				// the trap range.
				if (pObject.aMaxMoveCoordX >= aTrapMinX &&
					pObject.aMinMoveCoordX <= aTrapMaxX &&
					pObject.aCoordY == aHeightY)
				{
					return JumpMapPlatformTrapEvent.SuperJump;
				}

			} break;
		}

		return JumpMapPlatformTrapEvent.None;
	}

	/// <summary>
	/// Freezes the platform for a safe landing. It stops movement for good, turns a hole platform
	/// Normal and re-centers it at the given X. The ground platform is left as it is.
	/// </summary>
	public void SetSafeLanding(int pCoordX)
	{
		if (aType == JumpMapPlatformType.Ground)
			return;

		// Cleared before ChangeType so the recomputed asset key comes from the static table.
		aRoundTripTime = 0;

		if (aTrapType == JumpMapPlatformTrapType.Hole)
		{
			ChangeType(JumpMapPlatformType.Normal);
		}

		_SetGenerationCenterX(pCoordX);

		// Trap ranges come from aGenerationCenterX, so they are computed again after re-centering.
		if (aTrapType != JumpMapPlatformTrapType.None)
		{
			_SetTrapInfo();
		}

		if (aOnUpdatePosition != null)
		{
			aOnUpdatePosition();
		}
	}

	/// <summary>
	/// False for any moving platform, whatever its current position.
	/// </summary>
	public bool CheckIsStaticInRange(int pCoordX)
	{
		return !aIsMoving && pCoordX >= aMinX && pCoordX <= aMaxX;
	}

	public void Backup()
	{
		mBackupDropItem = aDropItem;

		mBackupConveyerSpeed = aConveyerSpeed;
		mBackupMoveBonusPercent = aMoveBonusPercent;
		mBackupJumpBonusPercent = aJumpBonusPercent;

		mBackupAssetKey = aAssetKey;

		mBackupTrapType = aTrapType;
		mBackupTrapMinX = aTrapMinX;
		mBackupTrapMaxX = aTrapMaxX;

		mBackupChangeCount = mChangeCount;
		mBackupType = aType;
		mBackupRevertType = mRevertType;

		mBackupRoundTripTime = aRoundTripTime;
		mBackupGenerationCenterX = aGenerationCenterX;
		mBackupGenerationMinX = mGenerationMinX;
		mBackupGenerationMaxX = mGenerationMaxX;
	}

	public void LoadBackup()
	{
		aDropItem = mBackupDropItem;

		aConveyerSpeed = mBackupConveyerSpeed;
		aMoveBonusPercent = mBackupMoveBonusPercent;
		aJumpBonusPercent = mBackupJumpBonusPercent;

		aAssetKey = mBackupAssetKey;

		aTrapType = mBackupTrapType;
		aTrapMinX = mBackupTrapMinX;
		aTrapMaxX = mBackupTrapMaxX;

		mChangeCount = mBackupChangeCount;
		aType = mBackupType;
		mRevertType = mBackupRevertType;

		aRoundTripTime = mBackupRoundTripTime;
		aGenerationCenterX = mBackupGenerationCenterX;
		mGenerationMinX = mBackupGenerationMinX;
		mGenerationMaxX = mBackupGenerationMaxX;
	}

	/// <summary>
	/// Needs aMap set first. If the left bound falls below the generation minimum, the platform is
	/// placed flush against the left side wall and the next platform is generated to the right; the
	/// right side mirrors this.
	/// </summary>
	private void _SetGenerationCenterX(int pCenterX)
	{
		aGenerationCenterX = pCenterX;

		mGenerationMinX = aGenerationCenterX - aHalfWidth;
		mGenerationMaxX = aGenerationCenterX + aHalfWidth;

		if (mGenerationMinX < GameConfig.get.aPlatformGenerationMinX)
		{
			mGenerationMinX = GameConfig.get.aSideWallMinX;
			mGenerationMaxX = mGenerationMinX + aWidth;
			aGenerationCenterX = (mGenerationMinX + mGenerationMaxX) / 2;

			aMap.aNextPlatformGenerationDirection = 1;
		}
		else if (mGenerationMaxX > GameConfig.get.aPlatformGenerationMaxX)
		{
			mGenerationMaxX = GameConfig.get.aSideWallMaxX;
			mGenerationMinX = mGenerationMaxX - aWidth;
			aGenerationCenterX = (mGenerationMinX + mGenerationMaxX) / 2;

			aMap.aNextPlatformGenerationDirection = -1;
		}
	}

	/// <summary>
	/// Resets the change tracking and copies height, specs and speed scale from the map's
	/// next-platform settings before the type attributes are applied.
	/// </summary>
	private void _OnCreatePlatform(bool pIsMoving)
	{
		mRevertType = aType;
		mChangeCount = 0;

		aHeightY = aMap.aNextPlatformHeight;
		aPlatformSpec = aMap.aNextPlatformSpec;
		aMovingPlatformSpec = aMap.aNextMovingPlatformSpec;

		if (pIsMoving == false)
		{
			aRoundTripTime = 0;
			aRoundTripOffset = 0;

			mMoveCenterMinX = aGenerationCenterX;
			mMoveCenterMaxX = aGenerationCenterX;
			mMoveLength = 0;
			mHalfRoundTripTime = 0;
		}
		else
		{			
			// The center travels between the positions where each edge touches a wall. With walls
			// 0..10000 and half width 600, that is 600..9400, a length of 8800. A speed of 4400
			// then gives a round trip of 8800*1000/4400 = 2000, with one leg of 1000.
			int lActualMinX = GameConfig.get.aSideWallMinX + (aGenerationCenterX - mGenerationMinX);
			int lActualMaxX = GameConfig.get.aSideWallMaxX - (mGenerationMaxX - aGenerationCenterX);
			int lActual = lActualMaxX - lActualMinX;

			aRoundTripTime = lActual * 1000 / aMovingPlatformSpec.aBalanceSpec.aMovingPlatformSpeeds[(int)aType];
			// A random phase, so moving platforms created together do not move in step.
			aRoundTripOffset = aMap.aRoom.aSyncRandom.Range(aRoundTripTime);

			mMoveCenterMinX = GameConfig.get.aSideWallMinX + (aGenerationCenterX - mGenerationMinX);
			mMoveCenterMaxX = GameConfig.get.aSideWallMaxX - (mGenerationMaxX - aGenerationCenterX);
			mMoveLength = mMoveCenterMaxX - mMoveCenterMinX;
			mHalfRoundTripTime = aRoundTripTime / 2;
		}

		aSpeedScale = aMap.aNextPlatformSpeedScale;

		_UpdateTypeAttributes(pIsMoving);

		// Cleared last, so a drop item must be attached with SetDropItem after creation.
		aDropItem = null;
	}

	private void _UpdateTypeAttributes(bool pIsMoving)
	{
		// Starts from neutral values (no conveyor, 100 percent move and jump) so a changed type
		// does not keep the previous type's bonuses.
		aConveyerSpeed = 0;
		aMoveBonusPercent = 100;
		aJumpBonusPercent = 100;

		int lAssetKeyIdx = aTileCount;

		switch (aType)
		{
			case JumpMapPlatformType.Normal:
				break;

			case JumpMapPlatformType.ConveyerLeft:
				aConveyerSpeed = -aPlatformSpec.aBalanceSpec.aConveyerSpeed;
				break;

			case JumpMapPlatformType.ConveyerRight:
				aConveyerSpeed = aPlatformSpec.aBalanceSpec.aConveyerSpeed;
				break;

			case JumpMapPlatformType.Spring:
				aJumpBonusPercent = aPlatformSpec.aBalanceSpec.aSpringJumpBonusPercent;
				break;

			case JumpMapPlatformType.Mud:
				aMoveBonusPercent = aPlatformSpec.aBalanceSpec.aMudMoveBonusPercent;
				aJumpBonusPercent = aPlatformSpec.aBalanceSpec.aMudJumpBonusPercent;
				break;
			case JumpMapPlatformType.Ground:
				lAssetKeyIdx = 0;
				break;

		}

		// The asset table is picked by the moving flag; the static table is also indexed by
		// subtype. The index is the tile count, or 0 for Ground.
		aAssetKey = pIsMoving ?
			aMovingPlatformSpec.aMovingPlatformAssetKeys[(int)aType, lAssetKeyIdx] :
			aPlatformSpec.aStaticPlatformAssetKeys[aSubTypeIdx, (int)aType, lAssetKeyIdx];

		if (aAssetKey == null)
		{
			Logger.LogError("invalid aAssetKey lPlatformType:" + aType + " lAssetKeyIdx:" + lAssetKeyIdx, false);
		}

		aTrapType = JumpBalancePlatformSpec.GetTrapType(aType);
		// With no trap, aTrapMinX and aTrapMaxX keep their earlier values.
		if (aTrapType != JumpMapPlatformTrapType.None)
		{
			_SetTrapInfo();
		}
	}

	private int _GetMoveCenterX()
	{
		// Triangle wave over the round trip: with round trip 2000 (half 1000), phase time 1500
		// folds to 500. That puts the center at min + length*500/1000, halfway, on the way back.
		int lOffsetTime = (aMap.aRoom.aSyncTime + aRoundTripOffset) % aRoundTripTime;

		if (lOffsetTime > mHalfRoundTripTime)
		{
			lOffsetTime = mHalfRoundTripTime - (lOffsetTime - mHalfRoundTripTime);
		}
	
		// Multiplying before dividing keeps integer precision, so mMoveLength times the leg time
		// must fit in an int.
		int lMoveCenterX = mMoveCenterMinX + (mMoveLength * lOffsetTime) / mHalfRoundTripTime;

		return lMoveCenterX;
	}

	private int _GetMoveMinX()
	{
		int lOffsetTime = (aMap.aRoom.aSyncTime + aRoundTripOffset) % aRoundTripTime;

		if (lOffsetTime > mHalfRoundTripTime)
		{
			lOffsetTime = mHalfRoundTripTime - (lOffsetTime - mHalfRoundTripTime);
		}

		// Same path as _GetMoveCenterX, shifted left by the half width.
		int lMoveMinX = mMoveCenterMinX + (mMoveLength * lOffsetTime) / mHalfRoundTripTime - aHalfWidth;

		return lMoveMinX;
	}

	private int _GetMoveMaxX()
	{
		int lOffsetTime = (aMap.aRoom.aSyncTime + aRoundTripOffset) % aRoundTripTime;

		if (lOffsetTime > mHalfRoundTripTime)
		{
			lOffsetTime = mHalfRoundTripTime - (lOffsetTime - mHalfRoundTripTime);
		}

		// Same path as _GetMoveCenterX, shifted right by the half width.
		int lMoveMaxX = mMoveCenterMinX + (mMoveLength * lOffsetTime) / mHalfRoundTripTime + aHalfWidth;

		return lMoveMaxX;
	}

	/// <summary>
	/// Centers the trap on aGenerationCenterX using the half width configured for its trap type.
	/// </summary>
	private void _SetTrapInfo()
	{
		switch (aTrapType)
		{
			case JumpMapPlatformTrapType.Block:
				aTrapMinX = aGenerationCenterX - GameConfig.get.aTrapBlockHalfWidth;
				aTrapMaxX = aGenerationCenterX + GameConfig.get.aTrapBlockHalfWidth;
				break;

			case JumpMapPlatformTrapType.Hole:
				aTrapMinX = aGenerationCenterX - GameConfig.get.aTrapHoleHalfWidth;
				aTrapMaxX = aGenerationCenterX + GameConfig.get.aTrapHoleHalfWidth;
				break;

			case JumpMapPlatformTrapType.Spring:
				aTrapMinX = aGenerationCenterX - GameConfig.get.aTrapSpringHalfWidth;
				aTrapMaxX = aGenerationCenterX + GameConfig.get.aTrapSpringHalfWidth;
				break;
		}

		// With an even tile count the center lies on a tile boundary, so the trap is moved half a
		// tile to sit over a tile. It goes left for subtype 0 and right otherwise. For example, 4
		// tiles of 300 centered at 5000 with subtype 0 give a trap centered at 4850, the middle of
		// tile 4700..5000.
		int lOffset = (aTileCount % 2) != 0 ? 0 : (aSubTypeIdx == 0 ? -GameConfig.get.aPlatformTileHalfWidth : GameConfig.get.aPlatformTileHalfWidth);

		aTrapMinX += lOffset;
		aTrapMaxX += lOffset;
	}
}
