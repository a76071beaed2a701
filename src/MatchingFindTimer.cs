/*
 * Shows a countdown while searching for a random opponent. Awake hides the object and subscribes
 * `ShowFindingTime` to the wait-match event; OnDestroy unsubscribes. Each event restarts the
 * countdown with a deadline built from the server delay plus random seconds. The coroutine
 * refreshes the text every frame until less than one second remains, then shows localized text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class MatchingFindTimer : MonoBehaviour
{
    public Text vTextTime;

    /// <summary>
    /// Base wait used when the event carries no delay.
    /// </summary>
    private const double cDelaySecOnUserMatch = 7;

    private DateTime mFindingLimitTime;

    void Awake()
    {
        gameObject.SetActive(false);
        if (GameSocketNetwork.main != null)
        {
            GameSocketNetwork.main.aOnWaitMatchDelegate += ShowFindingTime;
        }
    }

    void OnDestroy()
    {
        if (GameSocketNetwork.main != null)
        {
            GameSocketNetwork.main.aOnWaitMatchDelegate -= ShowFindingTime;
        }
    }

    public void ShowFindingTime(CombatJson.JSONObject pEventData)
    {
        if (GameManager.main.aFriendMatch)
        {
            return;
        }

        if (FindObjectOfType<MatchingMgr>().findIcon.activeSelf == false)
        {
            return;
        }

        // Only one countdown runs at a time; a new event discards the previous one.
        StopAllCoroutines();

        // The delay is in milliseconds, so 5000 becomes 5 seconds. Without a delay the wait
        // becomes 7 plus a random 0 to 5 (7 to 12 seconds); with a delay, a random 1 to 7 is
        // added.
        double lTotalSec = pEventData == null || pEventData.HasField("delay") == false ? 0 : (pEventData["delay"].f / 1000);

        if (lTotalSec == 0)
        {
            lTotalSec = cDelaySecOnUserMatch + UnityEngine.Random.Range(0, 6);
        }
        else
        {
            // A raw delay of exactly 1 is ignored, but the old countdown has already been stopped
            // above.
            if (pEventData["delay"].f == 1)
            {
                return;
            }

            lTotalSec += UnityEngine.Random.Range(1, 8);
        }

        gameObject.SetActive(true);

        mFindingLimitTime = System.DateTime.Now.AddSeconds(lTotalSec);
        StartCoroutine(UpdateFindingTime());
    }

    IEnumerator UpdateFindingTime()
    {
        while (true)
        {
            TimeSpan ts = mFindingLimitTime - System.DateTime.Now;

            // 10,000,000 ticks is one second.
            if (ts.Ticks < 10000000)
            {
                vTextTime.text = LocalizingTable.get.GetLocalizingText("Matching_Finding_More");
                yield break;
            }

            // Shows seconds and hundredths only, so 8.25 s shows "08:25" and 65 s shows "05:00".
            vTextTime.text = new DateTime(ts.Ticks).ToString("ss:ff");
            yield return null;
        }
    }
}
