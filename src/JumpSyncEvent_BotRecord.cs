/// <summary>
/// Encodes a bot's unit index as a ushort followed by that bot player's record, without a game-over
/// state.
/// </summary>
internal class JumpSyncEvent_BotRecord : JumpSyncEvent
{
	public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
	{
		int num = pParam1;
		oPacket.Encode2((ushort)num);
		JumpPlayer aJumpPlayer = pProtocol.aProtocolUnit[num].aJumpPlayer;
		Encode_Record(aJumpPlayer, oPacket);
	}
}
