/// <summary>
/// Encodes a bot's death: its unit index as a ushort, that bot player's record, then its game-over
/// state as an int.
/// </summary>
internal class JumpSyncEvent_BotDead : JumpSyncEvent
{
	public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
	{
		int num = pParam1;
		oPacket.Encode2((ushort)num);
		JumpPlayer aJumpPlayer = pProtocol.aProtocolUnit[num].aJumpPlayer;
		Encode_Record(aJumpPlayer, oPacket);
		oPacket.Encode4((int)aJumpPlayer.aGameOverState);
	}
}
