using UnityEngine;

/// <summary>
/// The director (cutscene) camera rig; aEventCameraOffset is the view offset StageView applies on
/// narrow screens, added to the rig's rest position.
/// </summary>
public class DirectorCameraManager : MonoBehaviour
{
	private Vector3 mRestPosition;
	private Vector3 mEventCameraOffset;

	public Vector3 aEventCameraOffset
	{
		get { return mEventCameraOffset; }
		set
		{
			mEventCameraOffset = value;
			transform.localPosition = mRestPosition + value;
		}
	}

	void Awake()
	{
		mRestPosition = transform.localPosition;
	}
}
