/*
 * Loads the character spec CSV into an array of JumpCharacterSpec for one balance number and
 * serves lookups by spec number, name or slot. The constructor reads the default balance number
 * and calls Load, which scans the rows twice: first to count the rows of the requested balance and
 * of balance 0, then to build each spec and map its number and name to its slot. If no row carries
 * the requested balance, the table falls back to balance 0. The parsed CSV object is kept so a
 * lookup that hits an empty slot can build that spec, until LoadAllSpecs releases the CSV.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 유닛(캐릭터, 펫 등) 스펙 테이블을 관리하는 클래스
/// </summary>
public class JumpCharacterSpecTable
{
	public static readonly string cCSVTablePath = "CharacterTableCSV";

	private const int cPlatformMoveHoldingJumpingDelayLimit = 100;
	private const int cPlatformMoveHoldingLandingDelayLimit = 100;

	/// <summary>
	/// aBalanceNo must be set before Load, because Load filters rows by it.
	/// </summary>
	public JumpCharacterSpecTable()
	{
		this.aBalanceNo = GameConfig.get.aDefaultBalanceNo;
		this.Load();
	}

	/// <summary>
	/// Singleton 접근자
	/// </summary>
	public static JumpCharacterSpecTable get
	{
		// Creates the instance on first access, and the constructor loads the CSV, so the first
		// call pays the load cost.
		get
		{
			if (JumpCharacterSpecTable.sInstance == null)
				JumpCharacterSpecTable.CreateSingleton();

			return JumpCharacterSpecTable.sInstance;
		}
	}

	/// <summary>
	/// Load can reset this to 0 when the CSV holds no row for the requested balance.
	/// </summary>
	public int aBalanceNo { get; private set; }
	/// <summary>
	/// Indexed by load slot, not by CSV row; both lookup dictionaries map to these slots.
	/// </summary>
	public JumpCharacterSpec[] aSpecs { get; private set; }

	/// <summary>
	/// aBalanceNo 에 해당하는 스펙 개수
	/// </summary>
	public int aSpecCount { get; private set; }

	/// <summary>
	/// Replaces any existing instance with a freshly loaded table.
	/// </summary>
	public static void CreateSingleton()
	{
		JumpCharacterSpecTable.sInstance = new JumpCharacterSpecTable();
	}

	/// <summary>
	/// Singleton 인스턴스 생성과 동일함 - CSV 를 읽어서 초기화
	/// </summary>
	public void Load()
	{
		// A new CSV object and new dictionaries are created on each call, so reloading discards
		// earlier mappings.
		this.mCSVObject = new CSVObject();
		string csv_str = GameManager.main.vPatchMgr.LoadCSVText(cCSVTablePath);
		this.mCSVObject.LoadCSV(csv_str, 0);

		this.mNoToRowDictionary = new Dictionary<int, int>();
		this.mNameToRowDictionary = new Dictionary<string, int>();

		// The first pass only counts. Rows whose balance, number or name fails to parse are
		// skipped, and balance 0 rows are counted apart from rows of aBalanceNo.
		int lRowCount = this.mCSVObject.RowNum;
		int lOldBalanceNoSpecCount = 0;
		int lNewBalanceNoSpecCount = 0;
		for (int row_idx = 0; row_idx < lRowCount; ++row_idx) // 캐릭터와 1:1 매핑의 SpecTable
		{
			CSVRow csv_row = this.mCSVObject.GetRow(row_idx);

			int lBalanceNo;
			if (csv_row.TryIntValue(cBalanceNoColumnName, out lBalanceNo, 0) == false)
				continue;
			if (lBalanceNo != 0 && lBalanceNo != this.aBalanceNo)
				continue;

			int spec_no;
			if (csv_row.TryIntValue(cSpecNoColumnName, out spec_no, 0) == false)
				continue;
			string spec_name;
			if (csv_row.TryStringValue(cSpecNameColumnName, out spec_name, string.Empty) == false)
				continue;

			if (lBalanceNo == 0)
				lOldBalanceNoSpecCount++;
			else if (lBalanceNo == this.aBalanceNo)
				lNewBalanceNoSpecCount++;
		}

		// For example, with aBalanceNo 3, five balance 0 rows and four balance 3 rows give
		// aSpecCount 4, and only the balance 3 rows load. With no balance 3 rows, aBalanceNo
		// becomes 0 and aSpecCount 5.
		if (lNewBalanceNoSpecCount > 0)
			this.aSpecCount = lNewBalanceNoSpecCount;
		else
		{
			this.aBalanceNo = 0;
			this.aSpecCount = lOldBalanceNoSpecCount;
		}
		this.aSpecs = new JumpCharacterSpec[this.aSpecCount];

		// lLoadAtIdx is the next free slot; it advances only for rows that pass every check, so
		// accepted rows take slots in CSV order.
		int lLoadAtIdx = 0;
		for (int row_idx = 0; row_idx < lRowCount; ++row_idx) // 캐릭터와 1:1 매핑의 SpecTable
		{
			CSVRow lCSVRow = this.mCSVObject.GetRow(row_idx);
      int lBalanceNo;
			if (lCSVRow.TryIntValue(cBalanceNoColumnName, out lBalanceNo, 0) == false)
				continue;
      // After the fallback above this compares against 0, so balance 0 rows load only when no row
      // carries the requested balance.
      if (lBalanceNo != this.aBalanceNo)
        continue;

			int lSpecNo;
			if (lCSVRow.TryIntValue(cSpecNoColumnName, out lSpecNo, 0) == false)
				continue;

			string lSpecName;
			if (lCSVRow.TryStringValue(cSpecNameColumnName, out lSpecName, string.Empty) == false)
				continue;

			// A repeated spec number keeps the first row; the later row is logged and not loaded.
			if (this.mNoToRowDictionary.ContainsKey(lSpecNo) == true)
			{
				Logger.LogError(string.Format("JumpCharacterSpecTable[{0}] duplicate SpecNo '{1}'", lSpecNo, lSpecNo));
				continue;
			}

			// Stores the aSpecs slot this row is loaded into; lookups index aSpecs with it.
			this.mNoToRowDictionary.Add(lSpecNo, lLoadAtIdx);

			// A duplicate name is skipped after its number is already mapped; its spec is still
			// loaded so number lookups reach that slot.
			if (this.mNameToRowDictionary.ContainsKey(lSpecName) == true)
			{
				Logger.LogError(string.Format("JumpCharacterSpecTable[{0}] duplicate Name '{1}'", lSpecNo, lSpecName));
				this.aSpecs[lLoadAtIdx] = this._LoadSpec(lCSVRow, lLoadAtIdx);
				lLoadAtIdx++;
				continue;
			}

			this.mNameToRowDictionary.Add(lSpecName, lLoadAtIdx);

      this.aSpecs[lLoadAtIdx] = this._LoadSpec(lCSVRow, lLoadAtIdx);
      lLoadAtIdx++;
		}
	}

  /// <summary>
  /// Load may overwrite the stored balance with 0, so read aBalanceNo afterwards to learn which
  /// balance was actually loaded.
  /// </summary>
  public void LoadBalance(int pBalanceNo)
  {
    this.aBalanceNo = pBalanceNo;
    this.Load();
  }

	public void LoadAllSpecs()
	{
		Logger.LogWarning("LoadAllSpecs() is called - " + this);

		// Returns early when an earlier call has already released the CSV.
		if (this.mCSVObject == null)
			return;

    int lRowCount = this.mCSVObject.RowNum;
		for (int row_idx = 0; row_idx < lRowCount; ++row_idx) // 캐릭터와 1:1 매핑의 SpecTable
		{
      // Fills the aSpecs slot mapped to each row of the loaded balance; rows of other balances
      // and unmapped rows are skipped.
			CSVRow csv_row = this.mCSVObject.GetRow(row_idx);
      int lBalanceNo;
      int lSpecNo;
      int lSlotIdx;
      if (csv_row.TryIntValue(cBalanceNoColumnName, out lBalanceNo, 0) == false || lBalanceNo != this.aBalanceNo)
        continue;
      if (csv_row.TryIntValue(cSpecNoColumnName, out lSpecNo, 0) == false || this.mNoToRowDictionary.TryGetValue(lSpecNo, out lSlotIdx) == false)
        continue;
      if (this.aSpecs[lSlotIdx] != null)
        continue;

      this.aSpecs[lSlotIdx] = this._LoadSpec(csv_row, lSlotIdx);
		}

    // After this the table keeps only the specs it has built, and mCSVObject is null.
    this.mCSVObject.UnloadCSV();
    this.mCSVObject = null;
	}

  /// <summary>
  /// Returns the spec in slot pSpedIdx, building it from the CSV row with the same index when the
  /// slot is empty.
  /// </summary>
  public JumpCharacterSpec GetSpecByIdx(int pSpedIdx)
  {
    if(this.aSpecs[pSpedIdx] == null)
    {
      this.aSpecs[pSpedIdx] = this._LoadSpec(this.mCSVObject.GetRow(pSpedIdx), pSpedIdx);
    }

    return this.aSpecs[pSpedIdx];
  }

	/// <summary>
	/// Looks up the slot by spec number. An unknown number is logged as an error and yields null.
	/// </summary>
	public JumpCharacterSpec FindSpec(int pSpecNo)
	{
		int lRowIdx;
		if (this.mNoToRowDictionary.TryGetValue(pSpecNo, out lRowIdx))
		{
			if (this.aSpecs[lRowIdx] == null)
			{
				this.aSpecs[lRowIdx] = this._LoadSpec(this.mCSVObject.GetRow(lRowIdx), lRowIdx);
			}

			return this.aSpecs[lRowIdx];
		}

		Logger.LogError("can't find pSpecNo:" + pSpecNo + " - " + this);
		return null;
	}

	/// <summary>
	/// Same as the number lookup but keyed by name; a name shared by several rows resolves to the
	/// first of them.
	/// </summary>
	public JumpCharacterSpec FindSpec(string pSpecName)
	{
		int lRowIdx;
		if (this.mNameToRowDictionary.TryGetValue(pSpecName, out lRowIdx))
		{
			if (this.aSpecs[lRowIdx] == null)
			{
				this.aSpecs[lRowIdx] = this._LoadSpec(this.mCSVObject.GetRow(lRowIdx), lRowIdx);
			}

			return this.aSpecs[lRowIdx];
		}

		Logger.LogError("can't find pSpecName:" + pSpecName + " - " + this);
		return null;
	}

	/// <summary>
	/// Unlike FindSpec(string), this returns null for a missing name without logging an error.
	/// </summary>
	public JumpCharacterSpec TryFindSpec(string pSpecName)
	{
		int lRowIdx;
		if (this.mNameToRowDictionary.TryGetValue(pSpecName, out lRowIdx))
		{
			if (this.aSpecs[lRowIdx] == null)
			{
				this.aSpecs[lRowIdx] = this._LoadSpec(this.mCSVObject.GetRow(lRowIdx), lRowIdx);
			}

			return this.aSpecs[lRowIdx];
		}

		return null;
	}

	// private methods ------------------------------------------------------
	private string _OnParsingLogPrefix(string pRowInfo)
	{
		return string.Format("{0}[{1}]", cCSVTablePath, pRowInfo);
	}

	/// <summary>
	/// CSV 의 열을 읽어와 유닛 스펙을 생성한다
	/// </summary>
	/// <param name="pCSVRow"></param>
	/// <param name="pRowIdx"></param>
	/// <returns></returns>
	private JumpCharacterSpec _LoadSpec(CSVRow pCSVRow, int pRowIdx)
	{
		// Callers pass the aSpecs slot as pRowIdx, and it is stored as the spec's index.
		JumpCharacterSpec lSpec = new JumpCharacterSpec();
		lSpec.aIdx = pRowIdx;
    lSpec.aBalanceNo = pCSVRow.GetIntValue(cBalanceNoColumnName);
		lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
		// The spec number encodes type and rank. For 12003, the type is 12003 / 1000 = 12, the
		// rank is 12003 % 10 = 3, and the character code is 12 * 10 + 3 = 123.
		lSpec.aCharacterType = lSpec.aSpecNo / 1000;
		lSpec.aCharacterRank = lSpec.aSpecNo % 10;
		lSpec.aCharacterCode = lSpec.aCharacterType * 10 + lSpec.aCharacterRank;
		lSpec.aSpecName = pCSVRow.GetStringValue(cSpecNameColumnName);
		// Set after the name is read so later parse messages for this row carry the spec name.
		pCSVRow.SetParsingLogPrefix(this._OnParsingLogPrefix, lSpec.aSpecName);

		// Half the collider width narrows the movement range on each side, so the character centre
		// stays at least that far inside each side wall.
		lSpec.aColliderHalfWidth = pCSVRow.GetMilliIntValue(cColliderWidth) / 2;
		lSpec.aColliderHeight    = pCSVRow.GetMilliIntValue(cColliderHeight);
    lSpec.aMoveMinX          = GameConfig.get.aSideWallMinX + lSpec.aColliderHalfWidth;
    lSpec.aMoveMaxX          = GameConfig.get.aSideWallMaxX - lSpec.aColliderHalfWidth;
		lSpec.aMass              = pCSVRow.GetMilliIntValue(cMass);
    lSpec.aPreLandingDistance = pCSVRow.GetMilliIntValue(cPreLandingDistance);

		lSpec.aHoldMoveDelayOnJumping = pCSVRow.GetMilliIntValue(cHoldMoveDelayOnJumping);
		lSpec.aHoldMoveDelayOnLanding = pCSVRow.GetMilliIntValue(cHoldMoveDelayOnLanding);
		// The comparison is strictly greater-than, so a hold delay of exactly 100 does not mark
		// the character as moving with the platform. The passive jump-up flag copies the jumping
		// result.
		lSpec.aIsPlatformMoveOnJumping = lSpec.aHoldMoveDelayOnJumping > JumpCharacterSpecTable.cPlatformMoveHoldingJumpingDelayLimit;
		lSpec.aIsPlatformMoveOnLanding = lSpec.aHoldMoveDelayOnLanding > JumpCharacterSpecTable.cPlatformMoveHoldingLandingDelayLimit;
		lSpec.aIsPassiveJumpUp = lSpec.aIsPlatformMoveOnJumping;

    float lLandAnimationSpeedFactor = pCSVRow.GetFloatValue(cLandAnimationSpeedFactor);
    // Stored as a reciprocal, so a factor of 2.0 gives a speed scale of 0.5.
    lSpec.aLandAnimationSpeedScale = 1.0f / lLandAnimationSpeedFactor;

		lSpec.aMoveSpeed = pCSVRow.GetMilliIntValue(cMoveSpeedColumnName);
    lSpec.aNormalJumpBaseSpeed = pCSVRow.GetMilliIntValue(cNormalJumpBaseSpeedColumnName);
    lSpec.aSpringJumpBaseSpeed = pCSVRow.GetMilliIntValue(cSpringJumpBaseSpeedColumnName);

    // This value passes through GameConfig.GetJumpVelocity before it is stored, while the speeds
    // above are stored as GetMilliIntValue returns them.
    lSpec.aPassingSlowStartVelocity = GameConfig.get.GetJumpVelocity(pCSVRow.GetFloatValue(cPassingSlowStartVelocityColumnName));
    lSpec.aPassingSlowScale = pCSVRow.GetMilliIntValue(cPassingSlowScaleColumnName);

    lSpec.aCostumeChangeUpgrade = pCSVRow.GetIntValue(cCostumeChangeUpgradeColumnName);
    int lBaseCostumeIndex = pCSVRow.GetIntValue(cBaseCostumeIndexColumnName);
    // Costume, skill and upgrade specs are resolved from their own tables while this row is built,
    // so those tables are read during character loading.
    lSpec.aBaseCostumeSpec = JumpUpgradeCostumeSpecTable.get.FindSpec(lBaseCostumeIndex);
    int lSpecialCostumeIndex = pCSVRow.GetIntValue(cSpecialCostumeIndexColumnName);
    lSpec.aSpecialCostumeSpec = JumpUpgradeCostumeSpecTable.get.FindSpec(lSpecialCostumeIndex);

    string lSuperSpringJumpSkillName = pCSVRow.GetStringValue(cSuperSpringJumpSkillColumnName);
    lSpec.aSuperSpringJumpSkillSpec = JumpSkillSpecTable.get.FindSpec(lSuperSpringJumpSkillName);
    if (lSpec.aSuperSpringJumpSkillSpec == null)
      Logger.LogError("can't find character skill of " + lSpec.aSpecName);

    string lBarrierJumpSkillName = pCSVRow.GetStringValue(cBarrierJumpSkillColumnName);
    lSpec.aBarrierJumpSkillSpec = JumpSkillSpecTable.get.FindSpec(lBarrierJumpSkillName);
    if (lSpec.aBarrierJumpSkillSpec == null)
      Logger.LogError("can't find character skill of " + lSpec.aSpecName);
    
    // Passive skills keep their column position: a missing column or an unknown name leaves that
    // slot null.
    lSpec.aPassiveSkillSpecs = new JumpSkillSpec[3];
    for (int passive_idx = 0; passive_idx < 3; ++passive_idx)
    {
      string lSkillName;
      if (pCSVRow.TryStringValue(cPassiveSkillColumnNames[passive_idx], out lSkillName, string.Empty) == false)
        continue;

      lSpec.aPassiveSkillSpecs[passive_idx] = JumpSkillSpecTable.get.FindSpec(lSkillName);
      if (lSpec.aPassiveSkillSpecs[passive_idx] == null)
        Logger.LogError("can't find character skill of " + lSpec.aSpecName);
    }

    // Unlike the passive array, entries here are not tied to their column, and the trailing slots
    // stay null.
    int lComboSkillLenth = 0;
    lSpec.aComboSkillSpecs = new JumpSkillSpec[3];
    for (int combo_idx = 0; combo_idx < 3; ++combo_idx)
    {
      string lSkillName;
      if (pCSVRow.TryStringValue(cComboSkillColumnNames[combo_idx], out lSkillName, string.Empty) == false)
        continue;
      
      lSpec.aComboSkillSpecs[lComboSkillLenth] = JumpSkillSpecTable.get.FindSpec(lSkillName);
      if (lSpec.aComboSkillSpecs[lComboSkillLenth] == null)
        Logger.LogError("can't find character skill of " + lSpec.aSpecName);
      // Only found skills are counted and packed to the front, so the sort below sees no null
      // entry.
      else
        lComboSkillLenth++;
    }
    // 콤보 25, 50 100 순으로 정렬
    for (int i = 0; i < lComboSkillLenth; ++i)
    {
      // This is an exchange sort by ascending aComboCount. Counts 100, 25, 50 become 25, 100, 50
      // after i = 0, and 25, 50, 100 after i = 1.
      for (int j = i; j < lComboSkillLenth; ++j)
      {
        if (lSpec.aComboSkillSpecs[i].aComboCount > lSpec.aComboSkillSpecs[j].aComboCount)
        {
          JumpSkillSpec lTempJumpSkillSpec = lSpec.aComboSkillSpecs[i];
          lSpec.aComboSkillSpecs[i] = lSpec.aComboSkillSpecs[j];
          lSpec.aComboSkillSpecs[j] = lTempJumpSkillSpec;
        }
      }
    }

    // The upgrade value, UI and price specs are keyed by the same spec number in their own tables.
    lSpec.aUpgradeValueSpec  = JumpUpgradeCharValueSpecTable.get.FindSpec(lSpec.aSpecNo);
    lSpec.aUpgradeUISpec     = JumpUpgradeUISpecTable.get.FindSpec(lSpec.aSpecNo);
    lSpec.aUpgradeGoldSpec   = JumpUpgradePriceGoldSpecTable.get.FindSpec(lSpec.aSpecNo);
    lSpec.aUpgradeCashSpec   = JumpUpgradePriceCashSpecTable.get.FindSpec(lSpec.aSpecNo);

    return lSpec;
	}

	// private fields -------------------------------------------------------
	private CSVObject mCSVObject;
	/// <summary>
	/// Maps a spec number to its aSpecs slot index, not to a CSV row index.
	/// </summary>
	private Dictionary<int, int> mNoToRowDictionary;
	/// <summary>
	/// Maps a spec name to its aSpecs slot; the first row with a given name wins.
	/// </summary>
	private Dictionary<string, int> mNameToRowDictionary;

  /// <summary>
  /// Column header names used to read each row.
  /// </summary>
  private static readonly string cBalanceNoColumnName = "밸런스";

	private static readonly string cSpecNoColumnName   = "캐릭터 No";
	private static readonly string cSpecNameColumnName = "이름";

  private static readonly string cColliderWidth = "ColliderWidth";
  private static readonly string cColliderHeight = "ColliderHeight";
  private static readonly string cMass = "Mass";
  private static readonly string cPreLandingDistance = "PreLandingDistance";

  private static readonly string cHoldMoveDelayOnJumping = "HoldMoveDelayOnJumping";
  private static readonly string cHoldMoveDelayOnLanding = "HoldMoveDelayOnLanding";

  private static readonly string cLandAnimationSpeedFactor = "LandAnimationSpeedFactor";
  
  private static readonly string cMoveSpeedColumnName = "기본 이동 속도";
  private static readonly string cNormalJumpBaseSpeedColumnName = "기본 점프 속도";
  private static readonly string cSpringJumpBaseSpeedColumnName = "스프링 점프 전체 높이 상승";
  
  private static readonly string cPassingSlowStartVelocityColumnName = "PvP 슬로우 시작 상대 속도";
  private static readonly string cPassingSlowScaleColumnName = "PvP 슬로우 배율";

  private static readonly string cSuperSpringJumpSkillColumnName = "슈퍼 스프링 점프 스킬";
  private static readonly string cBarrierJumpSkillColumnName = "보호막 점프 스킬";
  private static readonly string[] cPassiveSkillColumnNames = new string[] { "패시브 스킬 1", "패시브 스킬 2", "패시브 스킬 3" };
  private static readonly string[] cComboSkillColumnNames = new string[] { "콤보 스킬 1", "콤보 스킬 2", "콤보 스킬 3" };

  private static readonly string cCostumeChangeUpgradeColumnName = "코스튬 변경 강화량";
  private static readonly string cBaseCostumeIndexColumnName = "기본코스튬 인덱스";
  private static readonly string cSpecialCostumeIndexColumnName = "스페셜코스튬 인덱스";

	private static JumpCharacterSpecTable sInstance = null;
}
