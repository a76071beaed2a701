/// <summary>
/// Syncs the controlled player's passing slow state and milli time scale. Encode writes them as two
/// ints, and Decode must read them back in the same order into a two-element array. Run passes both
/// values to aOnChangeTimeScaleDelegate only when one is assigned, and returns true either way.
/// </summary>
internal class JumpSyncEvent_Slow : JumpSyncEvent
{
	public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
	{
		JumpPlayer aControlJumpPlayer = pProtocol.aControlJumpPlayer;
		oPacket.Encode4((int)aControlJumpPlayer.aPassingSlowState);
		oPacket.Encode4(aControlJumpPlayer.aPassingSlowMilliTimeScale);
	}

	public override void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
	{
		int num = (int)iPacket.Decode4();
		int num2 = (int)iPacket.Decode4();
		int[] data = new int[2] { num, num2 };
		pRecord.aData = data;
	}

	public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
	{
		int[] obj = (int[])pRecord.aData;
		int arg = obj[0];
		int arg2 = obj[1];
		if (pJumpPlayer.aOnChangeTimeScaleDelegate != null)
		{
			pJumpPlayer.aOnChangeTimeScaleDelegate(arg, arg2, null);
		}
		return true;
	}
}
