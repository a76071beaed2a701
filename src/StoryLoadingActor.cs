/*
 * On start, swaps the logo images to Chinese sprites when the localized language is Simplified or
 * Traditional Chinese. It fires the loading animation's Play trigger only if isEndStory was
 * already saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryLoadingActor : MonoBehaviour
{
    public Animator loadingAnim;
	public Image[] vLogoImages;
    public Sprite[] vChineseSimplifiedSprites;
    public Sprite[] vChineseTraditionalSprites;

    // Use this for initialization
    void Start()
    {
        UpdateLogo();
        ChkStoryEnd();
    }

    void ChkStoryEnd()
    {
        // When isEndStory is missing, it is saved and the trigger is skipped this time.
        if (!PlayerPrefs.HasKey("isEndStory"))
        {
            PlayerPrefs.SetInt("isEndStory", 1);
        }
        else
        {
            Logger.Log("Play");
            loadingAnim.SetTrigger("Play");
        }
    }

	void UpdateLogo()
	{
		string lLanguage = LocalizingTable.GetLocalizingLanguage();

		if(lLanguage == LocalizingLanguage.ChineseSimplified.ToString())
		{
            for(int i = 0; i < vLogoImages.Length; i++)
            {
                // Sprites pair with images by index, so each sprite array needs at least as many
                // entries as vLogoImages.
                vLogoImages[i].sprite = vChineseSimplifiedSprites[i];
                vLogoImages[i].SetNativeSize();
            }
		}
		else if(lLanguage == LocalizingLanguage.ChineseTraditional.ToString())
		{
			for(int i = 0; i < vLogoImages.Length; i++)
			{
                vLogoImages[i].sprite = vChineseTraditionalSprites[i];
                vLogoImages[i].SetNativeSize();
            }
		}
	}
}
