// Stand-in for Google Analytics for Unity v3: hits are logged, nothing is sent.
using UnityEngine;

/// <summary>
/// Every method here only writes to the Unity log; the plugin queues hits and sends them to Google
/// Analytics.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string bundleVersion;

	public void StartSession()
	{
		Debug.Log("[GA] session started, version " + bundleVersion);
	}

	public void DispatchHits()
	{
		Debug.Log("[GA] hits dispatched");
	}

	public void LogScreen(AppViewHitBuilder builder)
	{
		Debug.Log("[GA] screen " + builder.mScreenName);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("[GA] event " + builder.mCategory + "/" + builder.mAction + "/" + builder.mLabel + "/" + builder.mValue);
	}
}

public class AppViewHitBuilder
{
	internal string mScreenName;

	public AppViewHitBuilder SetScreenName(string s) { mScreenName = s; return this; }
}

public class EventHitBuilder
{
	internal string mCategory, mAction, mLabel;
	internal long mValue;

	public EventHitBuilder SetEventCategory(string s) { mCategory = s; return this; }
	public EventHitBuilder SetEventAction(string s) { mAction = s; return this; }
	public EventHitBuilder SetEventLabel(string s) { mLabel = s; return this; }
	public EventHitBuilder SetEventValue(long v) { mValue = v; return this; }
}
