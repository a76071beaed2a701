/*
 * Represents one entry in the language list. It shows that language's name text, highlights itself
 * when it matches the active language, and reports its number to the owner's delegate on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionLanguageItem : MonoBehaviour
{
    public delegate void OnChangeLanguageDelegate(int pID);

    public Text vLabel;
    public Image vHighlight;

    private OnChangeLanguageDelegate onDelegateLanguageChange;

    /// <summary>
    /// -1 marks the item as not yet initialized, so OnEnable skips the highlight until Initialize
    /// has run.
    /// </summary>
    private int aLaungageNo = -1;

    private string aLanguageNameKey = "OptionPanel_LanguageName";

    public void Initialize(OnChangeLanguageDelegate pDelegate, int pNo)
    {
        aLaungageNo = pNo;
        onDelegateLanguageChange = pDelegate;

        // The label is looked up in this item's own language rather than the active one.
        vLabel.text = LocalizingTable.get.GetLocalizingText(aLanguageNameKey, (LocalizingLanguage)aLaungageNo);

        ChangeSelectItemUI(((int)LocalizingTable.get.aLanguage) == aLaungageNo);
    }

    private void OnEnable()
    {
        if (aLaungageNo != -1)
        {
            // Refreshes the highlight on re-enable, since the active language may have changed
            // while the item was hidden.
            ChangeSelectItemUI(((int)LocalizingTable.get.aLanguage) == aLaungageNo);
        }
    }

    public void OnClickSelectLanguage()
    {
        if (onDelegateLanguageChange != null)
        {
            // Only the number is passed on. Applying the language is left to the delegate's owner.
            onDelegateLanguageChange(aLaungageNo);
        }
    }

    private void ChangeSelectItemUI(bool pIsSelect)
    {
        if (pIsSelect)
        {
            vHighlight.gameObject.SetActive(true);
        }
        else
        {
            vHighlight.gameObject.SetActive(false);
        }
    }
}
