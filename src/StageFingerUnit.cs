using System;

/// <summary>
/// A protocol unit that can play a bot from its jump record: each recorded jump is handed to the
/// protocol one room step before its time, on the room's step grid, as the bot's sync event.
/// </summary>
public class StageFingerUnit : StageProtocolUnit
{
	private Action<int, int> mOnBotSync;
	private int mNextRecordIdx;

	public void StartBotPlay(Action<int, int> pOnSync)
	{
		mOnBotSync = pOnSync;
		mNextRecordIdx = 0;
	}

	public override void UpdateSyncEvent()
	{
		if (mOnBotSync != null && !aStopBotPlay && aJumpPlayer.aRoom.aSyncTime >= 0)
		{
			var lRecords = aJumpPlayerSync.aBotJumpRecordSyncTimeList;
			int lDelta = aJumpPlayer.aRoom.aFixedSyncDelta;
			while (mNextRecordIdx < lRecords.Count)
			{
				int lSyncTime = lDelta > 0 ? (lRecords[mNextRecordIdx] + lDelta - 1) / lDelta * lDelta : lRecords[mNextRecordIdx];
				if (lSyncTime > aJumpPlayer.aRoom.aSyncTime + lDelta)
					break;
				++mNextRecordIdx;
				mOnBotSync(aIdx, lSyncTime);
			}
		}

		base.UpdateSyncEvent();
	}
}
