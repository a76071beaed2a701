/// <summary>
/// Encode writes the controlled player's record, and Decode reads one int into aData. Run sets the
/// player to TimeUp only if no game-over state is set yet, then returns true.
/// </summary>
internal class JumpSyncEvent_Finish : JumpSyncEvent_Record
{
	public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
	{
		JumpPlayer aControlJumpPlayer = pProtocol.aControlJumpPlayer;
		Encode_Record(aControlJumpPlayer, oPacket);
	}

	public override void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
	{
		pRecord.aData = (int)iPacket.Decode4();
	}

	public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
	{
		if (pJumpPlayer.aGameOverState == JumpPlayer.GameOverState.None)
		{
			pJumpPlayer.SetGameOverState(JumpPlayer.GameOverState.TimeUp);
		}
		return true;
	}
}
