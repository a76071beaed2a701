/*
 * Shows a countdown on a UILabel as plain seconds or m:ss, then fires aOnCountdownEndDelegate and
 * hides its own object when time runs out. StartCountdown activates the object, sets the remaining
 * time and starts the update coroutine unless one is already running, so a call during a countdown
 * only resets the time.
 */
using UnityEngine;
using System.Collections;


public class CountdownLabel : MonoBehaviour
{
    public UILabel vUILabel;
    public bool vIsStartOnEnable = true;

    private float mTimer;
    private bool mIsUpdating;

    public float aTimer
    {
        get { return mTimer; }
    }

    public delegate void OnCountdownEndDelegate();

    private OnCountdownEndDelegate mOnCountdownEndDelegate;

    public OnCountdownEndDelegate aOnCountdownEndDelegate
    {
        get { return mOnCountdownEndDelegate; }
        set { mOnCountdownEndDelegate = value; }
    }

    void Awake()
    {
        if (vUILabel == null)
        {
            vUILabel = GetComponent<UILabel>();
            if (vUILabel == null)
                Debug.LogError("can't find vLabel - " + this);
        }
        mIsUpdating = false;
    }

    /// <summary>
    /// Unity stops this object's coroutines when it is disabled, so the flag is cleared here to let
    /// the next StartCountdown start a fresh coroutine.
    /// </summary>
    void OnDisable()
    {
        mIsUpdating = false;
    }

    public void StartCountdown(float pCountdownSec)
    {
        gameObject.SetActive(true);
        mTimer = pCountdownSec;

        if (mIsUpdating == false)
        {
            StartCoroutine(_UpdateTimer());
        }
    }

    private IEnumerator _UpdateTimer()
    {
        mIsUpdating = true;

        while (true)
        {
            // The label is drawn before the first wait, so the full starting value shows on the
            // frame the countdown begins.
            _UpdateLabel();
            yield return null;

            mTimer -= Time.deltaTime;
            if (mTimer <= 0.0f)
                break;
        }

        mTimer = 0.0f;
        _UpdateLabel();

        if (mOnCountdownEndDelegate != null)
            mOnCountdownEndDelegate();

        mIsUpdating = false;

        gameObject.SetActive(false);
    }

    private void _UpdateLabel()
    {
        // Rounds up, so 75.3 seconds becomes 76 and shows "1:16", 45.2 shows "46", 0.4 shows "1",
        // and "0" appears only after the loop ends.
        int lTotalSecond = Mathf.CeilToInt(mTimer);
        int lMinute = lTotalSecond / 60;
        int lSecond = lTotalSecond % 60;

        if (lMinute > 0)
            vUILabel.text = string.Format("{0}:{1:00}", lMinute, lSecond);
        else
            vUILabel.text = lSecond.ToString();
    }
}
