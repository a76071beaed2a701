// Stand-in for the Google Play Games plugin (GooglePlayGames): activating and signing out only log.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		public static PlayGamesPlatform Instance
		{
			get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("[PlayGames] activated");
			return Instance;
		}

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
