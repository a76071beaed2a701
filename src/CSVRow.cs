/*
 * Holds one table row as pairs of column name and cell text, and converts a cell on request into a
 * string, bool, float, scaled int, grid coordinate, color or string array. A caller fills the
 * dictionary returned by aValueDictionary, may attach a log-prefix delegate and row info with
 * SetParsingLogPrefix, then reads cells by column name. Most value kinds come in three forms: a
 * Get form with a fixed fallback, a TryGet form that returns the caller's default, and a Try form
 * that returns success and writes an out value. Lookup and parse failures are caught inside each
 * method and answered with a fallback, usually after a Logger.LogError message whose prefix comes
 * from _GetParsingLogPrefix.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// A CSVRow contain a collection of collumn name mapping to value

public class CSVRow
{
    /// <summary>
    /// Cell text keyed by column name with the default string comparer, so lookups are
    /// case-sensitive and must match the header exactly; a missing key makes the indexer throw, and
    /// every reader below catches that and returns its fallback.
    /// </summary>
    private Dictionary<string, string> mValueDictionary;
    /// <summary>
    /// Optional builder for the log prefix; while it is null, _GetParsingLogPrefix uses the row
    /// info or a fixed text instead.
    /// </summary>
    private OnParsingLogPrefixDelegate mOnParsingLogPrefixDelegate;
    /// <summary>
    /// Description of where this row came from, used in log prefixes and exposed by aRowInfo; it
    /// has no setter of its own.
    /// </summary>
    private string mRowInfo;

    /// <summary>
    /// Starts with an empty dictionary and no delegate or row info, so messages use the fixed
    /// prefix until SetParsingLogPrefix is called.
    /// </summary>
    public CSVRow()
    {
        mValueDictionary = new Dictionary<string, string>();
    }

    // =============================================================
    // properties

    public OnParsingLogPrefixDelegate aOnParsingLogPrefixDelegate
    {
        get { return mOnParsingLogPrefixDelegate; }
        set { mOnParsingLogPrefixDelegate = value; }
    }

    /// <summary>
    /// Read-only; the value comes from SetParsingLogPrefix.
    /// </summary>
    public string aRowInfo
    {
        get { return mRowInfo; }
    }

    /// <summary>
    /// Hands out the live dictionary, not a copy, so entries added through it are exactly what the
    /// readers below look up.
    /// </summary>
    public Dictionary<string, string> aValueDictionary
    {
        get { return mValueDictionary; }
    }

    /// <summary>
    /// Sets the delegate and the row info together; because aRowInfo has no setter, this is the way
    /// to give the row a description.
    /// </summary>
    public void SetParsingLogPrefix(OnParsingLogPrefixDelegate pOnParsingLogPrefixDelegate, string pRowInfo)
    {
        mOnParsingLogPrefixDelegate = pOnParsingLogPrefixDelegate;
        mRowInfo = pRowInfo;
    }

    // =============================================================
    // Public string methods

    public string TryGetStringValue(string pValueColumnName, string pDefault)
    {
        // Returns the cell after TextUtil.ValidateExcelString; pDefault is returned only when the
        // lookup or that call throws, for example on a missing column or a null column name, which
        // Dictionary rejects with ArgumentNullException.
        try
        {
            // check for empty string
            return TextUtil.ValidateExcelString(mValueDictionary[pValueColumnName]);
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public string GetStringValue(string pValueColumnName)
    {
        // Same path as TryGetStringValue, with string.Empty as the fallback.
        try
        {
            // check for empty string
            return TextUtil.ValidateExcelString(mValueDictionary[pValueColumnName]);
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return string.Empty;
        }
    }

    public bool TryStringValue(string pValueColumnName, out string oValue, string pDefault = null)
    {
        // Unlike the two methods above, the found text is returned raw, not through
        // ValidateExcelString; true means the cell held real text, false means it was the empty
        // marker or missing, with oValue set to pDefault, which is null unless given.
        try
        {
            // check for empty string
            string lValue = mValueDictionary[pValueColumnName];
            // A cell counts as empty only when it is exactly one character equal to
            // TextUtil.cEmptyExcelStringChar; a longer cell starting with that character is real
            // text. The same test is repeated in the Try and TryGet methods below, and a marker
            // cell returns there without a log.
            if (lValue.Length <= 1 && lValue[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                oValue = lValue;
                return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    // =============================================================
    // Public bool methods

    public bool TryGetBoolValue(string pValueColumnName, bool pDefault)
    {
        // Lowercases before comparing, so True, TRUE and true all read as true; any other text,
        // such as 1, yes or the empty marker, is logged as invalid and pDefault is returned.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName].ToLower();
            if (lValueString == "true")
            {
                return true;
            }
            else if (lValueString == "false")
            {
                return false;
            }
            else
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return pDefault;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public bool GetBoolValue(string pValueColumnName)
    {
        // Same rules as TryGetBoolValue, with false as the fallback for both missing and
        // unreadable cells.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName].ToLower();
            if (lValueString == "true")
            {
                return true;
            }
            else if (lValueString == "false")
            {
                return false;
            }
            else
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return false;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return false;
        }
    }

    public bool TryBoolValue(string pValueColumnName, out bool oValue, bool pDefault)
    {
        // The marker test runs before the word checks, so an empty cell returns false silently
        // with pDefault, while unrecognised text is logged; a true return always comes with a
        // parsed value.
        try
        {
            // check for empty string
            string lValueString = mValueDictionary[pValueColumnName].ToLower();
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else if (lValueString == "true")
            {
                oValue = true;
                return true;
            }
            else if (lValueString == "false")
            {
                oValue = false;
                return true;
            }
            else
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                oValue = false;
                return false;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    // =============================================================
    // Public float methods

    public float TryGetFloatValue(string pValueColumnName, float pDefault)
    {
        // Parses through _TryParseFloat, so 2.5 gives 2.5 and 1,250.5 gives 1250.5; the marker
        // returns pDefault without a log, and unparsable text returns pDefault after one.
        try
        {
            // check for empty string
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                return pDefault;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    return pDefault;
                }
                else
                {
                    return lOutFloat;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public float GetFloatValue(string pValueColumnName)
    {
        // No marker check here: an empty-marker cell is handed to the parser like any other text,
        // and any parse failure gives 0 with a log.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            float lOutFloat;
            if (!_TryParseFloat(lValueString, out lOutFloat))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return 0.0f;
            }
            else
            {
                return lOutFloat;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return 0.0f;
        }
    }

    public bool TryFloatValue(string pValueColumnName, out float oValue, float pDefault)
    {
        // True means oValue holds a parsed float; false means the column was missing, the cell was
        // the marker or the text didn't parse, and oValue is pDefault in each of those cases.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                // float.TryParse writes 0 into oValue on failure, so the branch below overwrites
                // it with pDefault.
                if (!_TryParseFloat(lValueString, out oValue))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = pDefault;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    // =============================================================
    // Public int methods

    public int TryGetIntValue(string pValueColumnName, int pDefault)
    {
        try
        {
            // Uses int.TryParse with its integer style and the current culture, so 42, -7 and
            // digits with surrounding spaces parse, but 3.0 or 1,000 fail and give pDefault. A
            // missing column also gives pDefault, here without a log.
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                return pDefault;
            }
            else
            {
                int lOutInt;
                if (!int.TryParse(lValueString, out lOutInt))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    {
                        lOutInt = pDefault;
                    }
                    return lOutInt;
                }
                else
                {
                    return lOutInt;
                }
            }
        }
        catch (Exception e)
        {
            return pDefault;
        }
    }

    public int GetIntValue(string pValueColumnName)
    {
        // Integer parse with 0 as the fallback; there is no marker check, so the marker is treated
        // as ordinary text.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            int lOutInt;
            if (!int.TryParse(lValueString, out lOutInt))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return 0;
            }
            else
            {
                return lOutInt;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return 0;
        }
    }

    public bool TryIntValue(string pValueColumnName, out int oValue, int pDefault = 0)
    {
        // pDefault is optional and is 0 when left out; int.TryParse writes straight into oValue
        // and leaves 0 there on failure, which is why it is reset to pDefault.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                if (!int.TryParse(lValueString, out oValue))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = pDefault;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    public int TryGetCentiIntValue(string pValueColumnName, int pDefault)
    {
        // Reads the cell as a float and scales it by 100 to a rounded int: 1.25 gives 125 and 0.5
        // gives 50.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                return pDefault;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    return pDefault;
                }
                else
                {
                    // Mathf.RoundToInt returns the even neighbour at exactly .5, so a cell of
                    // 0.125 becomes 12.5 and rounds to 12, while 0.375 becomes 37.5 and rounds to
                    // 38.
                    return Mathf.RoundToInt(lOutFloat * 100.0f);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public int GetCentiIntValue(string pValueColumnName)
    {
        // Same scaling as TryGetCentiIntValue, with 0 for missing or unreadable cells and no
        // marker check.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            float lOutFloat;
            if (!_TryParseFloat(lValueString, out lOutFloat))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return 0;
            }
            else
            {
                return Mathf.RoundToInt(lOutFloat * 100.0f);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return 0;
        }
    }

    public bool TryCentiIntValue(string pValueColumnName, out int oValue, int pDefault)
    {
        // Try form of the ×100 conversion: true with the rounded value, or false with pDefault for
        // a missing, marker or unparsable cell.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = pDefault;
                    return false;
                }
                else
                {
                    oValue = Mathf.RoundToInt(lOutFloat * 100.0f);
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    public int TryGetMilliIntValue(string pValueColumnName, int pDefault)
    {
        // Same shape as the centi methods but scaled by 1000: 0.25 gives 250 and 1.5 gives 1500.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                return pDefault;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    return pDefault;
                }
                else
                {
                    return Mathf.RoundToInt(lOutFloat * 1000.0f);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public int GetMilliIntValue(string pValueColumnName)
    {
        // ×1000 conversion with 0 as the fallback and no marker check.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            float lOutFloat;
            if (!_TryParseFloat(lValueString, out lOutFloat))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return 0;
            }
            else
            {
                return Mathf.RoundToInt(lOutFloat * 1000.0f);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return 0;
        }
    }

    public bool TryMilliIntValue(string pValueColumnName, out int oValue, int pDefault)
    {
        // Try form of the ×1000 conversion: true with the rounded value, otherwise false with
        // pDefault.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = pDefault;
                    return false;
                }
                else
                {
                    oValue = Mathf.RoundToInt(lOutFloat * 1000.0f);
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    public int TryGetPercentIntValue(string pValueColumnName, int pDefault)
    {
        // Same arithmetic as the centi methods, factor 100: a cell of 0.35 becomes 35 and a cell
        // of 35 becomes 3500.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                return pDefault;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    return pDefault;
                }
                else
                {
                    return Mathf.RoundToInt(lOutFloat * 100.0f);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return pDefault;
        }
    }

    public int GetPercentIntValue(string pValueColumnName)
    {
        // ×100 conversion with 0 as the fallback and no marker check.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            float lOutFloat;
            if (!_TryParseFloat(lValueString, out lOutFloat))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return 0;
            }
            else
            {
                return Mathf.RoundToInt(lOutFloat * 100.0f);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return 0;
        }
    }

    public bool TryPercentIntValue(string pValueColumnName, out int oValue, int pDefault)
    {
        // Try form of the percent conversion: true with the rounded value, otherwise false with
        // pDefault.
        try
        {
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                float lOutFloat;
                if (!_TryParseFloat(lValueString, out lOutFloat))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = pDefault;
                    return false;
                }
                else
                {
                    oValue = Mathf.RoundToInt(lOutFloat * 100.0f);
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    // =============================================================
    // Public coordinate methods

    public CoordXZ GetCoordValue(string pValueColumnName)
    {
        try
        {
            // Expects two comma-separated integers: 3,4 gives (3, 4), and 3, -4 gives (3, -4)
            // because surrounding spaces and a sign are allowed; 3 or 3,4,5 is logged and gives
            // CoordXZ.zero.
            string lValueString = mValueDictionary[pValueColumnName];
            string[] lViewDimStrings = lValueString.Split(',');
            if (lViewDimStrings.Length != 2)
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return CoordXZ.zero;
            }

            int lOutValD, lOutValE;
            // The || stops at the first bad part, so the second part is not parsed once the first
            // fails.
            if (!int.TryParse(lViewDimStrings[0], out lOutValD)
                || !int.TryParse(lViewDimStrings[1], out lOutValE))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return CoordXZ.zero;
            }

            CoordXZ lRetCoord = new CoordXZ(lOutValD, lOutValE);
            return lRetCoord;
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return CoordXZ.zero;
        }
    }

    public CoordXZ GetCoordValue(string pValueColumnName, Vector3 pCoordScale)
    {
        try
        {
            // Same two-part format, but each part is read as a float and multiplied by
            // pCoordScale.x or pCoordScale.z; the y of the scale is not used.
            string lValueString = mValueDictionary[pValueColumnName];
            // Splitting on commas first means no part can hold a thousands separator, even though
            // _TryParseFloat would accept one.
            string[] lViewDimStrings = lValueString.Split(',');
            if (lViewDimStrings.Length != 2)
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return CoordXZ.zero;
            }

            float lOutValD, lOutValE;
            if (!_TryParseFloat(lViewDimStrings[0], out lOutValD)
                || !_TryParseFloat(lViewDimStrings[1], out lOutValE))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return CoordXZ.zero;
            }

            // The int casts truncate toward zero: 1.5,-2.5 with scale x 3 and z 1 gives 4.5 and
            // -2.5, which become (4, -2).
            CoordXZ lRetCoord = new CoordXZ((int)(lOutValD * pCoordScale.x), (int)(lOutValE * pCoordScale.z));
            return lRetCoord;
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return CoordXZ.zero;
        }
    }

    public bool TryCoordValue(string pValueColumnName, out CoordXZ oValue, CoordXZ pDefault)
    {
        try
        {
            // The marker gives false with pDefault, as in the other Try methods; a present cell
            // with the wrong number of parts or unparsable numbers is logged and also returns
            // false.
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                string[] lViewDimStrings = lValueString.Split(',');
                if (lViewDimStrings.Length != 2)
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = CoordXZ.zero;
                    return false;
                }

                int lOutIntD, lOutIntE;
                if (!int.TryParse(lViewDimStrings[0], out lOutIntD)
                    || !int.TryParse(lViewDimStrings[1], out lOutIntE))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = CoordXZ.zero;
                    return false;
                }

                oValue = new CoordXZ(lOutIntD, lOutIntE);
                return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    public bool TryCoordValue(string pValueColumnName, Vector3 pCoordScale, out CoordXZ oValue, CoordXZ pDefault)
    {
        try
        {
            // Scaled Try form: the marker returns pDefault without a log; otherwise the parts are
            // parsed as floats, scaled by x and z, and truncated as in the scaled GetCoordValue.
            string lValueString = mValueDictionary[pValueColumnName];
            if (lValueString.Length <= 1 && lValueString[0] == TextUtil.cEmptyExcelStringChar)
            {
                oValue = pDefault;
                return false;
            }
            else
            {
                string[] lViewDimStrings = lValueString.Split(',');
                if (lViewDimStrings.Length != 2)
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = CoordXZ.zero;
                    return false;
                }

                float lOutIntD, lOutIntE;
                if (!_TryParseFloat(lViewDimStrings[0], out lOutIntD)
                    || !_TryParseFloat(lViewDimStrings[1], out lOutIntE))
                {
                    Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                    oValue = CoordXZ.zero;
                    return false;
                }

                oValue = new CoordXZ((int)(lOutIntD * pCoordScale.x), (int)(lOutIntE * pCoordScale.z));
                return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            oValue = pDefault;
            return false;
        }
    }

    // =============================================================
    // Public color methods

    public Color GetColorValue(string pValueColumnName)
    {
        try
        {
            // Channels are 0–255 integers separated by '^': 255^128^0 gives red 1, green about
            // 0.502, blue 0 and alpha 1, and 255^128^0^64 sets alpha to 64/255; fewer than three
            // parts gives white, and parts after the fourth are ignored.
            string lValueString = mValueDictionary[pValueColumnName];
            string[] lColor4ubStrings = lValueString.Split('^');
            if (lColor4ubStrings.Length < 3)
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return Color.white;
            }

            int lOutIntR, lOutIntG, lOutIntB;
            if (!int.TryParse(lColor4ubStrings[0], out lOutIntR)
                || !int.TryParse(lColor4ubStrings[1], out lOutIntG)
                || !int.TryParse(lColor4ubStrings[2], out lOutIntB))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return Color.white;
            }

            // Alpha stays 255 when there is no fourth part, because the && skips the parse; a
            // fourth part that doesn't parse returns white.
            int lOutIntA = 255;
            if (lColor4ubStrings.Length >= 4
                && !int.TryParse(lColor4ubStrings[3], out lOutIntA))
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return Color.white;
            }

            // Channel values aren't clamped before scaling, so a 300 gives a channel above 1.
            Color lRetColor = ColorUtil.Color4ub(lOutIntR, lOutIntG, lOutIntB, lOutIntA);
            return lRetColor;
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return Color.white;
        }
    }

    public string[] GetStringSplitValue(string pValueColumnName)
    {
        try
        {
            // Splits on '|' with no trimming: a|b|c gives three items, a||b keeps an empty middle
            // item, and text without '|' gives a one-item array holding the whole cell; the marker
            // is not treated as empty here.
            string lValueString = mValueDictionary[pValueColumnName];

            string[] lStringArray = lValueString.Split('|');
            if (lStringArray  == null || lStringArray.Length <= 0)
            {
                Logger.LogError(string.Format("{0} invalid {1}:'{2}'", _GetParsingLogPrefix(), pValueColumnName, lValueString), false);
                return null;
            }
            else
            {
                return lStringArray;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(string.Format("{0} can't find column '{1}'", _GetParsingLogPrefix(), pValueColumnName), false);
            return null;
        }
     }

    /// <summary>
    /// The priority order is: the caller's delegate first, then the row info, then a generic
    /// fallback. The delegate receives mRowInfo even when it is null.
    /// </summary>
    /// <summary>
    /// The tables write decimals with a point, so a float cell is read the same on every device.
    /// </summary>
    private static bool _TryParseFloat(string pValue, out float oValue)
    {
        // NumberStyles.Float allows surrounding spaces, a leading sign, a decimal point and an
        // exponent, and AllowThousands adds ',' as the invariant group separator, so -1e3 gives
        // -1000 and 1,000.5 gives 1000.5.
        return float.TryParse(pValue, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out oValue);
    }

    /// <summary>
    /// Called only while building a log message, so the delegate runs only on failures; its result
    /// goes in front of the column name in each message.
    /// </summary>
    private string _GetParsingLogPrefix()
    {
        // If delegate not available, just use the format elsewhere
        if (aOnParsingLogPrefixDelegate != null)
        {
            return aOnParsingLogPrefixDelegate(mRowInfo);
        }
        else if (!string.IsNullOrEmpty(mRowInfo))
        {
            // A row info of 12 yields the prefix CSVRow[12].
            return string.Format("CSVRow[{0}]", mRowInfo);
        }
        else
        {
            return "CSVRow parsing log:";
        }
    }

    /// <summary>
    /// Nested in CSVRow, so outside code names it CSVRow.OnParsingLogPrefixDelegate; it maps the
    /// row info to the prefix string.
    /// </summary>
    public delegate string OnParsingLogPrefixDelegate(string pRowInfo);
}
