public class JumpMapPlatformSpec
{
	public int aIdx { get; internal set; }
	public int aHeight { get; internal set; } // 세로 픽셀 길이 * 1000
	public JumpBalancePlatformSpec aBalanceSpec { get; internal set; }
	public AssetKey[,,] aStaticPlatformAssetKeys { get; internal set; } // [서브 타입, 발판 타입, 칸 수]

	public override string ToString()
	{
		return string.Format("JumpMapPlatformSpec<[{0}] Height={1}>", aIdx, aHeight);
	}
}
