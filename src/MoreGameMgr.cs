/*
 * Builds and shows the lobby's "more games" menu panel. On Start it asks the cache control to
 * refresh its tab list, sizes the scroll content, and creates one item per tab. While enabled it
 * hides the lobby's root panel and restores it when disabled. The lobby calls MoveMenuObject to
 * slide the panel horizontally, and the panel stays active only if it was the requested menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoreGameMgr : MonoBehaviour, PVPLobbyMgr.ILobbyMenuPanel
{
    public enum PanelType
    {
        Download,
        Link,
        MoreGames,
        CommingSoon
    }
    public MoreGameCachControl vCachControl;
    public GameObject vMoreGamePrefab;
    public GameObject vTargetScroll;
    public GameObject vLoadingObj;
    public SoundRelayInspector vBGMMoreGame;

    public PVPLobbyMgr.ELobbyMenuType GetMenuType()
    {
        return PVPLobbyMgr.ELobbyMenuType.MoreGame;
    }

    public void SetActive(bool pActive)
    {
        gameObject.SetActive(pActive);
    }

    PVPLobbyMgr aLobbyMgr;

    private void Awake()
    {
        aLobbyMgr = FindObjectOfType<PVPLobbyMgr>();
        if(aLobbyMgr != null)
        {
            aLobbyMgr.OnActiveRootPanel(false);
        }
    }

    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        vCachControl.RefreshContents();
        var lMaxTabSize = vCachControl.gameTabs.Count;

        RectTransform lRect = vTargetScroll.GetComponent<RectTransform>();
        // Each tab takes 419 units of height, so 3 tabs give a content height of 1257.
        lRect.sizeDelta = new Vector2(lRect.sizeDelta.x, 419 * lMaxTabSize);

        for (int i = 0; i < lMaxTabSize; i++)
        {
            //그림세팅
            GameObject lGameTabInstance = Instantiate(vMoreGamePrefab) as GameObject;
            MoreGameItem lMoreGameItem = lGameTabInstance.GetComponent<MoreGameItem>();
            
            MoreGameCachControl.GameTab lTab = vCachControl.gameTabs[i];

            // The cast goes through int, so both enums must list their members in the same order.
            lMoreGameItem.panelType = (MoreGameItem.MoreGamePanelType)(int)lTab.panelType;
            lMoreGameItem.appId = lTab.appId;
            lMoreGameItem.materialId = lTab.materialId;
            lMoreGameItem.movieType = lTab.movieType;
            lMoreGameItem.movieUrl = lTab.movieUrl;
            lMoreGameItem.InitailizeAction(vCachControl.gameTabs.Count, this, i);
            lMoreGameItem.gameImage.sprite = lTab.image;
            lMoreGameItem.linkUrl = lTab.androidLinkUrl;           
            lGameTabInstance.transform.SetParent(vTargetScroll.transform);
            // SetParent keeps world placement by default, so local position and scale are reset
            // afterwards.
            lGameTabInstance.transform.localPosition = Vector3.zero;
            lGameTabInstance.transform.localScale = new Vector3(1, 1, 1);
        }

        lRect.localPosition = Vector3.zero;
    }

    public void OnActiveLoading(bool pValue)
    {
        vLoadingObj.SetActive(pValue);
    }

    public void OnClose()
    {
        // Closing switches the lobby back to the Matching menu.
        PVPLobbyMgr.sMain.SetCurrentActiveUnderButton(2);
        PVPLobbyMgr.sMain.LobbyButtonAction(PvpButton.PvpButtonType.Matching);
    }

    private void OnDisable()
    {
        // The scroll content is reset to the top so the next opening starts at the first item.
        RectTransform lRect = vTargetScroll.GetComponent<RectTransform>();
        lRect.localPosition = Vector3.zero;

        if (aLobbyMgr != null)
        {
            aLobbyMgr.OnActiveRootPanel(true);
        }
    }

    private float _GetSlidePosition(int pMenuIdx)
    {
        // The offset is Screen.width times the difference between this menu's index and the
        // requested one. It is 0 when this menu is requested, and -Screen.width when the requested
        // index is one higher.
        return Screen.width * ((int)GetMenuType() - 2) - Screen.width * (pMenuIdx - 2);
    }

    bool testIsSame;
    public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
    {
        // This is stored in a field because MoveObject reads it after the slide ends, so a later
        // call overwrites the result.
        testIsSame = pMenuType == GetMenuType();
        if (testIsSame)
        {
            SetActive(true);
        }

        if (gameObject.activeSelf == true)
        {
            float lMoveToPosX = _GetSlidePosition((int)pMenuType);
            StartCoroutine(MoveObject(lMoveToPosX));
        }
    }

    float fDestPosX;

    private IEnumerator MoveObject(float pPosX)
    {
        fDestPosX = pPosX;
        Vector3 myPos = gameObject.transform.localPosition;
        Vector3 lVecDestPos = new Vector3(fDestPosX, 0f, 0f);
        float value = 0f;


        do
        {
            // Progress grows four times per second, so a slide takes about a quarter second. Lerp
            // clamps any overshoot past 1.
            value += Time.deltaTime * 4f;
            gameObject.transform.localPosition = Vector3.Lerp(myPos, lVecDestPos, value);
            yield return null;
        } while (value < 1f);

        SetActive(testIsSame);
    }
}
