/// <summary>
/// An item dropped on a platform: it sits at the platform's center (following a moving one) and is
/// picked up by a player overlapping it.
/// </summary>
public class JumpMapItem : PoolingObject, IJumpBackup
{
	public int aIdx { get; private set; }
	public JumpMapItemType aType { get; private set; }
	public JumpBalanceItemSpec aItemSpec { get; private set; }
	public JumpMapPlatform aBottomPlatform { get; private set; }
	public int aComboUpCount { get; private set; }

	public int aCoordX { get { return aBottomPlatform.aCenterX; } }
	public int aCoordY { get; private set; }
	public int aHalfWidth { get { return GameConfig.get.aItemHalfWidth; } }
	public int aHeight { get { return GameConfig.get.aItemHeight; } }

	public override string ToString()
	{
		return string.Format("JumpMapItem[{0}]<{1} X:{2} Y:{3}>", aIdx, aType, aCoordX, aCoordY);
	}

	/// <summary>
	/// Draws the type, then for ComboUp its count, from the shared SyncRandom.
	/// </summary>
	public void OnCreateRandomItem(int pIdx, JumpMapPlatform pPlatform)
	{
		SyncRandom lSyncRandom = pPlatform.aMap.aRoom.aSyncRandom;

		aIdx = pIdx;
		aBottomPlatform = pPlatform;
		aItemSpec = pPlatform.aMap.aNextItemSpec.aBalanceSpec;
		aType = aItemSpec.GetRandomItemType(lSyncRandom);
		aComboUpCount = aType == JumpMapItemType.ComboUp ? lSyncRandom.Range(aItemSpec.aComboUpMin, aItemSpec.aComboUpMax + 1) : 0;
		aCoordY = pPlatform.aHeightY;

		pPlatform.SetDropItem(this);
	}

	/// <summary>
	/// Taken off the map but kept for a rewind: the platform's backup brings the link back.
	/// </summary>
	public void OnDestroyMapItem()
	{
		_DetachFromPlatform();
	}

	/// <summary>
	/// Nothing of the item changes after creation; the map's item list and the platform's drop
	/// item hold its place.
	/// </summary>
	public void Backup()
	{
	}

	public void LoadBackup()
	{
	}

	protected override void OnPoolingDispose()
	{
		_DetachFromPlatform();
		aBottomPlatform = null;
		aItemSpec = null;
	}

	private void _DetachFromPlatform()
	{
		if (aBottomPlatform != null && aBottomPlatform.aDropItem == this)
			aBottomPlatform.SetDropItem(null);
	}
}
