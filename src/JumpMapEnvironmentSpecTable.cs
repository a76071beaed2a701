/*
 * Loads a map environment CSV in which each row describes one stretch of the map by distance: its
 * block table, event chances, screen-effect and ambient colours, and background music.
 * JumpMapEnvironmentSpecTable.Load builds one JumpMapEnvironmentSpec per row in CSV order. Each
 * row loads its own JumpMapBlockSpecTable from the path named in its block table column. Event
 * ratios are kept both as read and as running totals, and aLastSpecIdx points at the final row.
 */
using UnityEngine;

/// <summary>
/// 맵 테이블의 한 열
/// </summary>
public class JumpMapEnvironmentSpec
{
  public const int cEventCount = 3;
  public const int cColorCount = 4; // 0~1 의 rgba
  public const int cAmbientColorCount = 3; // 0~1 의 rgb

  public int aIdx { get; internal set; }
  public int aHeight { get; internal set; } // 세로 픽셀 길이 * 1000
  public JumpMapBlockSpecTable aBlockSpecTable { get; internal set; }
  public AssetKey aBGMAssetKey { get; internal set; }

  public int[] aEventRatios { get; internal set; } // 1천분율 확률
  /// <summary>
  /// For ratios 100, 50, 0 this holds 100, 150, 150; it is filled in
  /// JumpMapEnvironmentSpecTable._LoadSpec.
  /// </summary>
  internal int[] mEventRatioSums;

  public int[] aScreenFXColors { get; internal set; }
  public int[] aScreenFX2Colors { get; internal set; }
  public float[] aAmbientColors { get; internal set; }

  /// <summary>
  /// Both event arrays are allocated here at cEventCount length, while the table loader allocates
  /// the colour arrays later.
  /// </summary>
  public JumpMapEnvironmentSpec()
  {
    this.aEventRatios = new int[cEventCount];
    this.mEventRatioSums = new int[cEventCount];
  }

  public override string ToString()
  {
    // Reads the block table's name, so aBlockSpecTable must already be set.
    return string.Format("JumpMapEnvironmentSpec<[{0}] aHeight={1} aBlockSpecTable={2}>", this.aIdx, this.aHeight, this.aBlockSpecTable.aName);
  }

  internal static void _SetUpStaticProperty()
  {
  }
}

/// <summary>
/// 거리에 따른 맵 테이블, 맵 테이블은 몇 부분으로 나뉘어지지 다양한 맵을 구성한다.
/// </summary>
public class JumpMapEnvironmentSpecTable
{
  private static readonly string cHeightColumnName = "거리";
  private static readonly string cBlockSpecTableColumnName = "블럭 테이블";
  private static readonly string cBlockTableCSVTextAssetPathPostfix = "CSV"; // 맵 블럭 배치를 담은 CSV 의 Resource 상의 위치

  private static readonly string cBGMBundleName = "배경음 번들";
  private static readonly string cBGMPathName = "배경음 경로";

  private static readonly string[] aEventRatioColumnNames = { "눈 확률", "비 확률", "폭포 확률" }; // 1천분율 확률
  private static readonly string[] aScreenFXColumnNames = { "FX1 빨간색", "FX1 녹색", "FX1 파란색", "FX1 알파" }; // 0~255 의 rgba
  private static readonly string[] aScreenFX2ColumnNames = { "FX2 빨간색", "FX2 녹색", "FX2 파란색", "FX2 알파" }; // 0~255 의 rgba
  private static readonly string[] aAmbientColumnNames = { "ambient 빨간색", "ambient 녹색", "ambient 파란색" }; // 0~1 의 rgb

  /// <summary>
  /// 테이블의 이름
  /// </summary>
  public string aName { get; internal set; }

  /// <summary>
  /// 맵의 스펙
  /// </summary>
  public JumpMapEnvironmentSpec[] aSpecs { get { return this.mSpecs; } }
  private JumpMapEnvironmentSpec[] mSpecs;

  /// <summary>
  /// aSpecs[aLastSpecIdx] 가 최대 스펙이다.
  /// </summary>
  public int aLastSpecIdx { get { return this.mLastSpecIdx; } }
  private int mLastSpecIdx;

