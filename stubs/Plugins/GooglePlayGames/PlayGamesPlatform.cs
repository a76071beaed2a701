// Stand-in for the Google Play Games plugin (GooglePlayGames): once activated, Social's calls come here; the device's
// player signs in, reported achievements are kept in memory and the achievements UI logs them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		class Achievement : IAchievement { public bool completed { get; set; } public string id { get; set; } }
		readonly Dictionary<string, Achievement> mAchievements = new Dictionary<string, Achievement>();

		static PlayGamesPlatform sInstance;

		public static PlayGamesPlatform Instance
		{
			get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("[PlayGames] activated");
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }
		/// <summary>
		/// Always signs in, calling back true at once; with the plugin, sign-in can fail or need
		/// the user.
		/// </summary>
		public void Authenticate(Action<bool> callback) { Debug.Log("[PlayGames] signed in"); callback(true); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback(mAchievements.Values.ToArray<IAchievement>()); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			mAchievements[achievementID] = new Achievement { id = achievementID, completed = progress >= 100 };
			Debug.Log("[PlayGames] achievement " + achievementID + " " + progress + "%");
			callback(true);
		}

		/// <summary>
		/// The score is only logged and the callback gets true; nothing is sent to a leaderboard.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("[PlayGames] score " + score + " on " + board); callback(true); }
		/// <summary>
		/// Logs instead of showing the achievements screen.
		/// </summary>
		public void ShowAchievementsUI() { Debug.Log("[PlayGames] achievements: " + (mAchievements.Count == 0 ? "none unlocked" : string.Join(", ", mAchievements.Values.Select(a => a.id + (a.completed ? " (unlocked)" : ""))))); }
		public void ShowLeaderboardUI() { Debug.Log("[PlayGames] leaderboards shown"); }

		public void SignOut()
		{
			Debug.Log("[PlayGames] signed out");
		}
	}

	public class PlayGamesUserProfile
	{
		protected string mDisplayName, mPlayerId, mAvatarUrl;

		protected internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			mDisplayName = displayName;
			mPlayerId = playerId;
			mAvatarUrl = avatarUrl;
		}
	}
}
