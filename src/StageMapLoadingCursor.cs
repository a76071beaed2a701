/// <summary>
/// Keeps, for one layer, a cursor over index-ordered objects whose height ranges come from
/// callbacks, and creates or destroys objects as the visible height window moves. mIdxMin is the
/// highest index lying wholly below the window, and mIdxMax is the highest index whose bottom is at
/// or below the window top, with -1 meaning none. Each UpdateScroll moves the bottom edge and then
/// the top edge, one index at a time, and stops at the first object that fails the test. For that
/// reason the set is right only when heights rise with the index.
/// </summary>
public class StageMapLoadingCursor
{
	public delegate int OnGetScrollObjectHeightDelegate(int pLayerIdx, int pObjectIdx);

	public delegate bool OnCheckScrollObjectListDelegate(int pLayerIdx, int pObjectIdx);

	public delegate void OnCreateScrollObjectDelegate(int pLayerIdx, int pObjectIdx);

	public delegate void OnDestroyScrollObjectDelegate(int pLayerIdx, int pObjectIdx);

	private OnGetScrollObjectHeightDelegate mOnGetScrollObjectMinHeightDelegate;

	private OnGetScrollObjectHeightDelegate mOnGetScrollObjectMaxHeightDelegate;

	private OnCheckScrollObjectListDelegate mOnCheckScrollObjectListDelegate;

	private OnCreateScrollObjectDelegate mOnCreateScrollObjectDelegate;

	private OnDestroyScrollObjectDelegate mOnDestroyScrollObjectDelegate;

	/// <summary>
	/// Fixed by Init and passed to every callback.
	/// </summary>
	private int mLayerIdx;

	private int mIdxMin;

	private int mIdxMax;

	/// <summary>
	/// Window bounds from the previous UpdateScroll, compared with the new ones to choose a
	/// direction.
	/// </summary>
	private int mHeightMin;

	private int mHeightMax;

	public StageMapLoadingCursor(OnGetScrollObjectHeightDelegate pOnGetScrollObjectMinHeightDelegate, OnGetScrollObjectHeightDelegate pOnGetScrollObjectMaxHeightDelegate, OnCheckScrollObjectListDelegate pOnCheckScrollObjectListDelegate, OnCreateScrollObjectDelegate pOnCreateScrollObjectDelegate, OnDestroyScrollObjectDelegate pOnDestroyScrollObjectDelegate)
	{
		mOnGetScrollObjectMinHeightDelegate = pOnGetScrollObjectMinHeightDelegate;
		mOnGetScrollObjectMaxHeightDelegate = pOnGetScrollObjectMaxHeightDelegate;
		mOnCheckScrollObjectListDelegate = pOnCheckScrollObjectListDelegate;
		mOnCreateScrollObjectDelegate = pOnCreateScrollObjectDelegate;
		mOnDestroyScrollObjectDelegate = pOnDestroyScrollObjectDelegate;
	}

	/// <summary>
	/// The int.MinValue heights make the first UpdateScroll take both advancing branches. For
	/// example, with objects 0:[0,100], 1:[100,200] and 2:[200,300], UpdateScroll(150,250,2) sets
	/// mIdxMin to 0, then walks 0 to 2 and creates only objects 1 and 2.
	/// </summary>
	public void Init(int pLayerIdx)
	{
		mLayerIdx = pLayerIdx;
		mIdxMin = -1;
		mIdxMax = -1;
		mHeightMin = int.MinValue;
		mHeightMax = int.MinValue;
	}

	/// <summary>
	/// pMaxObjectIdx is the last valid index and is inclusive. With -1, neither edge can advance.
	/// </summary>
	public void UpdateScroll(int pScrollHeightMin, int pScrollHeightMax, int pMaxObjectIdx)
	{
		// When the bottom rises, objects whose top falls below it are destroyed if present and
		// passed over.
		if (mHeightMin < pScrollHeightMin)
		{
			while (mIdxMin < pMaxObjectIdx)
			{
				int num = mIdxMin + 1;
				if (mOnGetScrollObjectMaxHeightDelegate(mLayerIdx, num) < pScrollHeightMin)
				{
					if (mOnCheckScrollObjectListDelegate(mLayerIdx, num))
					{
						mOnDestroyScrollObjectDelegate(mLayerIdx, num);
					}
					mIdxMin = num;
					continue;
				}
				break;
			}
		}
		else if (mHeightMin > pScrollHeightMin)
		{
			// When the bottom drops, objects back in view are created. The pScrollHeightMax check
			// skips objects that lie entirely above the new window.
			while (mIdxMin >= 0)
			{
				if (mOnGetScrollObjectMaxHeightDelegate(mLayerIdx, mIdxMin) >= pScrollHeightMin)
				{
					if (!mOnCheckScrollObjectListDelegate(mLayerIdx, mIdxMin) && mOnGetScrollObjectMinHeightDelegate(mLayerIdx, mIdxMin) <= pScrollHeightMax)
					{
						mOnCreateScrollObjectDelegate(mLayerIdx, mIdxMin);
					}
					mIdxMin--;
					continue;
				}
				break;
			}
		}
		mHeightMin = pScrollHeightMin;
		if (mHeightMax > pScrollHeightMax)
		{
			// An mIdxMax beyond pMaxObjectIdx ends this walk without changing it.
			while (mIdxMax >= 0)
			{
				if (mIdxMax <= pMaxObjectIdx && mOnGetScrollObjectMinHeightDelegate(mLayerIdx, mIdxMax) > pScrollHeightMax)
				{
					if (mOnCheckScrollObjectListDelegate(mLayerIdx, mIdxMax))
					{
						mOnDestroyScrollObjectDelegate(mLayerIdx, mIdxMax);
					}
					mIdxMax--;
					continue;
				}
				break;
			}
		}
		else if (mHeightMax < pScrollHeightMax)
		{
			// Objects whose top is still below the window are passed over without being created.
			while (mIdxMax + 1 <= pMaxObjectIdx)
			{
				int num2 = mIdxMax + 1;
				if (mOnGetScrollObjectMinHeightDelegate(mLayerIdx, num2) <= pScrollHeightMax)
				{
					if (!mOnCheckScrollObjectListDelegate(mLayerIdx, num2) && mOnGetScrollObjectMaxHeightDelegate(mLayerIdx, num2) >= pScrollHeightMin)
					{
						mOnCreateScrollObjectDelegate(mLayerIdx, num2);
					}
					mIdxMax = num2;
					continue;
				}
				break;
			}
		}
		mHeightMax = pScrollHeightMax;
	}
}
