/*
 * Fills a UI Text with the string for vLocalizingKey from LocalizingTable. It refreshes in Start,
 * in OnEnable when vIsUpdateOnEnable is set, and whenever aKey gets a different value.
 * ExecuteInEditMode makes these callbacks run in the editor too, but Start and OnEnable fetch text
 * only while playing. When the table reports right alignment and vIsLanguageAlignment is set, left
 * anchors become the matching right ones.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LocalizingText : MonoBehaviour
{
    public UnityEngine.UI.Text vText;
    public string vLocalizingKey;
    public bool vIsLanguageAlignment;
    public bool vIsUpdateOnEnable = false;

    /// <summary>
    /// Assigning the same key does nothing. A new key refreshes at once, even in edit mode, since
    /// this path has no isPlaying check.
    /// </summary>
    public string aKey { get { return vLocalizingKey; } set { if (value == vLocalizingKey) return; vLocalizingKey = value; UpdateText(); } }

    /// <summary>
    /// Takes the Text from this object when none is assigned. It logs an error if an assigned Text
    /// belongs to another object.
    /// </summary>
    void Awake ()
    {
        if (vText == null)
        {
            vText = gameObject.GetComponent<UnityEngine.UI.Text>();
            if (vText == null)
            {
                Logger.LogError("can't find UILabel - " + ObjectUtil.GetObjectPathName(transform), false);
                return;
            }
        }
        else if (vText.gameObject != gameObject)
        {
            Logger.LogError("(vText.gameObject != gameObject) - " + ObjectUtil.GetObjectPathName(transform), false);
            return;
        }
    }

    void Start()
    {
        if (Application.isPlaying)
            UpdateText();
    }

    void OnEnable()
    {
        if (vIsUpdateOnEnable)
        {
            if (Application.isPlaying)
                UpdateText();
        }
    }

    public void UpdateText()
    {
        // An empty key clears the text without touching LocalizingTable.
        if (string.IsNullOrEmpty(vLocalizingKey))
        {
            vText.text = string.Empty;
            return;
        }

		vText.text = LocalizingTable.get.GetLocalizingText(vLocalizingKey);

        if (LocalizingTable.get.aIsRightAlignment && vIsLanguageAlignment)
        {
            // Only the three left anchors change. Center and right anchors stay, and running this
            // again changes nothing more.
            switch (vText.alignment)
            {
                case TextAnchor.MiddleLeft:
                    vText.alignment = TextAnchor.MiddleRight;
                    break;
                case TextAnchor.LowerLeft:
                    vText.alignment = TextAnchor.LowerRight;
                    break;
                case TextAnchor.UpperLeft:
                    vText.alignment = TextAnchor.UpperRight;
                    break;
            }
        }
	}
}
