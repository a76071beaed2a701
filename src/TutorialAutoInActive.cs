using UnityEngine;

/// <summary>
/// Hides its own object once it has been active for mTargetTime seconds of unscaled time, so a
/// paused time scale does not hold it open.
/// </summary>
public class TutorialAutoInActive : MonoBehaviour
{

	bool mStart;
	float mNowTime;

	// 활성화 후. 지속된 시간.
	float mTargetTime = 2.0f;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(mStart)
		{
			// The check comes before the add, so the object hides on the first frame after the
			// total reaches 2.0 seconds.
			if(mNowTime >= mTargetTime)
			{
				gameObject.SetActive(false);
			}

			mNowTime += Time.unscaledDeltaTime;
		}

	}

	void OnEnable()
	{
		mStart = true;
		mNowTime = 0;
	}
	void OnDisable()
	{
		mNowTime = 0;
		mStart = false;
	}
}
