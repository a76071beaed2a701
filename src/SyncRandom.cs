/// <summary>
/// Deterministic generator of the lock-step simulation (WELL512: 16 states and an index), so the
/// same seed gives the same sequence on every client. Max bounds are exclusive.
/// </summary>
public class SyncRandom : IJumpBackup
{
	public const int cStateCount = 16;

	private uint[] mStates = new uint[cStateCount];
	private uint[] mBackupStates = new uint[cStateCount];
	private int mBackupStateIdx;

	public int aCurStateIdx { get; private set; }

	public SyncRandom(JumpRoom pRoom)
	{
		RandomizeStatic(0);
	}

	/// <summary>
	/// Fills the states from the seed alone.
	/// </summary>
	public void RandomizeStatic(int pSeed)
	{
		uint lState = (uint)pSeed;
		for (int i = 0; i < cStateCount; ++i)
		{
			lState = 1812433253u * (lState ^ (lState >> 30)) + (uint)i + 1u;
			mStates[i] = lState;
		}
		aCurStateIdx = 0;
	}

	/// <summary>
	/// Takes the given states, mixed with the seed; states the array lacks come from the seed.
	/// </summary>
	public void RandomizeSync(int[] pStates, int pSeed)
	{
		RandomizeStatic(pSeed);
		for (int i = 0; i < cStateCount && i < pStates.Length; ++i)
		{
			mStates[i] ^= (uint)pStates[i];
		}
	}

	public int Range(int pMax)
	{
		if (pMax <= 0)
			return 0;
		return (int)(_Next() % (uint)pMax);
	}

	public int Range(int pMin, int pMax)
	{
		return pMin + Range(pMax - pMin);
	}

	/// <summary>
	/// pProb is in hundredths of a percent: 2500 is true one time in four.
	/// </summary>
	public bool CheckProb(int pProb)
	{
		return Range(10000) < pProb;
	}

	public void Backup()
	{
		System.Array.Copy(mStates, mBackupStates, cStateCount);
		mBackupStateIdx = aCurStateIdx;
	}

	public void LoadBackup()
	{
		System.Array.Copy(mBackupStates, mStates, cStateCount);
		aCurStateIdx = mBackupStateIdx;
	}

	private uint _Next()
	{
		uint a = mStates[aCurStateIdx];
		uint c = mStates[(aCurStateIdx + 13) & 15];
		uint b = a ^ c ^ (a << 16) ^ (c << 15);
		c = mStates[(aCurStateIdx + 9) & 15];
		c ^= c >> 11;
		a = mStates[aCurStateIdx] = b ^ c;
		uint d = a ^ ((a << 5) & 0xDA442D24u);
		aCurStateIdx = (aCurStateIdx + 15) & 15;
		a = mStates[aCurStateIdx];
		mStates[aCurStateIdx] = a ^ b ^ d ^ (a << 2) ^ (b << 18) ^ (c << 28);
		return mStates[aCurStateIdx];
	}
}
