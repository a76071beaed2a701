/*
 * Drives a paged tutorial popup. OnEnable resets it to the first page and unpauses play time.
 * ShowNextPage and ShowPrevPage run the _ScrollPage coroutine, which slides vPageRoot between
 * pages. The close button fades the popup out before spawning the mission prefab. aIsScrolling and
 * mPageIdx are public so the input component can ignore gestures mid-scroll and pick a direction.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class TutorialBEPopup : MonoBehaviour
{
	public Stage				vStage;
	public CanvasGroup			vObject;
	public Transform			vPageRoot;
	public Transform[]			vPageObjects;
	public GameObject[]			vPageMarkObjects;
	public GameObject 			vStartButton;
	/// <summary>
	/// Seconds of unscaled time that one page slide takes.
	/// </summary>
	public float				vScrollDelay		= 0.25f;

	public bool 				aIsScrolling;
	public int					mPageIdx;

	bool 						mIsDragged;
	/// <summary>
	/// Set on the first close click and never cleared in this class, so later clicks do nothing.
	/// </summary>
	bool 						mIsPlayClicked;

	private void Awake() {
		if (vPageRoot == null) {
			Logger.LogError ("vPageRoot is empty - " + this);
		}

		if (vPageObjects == null || vPageObjects.Length <= 0) {
			Logger.LogError ("vPageObjects is empty - " + this);
		}

		for (int iPage = 0; iPage < vPageObjects.Length; ++iPage) {
			if (vPageObjects [iPage] == null) {
				Logger.LogError ("vPageObjects[iPage] is empty - " + this);
			}
		}

		if (vPageMarkObjects == null || vPageMarkObjects.Length <= 0) {
			Logger.LogError ("vPageMarkObjects is empty - " + this);
		}

		for (int iPage = 0; iPage < vPageMarkObjects.Length; ++iPage) {
			if (vPageMarkObjects [iPage] == null) {
				Logger.LogError ("vPageMarkObjects[iPage] is empty - " + this);
			}
		}
	    vStage = FindObjectOfType<Stage>();
	    vStartButton.SetActive(false);
	}

    private void OnEnable ()
    {
		mIsDragged = false;
		aIsScrolling = false;

        vPageRoot.localPosition = vPageObjects[0].localPosition;

		for (int iPage = 0; iPage < vPageMarkObjects.Length; iPage++) {
			vPageMarkObjects [iPage].SetActive (iPage == 0);
		}
	    PlayTime.get.PauseTime(false);
	}

    private void OnDisable ()
    {

	}

	/// <summary>
	/// A click that ends a drag is swallowed once instead of advancing.
	/// </summary>
	public void OnClick (PointerEventData pData) {
		if (!mIsDragged) {
			ShowNextPage ();
		} else {
			mIsDragged = false;
		}
	}

	public void ShowPrevPage () {
		if (mPageIdx > 0) {
			StartCoroutine (_ScrollPage (mPageIdx - 1));
		}
	}

	public void ShowNextPage () {
		if (mPageIdx <= vPageObjects.Length - 1) {
			StartCoroutine (_ScrollPage (mPageIdx + 1));
		} else {
			if (null != vStage) {
				gameObject.SetActive (false);
				vStage.aTutorialPopup = false;
				vStage.aTutorialPause = false;
			}
		}
	}

    public void OnClickCloseTutorialPopup()
    {
        if(mIsPlayClicked)
        {
            return;
        }
        mIsPlayClicked = true;

	    vStage.aTutorialPopup = false;
	    vStage.aTutorialPause = false;
	    PlayTime.get.PauseTime(false);
	    StartCoroutine(_CreateMissionPrefab());
    }

    /// <summary>
    /// Slides from the current page to pScrollPageIdx. A target at or beyond the last index exits
    /// at once, so paging stops at index Length-2.
    /// </summary>
    public IEnumerator _ScrollPage (int pScrollPageIdx) {
		bool		lIsLastPage = pScrollPageIdx >= vPageObjects.Length-1;

		if(lIsLastPage)
			yield break;

		SoundManager.main.PlayFx (new AssetInfo("CLICK_NORM","Sounds0"));

		aIsScrolling = true;

		vPageMarkObjects [mPageIdx].SetActive (false);

		if (!lIsLastPage) {
			vPageMarkObjects [pScrollPageIdx].SetActive (false);
		}
		// The root moves to the negated page offset, which brings that page's offset back to zero.
		Vector3		lScrollStartPosition = -vPageObjects[mPageIdx].localPosition;
		Vector3		lScrollEndPosition = -vPageObjects[pScrollPageIdx].localPosition;
		float 		lScrollTimer = 0f;
		do
		{
			lScrollTimer += Time.unscaledDeltaTime;
			if (lScrollTimer > vScrollDelay)
				lScrollTimer = vScrollDelay;

			// With vScrollDelay 0.25, the factor is 0.4 after 0.1 s. Clamping the timer makes the
			// last frame land exactly on the end position and ends the loop.
			float		lLerpFactor = lScrollTimer / vScrollDelay;

			vPageRoot.localPosition = Vector3.Lerp (lScrollStartPosition, lScrollEndPosition, lLerpFactor);
			yield return null;
		}
		while (lScrollTimer < vScrollDelay);

		if (!lIsLastPage) {
			vPageMarkObjects [pScrollPageIdx].SetActive (true);
		}

		mPageIdx = pScrollPageIdx;
		aIsScrolling = false;

		// The start button shows only while resting on the second-to-last page.
		if(mPageIdx == vPageObjects.Length - 2)
		{
            vStartButton.SetActive(true);
        }
		else
		{
			vStartButton.SetActive (false);
		}
    }

    /// <summary>
    /// Fades vObject alpha from 1 to 0 over about one second of unscaled time and waits half a
    /// second. It then parents the mission prefab under the object named CanvasTransRoot, hands its
    /// TutorialMission to the stage and hides this popup.
    /// </summary>
    IEnumerator _CreateMissionPrefab()
    {
        float		lTime = 0f;

		do
        {
			lTime += Time.unscaledDeltaTime;
			vObject.alpha = 1f - lTime;

			yield return null;
        }
		while (lTime < 1f);

		yield return new WaitForSeconds (0.5f);

		string strPrefabAddress = "Prefabs0/Tutorial/Tutorial_Prefab_v3_Mission";
		GameObject			lResourceObj = Resources.Load(strPrefabAddress) as GameObject;
		GameObject			lParent = GameObject.Find("CanvasTransRoot") as GameObject;
		GameObject			lTutorialObj = ObjectUtil.AddChild(lParent ,lResourceObj);
		vStage.aTutorialMission = (TutorialMission)lTutorialObj.GetComponent<TutorialMission>();

		gameObject.SetActive(false);
	}
}
