/*
 * Fills a UILabel's text from LocalizingTable by key. For languages the table marks as
 * right-aligned, it also turns a left-aligned label right-aligned when vIsLanguageAlignment is
 * set. It runs in edit mode too, but writes text only while playing.
 */
using UnityEngine;

/// <summary>
/// LocalizingLabel
/// </summary>
[ExecuteInEditMode]
public class LocalizingLabel : MonoBehaviour
{
    public UILabel vLabel;
    public string vLocalizingKey;
    public bool vIsLanguageAlignment = false;

    void Awake()
    {
        if (vLabel == null)
        {
            vLabel = gameObject.GetComponent<UILabel>();
            if (vLabel == null)
            {
                Logger.LogError("can't find UILabel - " + ObjectUtil.GetObjectPathName(transform));
            }
        }
        else if (vLabel.gameObject != gameObject)
        {
            Logger.LogError("(vLabel.gameObject != gameObject) - " + ObjectUtil.GetObjectPathName(transform));
        }
    }

    void Start()
    {
        if (Application.isPlaying) UpdateLabel();
    }

    public void UpdateLabel()
    {
        // An empty key logs an error and leaves the text unchanged, yet the alignment rule below
        // still applies.
        if (string.IsNullOrEmpty(vLocalizingKey)) Logger.LogError("vLocalizingKey is empty - " + ObjectUtil.GetObjectPathName(transform));
        else vLabel.text = LocalizingTable.@get.GetLocalizingText(vLocalizingKey);

        if (LocalizingTable.@get.aIsRightAlignment && vIsLanguageAlignment && vLabel.alignment == NGUIText.Alignment.Left) vLabel.alignment = NGUIText.Alignment.Right;
    }
}
