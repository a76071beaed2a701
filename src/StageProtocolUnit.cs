/// <summary>
/// One player of the match as the protocol drives it: its JumpPlayer, its view, and the queue of
/// sync events still to apply to it. Queued events are applied when the room reaches their time.
/// </summary>
public class StageProtocolUnit
{
	public StageProtocol aProtocol { get; private set; }
	public int aIdx { get; private set; }
	public JumpPlayer aJumpPlayer { get; private set; }
	public JumpPlayerSync aJumpPlayerSync { get; private set; }
	public StagePlayer aStagePlayer { get; private set; }
	public bool aStopBotPlay { get; set; }

	/// <summary>
	/// A local player reports its death as Dead, a bot as BotDead with its index.
	/// </summary>
	public virtual void Init(StageProtocol pProtocol, int pIdx, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
	{
		aProtocol = pProtocol;
		aIdx = pIdx;
		aJumpPlayer = pJumpPlayer;
		aStagePlayer = pStagePlayer;
		aJumpPlayerSync = new JumpPlayerSync();
		aJumpPlayerSync.InitSync(pJumpPlayer.aJumpObject.aCoord, pJumpPlayer.aIsNetworkUpdating, pJumpPlayer.aIsBot, pJumpPlayer.aSyncEventJumpRecord);

		pJumpPlayer.aRoom.aOnPlayEventOnSyncTimeDelegate = pRoom => UpdateSyncEvent();
		if (pJumpPlayer.aIsBot)
			pJumpPlayer.aOnDieDelegate += () => aProtocol.SyncEvent(SyncEventType.BotDead, aIdx);
		else if (!pJumpPlayer.aIsNetworkUpdating)
			pJumpPlayer.aOnDieDelegate += () => aProtocol.SyncEvent(SyncEventType.Dead);
	}

	/// <summary>
	/// Applies, in order, the queued events whose time the room has reached.
	/// </summary>
	public virtual void UpdateSyncEvent()
	{
		var lList = aJumpPlayerSync.aSyncEventReceiveList;
		while (lList.Count > 0 && lList[0].aSyncTime <= aJumpPlayer.aRoom.aSyncTime)
		{
			JumpSyncEventReceive lEvent = lList[0];
			lList.RemoveAt(0);
			UpdateSyncEvent(lEvent);
		}
	}

	public void UpdateSyncEvent(JumpSyncEventReceive pEvent)
	{
		SyncLogger.Log(aJumpPlayer.aPlayerIdx, string.Format("SyncEvent {0} at {1}, room {2}", pEvent.aEventType, pEvent.aSyncTime, aJumpPlayer.aRoom.aSyncTime));
		JumpSyncEventHelper.Run(pEvent, aJumpPlayer, aStagePlayer);
	}
}
