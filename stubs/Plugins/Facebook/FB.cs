// Stand-in for the Facebook SDK for Unity (Facebook.Unity), on a desktop player: init succeeds, login answers as a
// signed-in user whose id and token are made for this device, the friend list is empty, a share
// is posted, requests and invites find nobody to go to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }
	public enum OGActionType { NONE }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// Here onInitComplete runs before Init returns and onHideUnity is never called;
		/// authResponse is ignored.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("[FB] app activated");
		}

		/// <summary>
		/// No dialog is shown and the permissions are ignored, so every call succeeds, unlike the
		/// SDK, where the user can cancel the login.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), DeviceUserId());
			Answer(callback, new Result(new Dictionary<string, object> {
				{ "user_id", AccessToken.CurrentAccessToken.UserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString } }));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Nothing is sent to the Graph API; method and formData are ignored, and the answer is
		/// made locally from the current token.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			if (!IsLoggedIn) { Answer(callback, new Result("not logged in")); return; }
			if (query.StartsWith("/me/friends"))
				Answer(callback, new Result(new Dictionary<string, object> { { "data", new List<object>() } }));
			else
				Answer(callback, new Result(new Dictionary<string, object> {
					{ "id", AccessToken.CurrentAccessToken.UserId }, { "short_name", "Player" }, { "locale", Locale() } }));
		}

		/// <summary>
		/// Always answers cancelled, whatever the arguments, where the SDK would show the request
		/// dialog.
		/// </summary>
		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, Result.Cancel());
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			if (!IsLoggedIn) { Answer(callback, new Result("not logged in")); return; }
			Answer(callback, new Result(new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId + "_" + DateTime.UtcNow.Ticks } }));
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Answer(callback, new Result(new Dictionary<string, object>()));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Answer(callback, Result.Cancel());
			}

			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				Answer(callback, new Result(new Dictionary<string, object>()));
			}

			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				if (!IsLoggedIn) { Answer(callback, new Result("not logged in")); return; }
				AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), AccessToken.CurrentAccessToken.UserId);
				Answer(callback, new Result(new Dictionary<string, object> { { "access_token", AccessToken.CurrentAccessToken.TokenString } }));
			}
		}

		static void Answer<T>(FacebookDelegate<T> pCallback, Result pResult) where T : IResult
		{
			if (pCallback != null) pCallback((T)(IResult)pResult);
		}

		// The user id of this device's account: digits from a hash of the machine and user name.
		static string DeviceUserId()
		{
			var lHash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			return (BitConverter.ToUInt64(lHash, 0) % 1000000000000000UL).ToString("D15");
		}

		static string Locale()
		{
			string lName = CultureInfo.CurrentCulture.Name;
			return lName.Contains("-") ? lName.Replace('-', '_') : "en_US";
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string pTokenString, string pUserId)
		{
			TokenString = pTokenString;
			UserId = pUserId;
		}
	}

	public static class Constants
	{
		/// <summary>
		/// Fixed false here; the SDK reports true on mobile platforms.
		/// </summary>
		public static bool IsMobile { get { return false; } }
	}
}
