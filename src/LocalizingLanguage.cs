/*
 * Sixteen languages in alphabetical order; ChineseSimplified comes first, so it is the default
 * value.
 */
using UnityEngine;

public enum LocalizingLanguage
{
    ChineseSimplified,
    ChineseTraditional,
    English,
    French,
    German,
    Hindi,
    Indonesian,
    Italian,
    Japanese,
    Korean,
    Portuguese,
    Russian,
    Spanish,
    Thai,
    Turkish,
    Vietnamese,

}
