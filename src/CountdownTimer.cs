/*
 * Counts a float timer down once per frame in a coroutine, optionally showing the remaining time
 * on a label, and invokes an end delegate when the run finishes. Each coroutine run takes a new id
 * from mRunId, so a run started after StopCountdown in the same frame supersedes any older run
 * that has not yet exited.
 */
using UnityEngine;
using System.Collections;

public class CountdownTimer : MonoBehaviour
{
	public delegate void OnCountdownEndDelegate();

	public bool vIsStartOnEnable = true;
	public float vStartTime = 15;
	public UILabel vUILabel = null;

	float mTimer;
	bool mIsPaused;
	bool mIsUpdating;
	int mRunId;
    
	OnCountdownEndDelegate mOnCountdownEndDelegate = null;

	public float aTimer
	{ 
		get
		{
			return mTimer;
		} 
		set
		{
			mTimer = value;
			if( vUILabel != null )
			{
				_UpdateLabel();
			}
		}
	}

	public OnCountdownEndDelegate aOnCountdownEndDelegate
	{
		set
		{
			mOnCountdownEndDelegate = value;
		}
		get
		{
			return mOnCountdownEndDelegate;
		}
	}

	public bool aIsPaused
	{
		get{ return mIsPaused; }
		set{ mIsPaused = value; }
	}

	void Awake()
	{
		mIsUpdating = false;
		mIsPaused = false;
	}

	void OnEnable()
	{
		if( vIsStartOnEnable )
		{
			StartCountdown( vStartTime );
		}
	}

	void OnDisable()
	{
		mIsUpdating = false;
	}

	public void SetCountdown( float pStartTime )
	{
		mTimer = pStartTime;
		if( vUILabel != null )
		{
			_UpdateLabel();
		}
	}

	public void StartCountdown( float pStartTime )
	{
		mTimer = pStartTime;
		if( !mIsUpdating ) 
			StartCoroutine(_UpdateTimer());
    
	}

	public void StopCountdown()
	{
		mIsUpdating = false;
	}

	IEnumerator _UpdateTimer()
	{
		// Older runs see their id no longer matches and leave the loop at their next check.
		int runId = ++mRunId;
		mIsUpdating = true;
		while(mIsUpdating && runId == mRunId)
		{
			if( vUILabel != null )
			{
				_UpdateLabel();
			}

			// While paused the loop keeps refreshing the label but leaves mTimer unchanged.
			if(!mIsPaused)
			{
				// Time.deltaTime is scaled by Time.timeScale, so a time scale of 0 also freezes
				// the countdown.
				mTimer -= Time.deltaTime;

				if(mTimer <= 0.0f)
				{
					mTimer = 0;
					break;
				}
			}

			yield return null;
		}

		if( vUILabel != null )
		{
			_UpdateLabel();
		}

		// Leaving the loop through StopCountdown or a newer run also reaches this point, so the
		// delegate runs whether or not zero was reached.
		if(mOnCountdownEndDelegate != null)
			mOnCountdownEndDelegate();
        
		// Only the newest run clears the flag, so a superseded run finishing cannot mark a newer
		// running countdown as stopped.
		if( runId == mRunId )
			mIsUpdating = false;
	}

	void _UpdateLabel()
	{
		// For 75.4 this gives "1:15"; under a minute it switches to seconds and hundredths, so 9.5
		// gives "09:50".
		var minutes = (int)(mTimer/60);
		var seconds = (int)(mTimer-minutes*60);
		var centiseconds = (int)((mTimer-minutes*60-seconds)*100);

		if( minutes > 0 )
		{
			vUILabel.text = string.Format("{0}:{1:00}", minutes, seconds);
		}
		else
		{
			vUILabel.text = string.Format("{0:00}:{1:00}", seconds, centiseconds);
		}
	}
}