  public void Load(string pName, string pCSVTableBundle, string pCSVTablePath)
  {
    this.aName = pName;

    CSVObject lCSVObject = new CSVObject();
    string lCSVFullText = GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath);
    lCSVObject.LoadCSV(lCSVFullText, 0);
    
    int lRowCount = lCSVObject.RowNum;

    // Creates one spec per CSV row with no filtering. An empty CSV gives an empty array and an
    // aLastSpecIdx of -1.
    this.mSpecs = new JumpMapEnvironmentSpec[lRowCount];
    this.mLastSpecIdx = lRowCount - 1;

    // Called on every Load, unlike the block table's once-only static setup.
    JumpMapEnvironmentSpec._SetUpStaticProperty();
    for (int spec_idx = 0; spec_idx < lRowCount; ++spec_idx)
      this.mSpecs[spec_idx] = this._LoadSpec(pName, pCSVTableBundle, lCSVObject.GetRow(spec_idx), spec_idx);

    lCSVObject.UnloadCSV();
  }

  private string _OnParsingLogPrefix(string pRowInfo)
  {
    return string.Format("JumpMapEnvironmentSpecTable[{0}]", pRowInfo);
  }

  private JumpMapEnvironmentSpec _LoadSpec(string pName, string pCSVTableBundle, CSVRow pCSVRow, int pRowIdx)
  {
    JumpMapEnvironmentSpec lSpec = new JumpMapEnvironmentSpec();
    pCSVRow.SetParsingLogPrefix(this._OnParsingLogPrefix, pRowIdx.ToString());

    lSpec.aIdx = pRowIdx;
    // Multiplying by 1000 before dividing keeps precision, and the integer division truncates. For
    // example, a read value of 2500 stays 2500 with a height scale of 1000 and becomes 1250 with a
    // scale of 2000.
    lSpec.aHeight = pCSVRow.GetMilliIntValue(cHeightColumnName) * 1000 / GameConfig.get.aJumpHeightScale;

    {
      string lBlockTableName = pCSVRow.GetStringValue(cBlockSpecTableColumnName);

      // Each row builds and loads a fresh block table, so rows naming the same table read that CSV
      // again.
      lSpec.aBlockSpecTable = new JumpMapBlockSpecTable();
      // The block table name is used directly as its CSV path.
      lSpec.aBlockSpecTable.Load(pName, pCSVTableBundle, lBlockTableName);
    }

    int lEventRatioSum = 0;
    for (int event_idx = 0; event_idx < JumpMapEnvironmentSpec.cEventCount; ++event_idx)
    {
      lSpec.aEventRatios[event_idx] = pCSVRow.GetIntValue(aEventRatioColumnNames[event_idx]);
      // Each entry of the sums array holds the running total of ratios up to this event.
      lEventRatioSum += lSpec.aEventRatios[event_idx];
      lSpec.mEventRatioSums[event_idx] = lEventRatioSum;
    }

    // The FX colour columns are stored as integers exactly as read; no scaling is applied here.
    lSpec.aScreenFXColors = new int[JumpMapEnvironmentSpec.cColorCount];
    for (int color_idx = 0; color_idx < JumpMapEnvironmentSpec.cColorCount; ++color_idx)
      lSpec.aScreenFXColors[color_idx] = pCSVRow.GetIntValue(aScreenFXColumnNames[color_idx]);

    lSpec.aScreenFX2Colors = new int[JumpMapEnvironmentSpec.cColorCount];
    for (int color_idx = 0; color_idx < JumpMapEnvironmentSpec.cColorCount; ++color_idx)
      lSpec.aScreenFX2Colors[color_idx] = pCSVRow.GetIntValue(aScreenFX2ColumnNames[color_idx]);

    lSpec.aAmbientColors = new float[JumpMapEnvironmentSpec.cAmbientColorCount];
    for (int color_idx = 0; color_idx < JumpMapEnvironmentSpec.cAmbientColorCount; ++color_idx)
      lSpec.aAmbientColors[color_idx] = pCSVRow.GetFloatValue(aAmbientColumnNames[color_idx]);

    lSpec.aBGMAssetKey = AssetManager.get.CreateAssetKey(pCSVRow.GetStringValue(cBGMBundleName), pCSVRow.GetStringValue(cBGMPathName));

    return lSpec;
  }

  private static JumpMapEnvironmentSpecTable sInstance = null;
}
