/*
 * Loads a map block CSV into per-layer arrays of block specs and picks blocks from a layer by
 * weighted chance. JumpMapBlockSpecTable.Load reads the rows twice: first to count rows per layer
 * and size each array, then to build each spec at the next index of its layer, so specs keep CSV
 * order within a layer. It then calls _InitRandomInfo on every layer, which fixes the weight sum,
 * the first eligible index and the last spec that GetRandomBlockSpec uses. Index 0 of each layer
 * is its ground block, and it joins the weighted draw only when its appearance ratio is above
 * zero.
 */
using UnityEngine;
using System;

/// <summary>
/// 장애물 및 발판의 한 요소에 대한 스펙
/// </summary>
public class JumpMapBlockSpec
{
  /// <summary>
  /// This is the position within the layer's aBlockSpecs, not the CSV row, and GetRandomBlockSpec
  /// compares against it.
  /// </summary>
  public int aIdx { get; internal set; }
  public int aLayer { get; internal set; }
  public AssetKey aPrefabAssetKey { get; internal set; }
  public int aBlockHeight { get; internal set; } // 혼동 주의 - UI상의 블럭 높이 값, 실제 게임상 블럭의 위치와 크기와는 약간 다를 수 있음
  /// <summary>
  /// Relative weight in the random draw. A ratio of 0 keeps a block out of the draw unless it is
  /// the last spec of its layer.
  /// </summary>
  public int aComponentRatio { get; internal set; }

  public override string ToString()
  {
    return string.Format("JumpMapBlockSpec<[{0}] aLayer={1} aPrefabAssetKey={2}>", this.aIdx, this.aLayer, this.aPrefabAssetKey);
  }
  
  internal static void _SetUpStaticProperty()
  {
  }
}

/// <summary>
/// 지정 레이어에 대한 블럭 스펙 리스트
/// </summary>
public class JumpMapBlockLayerSpec
{
  /// <summary>
  /// Counts specs during Load, then serves as the array fill cursor; after Load it equals the array
  /// length.
  /// </summary>
  internal int mSpecCount = 0;
  /// <summary>
  /// This is 1 when the ground block has ratio 0, so the draw starts after the ground block;
  /// otherwise it is 0.
  /// </summary>
  internal int mStartRandomSpecIdx = 0;
  internal JumpMapBlockSpec mLastSpec = null;
  internal int mComponentRatioSum = 0;
  internal bool mIsGroundInRandomBlock = false;

  public int aLayerIdx { get; internal set; } // 안 쓰임
  public JumpMapBlockSpec[] aBlockSpecs { get; internal set; }
  /// <summary>
  /// Index 0 of a layer is treated as its ground block; this is null for an empty layer.
  /// </summary>
  public JumpMapBlockSpec aGroundBlockSpec { get { return this.mSpecCount > 0 ? this.aBlockSpecs[0] : null; } }

  public bool aIsValid { get; private set; }

  /// <summary>
  /// Draws a value below the ratio sum, then walks the eligible specs and subtracts each ratio
  /// until the value falls inside one. For ratios 0, 30, 50, 20, the walk starts at index 1 with a
  /// sum of 100. A draw of 45 passes index 1 (45 − 30 = 15) and lands in index 2. A draw of 85
  /// passes indexes 1 and 2 and falls through to the last spec.
  /// </summary>
  public JumpMapBlockSpec GetRandomBlockSpec(SyncRandom pSyncRandom)
  {
    // An empty layer has no last spec, so it yields null.
    if (mLastSpec == null)
      return null;

    int lRand = UnityEngine.Random.Range(0, this.mComponentRatioSum);
    int lSpecIdx = this.mStartRandomSpecIdx;
    // The loop stops before the last spec, which is the fallback whenever the draw is not used up
    // earlier.
    for (; lSpecIdx < this.mLastSpec.aIdx; ++lSpecIdx)
    {
        if (lRand < this.aBlockSpecs[lSpecIdx].aComponentRatio)
          return this.aBlockSpecs[lSpecIdx];

        lRand -= this.aBlockSpecs[lSpecIdx].aComponentRatio;
    }

    return this.mLastSpec;
  }

