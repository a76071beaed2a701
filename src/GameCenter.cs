/*
 * Tracks win-count achievements and the sign-in state for a game service backend, keeping both in
 * PlayerPrefs. Awake wires the backend's callbacks and builds the threshold table. It then finds
 * the next threshold still to unlock, based on which keys are already stored.
 * UpdateAchievementWinCount is fed win counts: it stores a key for each newly crossed threshold,
 * reports it, and raises a persisted updated flag that ResetAchievementUpdate clears. A successful
 * sign-in loads achievements and re-reports every stored one through RefreshAllAchievements, then
 * notifies aOnAuthenticateAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCenter : MonoBehaviour
{
    //====================================================================================
    // constant - archievement

    public enum Achievement
    {
        // 업적 이름
        Win_1,
        Win_40,
        Win_90,
        Win_150,
        Win_300,
        Win_600,
        Win_1000,
        Win_1500,
        Win_2000,
        Win_3000,
        Win_4000,
    }

    /// <summary>
    /// Persisted as 1 or 0 and read back into aIsAchievementUpdated by Awake.
    /// </summary>
    private static readonly string cIsAchievementUpdatedPrefKey = "IsAchievementUpdated";
    /// <summary>
    /// Prefix joined with an Achievement name, for example Achievement.WinCount_Win_40; the mere
    /// presence of such a key marks that achievement as unlocked on this device.
    /// </summary>
    private static readonly string cAchievementWinCountPrefKey = "Achievement.WinCount_";

    private static readonly string cAuthenticatedPrefKey = "GameCenterAuthenticated";

    //====================================================================================
    // constant - leaderboard

    public enum Leaderboard
    {
        BestHeight, // 최고기록
    }

    //====================================================================================
    // delegate

    public delegate void OnAuthenticateDelegate(bool pIsSuccess);
    public delegate void OnReportProgressDelegate(bool pIsSuccess);
    public delegate void OnReportScoreDelegate(bool pIsSuccess);

    //====================================================================================
    // member variable

    public GameManager vManager;

    public GoogleLeaderboard vGoogleLeaderboard; // Google 게임센터
    public AppleGameCenter vAppleGameCenter; // Apple 게임센터

    /// <summary>
    /// Number of Achievement members, set in Awake; both loops cast indexes 0 to this count minus
    /// one back to Achievement, so the enum members must keep their default sequential values.
    /// </summary>
    private int mAchievementNameCount;

    //====================================================================================
    // prop

    public IGameCenter aInterface
    {
        // Backend that receives reports; Awake assigns the Google leaderboard component and hooks
        // the three callbacks onto it.
        get;
        private set;
    }

    /// <summary>
    /// Becomes true when UpdateAchievementWinCount unlocks something, and stays true across runs
    /// until ResetAchievementUpdate.
    /// </summary>
    public bool aIsAchievementUpdated
    {
        get;
        private set;
    }

    /// <summary>
    /// Lowest threshold not yet crossed, used as a cheap guard; int.MaxValue means every threshold
    /// has been passed.
    /// </summary>
    public int aNextAchievementWinCount
    {
        get;
        private set;
    }

    /// <summary>
    /// 게임센터 인증 여부
    /// </summary>
    /// <value><c>true</c> 이미 인증되었음; otherwise, <c>false</c> 아직 인증안됨</value>
    public bool aIsAuthenticated
    {
        // Restored from PlayerPrefs in Awake and only ever set to true here, so one success is
        // remembered on later launches even before a new sign-in.
        get;
        private set;
    }

    public int vBaseHeight = 500;
    public int vIntervalHeight = 100;

    public Dictionary<Achievement, int> aAchievementDict { get;  private set; }

    /// <summary>
    /// Called after every authentication result, success or failure, with that result.
    /// </summary>
    public Action<bool> aOnAuthenticateAction { get; set; }

    //====================================================================================
    // event

    private void Awake()
    {
        // The three checks only log; Awake keeps going, and the interface lines below use
        // vGoogleLeaderboard regardless.
        if (vManager == null)
        {
            Logger.LogError("vManager is empty - " + this);
        }

        if (vGoogleLeaderboard == null)
        {
            Logger.LogError("vGoogleLeaderboard is empty - " + this);
        }

        if (vAppleGameCenter == null)
        {
            Logger.LogError("vAppleGameCenter is empty - " + this);
        }

        aInterface = vGoogleLeaderboard; // Google 리더보드 사용

        aInterface.aOnAuthenticateDelegate = _OnAuthenticate;
        aInterface.aOnReportProgressDelegate = _OnReportProgress;
        aInterface.aOnReportScoreDelegate = _OnReportScore;

        // Thresholds are added in the same ascending order as the enum, which
        // UpdateAchievementWinCount depends on to stop at the first threshold above the win count.
        aAchievementDict = new Dictionary<Achievement, int>();
        aAchievementDict.Add(Achievement.Win_1, 1);
        aAchievementDict.Add(Achievement.Win_40, 40);
        aAchievementDict.Add(Achievement.Win_90, 90);
        aAchievementDict.Add(Achievement.Win_150, 150);
        aAchievementDict.Add(Achievement.Win_300, 300);
        aAchievementDict.Add(Achievement.Win_600, 600);
        aAchievementDict.Add(Achievement.Win_1000, 1000);
        aAchievementDict.Add(Achievement.Win_1500, 1500);
        aAchievementDict.Add(Achievement.Win_2000, 2000);
        aAchievementDict.Add(Achievement.Win_3000, 3000);
        aAchievementDict.Add(Achievement.Win_4000, 4000);
        // Stays int.MaxValue only when the last achievement already has a stored key.
        aNextAchievementWinCount = int.MaxValue;

        mAchievementNameCount = Enum.GetValues(typeof(Achievement)).Length;

        // Walks down from the highest achievement, moving the target lower for each unstored one
        // until a stored key is found. Example: with Win_1 and Win_40 stored, the values go 4000,
        // 3000 and so on down to 90, then Win_40 breaks, leaving 90. With nothing stored, the
        // target ends at 1.
        for (int vCountA = mAchievementNameCount - 1; vCountA >= 0; vCountA--)
        {
            var vAchievementName = ((Achievement)vCountA).ToString();
            var vPrefKey = cAchievementWinCountPrefKey + vAchievementName;

            if (PlayerPrefs.HasKey(vPrefKey))
            {
                break;
            }

            aNextAchievementWinCount = aAchievementDict[(Achievement)vCountA];
            Logger.LogWarning("GameCenter - awake - next win count - " + aNextAchievementWinCount);
        }
            

        aIsAchievementUpdated = PlayerPrefs.GetInt(cIsAchievementUpdatedPrefKey, 0) == 1;

        aIsAuthenticated = PlayerPrefs.GetInt(cAuthenticatedPrefKey, 0) > 0;

        aOnAuthenticateAction = null;
    }

    //====================================================================================
    // helper - achivement

    public void UpdateAchievementWinCount(int pWinCount)
    {
        // Win counts below the next target cannot unlock anything, so the scan is skipped.
        if (pWinCount < aNextAchievementWinCount)
        {
            return;
        }

        // Every threshold at or below pWinCount is visited, so one call can unlock several skipped
        // achievements at once.
        for (int vCountA = 0; vCountA < mAchievementNameCount; vCountA++)
        {
            int vAchievementWinCount = aAchievementDict[(Achievement)vCountA];

            // Example: pWinCount 95 with 90 as target; Win_1 and Win_40 are already stored, Win_90
            // is stored and reported, and Win_150 sets the target to 150 and returns.
            if (pWinCount < vAchievementWinCount)
            {
                aNextAchievementWinCount = vAchievementWinCount;
                Logger.LogWarning("UpdateAchievementWinCount - return - aNextAchievementWinCount=" + aNextAchievementWinCount);

                return;
            }

            string vPrefKey = cAchievementWinCountPrefKey + ((Achievement)(vCountA)).ToString();

            // 해당 업적 수치를 달성하지 못한 경우
            if (!PlayerPrefs.HasKey(vPrefKey))
            {
                Logger.LogWarning("UpdateAchievementWinCount - key - " + vPrefKey);
                // The stored value is just the key itself; only HasKey is ever checked, which also
                // keeps an achievement from being reported twice by this method.
                PlayerPrefs.SetString(vPrefKey, vPrefKey);

                // 해당 업적 수치 달성
                aInterface.ReportAchievement((Achievement)(vCountA));

                aIsAchievementUpdated = true;
                PlayerPrefs.SetInt(cIsAchievementUpdatedPrefKey, 1);
            }
        }

        // Reached when pWinCount is at least 4000, the highest threshold.
        aNextAchievementWinCount = int.MaxValue;
        Logger.LogWarning("aNextAchievementPlayCount=" + aNextAchievementWinCount);
    }

    //====================================================================================
    // helper - achivement

    /// <summary>
    /// report again every achievement already unlocked on this device
    /// </summary>
    public void RefreshAllAchievements()
    {
        // Re-sends every achievement that has a stored key, in enum order; nothing is written to
        // PlayerPrefs here.
        for (int vCountA = 0; vCountA < mAchievementNameCount; vCountA++)
        {
            string vPref = cAchievementWinCountPrefKey + ((Achievement)vCountA).ToString();

            if (PlayerPrefs.HasKey(vPref))
            {
                Logger.Log("RefreshAllAchievement - key - " + vPref);
                aInterface.ReportAchievement((Achievement)vCountA);
            }
        }
    }

    public void ResetAchievementUpdate()
    {
        aIsAchievementUpdated = false;
        // Clears the flag both in memory and in PlayerPrefs so it does not come back on the next
        // Awake.
        PlayerPrefs.SetInt(cIsAchievementUpdatedPrefKey, 0);
    }

    //====================================================================================
    // callback

    // 인증 Task에 대한 callback
    private void _OnAuthenticate(bool pIsSuccess)
    {
        Logger.LogWarning("_OnAuthenticate() pIsSuccess=" + pIsSuccess);
        // Only a successful sign-in sets the persisted flag; a failure leaves it as it was.
        if (pIsSuccess)
        {
            aIsAuthenticated = true;
            PlayerPrefs.SetInt(cAuthenticatedPrefKey, 1);
        }

        // 업적 로드 후 달성한 업적 다시 보고
        if (pIsSuccess)
        {
            // RefreshAllAchievements runs as the load callback, so re-reporting happens only after
            // the backend has loaded achievements.
            aInterface.LoadAchievement(RefreshAllAchievements);
        }

        if (aOnAuthenticateAction != null)
        {
            aOnAuthenticateAction(pIsSuccess);
        }
    }

    // 업적 진행도 보고 Task에 대한 callback
    private void _OnReportProgress(bool pIsSuccess)
    {
        // Report results are only logged; a failed report is not retried and its PlayerPrefs key
        // stays set.
        Logger.LogWarning("_OnReportProgress() pIsSuccess=" + pIsSuccess);
    }

    // 리더보드 점수 보고 Task에 대한 callback
    private void _OnReportScore(bool pIsSuccess)
    {
        Logger.LogWarning("_OnReportScore() pIsSuccess=" + pIsSuccess);
    }
}
