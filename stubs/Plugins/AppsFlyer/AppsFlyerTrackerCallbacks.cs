// Stand-in for the AppsFlyer plugin's tracker callbacks object as the game customised it: events
// are logged, nothing is sent; the played-stages events are kept in PlayerPrefs so each goes once.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	static AppsFlyerTrackerCallbacks sMain;

	public static AppsFlyerTrackerCallbacks main
	{
		get
		{
			if (sMain == null) {
				var lObject = new GameObject("AppsFlyerTrackerCallbacks");
				DontDestroyOnLoad(lObject);
				sMain = lObject.AddComponent<AppsFlyerTrackerCallbacks>();
			}
			return sMain;
		}
	}

	public bool aIsPlayed3Stages { get { return PlayerPrefs.GetInt("AF_Played3Stages", 0) == 1; } }
	public bool aIsPlayed5Stages { get { return PlayerPrefs.GetInt("AF_Played5Stages", 0) == 1; } }
	public bool aIsPlayed10Stages { get { return PlayerPrefs.GetInt("AF_Played10Stages", 0) == 1; } }

	void Awake()
	{
		if (sMain == null) sMain = this;
	}

	public void SetEvent_Played3Stages() { _TrackPlayed("AF_Played3Stages"); }
	public void SetEvent_Played5Stages() { _TrackPlayed("AF_Played5Stages"); }
	public void SetEvent_Played10Stages() { _TrackPlayed("AF_Played10Stages"); }

	public void TrackPurchaseEvent(string pProductId, string pPrice)
	{
		Debug.Log("[AppsFlyer] purchase " + pProductId + " " + pPrice);
	}

	void _TrackPlayed(string pEvent)
	{
		PlayerPrefs.SetInt(pEvent, 1);
		PlayerPrefs.Save();
		Debug.Log("[AppsFlyer] event " + pEvent);
	}
}