  internal static void _SetUpStaticProperty()
  {
  }

  /// <summary>
  /// JumpMapBlockSpecTable.Load() 에서 한 번만 호출된다.
  /// </summary>
  internal void _InitRandomInfo()
  {
    // A layer with no rows is marked invalid and keeps mLastSpec null.
    this.aIsValid = this.mSpecCount > 0;
    if (this.aIsValid == false)
      return;

    this.mIsGroundInRandomBlock = this.aBlockSpecs[0].aComponentRatio > 0;

    this.mComponentRatioSum = 0;
    this.mStartRandomSpecIdx = (this.mIsGroundInRandomBlock ? 0 : 1);
    // The sum covers the same range the draw walks, from the start index through the last spec.
    for (int lRandomSpecIdx = this.mStartRandomSpecIdx; lRandomSpecIdx < this.mSpecCount; ++lRandomSpecIdx)
      this.mComponentRatioSum += this.aBlockSpecs[lRandomSpecIdx].aComponentRatio;

    this.mLastSpec = this.aBlockSpecs[this.mSpecCount - 1];
  }
}

/// <summary>
/// 잇는 레이어 - 오른쪽
/// 없는 레이어 - 왼쪽
/// 
/// => BlockLayerCount = 2 로 가정
/// 
/// aLayerSpecs[blendPointNo] =>  M, M
/// aLayerSpecs[blendPointNo-1] =>  M, x
/// aLayerSpecs[blendPointNo-2] =>  M, x
/// aLayerSpecs[blendPointNo-3] =>  M, x
/// aLayerSpecs[blendPointNo-4] =>  x, M
/// </summary>
public class JumpMapBlockSpecTable
{
  /// <summary>
  /// Column headers read from each block row.
  /// </summary>
  private static readonly string cLayerColumnName = "레이어";
  private static readonly string cPrefabBundleColumnName = "프리팹 번들";
  private static readonly string cPrefabPathColumnName = "프리팹 경로";
  private static readonly string cBlockHeightColumnName = "세로 유니티 길이";
  private static readonly string cComponentRatioColumnName = "등장 비율"; // 출현 비율이 0이면, RandomBlcok 에 나타나지 않고 LayerBlock 에만 쓰임 - 높이 정확도가 필요함

  public string aName { get; internal set; }
  public JumpMapBlockLayerSpec[] aLayerSpecs { get; internal set; }

  public void Load(string pName, string pCSVTableBundle, string pCSVTablePath)
  {
    this.aName = pName;

    CSVObject lCSVObject = new CSVObject();
    string lCSVFullText = GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath);
    lCSVObject.LoadCSV(lCSVFullText, 0);
    
    int lRowCount = lCSVObject.RowNum;
    
    // Creates one layer object per configured layer, even when no row names that layer.
    this.aLayerSpecs = new JumpMapBlockLayerSpec[GameConfig.get.aBlockLayerCount];
    for (int lArrayIdx = 0; lArrayIdx < this.aLayerSpecs.Length; ++lArrayIdx)
      this.aLayerSpecs[lArrayIdx] = new JumpMapBlockLayerSpec();

    // The static setup runs once per process, the first time any block table loads.
    if (cIsSetUpStaticProperty == false)
    {
      cIsSetUpStaticProperty = true;
      JumpMapBlockSpec._SetUpStaticProperty();
      JumpMapBlockLayerSpec._SetUpStaticProperty();
      JumpMapBlockSpecTable._SetUpStaticProperty();
    }

    for (int lLayer = 0; lLayer < this.aLayerSpecs.Length; ++lLayer)
      this.aLayerSpecs[lLayer].mSpecCount = 0;
    
