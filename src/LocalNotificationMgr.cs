using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Local push notifications, set when the app quits or pauses after the lobby's data came in and
/// cancelled on return: one when each treasure box finishes opening, one for the next morning.
/// Pushes that fall into the night move to the morning. The device's notification centre is not
/// here: a set notification is kept in the list and logged.
/// </summary>
public class LocalNotificationMgr : MonoBehaviour
{
	private const string cPushAllowPrefKey = "LocalPushAllow";

	private List<KeyValuePair<DateTime, string>> mNotifications = new List<KeyValuePair<DateTime, string>>();

	public bool aIsPushAllow
	{
		get { return PlayerPrefs.GetInt(cPushAllowPrefKey, 1) == 1; }
		set { PlayerPrefs.SetInt(cPushAllowPrefKey, value ? 1 : 0); }
	}

	public bool aIsRecvPacket { get; set; }

	void OnApplicationPause(bool pPause)
	{
		if (pPause)
		{
			QuitNotiSetting();
		}
		else
		{
			CancelNotification();
		}
	}

	public void CancelNotification()
	{
		if (mNotifications.Count > 0)
		{
			Logger.Log("CancelNotification " + mNotifications.Count + " - " + this);
		}
		mNotifications.Clear();
	}

	public void QuitNotiSetting()
	{
		CancelNotification();
		if (!aIsPushAllow || !aIsRecvPacket)
		{
			return;
		}

		LocalPushConfig lConfig = LocalPushConfig.get;
		GameUserData lUserData = GameManager.main.vUserData;
		for (int i = 0; i < lUserData.GetBoxDictCount(); i++)
		{
			GameUserData.GameBoxRewardData lBox = lUserData.GetBoxRewardById((byte)i);
			if (lBox != null && lBox.aIsCoolTime)
			{
				_SetNotification(lBox.vCooltime.ToLocalTime(), "BoxOpen");
			}
		}

		_SetNotification(DateTime.Today.AddDays(1).AddHours(lConfig.aMorningAlarmHour).AddMinutes(lConfig.aMorningAlarmMin), "Morning");
	}

	/// <summary>
	/// From the night start (the Korean one for Korean) to the morning alarm a push waits for the
	/// morning.
	/// </summary>
	private void _SetNotification(DateTime pLocalTime, string pKind)
	{
		LocalPushConfig lConfig = LocalPushConfig.get;
		bool lKorean = LocalizingTable.GetLocalizingLanguage() == LocalizingLanguage.Korean.ToString();
		TimeSpan lNight = new TimeSpan(lKorean ? lConfig.aKoreaNightPushStartHour : lConfig.aNightPushStartHour, lKorean ? lConfig.aKoreaNightPushStartMin : lConfig.aNightPushStartMin, 0);
		TimeSpan lMorning = new TimeSpan(lConfig.aMorningAlarmHour, lConfig.aMorningAlarmMin, 0);

		if (pLocalTime.TimeOfDay >= lNight)
		{
			pLocalTime = pLocalTime.Date.AddDays(1) + lMorning;
		}
		else if (pLocalTime.TimeOfDay < lMorning)
		{
			pLocalTime = pLocalTime.Date + lMorning;
		}

		mNotifications.Add(new KeyValuePair<DateTime, string>(pLocalTime, pKind));
		Logger.Log("SetNotification " + pKind + " at " + pLocalTime + " - " + this);
	}
}
