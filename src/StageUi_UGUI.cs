using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-match UI root: per-player HUDs and height sliders (indexed by player), the bottom
/// message line, the ready count, the game-over popup and the touch input.
/// </summary>
public class StageUi_UGUI : MonoBehaviour
{
	public Stage vStage;
	public StagePlayerHud_UGUI[] vPlayerHuds;
	public StagePlayerHeightSlider_UGUI[] vPlayerHeightSliders;
	public StageEmoticonMgr vEmoticonMgr;
	public StageGameEndCounter vGameEndCounter;
	public StageUIPVPOverPopUp_UGUI vGameOverPopUp;
	public StageTouchInput vTouchInput;
	public GameObject vBottomMessageObj;
	public Text vBottomMessageLabel;
	public GameObject vGameStartCount;
	public Animator vGameStartCountAnim;
	public GameObject vOppPlayerBottomRight;
	public Animator vBotDieAnimator;

	private Coroutine mHideCoroutine;
	private int mBottomMessageCount;

	/// <summary>
	/// With isViewCount the message is shown with how many times it was shown; a showTime above 0
	/// hides it after that many real seconds.
	/// </summary>
	public void ShowBottomMessage(string pMsg, bool isViewCount = false, float showTime = 0)
	{
		++mBottomMessageCount;
		vBottomMessageLabel.text = isViewCount ? pMsg + " (" + mBottomMessageCount + ")" : pMsg;
		vBottomMessageObj.SetActive(true);

		if (mHideCoroutine != null)
			StopCoroutine(mHideCoroutine);
		mHideCoroutine = showTime > 0 ? StartCoroutine(_HideBottomMessage(showTime)) : null;
	}

	public void HideBottomMessage()
	{
		vBottomMessageObj.SetActive(false);
	}

	public void StartReadyCount()
	{
		vGameStartCount.SetActive(true);
		vGameStartCountAnim.SetTrigger("Count");
	}

	public void ResumeBotDieAnimator()
	{
		vBotDieAnimator.speed = 1f;
	}

	private IEnumerator _HideBottomMessage(float pShowTime)
	{
		yield return new WaitForSecondsRealtime(pShowTime);
		mHideCoroutine = null;
		HideBottomMessage();
	}
}
