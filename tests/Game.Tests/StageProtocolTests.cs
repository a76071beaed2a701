using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The match protocol as the stage joins it: client packets through the wire encoding, and a remote
/// player's sync event replayed on that player's JumpPlayer. The stand-in server compiles the packet
/// classes too, so the game's own are reached through its assembly.
public class StageProtocolTests
{
	static readonly System.Reflection.Assembly sGame = typeof(StageFingerProtocol).Assembly;

	static dynamic _NewOutPacket(string pId)
	{
		Type lIds = sGame.GetType("FingerPacket+ECLIENTINTER");
		return Activator.CreateInstance(sGame.GetType("FingerNetworkModule.OutPacket"), Enum.Parse(lIds, pId));
	}

	/// StageFingerProtocol with its rooms and units made as OnJoinedRoom and _UpdatePlay make them.
	class JoinedProtocol : StageFingerProtocol
	{
		public void Join(int pSessionId)
		{
			mCreationMapSpec = JumpMapSpecTable.get.GetSpecByIdx(0);
			InitJumpRoom(pSessionId);
			JumpCharacter lCharacter = JumpCharacter.NewIntance(JumpCharacterSpecTable.get.aSpecs[0]);
			CreateControlJumpPlayer(0, "me", "kr", "Me", "", "", "", lCharacter);
			CreateOtherJumpPlayer(1, "other", "kr", "Other", "", "", "", lCharacter, false, string.Empty, true);
			InitStageProtocolUnits<StageFingerUnit>();
		}
	}

	static dynamic _ThroughWire(dynamic pPacket, uint pKey)
	{
		List<byte[]> lParts = new List<byte[]>();
		pPacket.Pack(lParts, (ushort)1, pKey);
		List<byte> lWire = new List<byte>();
		lParts.ForEach(lWire.AddRange);
		dynamic lIn = Activator.CreateInstance(sGame.GetType("FingerNetworkModule.InPacket"), lWire.ToArray());
		lIn.unPack(pKey);
		lIn.Decode4();
		return lIn;
	}

	[Fact]
	public void PackedClientPacketsReadBackAfterTheEncoding()
	{
		dynamic lOut = _NewOutPacket("CI_EnterRoom");
		lOut.EncodeStr("account-guid");
		lOut.EncodeStr("room7");
		lOut.Encode2((ushort)SyncEventType.Jump);
		lOut.Encode4(-123456);
		lOut.EncodeBoolean(true);
		lOut.EncodeStr(new string('x', 1500));

		dynamic lIn = _ThroughWire(lOut, 0x12345678u);
		Assert.Equal(Convert.ToUInt16(Enum.Parse(sGame.GetType("FingerPacket+ECLIENTINTER"), "CI_EnterRoom")), (ushort)lIn.Decode2());
		Assert.Equal("account-guid", (string)lIn.DecodeStr());
		Assert.Equal("room7", (string)lIn.DecodeStr());
		Assert.Equal((ushort)SyncEventType.Jump, (ushort)lIn.Decode2());
		Assert.Equal(-123456, (int)lIn.Decode4());
		Assert.True((bool)lIn.DecodeBoolean());
		Assert.Equal(1500, ((string)lIn.DecodeStr()).Length);
	}

	[Fact]
	public void ASyncEventOfOnePlayerIsAppliedToThatPlayersJumpPlayer()
	{
		JumpSimTests.StartWithTables();
		GameObject lObject = new GameObject("Stage");
		lObject.SetActive(false);
		JoinedProtocol lProtocol = lObject.AddComponent<JoinedProtocol>();
		lObject.AddComponent<Stage>();
		lObject.SetActive(true);
		lProtocol.Join(42);

		JumpRoom lOtherRoom = lProtocol.aJumpRooms[1];
		JumpPlayer lOther = lOtherRoom.aPlayers[1];
		lOtherRoom.StartPlay();
		for (int i = 0; i < 10; ++i)
			lOtherRoom.RewindPlay(lOther, lOtherRoom.aFixedSyncDelta);
		int lGroundY = lOther.aJumpObject.aCoordY;

		// The server's broadcast of player 1's Jump, sent at the room's current time.
		dynamic lOut = _NewOutPacket("CI_SyncEvent");
		lOut.Encode2((ushort)1);
		lOut.Encode2((ushort)SyncEventType.Jump);
		lOut.Encode4(lOtherRoom.aSyncTime);
		for (int i = 0; i < 4; ++i) lOut.Encode4(0);
		dynamic lIn = _ThroughWire(lOut, 7u);
		lIn.Decode2();
		typeof(StageFingerProtocol).GetMethod("OnBroadcastPacket_SyncEvent").Invoke(lProtocol, new object[] { lIn });

		Assert.Empty(lProtocol.aProtocolUnit[1].aJumpPlayerSync.aSyncEventReceiveList);
		Assert.True(lOther.aJumpObject.aVelocityY > 0);
		Assert.True(lOther.aIsPlaying);
		Assert.False(lProtocol.aControlJumpPlayer.aIsPlaying);
		for (int i = 0; i < 50; ++i)
			lOtherRoom.RewindPlay(lOther, lOtherRoom.aFixedSyncDelta);
		Assert.True(lOther.aJumpObject.aCoordY > lGroundY);
	}

	/// A player's Finish, as the server forwards it (the header and its height), ends that player by time, unless an
	/// earlier end stands.
	[Fact]
	public void AFinishEventEndsAPlayerStillInPlayByTime()
	{
		JumpSimTests.StartWithTables();
		JumpRoom lRoom = JumpSimTests.NewRoom(3);
		JumpPlayer lPlayer = lRoom.aPlayers[0];
		dynamic lOut = _NewOutPacket("CI_SyncEvent");
		lOut.Encode2((ushort)SyncEventType.Finish);
		lOut.Encode4(90000);
		lOut.Encode4(1234);
		dynamic lIn = _ThroughWire(lOut, 7u);
		lIn.Decode2();
		JumpSyncEventReceive lFinish = JumpSyncEventHelper.Decode(lIn);

		Assert.True(JumpSyncEventHelper.Run(lFinish, lPlayer, null));
		Assert.Equal(JumpPlayer.GameOverState.TimeUp, lPlayer.aGameOverState);
		lPlayer.SetGameOverState(JumpPlayer.GameOverState.FlameTouch);
		JumpSyncEventHelper.Run(lFinish, lPlayer, null);
		Assert.Equal(JumpPlayer.GameOverState.FlameTouch, lPlayer.aGameOverState);
	}
}
