/*
 * Loads local push notification settings from a CSV table into public fields. The static `get`
 * property creates one shared instance on first use. The constructor loads data only while the
 * application is playing. `_LoadTable` gets the CSV text from the patch manager, keys rows by the
 * Name column and calls `_ReadRows`, then drops the parsed table. `_ReadRows` pairs each `_GetRow`
 * call with a typed getter, because every getter reads from the row that `_GetRow` stored in
 * `mCurrentCSVRow`.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalPushConfig
{
	public static readonly string cCSVTablePath = "LocalPushConfigTableCSV";
	private static readonly string vNameColumnName = "Name";
	/// <summary>
	/// Getters take a position in this array, so only indices 0 to 9 are valid; any other index
	/// throws IndexOutOfRangeException before the table is read.
	/// </summary>
	private static readonly string[] vValueColumnNames = { "Value0", "Value1", "Value2", "Value3", "Value4", "Value5", "Value6", "Value7", "Value8", "Value9" };

	private static LocalPushConfig sInstance = null;

	/// <summary>
	/// Null when the split cell gives no array, which is not the same as an empty list.
	/// </summary>
	public List<int> aDailyQuestListTargetDays;             // 알림서버_푸시_데일리퀘스트_발송_일
	public int aDailyQuestMidDayHour;                       // 알림서버_푸시_데일리퀘스트_푸시_오전시간
	public int aDailyQuestMidDayMin;                        // 알림서버_푸시_데일리퀘스트_푸쉬_오전분
	public int aDailyQuestTwilightHour;                     // 알림서버_푸시_데일리퀘스트_푸시_오후시간
	public int aDailyQuestTwilightMin;                      // 알림서버_푸시_데일리퀘스트_푸쉬_오후분

	public string aDailyQuestTitleFontColor;                // 알림서버_푸시_데일리퀘스트_타이틀_폰트_색상
	public string aDailyQuestContentFontColor;              // 알림서버_푸시_데일리퀘스트_내용_폰트_색상
	public string aDailyQuestContentBGColor;                // 알림서버_푸시_데일리퀘스트_내용_배경_색상
	public string aDailyQuestContentExpandImgURL;           // 알림서버_푸시_데일리퀘스트_내용_확대_이미지

	public int aBoxGetRewardMissMin;						// 알림서버_푸지_상자_아직보상_얻지_못함_발송_분
	public int aBoxOpenMissMin;                             // 알림서버_푸지_상자_보상_못_받음_발송_분

	public string aBoxTitleFontColor;						// 알림서버_푸시_상자_타이틀_폰트_색상
	public string aBoxContentFontColor;						// 알림서버_푸시_상자_내용_폰트_색상
	public string aBoxContentBGColor;						// 알림서버_푸시_상자_내용_배경_색상

	public int aMorningAlarmHour;							// 알림서버_로컬푸시_알라시오 아침_발송_정보
	public int aMorningAlarmMin;							// 알림서버_로컬푸시_알라시오 아침_발송_정보

	public int aNightPushStartHour;							// 알림서버_로컬푸시_알라시오 밤_발송_정보
	public int aNightPushStartMin;							// 알림서버_로컬푸시_알라시오 밤_발송_정보

	public int aKoreaNightPushStartHour;					// 알림서버_로컬푸시_알라시오 밤_발송_정보
	public int aKoreaNightPushStartMin;						// 알림서버_로컬푸시_알라시오 밤_발송_정보

	/// <summary>
	/// Both references are only non-null while `_LoadTable` runs; the helper getters must not be
	/// called outside it.
	/// </summary>
	private CSVTable mCSVTable = null;
	private CSVRow mCurrentCSVRow = null;

	public LocalPushConfig()
	{
		// Outside play mode nothing is loaded, so ints stay 0 and strings and the list stay null.
		if (Application.isPlaying)
		{
			Load();
		}
	}

	public static LocalPushConfig get
	{
		get
		{
			// Check-then-create with no lock, so the instance is created on the first access.
			if (sInstance == null)
			{
				CreateSingleton();
			}

			return sInstance;
		}
	}

	/// <summary>
	/// Replaces any existing instance and reloads the table, so calling it again forces a fresh
	/// read.
	/// </summary>
	public static void CreateSingleton()
	{
		sInstance = new LocalPushConfig();
	}

	public void Load()
	{
		_LoadTable();
	}

    void _GetRow(string pRowName)
	{
		// A missing row only logs. `mCurrentCSVRow` stays null, and the paired getter in
		// `_ReadRows` still runs with that null row.
		mCurrentCSVRow = mCSVTable.GetRow(pRowName);

		if (mCurrentCSVRow == null)
		{
			Logger.LogError("can't find row: " + pRowName + " - " + this);
		}
	}

	string _GetStringValue(int pValueIndex)
	{
		return mCSVTable.GetStringValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}
    
    bool _GetBoolValue(int pValueIndex)
    {
        return (mCSVTable.GetBoolValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]));
    }

	int _GetIntValue(int pValueIndex)
	{
		return mCSVTable.GetIntValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}

	/// <summary>
	/// Turns one split cell into ints. Empty pieces are skipped, and the first piece that fails to
	/// parse ends the loop, keeping what was parsed before it. For pieces {"1","","3","x","5"} the
	/// result is [1,3].
	/// </summary>
	List<int> _GetSplitList(int pValueIndex)
	{
		string[] lArray = mCSVTable.GetStringSplitValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);

		if (lArray != null)
		{
			List<int> lResult = new List<int>();

			for (int i = 0; i < lArray.Length; i++)
			{
				if (string.IsNullOrEmpty(lArray[i]))
				{
					continue;
				}

				int lIntValue;
				if (!int.TryParse(lArray[i], out lIntValue))
				{
					Logger.LogError("INT PARSE ERROR!");
					break;
				}

				lResult.Add(lIntValue);
			}

			return lResult;
		}

		return null;
	}

	void _LoadTable()
	{
		mCSVTable = new CSVTable();

		string lCSVDataText = GameManager.main.vPatchMgr.LoadCSVText(cCSVTablePath);
		mCSVTable.Load(lCSVDataText, vNameColumnName);

		_ReadRows();

		// Releases the parsed table once every field has been copied out, so it is not kept alive
		// by the instance.
		mCSVTable = null;
		mCurrentCSVRow = null;
	}

	void _ReadRows()
	{
        // Every setting lives in the first value column, Value0.
        const int lValueIndex = 0;

        _GetRow("DailyQuestTargetDays"); aDailyQuestListTargetDays = _GetSplitList(lValueIndex);
        _GetRow("DailyQuestMidDayHour"); aDailyQuestMidDayHour = _GetIntValue(lValueIndex);
        _GetRow("DailyQuestMidDayMin"); aDailyQuestMidDayMin = _GetIntValue(lValueIndex);
        _GetRow("DailyQuestTwilightHour"); aDailyQuestTwilightHour = _GetIntValue(lValueIndex);
        _GetRow("DailyQuestTwilightMin"); aDailyQuestTwilightMin = _GetIntValue(lValueIndex);

        _GetRow("DailyQuestTitleFontColor"); aDailyQuestTitleFontColor = _GetStringValue(lValueIndex);
        _GetRow("DailyQuestContentFontColor"); aDailyQuestContentFontColor = _GetStringValue(lValueIndex);
        _GetRow("DailyQuestContentBGColor"); aDailyQuestContentBGColor = _GetStringValue(lValueIndex);
        _GetRow("DailyQuestContentExpandImgURL"); aDailyQuestContentExpandImgURL = _GetStringValue(lValueIndex);

        _GetRow("BoxGetRewardMissMin"); aBoxGetRewardMissMin = _GetIntValue(lValueIndex);
        _GetRow("BoxOpenMissMin"); aBoxOpenMissMin = _GetIntValue(lValueIndex);

        _GetRow("BoxTitleFontColor"); aBoxTitleFontColor = _GetStringValue(lValueIndex);
        _GetRow("BoxContentFontColor"); aBoxContentFontColor = _GetStringValue(lValueIndex);
        _GetRow("BoxContentBGColor"); aBoxContentBGColor = _GetStringValue(lValueIndex);

        _GetRow("MorningAlarmHour"); aMorningAlarmHour = _GetIntValue(lValueIndex);
        _GetRow("MorningAlarmMin"); aMorningAlarmMin = _GetIntValue(lValueIndex);

        _GetRow("NightPushStartHour"); aNightPushStartHour = _GetIntValue(lValueIndex);
        _GetRow("NightPushStartMin"); aNightPushStartMin = _GetIntValue(lValueIndex);

        _GetRow("KoreaNightPushStartHour"); aKoreaNightPushStartHour = _GetIntValue(lValueIndex);
        _GetRow("KoreaNightPushStartMin"); aKoreaNightPushStartMin = _GetIntValue(lValueIndex);
    }
}
