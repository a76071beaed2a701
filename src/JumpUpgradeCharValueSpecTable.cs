/*
 * Turns each row of upgrade character values into a JumpUpgradeCharValueSpec keyed by CharNo. Each
 * value column holds several decimals that _GetFloats parses, and _LoadSpec scales the first
 * cMaxValueCount of each to integer thousandths, except the landing animation factor, which is
 * stored as its reciprocal. FindSpec returns null for an unknown CharNo.
 */
using System.Collections.Generic;
using System.Globalization;

public class JumpUpgradeCharValueSpecTable : CSVTableSingleton<JumpUpgradeCharValueSpecTable>
{
	public static readonly string cCSVTablePath = "UpgradeCharValueCSV";

	private static readonly string cSpecNoColumnName = "CharNo";
	private static readonly string cSpecNameColumnName = "Name";
	private static readonly string cJumpValueColumnName = "JumpSpeed";           // '|' 로 기본값, 세팅 값
	private static readonly string cSpringValueColumnName = "SpringSpeed";
	private static readonly string cDelayOnJumpingColumnName = "HoldMoveDelayOnJumping";
	private static readonly string cDelayOnLandingColumnName = "HoldMoveDelayOnLanding";
	private static readonly string cLandAnimationSpeedFactorColumnName = "LandAnimationSpeedFactor";

	private Dictionary<int, JumpUpgradeCharValueSpec> mSpecs = new Dictionary<int, JumpUpgradeCharValueSpec>();

	public JumpUpgradeCharValueSpecTable()
	{
		aCSVReaderDelegate = _LoadSpec;
		Load(cCSVTablePath);
	}

	public JumpUpgradeCharValueSpec FindSpec(int pSpecNo)
	{
		JumpUpgradeCharValueSpec lSpec;
		mSpecs.TryGetValue(pSpecNo, out lSpec);
		return lSpec;
	}

	private void _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		JumpUpgradeCharValueSpec lSpec = new JumpUpgradeCharValueSpec();
		// aIdx is the row's position from the reader, not a column value.
		lSpec.aIdx = pRowIdx;
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
		lSpec.aSpecName = pCSVRow.GetStringValue(cSpecNameColumnName);

		float[] lJump = _GetFloats(pCSVRow, cJumpValueColumnName);
		float[] lSpring = _GetFloats(pCSVRow, cSpringValueColumnName);
		float[] lOnJumping = _GetFloats(pCSVRow, cDelayOnJumpingColumnName);
		float[] lOnLanding = _GetFloats(pCSVRow, cDelayOnLandingColumnName);
		float[] lLandFactor = _GetFloats(pCSVRow, cLandAnimationSpeedFactorColumnName);

		lSpec.aJumpValue = new int[JumpUpgradeCharValueSpec.cMaxValueCount];
		lSpec.aSpringValue = new int[JumpUpgradeCharValueSpec.cMaxValueCount];
		lSpec.aDelayValue = new JumpUpgradeCharValueSpec.JumpDelayFactor[JumpUpgradeCharValueSpec.cMaxValueCount];
		// Each of the five columns must hold at least cMaxValueCount values or the indexing
		// throws; extra values are ignored.
		for (int i = 0; i < JumpUpgradeCharValueSpec.cMaxValueCount; i++)
		{
			// Milli values, as the character table reads its speeds and delays.
			lSpec.aJumpValue[i] = UnityEngine.Mathf.RoundToInt(lJump[i] * 1000);
			lSpec.aSpringValue[i] = UnityEngine.Mathf.RoundToInt(lSpring[i] * 1000);
			// E.g. JumpSpeed "1.25" becomes 1250, and a land factor of "2" is stored as 0.5.
			lSpec.aDelayValue[i] = JumpUpgradeCharValueSpec.JumpDelayFactor.NewInstance(
				UnityEngine.Mathf.RoundToInt(lOnJumping[i] * 1000),
				UnityEngine.Mathf.RoundToInt(lOnLanding[i] * 1000),
				1.0f / lLandFactor[i]);
		}

		// A repeated CharNo replaces the earlier spec.
		mSpecs[lSpec.aSpecNo] = lSpec;
	}

	private static float[] _GetFloats(CSVRow pCSVRow, string pColumnName)
	{
		string[] lValues = pCSVRow.GetStringSplitValue(pColumnName);
		float[] lFloats = new float[lValues.Length];
		for (int i = 0; i < lValues.Length; i++)
			lFloats[i] = float.Parse(lValues[i], NumberFormatInfo.InvariantInfo);
		return lFloats;
	}
}
