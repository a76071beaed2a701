/*
 * Shows or hides a fading overlay object for StageView. FadeOut records the requested state and,
 * unless it is unchanged, starts one of two coroutines on vView. In the active variant, fading out
 * turns this object and rendCam on, and fading back in sets the animator's FadeIn flag and turns
 * them off after vFadingTime seconds. The inactive variant works the other way round with this
 * object alone. TransMat swaps the shared material on rendScreen's MeshRenderer.
 */
using System.Collections;
using UnityEngine;

public class StageFading : MonoBehaviour
{
    public StageView vView;
    public Animator vFadingAnimator;

    private MeshRenderer meshRenderer;
    public GameObject rendScreen;
    public GameObject rendCam;

    private bool mIsFadeOut;

    public float vFadingTime = 2.0f;

	void Awake()
	{
		if(null == vView)					Logger.LogError("vView is empty - " + this);
		if(null == vFadingAnimator)			Logger.LogError("vFadingAnimator is empty - " + this);

        if(rendScreen != null)
        {
            meshRenderer = rendScreen.GetComponent<MeshRenderer>();
        }

    }

    public void TransMat(Material oppMat)
    {
        if(meshRenderer != null)
        {
            meshRenderer.sharedMaterial = oppMat;
        }
    }

	public void FadeOut(bool pIsFadeOut, bool pActive)
	{
		if(mIsFadeOut == pIsFadeOut)
		{
			return;
		}

		mIsFadeOut = pIsFadeOut;
        if (pActive)
        {
            // Started on vView rather than on this component because this object may be inactive,
            // and Unity does not start coroutines on an inactive object.
            vView.StartCoroutine(_ActiveFadeOut());
        }
        else
        {
            vView.StartCoroutine(_InActiveFadeOut());
        }
    }
	
	IEnumerator _ActiveFadeOut()
	{
		Logger.Log("_FadeOut() mIsFadeOut= " + mIsFadeOut); 

		if(mIsFadeOut)
        {
            if (rendCam != null)
            {
                rendCam.SetActive(true);
            }
            gameObject.SetActive(true);
		}

        if (vFadingAnimator.isInitialized)
        {
            vFadingAnimator.SetBool("FadeIn", !mIsFadeOut);
        }

        if (false == mIsFadeOut)
        {
            yield return new WaitForSeconds(vFadingTime);

            // The flag is checked again after the wait, so a FadeOut(true) that arrives during the
            // wait keeps the object shown.
            if (false == mIsFadeOut)
            {
                gameObject.SetActive(false);
                if (rendCam != null)
                {
                    rendCam.SetActive(false);
                }
            }
        }
    }

    IEnumerator _InActiveFadeOut()
    {
        Logger.Log("_FadeOut() mIsFadeOut= " + mIsFadeOut);

        if (mIsFadeOut)
        {
            gameObject.SetActive(false);
        }

        if (vFadingAnimator.isInitialized)
        {
            vFadingAnimator.SetBool("FadeIn", !mIsFadeOut);
        }

        if (false == mIsFadeOut)
        {
            yield return new WaitForSeconds(vFadingTime);

            if (false == mIsFadeOut)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
