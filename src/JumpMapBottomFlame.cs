/// <summary>
/// The fire rising from the bottom of the map, with the GameConfig values of the map's balance.
/// It appears when the followed height reaches the start height, waits hidden below it, rises into
/// view, then climbs slowly; when left too far behind it catches up fast. A big-jump fall pulls
/// the followed height, and the fire with it, down.
/// </summary>
public class JumpMapBottomFlame : IJumpBackup
{
	public enum ScrollState
	{
		None,
		Show,
		Hide,
		SlowScroll,
		FastScroll,
	}

	public delegate void OnChangeScrollStateDelegate(ScrollState pScrollState);
	public OnChangeScrollStateDelegate aOnChangeScrollStateDelegate { get; set; }

	public int aCoordY { get; private set; }
	public int aScrollY { get; private set; }
	public ScrollState aScrollState { get; private set; }

	private int mBalanceIdx;
	private int mStateTime;
	private int mFarTime;

	private int mBackupCoordY;
	private int mBackupScrollY;
	private ScrollState mBackupScrollState;
	private int mBackupStateTime;
	private int mBackupFarTime;

	public void Init(JumpMap pMap)
	{
		mBalanceIdx = pMap.aMapSpec.aPlatformSpecTable.aBalanceNo - 1;
		aScrollY = JumpMap.cGroundHeight;
		aCoordY = JumpMap.cGroundHeight - GameConfig.get.aBottomFlameShowEndHeightOffsets[mBalanceIdx];
		mStateTime = 0;
		mFarTime = 0;
		aScrollState = ScrollState.None;
	}

	public void UpdateScroll(int pCoordY, int pDelta)
	{
		GameConfig lConfig = GameConfig.get;
		int lShowStart = lConfig.aBottomFlameShowStartHeightOffsets[mBalanceIdx];
		int lShowEnd = lConfig.aBottomFlameShowEndHeightOffsets[mBalanceIdx];

		if (pCoordY > aScrollY)
			aScrollY = pCoordY;
		mStateTime += pDelta;

		switch (aScrollState)
		{
			case ScrollState.None:
				if (aScrollY >= lConfig.aBottomFlameStartHeights[mBalanceIdx])
					_ChangeState(ScrollState.Hide);
				break;

			case ScrollState.Hide:
				aCoordY = aScrollY - lShowEnd;
				if (mStateTime >= lConfig.aBottomFlameHideTimes[mBalanceIdx])
					_ChangeState(ScrollState.Show);
				break;

			case ScrollState.Show:
			{
				// Rises from the show end distance to the show start distance below the followed height.
				int lShowTime = lConfig.aBottomFlameShowTimes[mBalanceIdx];
				int lTime = mStateTime < lShowTime ? mStateTime : lShowTime;
				aCoordY = aScrollY - lShowEnd + (int)((long)(lShowEnd - lShowStart) * lTime / lShowTime);
				if (mStateTime >= lShowTime)
					_ChangeState(ScrollState.SlowScroll);
			} break;

			case ScrollState.SlowScroll:
				aCoordY += (int)((long)lConfig.aBottomFlameSlowScrollDistances[mBalanceIdx] * pDelta / lConfig.aBottomFlameSlowScrollTimes[mBalanceIdx]);
				mFarTime = aScrollY - aCoordY > lShowEnd ? mFarTime + pDelta : 0;
				if (mFarTime >= lConfig.aBottomFlameFastScrollStartDelays[mBalanceIdx])
					_ChangeState(ScrollState.FastScroll);
				break;

			case ScrollState.FastScroll:
				aCoordY += (int)((long)lConfig.aBottomFlameFastScrollDistances[mBalanceIdx] * pDelta / lConfig.aBottomFlameFastScrollTimes[mBalanceIdx]);
				if (aScrollY - aCoordY <= lShowStart)
					_ChangeState(ScrollState.SlowScroll);
				break;
		}
	}

	public void PullDownScroll(int pCoordY)
	{
		if (pCoordY >= aScrollY)
			return;

		aScrollY = pCoordY;
		int lLowest = pCoordY - GameConfig.get.aBottomFlameShowEndHeightOffsets[mBalanceIdx];
		if (aCoordY > lLowest)
			aCoordY = lLowest;
	}

	public void Backup()
	{
		mBackupCoordY = aCoordY;
		mBackupScrollY = aScrollY;
		mBackupScrollState = aScrollState;
		mBackupStateTime = mStateTime;
		mBackupFarTime = mFarTime;
	}

	public void LoadBackup()
	{
		aCoordY = mBackupCoordY;
		aScrollY = mBackupScrollY;
		mStateTime = mBackupStateTime;
		mFarTime = mBackupFarTime;
		if (aScrollState != mBackupScrollState)
		{
			aScrollState = mBackupScrollState;
			if (aOnChangeScrollStateDelegate != null)
				aOnChangeScrollStateDelegate(aScrollState);
		}
	}

	private void _ChangeState(ScrollState pScrollState)
	{
		aScrollState = pScrollState;
		mStateTime = 0;
		mFarTime = 0;
		if (aOnChangeScrollStateDelegate != null)
			aOnChangeScrollStateDelegate(aScrollState);
	}
}
