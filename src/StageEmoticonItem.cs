using UnityEngine;

public class StageEmoticonItem : MonoBehaviour
{
	public Animator vEmoticonAnim;

	// Use this for initialization
	private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{

	}

	public void StopEmoticon()
	{
		vEmoticonAnim.SetTrigger("Idle");
	}

	/// <summary>
	/// Resetting before setting makes a repeat call restart the animation instead of leaving a
	/// stale trigger queued.
	/// </summary>
	public void PlayEmoticon()
	{
		if (vEmoticonAnim != null)
		{
			vEmoticonAnim.ResetTrigger("PlayEmoticon");
			vEmoticonAnim.SetTrigger("PlayEmoticon");
		}
	}
}
