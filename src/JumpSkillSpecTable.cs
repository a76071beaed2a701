/*
 * Builds jump-skill definitions from CSV text fetched through the patch manager and serves them by
 * array position, skill number or name. Load maps enum member names to values, then makes two
 * passes over the rows: the first counts default-balance rows and rows for the current balance,
 * the second fills aSpecs and both lookup dictionaries with just one of those two sets. _LoadSpec
 * turns a row into a spec, handing effect columns to the two parameter loaders. A lazily created
 * static instance holds the table; LoadBalance rebuilds it for another balance and LoadAllSpecs
 * releases the CSV.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JumpSkillSpecTable
{
    /// <summary>
    /// Key passed to the patch manager's LoadCSVText, and also the prefix of the per-row parse
    /// messages built by _OnParsingLogPrefix.
    /// </summary>
    public static readonly string cCSVTablePath = "SkillTableCSV";

    /// <summary>
    /// Header texts of the CSV columns; cells are looked up by these exact strings, so renaming a
    /// header in the sheet means changing the matching constant here.
    /// </summary>
    private static readonly string cBalanceNoColumnName = "밸런스";
    private static readonly string cSpecNoColumnName = "스킬 No";
    private static readonly string cSpecNameColumnName = "이름";
    private static readonly string cLabelKeyColumnName = "레이블 키";
    private static readonly string cDescKeyColumnName = "설명 키";

    private static readonly string cActivationTypeColumnName = "활성화 타입";
    private static readonly string cMovementTypeColumnName = "이동 타입";
    private static readonly string cIsCutsceneColumnName = "컷씬 연출";
    private static readonly string cComboCountColumnName = "콤보 개수";
    private static readonly string cDurationColumnName = "지속 시간";
    private static readonly string cIsComboUpJumpColumnName = "콤보 증가 여부"; // true면 스폰시 점프업시켜서 넉백..
    private static readonly string cEffectFunctionColumnName = "효과";
    /// <summary>
    /// Five effect-value columns: _Load_SkillJumpParam reads indexes 0 to 4,
    /// _Load_JumpSpeedAddParam only index 0.
    /// </summary>
    private static readonly string[] cEffectValueColumnNames = new string[]
    {
        "효과 수치 1",
        "효과 수치 2",
        "효과 수치 3",
        "효과 수치 4",
        "효과 수치 5"
    };
    private static readonly string cEffectTimeColumnName = "효과 시간";
    /// <summary>
    /// _Load_SkillJumpParam sizes aJumpUpIntervalTimes by this array's length, so adding a column
    /// name here also grows that array.
    /// </summary>
    private static readonly string[] cIntervalTimeColumnNames = new string[]
    {
        "간격 1",
        "간격 2",
        "간격 3",
        "간격 4",
        "간격 5",

        "간격 6",
        "간격 7",
        "간격 8",
        "간격 9",
        "간격 10"
    };
    private static readonly string cIsJumpUpIntervalPositionLockColumnName = "간격 멈춤";
    private static readonly string cVisualHandlerNameColumnName = "연출 타입";

    private static readonly string cPreActivationDelayColumnName = "활성 전 딜레이";
    private static readonly string cPostActivationDelayColumnName = "활성 후 딜레이";
    private static readonly string cCastingFxBundleColumnName = "캐스팅 이펙트 번들";
    private static readonly string cCastingFxPathColumnName = "캐스팅 이펙트 경로";
    private static readonly string cCastingSoundKeyColumnName = "캐스팅 사운드";

    private static readonly string cActivationFxBundleColumnName = "발동 이펙트 번들";
    private static readonly string cActivationFxPathColumnName = "발동 이펙트 경로";
    private static readonly string cActivationSoundKeyColumnName = "발동 사운드";
    private static readonly string cIconBundleColumnName = "아이콘 번들";
    private static readonly string cIconPathColumnName = "아이콘 경로";

    /// <summary>
    /// Set by CreateSingleton; the get property creates it on first access.
    /// </summary>
    private static JumpSkillSpecTable sInstance = null;

    /// <summary>
    /// Kept after Load so a spec can be rebuilt from its row; LoadAllSpecs unloads it and sets it
    /// to null.
    /// </summary>
    private CSVObject mCSVObject;

    /// <summary>
    /// Both map to a position in aSpecs, filled in the second pass of Load; when a skill number or
    /// name repeats, the first accepted row keeps it.
    /// </summary>
    private Dictionary<int, int> mSpecNoToRowDictionary;
    private Dictionary<string, int> mNameToRowDictionary;

    /// <summary>
    /// Keyed by each enum member's ToString name, so the CSV cells must spell member names exactly,
    /// with matching case.
    /// </summary>
    private Dictionary<string, JumpSkillActivationType> mSkillActivationTypeDictionary;
    private Dictionary<string, JumpSkillMovementType> mSkillMovementTypeDictionary;
    private Dictionary<string, JumpSkillEffectFunction> mEffectFunctionDictionary;

    /// <summary>
    /// Starts from the configured default balance number; Load may reset it to 0 when no row
    /// carries that number, so after construction aBalanceNo is the balance actually loaded.
    /// </summary>
    public JumpSkillSpecTable()
    {
        aBalanceNo = GameConfig.get.aDefaultBalanceNo;

        Load();
    }

    /// <summary>
    /// The first read builds the table, which needs GameConfig.get and GameManager.main to be
    /// usable at that point.
    /// </summary>
    public static JumpSkillSpecTable get
    {
        get
        {
            if (sInstance == null)
            {
                CreateSingleton();
            }

            return sInstance;
        }
    }

    public int aBalanceNo { get; private set; }

    public JumpSkillSpec[] aSpecs { get; private set; }

    public int aSpecCount { get; private set; }

    /// <summary>
    /// Replaces any existing instance unconditionally, so calling it again reloads the whole table
    /// into a new object.
    /// </summary>
    public static void CreateSingleton()
    {
        // Manager는 인스턴스 파라미터나 별도의 초기화함수가 필요하면 사용자가 미리 생성해뒀어야 함.
        sInstance = new JumpSkillSpecTable();
    }

    public void Load()
    {
        // A fresh CSVObject is built on every Load, so a repeated Load also restores the CSV after
        // LoadAllSpecs released it.
        mCSVObject = new CSVObject();
        string csvText = GameManager.main.vPatchMgr.LoadCSVText(cCSVTablePath);
        mCSVObject.LoadCSV(csvText);

        JumpSkillSpec.SetUpStaticProperty();

        mSkillActivationTypeDictionary = new Dictionary<string, JumpSkillActivationType>();
        foreach (JumpSkillActivationType lSkillActivationType in System.Enum.GetValues(typeof(JumpSkillActivationType)))
        {
            mSkillActivationTypeDictionary.Add(lSkillActivationType.ToString(), lSkillActivationType);
        }

        mSkillMovementTypeDictionary = new Dictionary<string, JumpSkillMovementType>();
        foreach (JumpSkillMovementType lJumpSkillMovementType in System.Enum.GetValues(typeof(JumpSkillMovementType)))
        {
            mSkillMovementTypeDictionary.Add(lJumpSkillMovementType.ToString(), lJumpSkillMovementType);
        }

        mEffectFunctionDictionary = new Dictionary<string, JumpSkillEffectFunction>();
        foreach (JumpSkillEffectFunction lEffectFunction in System.Enum.GetValues(typeof(JumpSkillEffectFunction)))
        {
            mEffectFunctionDictionary.Add(lEffectFunction.ToString(), lEffectFunction);
        }

        mSpecNoToRowDictionary = new Dictionary<int, int>();
        mNameToRowDictionary = new Dictionary<string, int>();

        // Both passes skip rows by the same three tests (balance, skill number and name cells), so
        // the first pass's count sizes aSpecs for the rows the second pass accepts.
        int lRowNum = mCSVObject.RowNum;

        // 밸런스 체크
        int lNormalSpecCount = 0;
        int lBalanceSpecCount = 0;
        for (int lRowIdx = 0; lRowIdx < lRowNum; lRowIdx++)
        {
            CSVRow lCSVRow = mCSVObject.GetRow(lRowIdx);

            int lBalanceNo;
            if (! lCSVRow.TryIntValue(cBalanceNoColumnName, out lBalanceNo))
            {
                // 약식 표기
                continue;
            }

            // Rows for some other positive balance are dropped here; rows with balance 0 or the
            // current balance go on to be counted.
            if (0 < lBalanceNo &&
                lBalanceNo != aBalanceNo)
            {
                continue;
            }

            int lSpecNo;
            if (! lCSVRow.TryIntValue(cSpecNoColumnName, out lSpecNo))
            {
                // 약식 표기
                continue;
            }

            string lSpecName;
            if (! lCSVRow.TryStringValue(cSpecNameColumnName, out lSpecName))
            {
                continue;
            }

            // With aBalanceNo 3 and rows of balance 0, 0, 3, this pass ends with lNormalSpecCount
            // 2 and lBalanceSpecCount 1.
            if (lBalanceNo == 0)
            {
                lNormalSpecCount++;
            }
            else if (lBalanceNo == aBalanceNo)
            {
                lBalanceSpecCount++;
            }
        }

        // 밸런스 체크 했으므로 갯수 조절
        if (0 < lBalanceSpecCount)
        {
            // Balance rows replace the default rows rather than joining them: for rows 0, 0, 3
            // with aBalanceNo 3, only the balance-3 row is loaded.
            aSpecCount = lBalanceSpecCount;
        }
        else
        {
            // No row matched the requested balance, e.g. rows 0, 0, 5 with aBalanceNo 3, so the
            // table falls back to the default rows and aBalanceNo reports 0.
            aBalanceNo = 0;
            aSpecCount = lNormalSpecCount;
        }

        // 실제 로드
        aSpecs = new JumpSkillSpec[aSpecCount];

        // Counts accepted rows, so specs are packed into aSpecs in CSV order and skipped rows take
        // no slot.
        int lNextSpecIdx = 0;
        for (int lRowIdx = 0; lRowIdx < lRowNum; lRowIdx++)
        {
            CSVRow lCSVRow = mCSVObject.GetRow(lRowIdx);

            int lBalanceNo;
            if (! lCSVRow.TryIntValue(cBalanceNoColumnName, out lBalanceNo))
            {
                // 약식 표기
                continue;
            }

            // Exact match only: after the count pass aBalanceNo is either the requested number or
            // 0, so this keeps exactly one of the two row sets.
            if (lBalanceNo != aBalanceNo)
            {
                continue;
            }

            int lSpecNo;
            if (! lCSVRow.TryIntValue(cSpecNoColumnName, out lSpecNo))
            {
                // 약식 표기
                continue;
            }

            string lSpecName;
            if (! lCSVRow.TryStringValue(cSpecNameColumnName, out lSpecName))
            {
                continue;
            }

            // The first row with a given skill number wins; later rows with that number are logged
            // and dropped.
            if (mSpecNoToRowDictionary.ContainsKey(lSpecNo))
            {
                Logger.LogError(string.Format(
                    "JumpSkillSpecTable[{0}] duplicate SpecNo '{1}'",
                    lSpecNo,
                    lSpecNo));
                continue;
            }

            // The number is registered only after the name check, so a row with a duplicate name
            // is not reachable by number either.
            if (mNameToRowDictionary.ContainsKey(lSpecName))
            {
                Logger.LogError(string.Format(
                    "JumpSkillSpecTable[{0}] duplicate Name '{1}'",
                    lSpecNo,
                    lSpecName));
                continue;
            }

            // The stored value is the aSpecs index of the spec, not its CSV row index.
            mSpecNoToRowDictionary.Add(lSpecNo, lNextSpecIdx);
            mNameToRowDictionary.Add(lSpecName, lNextSpecIdx);

            // Every accepted row is built eagerly here, with its aSpecs position stored as the
            // spec's aIdx.
            aSpecs[lNextSpecIdx] = _LoadSpec(lCSVRow, lNextSpecIdx);
            lNextSpecIdx++;
        }
    }

    /// <summary>
    /// Rebuilds the table for pBalanceNo through the same count-and-fill passes; Load creates a new
    /// aSpecs array, so specs handed out before stay the old objects.
    /// </summary>
    public void LoadBalance(int pBalanceNo)
    {
        aBalanceNo = pBalanceNo;

        Load();
    }

    /// <summary>
    /// Builds any aSpecs slot still null, then unloads and releases the CSV; once mCSVObject is
    /// null, a second call only logs the warning and returns.
    /// </summary>
    public void LoadAllSpecs()
    {        
        Logger.LogWarning("LoadAllSpecs() is called - " + this);

        if (mCSVObject == null)
        {
            return;
        }

        int lRowCount = aSpecs.Length;
        for (int lRowIdx = 0; lRowIdx < lRowCount; lRowIdx++)
        {
            // Bounded by the aSpecs length, so the loop stays inside the array.
            if (aSpecs[lRowIdx] == null)
            {
                aSpecs[lRowIdx] = _LoadSpec(mCSVObject.GetRow(lRowIdx), lRowIdx);
            }
        }

        // From here the lazy-build branches in GetSpecByIdx and FindSpec have no CSV to read, so
        // they depend on the slot already being filled.
        mCSVObject.UnloadCSV();
        mCSVObject = null;
    }

    /// <summary>
    /// The index is a position in aSpecs, 0 to aSpecCount - 1; anything outside that range throws
    /// IndexOutOfRangeException from the array access.
    /// </summary>
    public JumpSkillSpec GetSpecByIdx(int pSpedIdx)
    {
        if (aSpecs[pSpedIdx] == null)
        {
            aSpecs[pSpedIdx] = _LoadSpec(mCSVObject.GetRow(pSpedIdx), pSpedIdx);
        }

        return aSpecs[pSpedIdx];
    }

    /// <summary>
    /// Looks the skill number up in the dictionary built by Load; an unknown number logs an error
    /// and returns null rather than throwing.
    /// </summary>
    public JumpSkillSpec FindSpec(int pSpecNo)
    {
        int lRowIdx;
        if (! mSpecNoToRowDictionary.TryGetValue(pSpecNo, out lRowIdx))
        {
            Logger.LogError("can't find pSpecNo:" + pSpecNo + " - " + this);
            return null;
        }

        // lRowIdx is the aSpecs index stored at load.
        if (aSpecs[lRowIdx] == null)
        {
            aSpecs[lRowIdx] = _LoadSpec(mCSVObject.GetRow(lRowIdx), lRowIdx);
        }

        return aSpecs[lRowIdx];
    }

    /// <summary>
    /// Same as the number lookup, keyed by the exact name text; a null name throws
    /// ArgumentNullException from the dictionary lookup.
    /// </summary>
    public JumpSkillSpec FindSpec(string pSpecName)
    {
        int lRowIdx;
        if (! mNameToRowDictionary.TryGetValue(pSpecName, out lRowIdx))
        {
            Logger.LogError("can't find pSpecName:" + pSpecName + " - " + this);
            return null;
        }

        if (aSpecs[lRowIdx] == null)
        {
            aSpecs[lRowIdx] = _LoadSpec(mCSVObject.GetRow(lRowIdx), lRowIdx);
        }

        return aSpecs[lRowIdx];
    }

    /// <summary>
    /// Name-to-enum conversion for callers; an unknown token logs an error and yields Combo instead
    /// of throwing.
    /// </summary>
    public JumpSkillActivationType ParseJumpSkillActivationType(string pToken)
    {
        JumpSkillActivationType lJumpSkillActivationType;
        if (! mSkillActivationTypeDictionary.TryGetValue(pToken, out lJumpSkillActivationType))
        {
            Logger.LogError(string.Format("invalid Type '{0}'", pToken));
            return JumpSkillActivationType.Combo;
        }

        return lJumpSkillActivationType;
    }

    /// <summary>
    /// An unknown token logs an error and yields Accelerated.
    /// </summary>
    public JumpSkillMovementType ParseJumpSkillMovementType(string pToken)
    {
        JumpSkillMovementType lJumpSkillMovementType;
        if (! mSkillMovementTypeDictionary.TryGetValue(pToken, out lJumpSkillMovementType))
        {
            Logger.LogError(string.Format("invalid Type '{0}'", pToken));
            return JumpSkillMovementType.Accelerated;
        }

        return lJumpSkillMovementType;
    }

    /// <summary>
    /// An unknown token yields None, the same value _LoadSpec stores when a row has no effect cell.
    /// </summary>
    public JumpSkillEffectFunction ParseJumpSkillEffectFunction(string pToken)
    {
        JumpSkillEffectFunction lEffectFunction;
        if (! mEffectFunctionDictionary.TryGetValue(pToken, out lEffectFunction))
        {
            Logger.LogError(string.Format("invalid EffectFunction '{0}'", pToken));
            return JumpSkillEffectFunction.None;
        }

        return lEffectFunction;
    }

    /// <summary>
    /// Passed to the row with the spec name so its parse messages are tagged like
    /// SkillTableCSV[DoubleJump] for a spec named DoubleJump.
    /// </summary>
    private string _OnParsingLogPrefix(string pRowInfo)
    {
        return string.Format(
            "{0}[{1}]",
            cCSVTablePath,
            pRowInfo);
    }

    /// <summary>
    /// Builds one spec from a row; pRowIdx becomes aIdx, the spec's position in aSpecs. Cells read
    /// through TryGet...Value fall back to the default passed in (empty string, 0 or 1).
    /// </summary>
    private JumpSkillSpec _LoadSpec(CSVRow pCSVRow, int pRowIdx)
    {
        JumpSkillSpec lSpec = new JumpSkillSpec();

        lSpec.aIdx = pRowIdx;
        lSpec.aBalanceNo = pCSVRow.GetIntValue(cBalanceNoColumnName);
        lSpec.aSpecNo = pCSVRow.GetIntValue(cSpecNoColumnName);
        lSpec.aSpecName = pCSVRow.GetStringValue(cSpecNameColumnName);

        // Set right after the name is read so every later parse message from this row carries the
        // spec name.
        pCSVRow.SetParsingLogPrefix(_OnParsingLogPrefix, lSpec.aSpecName);

        lSpec.aLabelKey = pCSVRow.GetStringValue(cLabelKeyColumnName);
        lSpec.aDescKey = pCSVRow.GetStringValue(cDescKeyColumnName);

        string lActivationTypeString = pCSVRow.GetStringValue(cActivationTypeColumnName);
        JumpSkillActivationType lActivationType;
        // On a miss TryGetValue leaves the enum's default (zero) value, which is stored after the
        // error is logged; the row is still loaded.
        if (! mSkillActivationTypeDictionary.TryGetValue(lActivationTypeString, out lActivationType))
        {
            Logger.LogError(string.Format(
                "SkillTable[{0}] invalid SkillActivationType '{1}'",
                lSpec.aSpecNo,
                lActivationTypeString));
        }

        lSpec.aActivationType = lActivationType;

        string lMovementTypeString = pCSVRow.GetStringValue(cMovementTypeColumnName);
        JumpSkillMovementType lMovementType;
        if (! mSkillMovementTypeDictionary.TryGetValue(lMovementTypeString, out lMovementType))
        {
            Logger.LogError(string.Format(
                "SkillTable[{0}] invalid SkillMovementType '{1}'",
                lSpec.aSpecNo,
                lMovementTypeString));
        }

        lSpec.aMovementType = lMovementType;

        lSpec.aIsCutscene = pCSVRow.GetBoolValue(cIsCutsceneColumnName);
        lSpec.aComboCount = pCSVRow.GetIntValue(cComboCountColumnName);
        lSpec.aDuration = pCSVRow.GetIntValue(cDurationColumnName);
        lSpec.aIsComboUpJump = pCSVRow.GetBoolValue(cIsComboUpJumpColumnName);
        // True only for the two Landing movement types, e.g. AcceleratedLanding gives true and
        // Accelerated gives false.
        lSpec.aIsLandingMovement = 
            lSpec.aMovementType == JumpSkillMovementType.AcceleratedLanding ||
            lSpec.aMovementType == JumpSkillMovementType.ConstantLanding;
        
        string lEffectFunctionString;
        // An absent effect cell leaves the spec with None and no parameter object; only SkillJump
        // and JumpSpeedAdd get one.
        if (pCSVRow.TryStringValue(cEffectFunctionColumnName, out lEffectFunctionString))
        {
            JumpSkillEffectFunction lEffectFunction;
            if (! mEffectFunctionDictionary.TryGetValue(lEffectFunctionString, out lEffectFunction))
            {
                Logger.LogError(string.Format(
                    "SkillTable[{0}] invalid EffectFunction '{1}'",
                    lSpec.aSpecNo,
                    lEffectFunctionString));
            }

            lSpec.aEffectFunction = lEffectFunction;

            switch (lEffectFunction)
            {
            case JumpSkillEffectFunction.SkillJump:
            {
                _Load_SkillJumpParam(pCSVRow, lSpec);
                break;
            }
            case JumpSkillEffectFunction.JumpSpeedAdd:
            {
                _Load_JumpSpeedAddParam(pCSVRow, lSpec);
                break;
            }   
            // Any other effect value is logged as not implemented and stored as None, so neither
            // parameter object is set.
            default:
            {
                Logger.LogError("not implemented " + lEffectFunctionString);
                lSpec.aEffectFunction = JumpSkillEffectFunction.None;
                
                break;
            }
            }
        }
        else
        {
            lSpec.aEffectFunction = JumpSkillEffectFunction.None;
        }

        lSpec.aVisualHandlerName = pCSVRow.GetStringValue(cVisualHandlerNameColumnName);

        lSpec.aPreActivationDelay = pCSVRow.GetMilliIntValue(cPreActivationDelayColumnName);
        lSpec.aPostActivationDelay = pCSVRow.GetMilliIntValue(cPostActivationDelayColumnName);

        string lCastingFxBundle = pCSVRow.TryGetStringValue(cCastingFxBundleColumnName, string.Empty);
        string lCastingFxPath = pCSVRow.TryGetStringValue(cCastingFxPathColumnName, string.Empty);
        // An asset key is made only when both bundle and path cells are filled; with either empty
        // the key stays unset. The activation effect and icon follow the same rule.
        if (! string.IsNullOrEmpty(lCastingFxBundle) && ! string.IsNullOrEmpty(lCastingFxPath))
        {
            lSpec.aCastingFxAssetKey = AssetManager.get.CreateAssetKey(
                lCastingFxBundle,
                lCastingFxPath);
        }

        // A missing sound cell becomes an empty string.
        lSpec.aCastingSoundKey =
            pCSVRow.TryGetStringValue(cCastingSoundKeyColumnName, string.Empty);

        string lActivationFxBundle = pCSVRow.TryGetStringValue(cActivationFxBundleColumnName, string.Empty);
        string lActivationFxPath = pCSVRow.TryGetStringValue(cActivationFxPathColumnName, string.Empty);
        if (! string.IsNullOrEmpty(lActivationFxBundle) && ! string.IsNullOrEmpty(lActivationFxPath))
        {
            lSpec.aActivationFxAssetKey = AssetManager.get.CreateAssetKey(
                lActivationFxBundle,
                lActivationFxPath);
        }

        lSpec.aActivationSoundKey =
            pCSVRow.TryGetStringValue(cActivationSoundKeyColumnName, string.Empty);

        string lIconBundle = pCSVRow.TryGetStringValue(cIconBundleColumnName, string.Empty);
        string lIconPath = pCSVRow.TryGetStringValue(cIconPathColumnName, string.Empty);
        if (! string.IsNullOrEmpty(lIconBundle) && ! string.IsNullOrEmpty(lIconPath))
        {
            lSpec.aIconAssetKey = AssetManager.get.CreateAssetKey(
                lIconBundle,
                lIconPath);
        }

        // The icon name is the second '/' segment of the path: icons/jump_a gives jump_a, a/b/c
        // gives b, and a path without '/' leaves aIconName unset.
        string[] lIconPathToken = lIconPath.Split('/');
        if (lIconPathToken.Length > 1)
        {
            lSpec.aIconName = lIconPathToken[1];
        }

        // Only Combo skills get an upgrade spec, looked up by the same skill number; touching
        // JumpUpgradeSkillValueSpecTable.get creates that table on demand during this load.
        if (lSpec.aActivationType == JumpSkillActivationType.Combo)
        {
            lSpec.aUpgradeValueSepc = JumpUpgradeSkillValueSpecTable.get.FindSpec(lSpec.aSpecNo);
        }

        return lSpec;
    }

    /// <summary>
    /// Distances are multiplied by 1000 and divided by GameConfig's jump height scale with integer
    /// division: a milli-int reading of 2500 with scale 400 gives 2500 * 1000 / 400 = 6250.
    /// </summary>
    private void _Load_SkillJumpParam(CSVRow pCSVRow, JumpSkillSpec pSkillSpec)
    {
        JumpSkillSpec.SkillJumpParam lSkillJumpParam = new JumpSkillSpec.SkillJumpParam();
        pSkillSpec.aSkillJumpParam = lSkillJumpParam;

        lSkillJumpParam.aBaseJumpUpDistance = pCSVRow.GetMilliIntValue(cEffectValueColumnNames[0]) * 1000 / GameConfig.get.aJumpHeightScale;
        // Reads the same first column as a plain int and is multiplied by the jump count below:
        // display 3 with a max jump count of 2 becomes 6.
        lSkillJumpParam.aDisplayJumpUpDistance = pCSVRow.GetIntValue(cEffectValueColumnNames[0]);
        // Empty optional cells give touch distance 0, max touch count 1, max jump count 1 and
        // touch input time 0.
        lSkillJumpParam.aTouchJumpUpDistance = pCSVRow.TryGetMilliIntValue(cEffectValueColumnNames[1], 0) * 1000 / GameConfig.get.aJumpHeightScale;
        lSkillJumpParam.aMaxTouchCount = pCSVRow.TryGetIntValue(cEffectValueColumnNames[2], 1);
        lSkillJumpParam.aMaxJumpCount = pCSVRow.TryGetIntValue(cEffectValueColumnNames[3], 1);

        lSkillJumpParam.aDisplayJumpUpDistance *= lSkillJumpParam.aMaxJumpCount;

        lSkillJumpParam.aTouchInputTime = pCSVRow.TryGetMilliIntValue(cEffectValueColumnNames[4], 0);

        lSkillJumpParam.aJumpUpTime = pCSVRow.TryGetMilliIntValue(cEffectTimeColumnName, 0);

        // All ten interval entries always exist; an empty interval cell becomes 0.
        lSkillJumpParam.aJumpUpIntervalTimes = new int[cIntervalTimeColumnNames.Length];
        for (int lIdx = 0; lIdx < cIntervalTimeColumnNames.Length; lIdx++)
        {
            lSkillJumpParam.aJumpUpIntervalTimes[lIdx] =
                pCSVRow.TryGetMilliIntValue(cIntervalTimeColumnNames[lIdx], 0);

        }

        lSkillJumpParam.aIsJumpUpIntervalPositionLock = pCSVRow.GetBoolValue(cIsJumpUpIntervalPositionLockColumnName);
    }

    /// <summary>
    /// Only the first effect-value column is used, stored as read without the height scaling
    /// applied to jump distances.
    /// </summary>
    private void _Load_JumpSpeedAddParam(CSVRow pCSVRow, JumpSkillSpec pSkillSpec)
    {
        JumpSkillSpec.JumpSpeedAddParam lJumpSpeedAddParam = new JumpSkillSpec.JumpSpeedAddParam();
        pSkillSpec.aJumpSpeedAddParam = lJumpSpeedAddParam;

        lJumpSpeedAddParam.aJumpSpeedAdd = pCSVRow.GetMilliIntValue(cEffectValueColumnNames[0]);
    }
}
