/*
 * Shows a timed text message over a background image, and can show or hide the whole label object.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSystemLabel_UGUI : MonoBehaviour
{
	public bool aIsShowSystemLabel { get; private set; }

	private Text mLabel;
	private Image mSpriteBG;
	private float mViewStartTime;
	private bool mIsView = false;
	private float mViewTime = 1.0f;

	// Use this for initialization
	private void Start()
	{
		mLabel = gameObject.GetComponentInChildren<Text>();
		mLabel.text = string.Empty;
		mSpriteBG = gameObject.GetComponentInChildren<Image>();
	}

	// Update is called once per frame
	private void Update()
	{
		// The timer runs every frame whether or not a message is shown; after mViewTime seconds it
		// clears the text, hides the background and restarts from zero.
		mViewStartTime += Time.deltaTime;

		if (mViewStartTime >= mViewTime)
		{
			mLabel.text = string.Empty;
			mViewStartTime = 0.0f;
			mIsView = false;
			mSpriteBG.gameObject.SetActive(false);
		}
	}

	public void SetMessage(string pMessage, float pDuration)
	{
		mLabel.text = pMessage;
		mViewStartTime = 0.0f;
		mViewTime = pDuration;
		mSpriteBG.gameObject.SetActive(true);
		mIsView = true;
	}

	public void ShowMessage(bool pIsShow)
	{
		// This starts false, so a first ShowMessage(false) returns without deactivating the
		// object.
		if (aIsShowSystemLabel == pIsShow)
		{
			return;
		}

		aIsShowSystemLabel = pIsShow;

		gameObject.SetActive(pIsShow);
	}
}
