// Stand-in for the Fyber Unity SDK (FyberPlugin): every ad asked for is available, and once
// started it is shown and reported finished; the virtual currency answers no new coins.
using System;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat { OFFER_WALL, REWARDED_VIDEO, BANNER }
	public enum AdStatus { OK }

	public class Fyber
	{
		string mAppId;

		public static Fyber With(string appId)
		{
			return new Fyber { mAppId = appId };
		}

		/// <summary>
		/// The token is ignored and not kept.
		/// </summary>
		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public Settings Start()
		{
			Debug.Log("[Fyber] started for app " + mAppId);
			return new Settings();
		}
	}

	public class Settings { }

	public static class User
	{
		public static void SetGdprConsent(bool consent)
		{
			Debug.Log("[Fyber] GDPR consent " + consent);
		}
	}

	public static class FyberCallback
	{
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
		public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;
		public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;
		public static event Action<BannerAd> BannerAdClicked;
		public static event Action<BannerAd, string> BannerAdError;
		public static event Action<BannerAd> BannerAdLeftApplication;
		public static event Action<BannerAd> BannerAdLoaded;

		internal static void OnAdAvailable(Ad pAd) { if (AdAvailable != null) AdAvailable(pAd); }
		internal static void OnAdStarted(Ad pAd) { if (AdStarted != null) AdStarted(pAd); }
		internal static void OnAdFinished(AdResult pResult) { if (AdFinished != null) AdFinished(pResult); }
		internal static void OnBannerAdLoaded(BannerAd pAd) { if (BannerAdLoaded != null) BannerAdLoaded(pAd); }
		internal static void OnVirtualCurrencySuccess(VirtualCurrencyResponse pResponse) { if (VirtualCurrencySuccess != null) VirtualCurrencySuccess(pResponse); }
	}

	public class Ad
	{
		public AdFormat AdFormat { get; private set; }

		internal Ad(AdFormat pAdFormat) { AdFormat = pAdFormat; }

		/// <summary>
		/// Raises started and then, for a banner, loaded, or otherwise finished with status OK and
		/// message CLOSE_FINISHED, all before Start returns; the SDK shows the ad and reports when
		/// the user closes it.
		/// </summary>
		public void Start()
		{
			Debug.Log("[Fyber] showing " + AdFormat);
			FyberCallback.OnAdStarted(this);
			if (AdFormat == AdFormat.BANNER)
				FyberCallback.OnBannerAdLoaded((BannerAd)this);
			else
				FyberCallback.OnAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
		}
	}

	public class BannerAd : Ad
	{
		internal BannerAd() : base(AdFormat.BANNER) { }

		public BannerAd DisplayAtBottom() { return this; }
		public void Show() { Debug.Log("[Fyber] banner shown"); }
		public void Hide() { Debug.Log("[Fyber] banner hidden"); }
		public void Destroy() { Debug.Log("[Fyber] banner destroyed"); }
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; private set; }
		public AdStatus Status { get; private set; }
		public string Message { get; private set; }

		internal AdResult(AdFormat pAdFormat, AdStatus pStatus, string pMessage)
		{
			AdFormat = pAdFormat;
			Status = pStatus;
			Message = pMessage;
		}
	}

	public class RequestError
	{
		public string Description { get; private set; }
	}

	public class Requester<T> where T : Requester<T>
	{
		public virtual void Request() { }
	}

	public class OfferWallRequester : Requester<OfferWallRequester>
	{
		public static OfferWallRequester Create() { return new OfferWallRequester(); }
		/// <summary>
		/// Each request here answers at once with an available ad, as the rewarded video and banner
		/// requesters also do; the SDK fetches from the network and can answer not available or
		/// failed.
		/// </summary>
		public override void Request() { FyberCallback.OnAdAvailable(new Ad(AdFormat.OFFER_WALL)); }
	}

	public class RewardedVideoRequester : Requester<RewardedVideoRequester>
	{
		public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }
		public override void Request() { FyberCallback.OnAdAvailable(new Ad(AdFormat.REWARDED_VIDEO)); }
	}

	public class BannerRequester : Requester<BannerRequester>
	{
		public static BannerRequester Create() { return new BannerRequester(); }
		public BannerRequester WithNetworkSize(object size) { return this; }
		public override void Request() { FyberCallback.OnAdAvailable(new BannerAd()); }
	}

	public static class FacebookNetworkBannerSizes
	{
		public static object BANNER_50 { get { return "BANNER_50"; } }
	}

	public class VirtualCurrencyRequester : Requester<VirtualCurrencyRequester>
	{
		string mCurrencyId;

		public static VirtualCurrencyRequester Create() { return new VirtualCurrencyRequester(); }
		public VirtualCurrencyRequester ForCurrencyId(string id) { mCurrencyId = id; return this; }
		public VirtualCurrencyRequester NotifyUserOnReward(bool v) { return this; }

		public override void Request()
		{
			FyberCallback.OnVirtualCurrencySuccess(new VirtualCurrencyResponse(mCurrencyId));
		}
	}

	public class VirtualCurrencyResponse
	{
		public string CurrencyId { get; private set; }
		public string CurrencyName { get { return CurrencyId; } }
		public bool DefaultCurrency { get { return true; } }
		/// <summary>
		/// Always 0 here, so a response never credits any coins.
		/// </summary>
		public double DeltaOfCoins { get { return 0; } }
		public string LatestTransactionId { get { return string.Empty; } }

		internal VirtualCurrencyResponse(string pCurrencyId) { CurrencyId = pCurrencyId; }
	}

	public class VirtualCurrencyErrorResponse
	{
		public string Type { get; private set; }
		public string Code { get; private set; }
		public string Message { get; private set; }
	}
}
