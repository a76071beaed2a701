/*
 * Keeps one persistent instance that drives Time.timeScale and a running clock. Every scale change
 * goes through UpdateTimeScale, which combines a pause flag, an acceleration mode and a debug
 * multiplier that is set while either of two keys is held. Update advances the caller-set
 * aSyncTime by the real time elapsed since its last set, and GetRemainTime and IsAvailableTime
 * measure against it.
 */
using UnityEngine;
using System;

public class TimeUtil : MonoBehaviour
{
    public KeyCode vSlowTimeKeyCode = KeyCode.LeftShift;
    public KeyCode vFastTimeKeyCode = KeyCode.Space;
    public float vSlowTimeScale = 0.1f;
    public float vFastTimeScale = 5.0f;

    private static TimeUtil sInstance;

    private DateTime mSyncTime;
    private DateTime mPreSyncTime;

    private bool mIsTimePaused;
    private bool mIsTimeAcceled;
    private bool mIsDebugTimeAcceled;
    private float mAccelTimeScale = 1.0f;
    private float mDebugAccelTimeScale = 1.0f;
    private float mNormalTimeScale = 1.0f;

    public static TimeUtil get
    {
        get
        {
            // Creates a host only in play mode, so in edit mode this can return null; AddComponent
            // already runs Awake, and OnCreate repeats its registration.
            if (sInstance == null && Application.isPlaying)
            {
                GameObject lGameObject = new GameObject();
                TimeUtil lInstance = lGameObject.AddComponent<TimeUtil>();
                lInstance.OnCreate();
            }

            return sInstance;
        }
    }

    public static bool valid
    {
        // Checks for an instance without creating one.
        get { return sInstance != null; }
    }

    public DateTime aSyncTime
    {
        get { return this.mSyncTime; }
        set
        {
            this.mSyncTime = value;
            // Records the real clock time of each set; Update measures the next elapsed span from
            // it.
            this.mPreSyncTime = System.DateTime.Now;
        }
    }

    public bool aIsTimePaused
    {
        get { return this.mIsTimePaused; }
    }

    public bool aIsTimeAcceled
    {
        get { return this.mIsTimeAcceled; }
    }

    public float aNormalTimeScale
    {
        get { return this.mNormalTimeScale; }
        set
        {
            this.mNormalTimeScale = value;
            this.UpdateTimeScale();
        }
    }


    public float aAccelTimeScale
    {
        // Reads include the debug multiplier while it is on; writes store only the base, which
        // applies only during acceleration.
        get { return this.mAccelTimeScale * (this.mIsDebugTimeAcceled ? this.mDebugAccelTimeScale : 1.0f); }
        set
        {
            this.mAccelTimeScale = value;
            this.UpdateTimeScale();
        }
    }

    void Awake()
    {
        if (sInstance == null)
        {
            OnCreate();
        }
        else if (sInstance != this)
        {
            // A later duplicate destroys its whole GameObject, so the first registered instance is
            // the one that persists.
            DestroyObject(this.gameObject);
            return;
        }
    }

