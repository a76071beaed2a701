/*
 * Adapts Unity's Social API, with the Google Play Games platform activated, to the IGameCenter
 * interface for logging in, reporting achievements and scores, and opening the platform UIs. Login
 * starts an asynchronous authentication whose callback sets mIsLogined. Every report and UI call
 * is dropped until that flag is true. Awake fills an achievement id table indexed by the
 * GameCenter.Achievement enum. LoadAchievement caches the platform's achievement states, which
 * ReportAchievement reads to skip ids already completed. Each report callback is forwarded to an
 * optional delegate property.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GoogleLeaderboard : MonoBehaviour, IGameCenter
{
	// constructer
	public GoogleLeaderboard() { }

	// mono
	private void Awake() {
		// A missing vGameCenter is only logged; Awake carries on and builds the id table anyway.
		if (vGameCenter == null) {
			Logger.LogError("vGameCenter is empty - " + this);
		}

		// Sized to the enum's member count, so each member's int value indexes one slot. Any
		// inspector-assigned array is replaced here.
		vAchievementIds = new string[System.Enum.GetValues(typeof(GameCenter.Achievement)).Length];
		vAchievementIds[(int)GameCenter.Achievement.Win_1] = "YOUR_ACHIEVEMENT_ID_COIN";
		vAchievementIds[(int)GameCenter.Achievement.Win_40] = "YOUR_ACHIEVEMENT_ID_ROCKET";
		vAchievementIds[(int)GameCenter.Achievement.Win_90] = "YOUR_ACHIEVEMENT_ID_TOKEN";
		vAchievementIds[(int)GameCenter.Achievement.Win_150] = "YOUR_ACHIEVEMENT_ID_KEY_HOOK";
		vAchievementIds[(int)GameCenter.Achievement.Win_300] = "YOUR_ACHIEVEMENT_ID_INVITE";
		vAchievementIds[(int)GameCenter.Achievement.Win_600] = "YOUR_ACHIEVEMENT_ID_DONT_BREAK_THE_MATCH";
		vAchievementIds[(int)GameCenter.Achievement.Win_1000] = "YOUR_ACHIEVEMENT_ID_SWEET_CHASER";
		vAchievementIds[(int)GameCenter.Achievement.Win_1500] = "YOUR_ACHIEVEMENT_ID_GOOD_GAME";
		vAchievementIds[(int)GameCenter.Achievement.Win_2000] = "YOUR_ACHIEVEMENT_ID_DIFFICULTY_JUMP";
		vAchievementIds[(int)GameCenter.Achievement.Win_3000] = "YOUR_ACHIEVEMENT_ID_DONBAL_MASTER";
		vAchievementIds[(int)GameCenter.Achievement.Win_4000] = "YOUR_ACHIEVEMENT_ID_DONBAL_KING";

		// Every null slot is logged, not just the first, which catches an enum member added
		// without an id above.
		for (int iAchivement = 0; iAchivement < vAchievementIds.Length; iAchivement++) {
			if(vAchievementIds[iAchivement] == null) {
				Logger.LogError("vAchievementIds[iAchivement] is empty - " + this);
			}
		}
	}

	// interface
	public void Login() {
		// Activate makes Play Games the Social.Active platform, so it must run before
		// Authenticate. The result arrives later in _OnAuthenticate.
		PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(_OnAuthenticate);
	}

	public void Logout() {
        // The cached vAchievements array is kept after sign-out; only the login flag is cleared.
        PlayGamesPlatform.Instance.SignOut();
		mIsLogined = false;
	}

	public void LoadAchievement(System.Action pAfterAction) {
		// Replaces the cache with whatever array the platform returns. pAfterAction runs only
		// after the cache is set, and may be null.
		Social.LoadAchievements (achievements => {
			vAchievements = achievements;

			for (int iAchivement = 0; iAchivement < achievements.Length; iAchivement++) {
				Logger.Log("load achievement - " + achievements[iAchivement].id + " - " + achievements[iAchivement].completed);
			}

			if (pAfterAction != null) {
				pAfterAction();
			}
		});
	}

	public void ReportAchievement(GameCenter.Achievement pAchievement) {
		if (!mIsLogined) {
			return;
		}

		// vAchievements stays null until LoadAchievement has completed, so the completed check is
		// skipped before that point.
		for (int iAchivement = 0; vAchievements != null && iAchivement < vAchievements.Length; iAchivement++) {
			// Achievements are matched by id string. A matching entry that is not completed falls
			// through to the report below.
			if (vAchievementIds[(int)pAchievement] == vAchievements[iAchivement].id && vAchievements[iAchivement].completed) {
				return;
			}
		}

		// Progress 100 marks the achievement fully unlocked. The callback then reloads the cache.
		Social.ReportProgress(vAchievementIds[(int)pAchievement], 100, _OnReportProgress);
	}

	public void ReportScore(GameCenter.Leaderboard pLeaderboard, int pScore) {
		if (!mIsLogined) {
			return;
		}

		// vLeaderboardIds is filled only from the inspector, indexed by the leaderboard enum's int
		// value.
		Social.ReportScore(pScore, vLeaderboardIds[(int)pLeaderboard], _OnReportScore);
	}

    public void ShowAchievementsUi() {
		if (!mIsLogined) {
			return;
		}

        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUi() {
		if (!mIsLogined) {
			return;
		}

        Social.ShowLeaderboardUI();
    }

	// private
	private void _OnAuthenticate(bool pIsSuccess) {
		// A failed authentication also clears the flag, so a retry that fails logs the user out.
		mIsLogined = pIsSuccess;

		if(aOnAuthenticateDelegate != null)
			aOnAuthenticateDelegate(pIsSuccess);
	}

	private void _OnReportProgress(bool pIsSuccess) {
		// Refreshes the cache even when the report failed, so the next ReportAchievement compares
		// against current completion states.
		LoadAchievement(null);

		if(aOnReportProgressDelegate != null)
			aOnReportProgressDelegate(pIsSuccess);
	}

	private void _OnReportScore(bool pIsSuccess) {
		if(aOnReportScoreDelegate != null)
			aOnReportScoreDelegate(pIsSuccess);
	}

	// property
	public bool aIsLogined { get { return mIsLogined; } }

	// - delegate
	public GameCenter.OnAuthenticateDelegate  aOnAuthenticateDelegate { get; set; }
	public GameCenter.OnReportProgressDelegate aOnReportProgressDelegate { get; set; }
	public GameCenter.OnReportScoreDelegate aOnReportScoreDelegate { get; set; }

	// inspector
	public GameCenter vGameCenter;
	public string[] vAchievementIds;
	public string[] vLeaderboardIds;

    // member variable
	private bool mIsLogined;
	/// <summary>
	/// Null until the first LoadAchievement completes.
	/// </summary>
	public IAchievement[] vAchievements;
}
