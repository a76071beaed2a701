/// <summary>
/// On receipt, calls UpdateComboCount with 1 on the receiving player and returns true.
/// </summary>
internal class JumpSyncEvent_HackCombo : JumpSyncEvent
{
	public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
	{
		pJumpPlayer.UpdateComboCount(1);
		return true;
	}
}
