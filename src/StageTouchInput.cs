/*
 * Counts pointer presses up to a cap, placing the next touch-effect root at each press and playing
 * a touch sound. OnEnable resets the count and the visuals, so re-enabling the object starts over.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StageTouchInput : MonoBehaviour, IPointerDownHandler
{
	public GameObject vTouchPromptObject;

	public Transform[] vTouchEffectRoots;

	public GameObject vMaxTouchObject;

	public AudioSource vTouchAudioSource;

	public Camera vCamera;

	public int vMaxInputCount = 10;

	public int aTouchCount { get; private set; }

	private Camera mUICamera;
	private AudioClip mTouchAudioClip;

	private void Awake()
	{
		if (vTouchPromptObject == null)
		{
			Logger.LogError("vTouchPromptObject is empty - " + this);
		}
		for (int i = 0; i < vTouchEffectRoots.Length; i++)
		{
			if (vTouchEffectRoots[i] == null)
			{
				Logger.LogError("vTouchEffectRoots is empty - " + this);
			}
		}
		if (vMaxTouchObject == null)
		{
			Logger.LogError("vMaxTouchObject is empty - " + this);
		}
		if (vTouchAudioSource == null)
		{
			Logger.LogError("vTouchAudioSource is empty - " + this);
		}
	}

	private void OnEnable()
	{
		mUICamera = NGUITools.FindCameraForLayer(base.gameObject.layer);

		vTouchPromptObject.SetActive(true);
		for (int i = 0; i < vTouchEffectRoots.Length; i++)
		{
			vTouchEffectRoots[i].gameObject.SetActive(false);
		}
		vMaxTouchObject.SetActive(false);

		mTouchAudioClip = SoundManager.main.LoadSound(GameConfig.@get.aTouchSoundAssetKey);

		aTouchCount = 0;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// The cap is the smaller of vMaxInputCount and the number of effect roots, since each
		// press takes the next root in order.
		if (aTouchCount >= vMaxInputCount || aTouchCount >= vTouchEffectRoots.Length)
		{
			return;
		}

		// Shifts screen pixels to a centre origin: on a 1920x1080 camera, a press at (960, 540)
		// becomes (0, 0) and a press at (1920, 1080) becomes (960, 540).
		Vector2 curPos = new Vector2(eventData.position.x - vCamera.pixelRect.width * 0.5f, eventData.position.y - vCamera.pixelRect.height * 0.5f);

		vTouchEffectRoots[aTouchCount].gameObject.SetActive(true);
		vTouchEffectRoots[aTouchCount].localPosition = curPos;

		vTouchAudioSource.PlayOneShot(mTouchAudioClip);

		aTouchCount++;
		// The prompt swaps to the max-touch object only when the count reaches vMaxInputCount
		// exactly.
		if (aTouchCount == vMaxInputCount)
		{
			vTouchPromptObject.SetActive(false);
			vMaxTouchObject.SetActive(true);
		}
	}
}