    for (int csv_row_idx = 0; csv_row_idx < lRowCount; ++csv_row_idx)
    {
      CSVRow lCSVRow = lCSVObject.GetRow(csv_row_idx);
      
      int lLayer;
      if (lCSVRow.TryIntValue(cLayerColumnName, out lLayer, default(int)) == false)
        continue;

      // An out-of-range layer is logged and its row is skipped.
      if (lLayer < 0 || lLayer >= GameConfig.get.aBlockLayerCount)
      {
        Logger.LogError("invalid layer:" + lLayer + " - JumpMapBlockSpecTable[" + this.aName + "]");
        continue;
      }

      // The first pass only counts rows per layer, so each array can be sized exactly.
      this.aLayerSpecs[lLayer].mSpecCount++;
    }

    for (int lLayer = 0; lLayer < this.aLayerSpecs.Length; ++lLayer)
      this.aLayerSpecs[lLayer].aBlockSpecs = new JumpMapBlockSpec[this.aLayerSpecs[lLayer].mSpecCount];

    // The counts are zeroed again so mSpecCount can act as the write cursor in the second pass.
    for (int lLayer = 0; lLayer < this.aLayerSpecs.Length; ++lLayer)
      this.aLayerSpecs[lLayer].mSpecCount = 0;

    for (int csv_row_idx = 0; csv_row_idx < lRowCount; ++csv_row_idx)
    {
      CSVRow lCSVRow = lCSVObject.GetRow(csv_row_idx);

      int lLayer;
      if (lCSVRow.TryIntValue(cLayerColumnName, out lLayer, default(int)) == false)
        continue;

      // Uses the same checks as the first pass, so each array is filled exactly to the size
      // counted there; this time the out-of-range layer is not logged again.
      if (lLayer < 0 || lLayer >= GameConfig.get.aBlockLayerCount)
        continue;

      int lSpecIdx = this.aLayerSpecs[lLayer].mSpecCount++;
      this.aLayerSpecs[lLayer].aBlockSpecs[lSpecIdx] = this._LoadSpec(lCSVObject.GetRow(csv_row_idx), csv_row_idx, lSpecIdx);
    }

    // Must run after every spec is in place, because it reads the ratios and the last spec of each
    // layer.
    for (int lLayer = 0; lLayer < this.aLayerSpecs.Length; ++lLayer)
      this.aLayerSpecs[lLayer]._InitRandomInfo();
    
    lCSVObject.UnloadCSV();
    lCSVObject = null;
  }

  internal static void _SetUpStaticProperty()
  {
  }

  private string _OnParsingLogPrefix(string pRowInfo)
  {
    return string.Format("JumpMapBlockSpecTable[{0}]", pRowInfo);
  }

  /// <summary>
  /// pTableRowIdx labels parse messages, and pSpecIdx becomes the spec's index within its layer.
  /// </summary>
  private JumpMapBlockSpec _LoadSpec(CSVRow pCSVRow, int pTableRowIdx, int pSpecIdx)
  {
    JumpMapBlockSpec lSpec = new JumpMapBlockSpec();
    pCSVRow.SetParsingLogPrefix(this._OnParsingLogPrefix, pTableRowIdx.ToString());

    lSpec.aIdx = pSpecIdx;
    lSpec.aPrefabAssetKey = AssetManager.get.CreateAssetKey(pCSVRow.GetStringValue(cPrefabBundleColumnName), pCSVRow.GetStringValue(cPrefabPathColumnName));
    lSpec.aBlockHeight = pCSVRow.GetMilliIntValue(cBlockHeightColumnName);
    lSpec.aComponentRatio = pCSVRow.GetIntValue(cComponentRatioColumnName);

    return lSpec;
  }

  /// <summary>
  /// Shared by all block tables, so the static setup calls run once per process.
  /// </summary>
  private static bool cIsSetUpStaticProperty = false;
}
