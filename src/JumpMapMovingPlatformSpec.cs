/*
 * Holds one moving-platform map entry: its index, balance, height, balance spec and a grid of
 * platform asset keys sized from GameConfig at construction.
 */
using UnityEngine;

public class JumpMapMovingPlatformSpec
{
  public JumpMapMovingPlatformSpec()
  {
    // The grid has five rows by one more than the maximum tile count, so GameConfig must be
    // available at construction.
    this.aMovingPlatformAssetKeys = new AssetKey[5, 1 + GameConfig.get.aPlatformTileCountMax];
  }

  public int aIdx { get; internal set; }

  public int aBalanceNo { get; internal set; }
  public int aHeight { get; internal set; } // 세로 픽셀 길이 * 1000
  public AssetKey[,] aMovingPlatformAssetKeys { get; internal set; }

  public JumpBalanceMovingPlatformSpec aBalanceSpec { get; internal set; }

  public override string ToString()
  {
    return string.Format("JumpMapMovingPlatformSpec<[{0}] Height={1}>", this.aIdx, this.aHeight);
  }
}
