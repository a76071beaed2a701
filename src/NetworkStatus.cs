/*
 * Gives network feedback on the nearest parent Canvas. EnableLoadingCircle creates at most one
 * loading-circle popup from the vLoadingCircle template, and DisableLoadingCircle destroys it.
 * ShowNetworkErrorPopup opens a warning box whose callback either resends the queued HTTP packets
 * or restarts loading.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class NetworkStatus : MonoBehaviour
{
    public LoadingCirclePopup vLoadingCircle;
    public Canvas vCanvas;

    public LoadingCirclePopup aLoadingCircleInstance { get; private set; }

    private void Awake()
    {
        Logger.Log("[NetworkStatus] Awake + ");

        // GetComponentInParent also checks this GameObject, and its result replaces any Canvas
        // assigned in the inspector.
        vCanvas = gameObject.GetComponentInParent<Canvas>();

        if (vLoadingCircle == null)
        {
            Logger.LogError("vLoadingCircle is empty - " + this);
        }

        if (vCanvas == null)
        {
            Logger.LogError("vCanvas is empty - " + this);
        }
        
        aLoadingCircleInstance = null;
    }
    
    void Start()
    {

    }

    void Update()
    {

	}

    public IEnumerator EnableLoadingCircle()
    {
        // Repeated calls while a circle exists do nothing, so there is never more than one.
        if (aLoadingCircleInstance == null)
        {
            aLoadingCircleInstance = ObjectUtil.InstantiateComponentObject<LoadingCirclePopup>(vLoadingCircle);
            aLoadingCircleInstance.gameObject.SetActive(true);
            aLoadingCircleInstance.gameObject.transform.SetParent(vCanvas.transform);
            aLoadingCircleInstance.transform.localScale = Vector3.one;
            // The z offset grows with the popup stack, e.g. two stacked popups give z = -30,
            // placing the circle further along negative z as more popups open.
            aLoadingCircleInstance.transform.localPosition = new Vector3(0f, 0f, PopUpManager.main.aStackCount * -15f);
            RectTransform lOriginRect = aLoadingCircleInstance.GetComponent<RectTransform>();
            lOriginRect.anchoredPosition = Vector2.zero;
        }

        // All the work happens on the coroutine's first step; the single yield only lets callers
        // run it with StartCoroutine.
        yield return null;
    }

    public void DisableLoadingCircle()
    {
        if (aLoadingCircleInstance != null)
        {
            Destroy(aLoadingCircleInstance.gameObject);
            // Destroy takes effect later in the frame. Clearing the reference at once lets the
            // next EnableLoadingCircle create a fresh circle.
            aLoadingCircleInstance = null;
        }
    }

    public void ShowNetworkErrorPopup(Queue<HttpPacket> pQueue)
    {
        string lErrMsg = "인터넷 연결상태가 좋지 않습니다. \n 요청을 재시도 합니다.";
        string lErrTitle = "Popup_Network_Error_Status";

        Transform lPopupRootTransform = vCanvas.transform;

        onClickCallback lCallback = null;

        lErrMsg = "인터넷 연결상태가 좋지 않습니다. \n 요청을 재시도 합니다.";
        lErrTitle = "Popup_Network_Error_Retry_Status";

        // A non-empty queue means there are requests to resend, so the callback hands that same
        // queue to RetryRequest. An empty queue leads to a full restart of loading instead.
        if (pQueue.Count > 0)
        {
            lErrMsg = "인터넷 연결상태가 좋지 않습니다. \n 요청을 재시도 합니다.";
            lErrTitle = "Popup_Network_Error_Retry_Status";

            lCallback = delegate (UIPopupState state) {
                GameManager.main.vHttpNetwork.RetryRequest(pQueue);
            };
        }
        else
        {
            lErrMsg = "게임서버 연결에 문제가 생겼습니다. \n 게임을 재시작합니다.";
            lErrTitle = "Popup_Network_Error_Restart_Status";

            lCallback = delegate (UIPopupState state) {
                GameManager.main.RestartLoading();
            };
        }

        // Both callback arguments get the same delegate, so the box runs the same retry or restart
        // through either of them.
        CommonPopup.MessageBox(lErrMsg, lErrTitle, UIPopupState.OK, UIPopupImageList.WARNING, lPopupRootTransform, lCallback, lCallback, null);
    }
}
