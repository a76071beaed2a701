/// <summary>
/// One map (channel): entry, prizes and looks, with its per-balance sub-tables.
/// </summary>
public class JumpMapSpec
{
	/// <summary>
	/// aIdx is the row position in the map table, which GetSpecByIdx indexes; aSpecNo is the
	/// table's own number, which FindSpec and the char limit table match.
	/// </summary>
	public int aIdx { get; internal set; }
	public int aSpecNo { get; internal set; }
	public string aSpecName { get; internal set; }
	public string aLabelKey { get; internal set; }

	public int aBettingPrice { get; internal set; }
	public int aMinBettingEntrance { get; internal set; }
	public int aMatchPrize { get; internal set; }
	public int aMatchTex { get; internal set; }               // 상금에서 떼는 세금 %
	public int aInsuranceReward { get; internal set; }
	public string aInsuranceIcon { get; internal set; }
	public int aOpenConditionChannel { get; internal set; }
	public int aOpenConditionValue { get; internal set; }
	public int aOpenRewardValue { get; internal set; }
	public int aStartPackage { get; internal set; }           // 스타트 패키지 상점 아이템 인덱스

	/// <summary>
	/// Channels run from 0 to 255, rounded from the color column's 0 to 1 components, so 1.0 gives
	/// 255.
	/// </summary>
	public int aStagePrizeColorR { get; internal set; }
	public int aStagePrizeColorG { get; internal set; }
	public int aStagePrizeColorB { get; internal set; }

	public AssetKey aMatchBGKey { get; internal set; }
	public AssetKey aLobbyStageKey { get; internal set; }

	/// <summary>
	/// JumpMapSpecTable.LoadBalance sets these and replaces them whole on every call.
	/// </summary>
	public JumpMapPlatformSpecTable aPlatformSpecTable { get; internal set; }
	public JumpMapMovingPlatformSpecTable aMovingPlatformSpecTable { get; internal set; }
	public JumpMapItemSpecTable aItemSpecTable { get; internal set; }
	public JumpMapEnvironmentSpecTable aEnvironmentSpecTable { get; internal set; }

	/// <summary>
	/// Kept so that LoadBalance can load the sub-tables again for another balance number.
	/// </summary>
	internal string mAssetBundle;
	internal string mPlatformTablePath;
	internal string mMovingPlatformTablePath;
	internal string mEnvironmentTablePath;

	public override string ToString()
	{
		return string.Format("JumpMapSpec<[{0}] No={1} Name={2}>", aIdx, aSpecNo, aSpecName);
	}
}
