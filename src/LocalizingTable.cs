/*
 * Holds every localized string by text key, with one entry per supported language, and keeps the
 * chosen language in PlayerPrefs. The singleton behind get is created on first use. It loads the
 * main CSV through GameManager.main.vPatchMgr, then restores the saved language or falls back to
 * one based on the device language. Lookups index each row's text array by the LocalizingLanguage
 * value, so every mapped language's number must be below cLocalizingLanguageCount. LoadTable can
 * merge more CSV tables; a key that is already present is logged and skipped.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class LocalizingTable
{
    //
    // static members
    //
    public static readonly string cCSVTablePath = "LocalizingTableCSV";
    public static readonly string cCSVQuestTablePath = "LocalizingQuestCSV";
    public static readonly string cCSVAccessoryTablePath = "LocalizingAccessoryCSV";
    public static readonly string cCSVShopTablePath = "LocalizingShopCSV";

    private static readonly string cLocalizingLanguagePrefKey = "LocalizingLanguage";

    private static readonly string cKeyColName = "Key";
    /// <summary>
    /// These are the CSV column headers read for each language. The number of entries sets the
    /// length of every row's text array.
    /// </summary>
    private static Dictionary<LocalizingLanguage, string> cLanguageColNames = new Dictionary<LocalizingLanguage, string>()
    {
        { LocalizingLanguage.ChineseSimplified, "중국어간체" },
        { LocalizingLanguage.ChineseTraditional, "중국어번체" },
        { LocalizingLanguage.English, "ENG" },
        { LocalizingLanguage.French, "FR" },
        { LocalizingLanguage.German, "DE (German)" },
        { LocalizingLanguage.Hindi, "HINDI" },
        { LocalizingLanguage.Indonesian, "IND" },
        { LocalizingLanguage.Italian, "IT" },
        { LocalizingLanguage.Japanese, "JP" },
        { LocalizingLanguage.Korean, "KOR" },
        { LocalizingLanguage.Portuguese, "PT (BR)" },
        { LocalizingLanguage.Russian, "RU" },
        { LocalizingLanguage.Spanish, "ES (Latin America)" },
        { LocalizingLanguage.Thai, "THAI" },
        { LocalizingLanguage.Turkish, "TURKEY" },
        { LocalizingLanguage.Vietnamese, "VIETNAM" },

    };
    /// <summary>
    /// This is the number of language columns, 16 with the map above.
    /// </summary>
    public static int cLocalizingLanguageCount { get { return cLanguageColNames.Count; } }


    /// <summary>
    /// A device language without an entry falls back to English in GetDefaultLanguage. Hindi has a
    /// column but no entry here, so it is reached only by an explicit or saved choice.
    /// </summary>
    private static Dictionary<SystemLanguage, LocalizingLanguage> cSystemLocalizeLanguage = new Dictionary<SystemLanguage, LocalizingLanguage>()
    {
        { SystemLanguage.Indonesian, LocalizingLanguage.Indonesian },
        { SystemLanguage.Portuguese, LocalizingLanguage.Portuguese },
        { SystemLanguage.English, LocalizingLanguage.English },
        { SystemLanguage.Korean, LocalizingLanguage.Korean },
        { SystemLanguage.ChineseSimplified, LocalizingLanguage.ChineseSimplified },
        { SystemLanguage.ChineseTraditional, LocalizingLanguage.ChineseTraditional },
        { SystemLanguage.French, LocalizingLanguage.French },
        { SystemLanguage.German, LocalizingLanguage.German },
        { SystemLanguage.Italian, LocalizingLanguage.Italian },
        { SystemLanguage.Japanese, LocalizingLanguage.Japanese },
        { SystemLanguage.Russian, LocalizingLanguage.Russian },
        { SystemLanguage.Spanish, LocalizingLanguage.Spanish },
        { SystemLanguage.Thai, LocalizingLanguage.Thai },
        { SystemLanguage.Turkish, LocalizingLanguage.Turkish },
        { SystemLanguage.Vietnamese, LocalizingLanguage.Vietnamese },
    };

    //
    // local var
    //
    public static LocalizingTable sInstance = null;

    internal class LocalizingData
    {
        internal string mKey;
        internal string[] mTexts;
    }
    /// <summary>
    /// Maps text keys to their row data across every table loaded so far.
    /// </summary>
    private Dictionary<string, LocalizingData> mLocalizingDictionary;
    /// <summary>
    /// Maps enum names to values, so the strings written by SetLocalizingLanguage parse back to the
    /// same language.
    /// </summary>
    private Dictionary<string, LocalizingLanguage> mLocalizingLanguageDictionary;

    //
    // public attribute
    //
    public LocalizingLanguage aLanguage { get; private set; }
    /// <summary>
    /// SetLanguage resets this and aLanguageAlignment to left for every language.
    /// </summary>
    public bool aIsRightAlignment { get; private set; }
    public LanguageAlignment aLanguageAlignment { get; private set; }

    /// <summary>
    /// Creates the table on first access, which loads the CSV at that moment.
    /// </summary>
    public static LocalizingTable get
    {
        get
        {
            if (sInstance == null)
                LocalizingTable.CreateSingleton();

            return sInstance;
        }
    }

    //
    // public method
    //
    public static void CreateSingleton()
    {
        // Calling this again replaces the current instance, which reloads the CSV and re-reads the
        // saved language.
        sInstance = new LocalizingTable();
    }

    public LocalizingTable()
    {
        Load();

        // Load must come first because ParseLocalizingLanguage reads the name map it builds.
        string strLocalizingLanguage = GetLocalizingLanguage();
        SetLanguage(ParseLocalizingLanguage(strLocalizingLanguage));
    }

    public void Load()
    {
        mLocalizingDictionary = new Dictionary<string, LocalizingData>();

        mLocalizingLanguageDictionary = new Dictionary<string, LocalizingLanguage>();
        foreach (LocalizingLanguage lLanguage in System.Enum.GetValues(typeof(LocalizingLanguage)))
        {
            mLocalizingLanguageDictionary.Add(lLanguage.ToString(), lLanguage);
        }

        // Only the main table loads here; the quest, accessory and shop paths load only when a
        // caller passes them to LoadTable.
        LoadTable(cCSVTablePath);
    }

    public void LoadTable(string pCSVTablePath)
    {
        CSVObject csvObject = new CSVObject();

        string lCSVText = GameManager.main.vPatchMgr.LoadCSVText(pCSVTablePath);
        csvObject.LoadCSV(lCSVText, 0);

        for (int i = 0, iend = csvObject.RowNum; i < iend; ++i)
        {
            CSVRow csvRow = csvObject.GetRow(i);
            LocalizingData lData = new LocalizingData();

            lData.mKey = csvRow.GetStringValue(cKeyColName);

            // The first occurrence wins, also across tables merged later.
            if (mLocalizingDictionary.ContainsKey(lData.mKey))
            {
                Logger.LogError("duplicate localizing text key:" + lData.mKey, false);
                continue;
            }

            // Slots are filled by each language's enum value, not in the map's order.
            lData.mTexts = new string[cLocalizingLanguageCount];

            foreach (var pCol in cLanguageColNames)
            {
                lData.mTexts[(int)pCol.Key] = csvRow.GetStringValue(pCol.Value);
            }

            mLocalizingDictionary.Add(lData.mKey, lData);
        }
    }

    /// <summary>
    /// For example, a device set to Japanese gives Japanese, and a device set to Arabic gives
    /// English.
    /// </summary>
    public static LocalizingLanguage GetDefaultLanguage()
    {
        if (cSystemLocalizeLanguage.ContainsKey(Application.systemLanguage))
            return cSystemLocalizeLanguage[Application.systemLanguage];
        
        return LocalizingLanguage.English;
    }
    /// <summary>
    /// The language name is also saved to PlayerPrefs, so it is restored the next time the table is
    /// built.
    /// </summary>
    public void SetLanguage(LocalizingLanguage pLanguage)
    {
        aLanguage = pLanguage;
        aLanguageAlignment = LanguageAlignment.Left;
        aIsRightAlignment = false;

        SetLocalizingLanguage(pLanguage.ToString());
    }

    public string GetLocalizingText(string pKey)
    {
        return GetLocalizingText(pKey, aLanguage);
    }
    /// <summary>
    /// An empty key returns an empty string. An unknown key is logged and returned as is, so
    /// missing entries show their raw key on screen.
    /// </summary>
    public string GetLocalizingText(string pKey, LocalizingLanguage pLocalizingLanguage)
    {
        if (string.IsNullOrEmpty(pKey))
            return string.Empty;

        LocalizingData lData = null;
        if (mLocalizingDictionary.TryGetValue(pKey, out lData) == false)
        {
            Logger.LogError("can't find localizing text key:" + pKey, false);

            return pKey;
        }

        string lText = lData.mTexts[(int)pLocalizingLanguage];

        // Turns each two-character sequence backslash-n from the CSV into a real line break, so
        // "A\nB" shows as two lines.
        string lNewlineText = lText.Replace("\\n", "\n");

        return lNewlineText;
    }

    /// <summary>
    /// An unknown name, such as a misspelled saved value, is logged and replaced by the
    /// device-based default.
    /// </summary>
    public LocalizingLanguage ParseLocalizingLanguage(string pToken)
    {
        LocalizingLanguage lType;
        if (mLocalizingLanguageDictionary.TryGetValue(pToken, out lType) == false)
        {
            Logger.LogError(string.Format("invalid Type '{0}'", pToken), false);
            return GetDefaultLanguage();
        }

        return lType;
    }

    /// <summary>
    /// When nothing is saved, the device-based default is returned by name, and it parses back
    /// through ParseLocalizingLanguage.
    /// </summary>
    public static string GetLocalizingLanguage()
    {
        return PlayerPrefs.GetString(cLocalizingLanguagePrefKey, GetDefaultLanguage().ToString());
    }
    public void SetLocalizingLanguage(string pLocalizingLanguage)
    {
        PlayerPrefs.SetString(cLocalizingLanguagePrefKey, pLocalizingLanguage);
    }

    //
    // private method
    //
    private string _GetRightAlignedText(string pLeftAlignedText)
    {
        // Passes the text through ArabicSupport.ArabicFixer.Fix, then swaps the YELLOW markers for
        // bracket color tags or rich-text color tags. The swap happens after fixing, so the fixer
        // never sees the tags.
        string lRightAlignedText = ArabicSupport.ArabicFixer.Fix(pLeftAlignedText, true, false).Replace("YELLOWLABELON", "[FFC000FF]").Replace("YELLOWLABELOFF","[-]").Replace("YELLOWTEXTON","<color=#FFC000FF>").Replace("YELLOWTEXTOFF","</color>");

        return lRightAlignedText;
    }
}
