/*
 * Executor for system-message alarms. Awake hides the notice and registers with the alarm system,
 * and ExecuteAlarm shows the alarm's text in vNotice for 1.3 seconds after a 0.5-second delay.
 * aCanExecute reads false from the start of a notice until it is hidden again, and both flags turn
 * false on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SystemNotice : MonoBehaviour, IGameAlarmExecutor
{
	#region Property

	public GameAlarm.ALARM_TYPE		aAlarmType				{ get { return GameAlarm.ALARM_TYPE.System_Message; } }

	public bool						aEnabled				{ get { return mExecuteEnabled; } }
	public bool						aCanExecute				{ get { return mCanExecute; } }

	#endregion

	#region Variable

	public GameObject				vNotice					= null;

	private bool					mExecuteEnabled			= false;
	private bool					mCanExecute				= false;
	#endregion

	#region Method

	public void 					ExecuteAlarm(IGameAlarmData pGameAlarmData)
	{
		Logger.Log("ExecuteAlarm - " + this );

		// The data is cast with as, so any other alarm type gives null here.
		SystemNoticeAlarm lAlarm						= pGameAlarmData as SystemNoticeAlarm;
		StartCoroutine(_ShowNotice( lAlarm.aNotice ));
	}

	public void						RegistAlarm()
	{
		Logger.Log("RegistAlarm -" + this );

		mExecuteEnabled									= true;

		mCanExecute										= true;

		GameManager.main.vGameAlarm.RegistExecutor( this );
	}

	void							Awake()
	{
		if( vNotice == null)
		{
			Logger.LogError( "vNoticeAnimator is empty - " + this );
		}

		vNotice.SetActive( false );

		RegistAlarm();
	}

	void							Start() {}
	void							Update() {}

	void							OnDestroy()
	{
		mExecuteEnabled									= false;
		mCanExecute										= false;
	}

	IEnumerator						_ShowNotice(string pNotice)
	{
		mCanExecute										= false;

		// The text is set before the 0.5-second wait, so it is already in place when the notice
		// becomes visible.
		Text lNotice									= vNotice.GetComponentInChildren<Text>(true);
		lNotice.text									= pNotice;

		yield return new WaitForSeconds(0.5f);

		vNotice.SetActive( true );

		yield return new WaitForSeconds(1.3f);

		vNotice.SetActive( false );

		mCanExecute										=true;

	}
	#endregion
}
