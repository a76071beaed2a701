/*
 * Registers the player with a promotion server, downloads a JSON list of other-game entries, turns
 * each into a MoreGameInfo record and loads its image and icon textures, caching the files on
 * disk. The work runs as one coroutine started from Start: it waits each frame until the network
 * is connected and a member id exists, then runs the login, list and texture stages in that order.
 * Each stage is guarded by its own flag, so a completed stage is skipped if the coroutine runs
 * again. aIsValid turns true and the downloaded delegate fires only after all three stages finish.
 * A separate timer coroutine fires and clears the movie-ended delegate.
 */
using System;
using System.Runtime;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GameMoreGame : MonoBehaviour
{
	//-----------------------------------------------------------------------------------------------------
	public GameManager vManager;
	/// <summary>
	/// Cleared and refilled by the list stage; the texture fields of each entry stay null until the
	/// texture stage fills them.
	/// </summary>
	public List<MoreGameInfo> vMoreGameInfoList;

	/// <summary>
	/// Set true only after the login request returns without an error.
	/// </summary>
	private bool mIsLogin;
	/// <summary>
	/// Set true once parsing is attempted, even when parsing throws partway.
	/// </summary>
	private bool mIsDownloadedList;
	private bool mIsDownloadedResources;

	//-----------------------------------------------------------------------------------------------------
	public enum MoreGameServer
	{
		Develop,
		Live
	};

	//-----------------------------------------------------------------------------------------------------
	public enum MovieType
	{
		None,
		Stream,
		Youtube
	};

	//-----------------------------------------------------------------------------------------------------
	public MoreGameServer vMoreGameServer = MoreGameServer.Live;

	//-----------------------------------------------------------------------------------------------------
	private static readonly string cLoginApiMemberIdPrefix_Develop = "http://promo-dev.example/:more_Web/setUserApp?member_id=";
	private static readonly string cLoginApiMemberIdPrefix_Live = "http://promo-live.example/:more_Web/setUserApp?member_id=";
	private static readonly string cLoginApiAppIdPrefix_Develop = "&app_id=";
	private static readonly string cLoginApiAppIdPrefix_Live = "&app_id=";
	private static readonly string cDownloadApiAppIdPrefix_Develop = "http://promo-dev.example/:more_Web/index?app_id=";
	private static readonly string cDownloadApiAppIdPrefix_Live = "http://promo-live.example/:more_Web/index?app_id=";
	private static readonly string cDownloadApiLocalePrefix = "&locale=";
	private static readonly string cDownloadApiAdsetTypePrefix = "&adset_type=";
	private static readonly string cDownloadApiMemberIdPrefix = "&member_id=";

	//-----------------------------------------------------------------------------------------------------
	[Serializable]
	public class MoreGameInfo
	{
		public int vAppId;
		public int vMaterialId;

		public MoreGameMgr.PanelType vPanelType;

		public MovieType vMovieType;
		public string vMovieUrl;
		public string vImageUrl;
		public string vIconUrl;
		public string vLinkText;
		public string vAndroidLinkUrl;
		public string vAppleLinkUrl;

		public Texture2D vImageTexture;
		public Texture2D vIconTexture;
	};

	//-----------------------------------------------------------------------------------------------------
	public delegate void OnMoreGameDownloadedDelegate();
	public delegate void OnMoreGameMovieEndedDelegate();

	//-----------------------------------------------------------------------------------------------------
	// Property.
	public bool aIsValid { get; private set; }
	public OnMoreGameDownloadedDelegate aOnMoreGameDownloadedDelegate { get; set; }
	public OnMoreGameMovieEndedDelegate aOnMoreGameMovieEndedDelegate { get; set; }

	//-----------------------------------------------------------------------------------------------------
	private void Awake()
	{
		// Only logs; later code reads vManager without a check and would throw if it is null.
		if (vManager == null)
		{
			Logger.LogError("vManager is empty - " + this);
		}

		vMoreGameInfoList = new List<MoreGameInfo>();
		mIsLogin = false;
		mIsDownloadedList = false;
		mIsDownloadedResources = false;

		aIsValid = false;
	}

	//-----------------------------------------------------------------------------------------------------
	private void Start()
	{
		// Starts the download once per component; nothing else in this class starts it.
		if (!aIsValid)
		{
			StartCoroutine(_DownloadMoreGameInfo());
		}
	}

	//-----------------------------------------------------------------------------------------------------
	// Callback.
	//-----------------------------------------------------------------------------------------------------
	public void RegisterMovieEndEvent(OnMoreGameMovieEndedDelegate pOnMoreGameMovieEndedDelegate, float pWaitingDelay)	
	{
		// Handlers combine with +=, and every call starts its own timer. The first timer to finish
		// invokes all handlers registered so far and clears them. For example, register A with a 5
		// second delay and then B with 2 seconds: both run at 2 seconds, and nothing runs at 5.
		aOnMoreGameMovieEndedDelegate += pOnMoreGameMovieEndedDelegate;

		StartCoroutine(_WaitMovieEnd(pWaitingDelay));
	}

	//-----------------------------------------------------------------------------------------------------
	// Coroutine.
	//-----------------------------------------------------------------------------------------------------
	private IEnumerator _DownloadMoreGameInfo()
	{
		yield return null;

		Logger.LogWarning("_DownloadMoreGameInfo() vManager.vBribevelPlus.aBribevelLoginInfo is Null? =" + (vManager.vBribevelPlus.aBribevelLoginInfo == null));

		// Polls once per frame with no timeout until the connection is up and the login info holds
		// a non-empty member id.
		while (!GameManager.main.vHttpNetwork.aIsConnected || vManager.vBribevelPlus.aBribevelLoginInfo == null || string.IsNullOrEmpty(vManager.vBribevelPlus.aBribevelLoginInfo.aMemberId))
		{
			yield return null;
		}

		if (!mIsLogin)
		{
			// The URL is the server prefix, then the member id, then the app id parameter. Only
			// the error field of the response is checked; its body is ignored.
			string lLoginRequestString = (vMoreGameServer != MoreGameServer.Live ? cLoginApiMemberIdPrefix_Develop : cLoginApiMemberIdPrefix_Live) + vManager.vBribevelPlus.aBribevelLoginInfo.aMemberId + (vMoreGameServer != MoreGameServer.Live ? cLoginApiAppIdPrefix_Develop : cLoginApiAppIdPrefix_Live) + vManager.vBribevelPlus.aAppId;
			using (WWW lLoginRequest = new WWW(lLoginRequestString))
			{
				yield return lLoginRequest;

				if (lLoginRequest.error != null)
				{
					// Ends the coroutine, so aIsValid stays false, the delegate is not called and
					// mIsLogin stays false.
					yield break;
				}
			}

			mIsLogin = true;
		}

		if (!mIsDownloadedList)
		{
			// The query carries the app id, a locale taken from aRegNation, the fixed adset type
			// "MC" and the member id.
			string lInfoRequestString = (vMoreGameServer != MoreGameServer.Live ? cDownloadApiAppIdPrefix_Develop : cDownloadApiAppIdPrefix_Live) + vManager.vBribevelPlus.aAppId + cDownloadApiLocalePrefix + vManager.vBribevelPlus.aBribevelLoginInfo.aRegNation + cDownloadApiAdsetTypePrefix + "MC" + cDownloadApiMemberIdPrefix + vManager.vBribevelPlus.aBribevelLoginInfo.aMemberId;
			string lInfoJsonString;
			using (WWW lInfoRequest = new WWW(lInfoRequestString))
			{
				yield return lInfoRequest;

				if (lInfoRequest.error != null)
				{
					yield break;
				}

				// Turns JSON-escaped "\/" into "/" so the URLs read later are plain strings.
				lInfoJsonString = lInfoRequest.text.Replace(@"\/", "/");
			}

			// A parse failure is only logged. Entries added before the exception stay in the list,
			// and the stage is still marked done below.
			try
			{
				CombatJson.JSONObject lContent = new CombatJson.JSONObject(lInfoJsonString);

				CombatJson.JSONObject lContentList = lContent["content_list"];
				vMoreGameInfoList.Clear();
				for (int iContent = 0; iContent < lContentList.Count; iContent++)
				{
					CombatJson.JSONObject lContentInfo = lContentList.list[iContent];

					MoreGameInfo lInfo = new MoreGameInfo();
					lInfo.vAppId = (int)lContentInfo["app_id"].n;
					lInfo.vMaterialId = (int)lContentInfo["material_id"].n;

					string lMovieType = lContentInfo["material_type"].s;
					// "mov" maps to Stream and "you" to Youtube. Any other material type maps to
					// None with an empty movie URL.
					if (lMovieType == "mov")
					{
						lInfo.vMovieType = MovieType.Stream;
						lInfo.vMovieUrl = lContentInfo["material_link"].s;
					}
					else if (lMovieType == "you")
					{
						lInfo.vMovieType = MovieType.Youtube;
						lInfo.vMovieUrl = lContentInfo["material_link"].s;
					}
					else
					{
						lInfo.vMovieType = MovieType.None;
						lInfo.vMovieUrl = string.Empty;
					}

					lInfo.vImageUrl = lContentInfo["thumbnail_url"].s;
					lInfo.vIconUrl = lContentInfo["icon_url"].s;
					lInfo.vLinkText = lContentInfo["link_text"].s;
					// This is a lowercase substring test, and "download" is checked before "soon".
					// So "Download Soon" gives Download, "Coming soon" gives CommingSoon, and
					// anything else gives Link.
					string lLowerLiknText = lInfo.vLinkText.ToLower();
					if (lLowerLiknText.Contains("download"))
					{
						lInfo.vPanelType = MoreGameMgr.PanelType.Download;
					}
					else if (lLowerLiknText.Contains("soon"))
					{
						lInfo.vPanelType = MoreGameMgr.PanelType.CommingSoon;
					}
					else
					{
						lInfo.vPanelType = MoreGameMgr.PanelType.Link;
					}
					lInfo.vAndroidLinkUrl = lContentInfo["link_url_aos"].s;
					lInfo.vAppleLinkUrl = lContentInfo["link_url_ios"].s;

					vMoreGameInfoList.Add(lInfo);
				}
			}
			catch (Exception e)
			{
				Logger.LogError("_DownloadMoreGameInfo() error:" + e);
			}

			mIsDownloadedList = true;
		}

		if (!mIsDownloadedResources)
		{
			// Textures load one at a time, the image before the icon for each entry. Entries with
			// an empty URL keep a null texture.
			for (int iInfo = 0; iInfo < vMoreGameInfoList.Count; iInfo++)
			{
				MoreGameInfo lMoreGameInfo = vMoreGameInfoList[iInfo];
				if (!string.IsNullOrEmpty(lMoreGameInfo.vImageUrl))
				{
					yield return StartCoroutine(_LoadTextureFire(lMoreGameInfo, lMoreGameInfo.vImageUrl, MoreGameResourceType.Image));
				}

				if (!string.IsNullOrEmpty(lMoreGameInfo.vIconUrl))
				{
					yield return StartCoroutine(_LoadTextureFire(lMoreGameInfo, lMoreGameInfo.vIconUrl, MoreGameResourceType.Icon));
				}
			}

			mIsDownloadedResources = true;
		}

		aIsValid = true;

		if (aOnMoreGameDownloadedDelegate != null)
		{
			aOnMoreGameDownloadedDelegate();
		}
	}

	//-----------------------------------------------------------------------------------------------------
	private enum MoreGameResourceType
	{
		Image,
		Icon
	};

	//-----------------------------------------------------------------------------------------------------
	private IEnumerator _LoadTextureFire(MoreGameInfo pMoreGameInfo, string pResourceUrl, MoreGameResourceType pResourceType)
	{
		// The cache key is only the last path segment of the URL. For example, ".../a/pic.png"
		// maps to temporaryCachePath + "/pic.png", so two URLs ending in the same name share one
		// cached file.
		string[] lUrlTokens = pResourceUrl.Split('/');
		string lImageName = lUrlTokens[lUrlTokens.Length-1];
		string lImageFilePath = Application.temporaryCachePath + "/" + lImageName;

		Texture2D lTexture = null;

		// A cached file is used whenever it exists; its age and the remote copy are not checked.
		if (File.Exists(lImageFilePath))
		{
			byte[] lFileData = File.ReadAllBytes(lImageFilePath);
			lTexture = new Texture2D(2, 2); // (width=2, height=2)
			lTexture.LoadImage(lFileData); // will automatically resize the texture dimensions
		}
		else
		{
			using (WWW lWWW = new WWW(pResourceUrl))
			{
				yield return lWWW;

				// On a failed download the texture stays null and is still assigned below,
				// replacing any earlier texture in that field.
				if (lWWW.error != null)
				{
					Logger.LogError("lWWW.error=" + lWWW.error);
				}
				else
				{
					lTexture = lWWW.texture;
				}
			}

			// Only successful downloads are written, always encoded as PNG whatever the source
			// format was.
			if (lTexture != null)
			{
				byte[] lFileData = lTexture.EncodeToPNG();
				File.WriteAllBytes(lImageFilePath, lFileData);
			}
		}

		switch (pResourceType)
		{
			case MoreGameResourceType.Image:
				pMoreGameInfo.vImageTexture = lTexture;
				break;
			case MoreGameResourceType.Icon:
				pMoreGameInfo.vIconTexture = lTexture;
				break;
		}
	}

	// ---------------------------
	private IEnumerator _WaitMovieEnd(float pWaitingDelay)
	{
		// realtimeSinceStartup is not scaled by Time.timeScale, so the wait keeps running while
		// the game is paused through timeScale.
		float lWaitTime = Time.realtimeSinceStartup + pWaitingDelay;

		while (Time.realtimeSinceStartup < lWaitTime)
		{
			yield return null;
		}

		if (aOnMoreGameMovieEndedDelegate != null)
		{
			aOnMoreGameMovieEndedDelegate();
			aOnMoreGameMovieEndedDelegate = null;	// Release.
		}
	}
}
