/*
 * Plays a one-time fade-in guide. Init checks a PlayerPrefs flag, and on first run zeroes every
 * canvas group, starts the fade and sets the flag at once, so later calls do nothing even if the
 * fade never finished. Closing works only after the fade ends.
 */
using UnityEngine;
using System.Collections;

public class FriendCounsel : MonoBehaviour
{
    public CanvasGroup[] vArrCanvasGroups;

    bool mAnimEnd = false;
    private const string cFriend_Counsel = "FRIEND_COUNSEL";

    public void Init()
    {
        int LCounsel = PlayerPrefs.GetInt(cFriend_Counsel, 0);

        if (LCounsel == 0)
        {
            _InitAlpha();

            this.gameObject.SetActive(true);
            StartCoroutine(_StartCounselAnim());

            PlayerPrefs.SetInt(cFriend_Counsel, 1);
        }
    }

    public void OnClickCloseCounsel()
    {
        if (mAnimEnd)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After 0.5 s, raises one group's alpha by 0.2 every 0.05 s and moves to the next group once
    /// the current one reaches 1; the loop ends when all groups report full alpha.
    /// </summary>
    private IEnumerator _StartCounselAnim()
    {
        int lIdx = 0;

        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            if (vArrCanvasGroups[lIdx].alpha < 1.0f)
            {
                vArrCanvasGroups[lIdx].alpha += 0.2f;
            }
            else
            {
                lIdx++;
            }

            if (_IsAlphaComplete())
            {
                break;
            }
            yield return new WaitForSeconds(0.05f);
        }

        mAnimEnd = true;
    }

    void _InitAlpha()
    {
        for (int i = 0; i < vArrCanvasGroups.Length; ++i)
        {
            vArrCanvasGroups[i].alpha = 0f;
        }
    }

    bool _IsAlphaComplete()
    {
        for (int i = 0; i < vArrCanvasGroups.Length; ++i)
        {
            if (vArrCanvasGroups[i].alpha < 1.0f)
            {
                return false;
            }
        }
        return true;
    }
}
