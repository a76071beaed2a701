using UnityEngine;
using Xunit;

/// The match simulation as the stage drives it, on the tables of src/Resources/Tables0.
public class JumpSimTests
{
	/// The Loading scene's GameManager and AssetManager (resource mode) with the data tables loaded.
	internal static void StartWithTables()
	{
		TestGame.Start();
		Engine.LoadFirstScene("Loading");
		Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 20f));
		JumpSkillSpecTable.get.LoadBalance(GameConfig.get.aDefaultBalanceNo);
		JumpCharacterSpecTable.get.LoadBalance(GameConfig.get.aDefaultBalanceNo);
		GameManager.main.SetGameMode(GameMode.TimeAttack);
	}

	internal static JumpRoom NewRoom(int pSeed)
	{
		JumpRoom lRoom = ObjectPool<JumpRoom>.get.Allocate();
		lRoom.Init(GameMode.TimeAttack, JumpMapSpecTable.get.GetSpecByIdx(0), null, pSeed);
		lRoom.CreatePlayer(0, "guid", "kr", "name", "", "", "", JumpCharacter.NewIntance(JumpCharacterSpecTable.get.aSpecs[0]), false, false);
		lRoom.StartPlay();
		return lRoom;
	}

	/// Steps the room pSteps fixed steps, jumping whenever pJump says so.
	static void Run(JumpRoom pRoom, int pSteps, System.Func<int, bool> pJump)
	{
		JumpPlayer lPlayer = pRoom.aPlayers[0];
		for (int i = 0; i < pSteps && lPlayer.aGameOverState == JumpPlayer.GameOverState.None; ++i)
		{
			if (pJump(i))
				lPlayer.Jump();
			pRoom.RewindPlay(lPlayer, pRoom.aFixedSyncDelta);
		}
	}

	[Fact]
	public void RoomsWithTheSameSeedAndInputsEndAlikeAndJumpsClimb()
	{
		StartWithTables();
		JumpRoom a = NewRoom(1234), b = NewRoom(1234), c = NewRoom(99);
		Run(a, 4000, i => i % 150 == 0);
		Run(b, 4000, i => i % 150 == 0);
		Run(c, 4000, i => i % 150 == 0);

		JumpPlayer pa = a.aPlayers[0], pb = b.aPlayers[0];
		Assert.True(pa.aMaxJumpHeight > 0);
		Assert.Equal(pa.aMaxJumpHeight, pb.aMaxJumpHeight);
		Assert.Equal(pa.aJumpObject.aCoordX, pb.aJumpObject.aCoordX);
		Assert.Equal(pa.aJumpObject.aCoordY, pb.aJumpObject.aCoordY);
		Assert.Equal(a.aMap.aPlatformList.Count, b.aMap.aPlatformList.Count);
		for (int i = 0; i < a.aMap.aPlatformList.Count; ++i)
			Assert.Equal(a.aMap.aPlatformList[i].ToString(), b.aMap.aPlatformList[i].ToString());
		Assert.NotEqual(a.aMap.aPlatformList[5].ToString(), c.aMap.aPlatformList[5].ToString());
		Assert.True(pa.aJumpObject.aBottomPlatform.aIdx > 0);
	}

	/// A new room sends its first platform after the ground to either side as its seed draws, and its player, of a
	/// character with combo skills, knows the combo of the first skill before any combo.
	[Fact]
	public void NewRoomsHeadEitherWayAndKnowTheFirstComboSkill()
	{
		StartWithTables();
		bool lLeft = false, lRight = false;
		for (int s = 0; s < 20; s++)
		{
			JumpRoom lRoom = NewRoom(s);
			lRoom.aMap.Construct(2000);
			int lX = lRoom.aMap.aPlatformList[1].aGenerationCenterX - lRoom.aMap.aPlatformList[0].aGenerationCenterX;
			lLeft |= lX < 0;
			lRight |= lX > 0;
			Assert.True(lRoom.aPlayers[0].aIsComboSkill);
			Assert.True(lRoom.aPlayers[0].aNextComboCount > 0);
		}
		Assert.True(lLeft && lRight);
	}

	[Fact]
	public void TheBottomFlameRisesAndEndsAPlayerWhoStaysBelowIt()
	{
		StartWithTables();
		JumpRoom lRoom = NewRoom(7);
		JumpPlayer lPlayer = lRoom.aPlayers[0];
		JumpMapBottomFlame lFlame = lRoom.aMap.aBottomFlame;
		Run(lRoom, 1000, i => false);
		Assert.Equal(JumpMapBottomFlame.ScrollState.None, lFlame.aScrollState);
		Assert.True(lFlame.aCoordY < lPlayer.aJumpObject.aCoordY);

		// The followed height reaches the start height, as after a climb; the player stays on the ground.
		lFlame.UpdateScroll(GameConfig.get.aBottomFlameStartHeights[0], 0);
		Assert.Equal(JumpMapBottomFlame.ScrollState.Hide, lFlame.aScrollState);
		Run(lRoom, 3, i => false);
		Assert.Equal(JumpPlayer.GameOverState.FlameTouch, lPlayer.aGameOverState);
		Assert.True(lPlayer.aJumpObject.aCoordY <= lFlame.aCoordY);
	}

	[Fact]
	public void TheBottomFlameClimbsAfterShowing()
	{
		StartWithTables();
		JumpRoom lRoom = NewRoom(8);
		JumpMapBottomFlame lFlame = lRoom.aMap.aBottomFlame;
		int lHeight = GameConfig.get.aBottomFlameStartHeights[0];
		lFlame.UpdateScroll(lHeight, 0);
		int lHidden = lFlame.aCoordY;
		lFlame.UpdateScroll(lHeight, GameConfig.get.aBottomFlameHideTimes[0]);
		lFlame.UpdateScroll(lHeight, GameConfig.get.aBottomFlameShowTimes[0]);
		Assert.Equal(JumpMapBottomFlame.ScrollState.SlowScroll, lFlame.aScrollState);
		Assert.Equal(lHeight - GameConfig.get.aBottomFlameShowStartHeightOffsets[0], lFlame.aCoordY);
		Assert.True(lFlame.aCoordY > lHidden);
		int lShown = lFlame.aCoordY;
		lFlame.UpdateScroll(lHeight, 1000);
		Assert.True(lFlame.aCoordY > lShown);
	}

	[Fact]
	public void AnItemPickedUpAppliesItsBuffAndLeavesTheMap()
	{
		StartWithTables();
		JumpRoom lRoom = NewRoom(5);
		JumpPlayer lPlayer = lRoom.aPlayers[0];
		lRoom.aMap.Construct(200000);
		JumpMapItem lItem = lRoom.aMap.aItemList.Find(t => t != null && t.aType == JumpMapItemType.Barrier)
			?? lRoom.aMap.aItemList.Find(t => t != null && t.aType == JumpMapItemType.JumpBoost);
		Assert.NotNull(lItem);
		JumpMapPlatform lPlatform = lItem.aBottomPlatform;
		JumpBuffType lBuffType = lItem.aType == JumpMapItemType.Barrier ? JumpBuffType.Barrier : JumpBuffType.JumpBoost;

		lPlayer.UseItem(lItem);

		Assert.True(lRoom.FindPlayerBuff(lBuffType, lPlayer));
		Assert.Null(lRoom.aMap.aItemList[lItem.aIdx]);
		Assert.Null(lPlatform.aDropItem);
		Assert.Equal(1, lPlayer.aItemUseCount);
	}

	/// Taps at random gaps of 0.3-0.6 s, as a player does: a landing combo skill cast with no fixed platform above (from a
	/// moving one, an edge or in the air) rises no lower than its start, so no later flight runs a rise without its skill.
	[Fact]
	public void TapsAtRandomGapsThroughCombosAndLandingSkillsRunWithoutFault()
	{
		StartWithTables();
		for (int s = 0; s < 150; s++)
		{
			JumpRoom lRoom = NewRoom(s);
			System.Random lGaps = new System.Random(s);
			int lNext = 0;
			Run(lRoom, 6000, i => i == lNext && (lNext = i + lGaps.Next(18, 37)) > 0);
		}
	}
}