    void OnCreate()
    {
        sInstance = this;
        if (Application.isPlaying)
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    void Update()
    {
        // DateTime.Now ignores timeScale; if the clock was set at real time R, a frame at R+0.016s
        // adds 0.016s and moves R there.
        TimeSpan lTimespan = System.DateTime.Now - this.mPreSyncTime;
        this.aSyncTime = this.aSyncTime + lTimespan;

        // Both keys share one debug multiplier: the latest press wins, and releasing either turns
        // debug scaling off.
        if (Input.GetKeyDown(this.vSlowTimeKeyCode))
        {
            this.DebugAccelTime(this.vSlowTimeScale);
        }
        else if (Input.GetKeyUp(this.vSlowTimeKeyCode))
        {
            this.DebugAccelTime(false);
        }

        if (Input.GetKeyDown(this.vFastTimeKeyCode))
        {
            this.DebugAccelTime(this.vFastTimeScale);
        }
        else if (Input.GetKeyUp(this.vFastTimeKeyCode))
        {
            this.DebugAccelTime(false);
        }
    }

    public void PauseTime(bool pIsTimePaused)
    {
        this.mIsTimePaused = pIsTimePaused;
        this.UpdateTimeScale();
    }

    public void AccelTime(float pAccelTimeScale)
    {
        this.mIsTimeAcceled = true;
        this.mAccelTimeScale = pAccelTimeScale;
        this.UpdateTimeScale();
    }

    public void AccelTime(bool pIsTimeAcceled)
    {
        this.mIsTimeAcceled = pIsTimeAcceled;
        this.UpdateTimeScale();
    }

    public void DebugAccelTime(float pDebugAccelTimeScale)
    {
        this.mIsDebugTimeAcceled = true;
        this.mDebugAccelTimeScale = pDebugAccelTimeScale;
        this.UpdateTimeScale();
    }

    public void DebugAccelTime(bool pIsDebugTimeAcceled)
    {
        this.mIsDebugTimeAcceled = pIsDebugTimeAcceled;
        this.UpdateTimeScale();
    }

    public void UpdateTimeScale()
    {
        // Pause gives 0; acceleration 2 with debug 0.1 gives 0.2; with no flags the result is the
        // normal scale, 1 by default.
        Time.timeScale = this.mIsTimePaused ? 0.0f : ((this.mIsTimeAcceled ? this.mAccelTimeScale : this.mNormalTimeScale) * (this.mIsDebugTimeAcceled ? this.mDebugAccelTimeScale : 1.0f));
    }

    public TimeSpan GetRemainTime(DateTime pStartTime, DateTime pEndTime)
    {
        // Negative when the end precedes the start.
        return pEndTime - pStartTime;
    }

    public TimeSpan GetRemainTime(DateTime pEndTime)
    {
        return pEndTime - this.aSyncTime;
    }
    
    public static DateTime ConvertStrToDateTime(string strTime)
    {
        // Fixed-width digits: characters 0-3 are the year, 4-5 the month, 6-7 the day, 8-9 the
        // hour, 10-11 the minute and 12-13 the second. Fewer than 14 characters throws
        // ArgumentOutOfRangeException, and non-numeric fields throw FormatException.
        int lYear = Convert.ToInt32(strTime.Substring(0, 4));
        int lMonth = Convert.ToInt32(strTime.Substring(4, 2));
        int lDay = Convert.ToInt32(strTime.Substring(6, 2));
        int lHour = Convert.ToInt32(strTime.Substring(8, 2));
        int lMinute = Convert.ToInt32(strTime.Substring(10, 2));
        int lSecond = Convert.ToInt32(strTime.Substring(12, 2));

        return new DateTime(lYear, lMonth, lDay, lHour, lMinute, lSecond);
    }

    public static DateTime ConvertStrToDateTimeInClient(string strTime)
    {
        char[] lSeparator = new char[] { '/', ' ', ':', '-' };
        // Fields are taken in order, so any mix of the four separators works. Adjacent separators
        // yield an empty field that Convert.ToInt32 rejects, and fewer than six fields throw
        // IndexOutOfRangeException.
        string[] lTempTimeData = strTime.Split(lSeparator);

        int lYear = Convert.ToInt32(lTempTimeData[0]);
        int lMonth = Convert.ToInt32(lTempTimeData[1]);
        int lDay = Convert.ToInt32(lTempTimeData[2]);
        int lHour = Convert.ToInt32(lTempTimeData[3]);
        int lMinute = Convert.ToInt32(lTempTimeData[4]);
        int lSecond = Convert.ToInt32(lTempTimeData[5]);

        return new DateTime(lYear, lMonth, lDay, lHour, lMinute, lSecond);
    }

    public bool IsAvailableTime(DateTime pStartTime, DateTime pEndTime)
    {
        // Inclusive at both ends.
        if (pStartTime <= this.aSyncTime && pEndTime >= this.aSyncTime)
        {
            return true;
        }

        return false;
    }
}
