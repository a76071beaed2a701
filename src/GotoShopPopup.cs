/*
 * Plays its open sound a quarter second after it starts, and its shop button closes the popup,
 * sets the lobby start menu to the shop and sends an end flow alarm.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GotoShopPopup : PopUpManagerObject
{
    public AudioClip vOpenSound;


    public static GotoShopPopup Create()
    {
        return ObjectUtil.InstantiateComponentObject<GotoShopPopup>("Prefabs0/Popup/Popup_GoToShop");
    }

    private void Awake()
    {
        if (vOpenSound == null) Logger.LogError("vOpenSound is empty - " + this);
    }

    private void Start()
    {
        StartCoroutine(PlayOpenSound());
    }

    private void Update()
    {
    }

    public void OnClickGoToShop()
    {
        Logger.Log("OnClickGoToShop() - " + this);
        // The base close is used here, so this popup's own close handling is not repeated.
        base.OnClickDestroy();
        GameManager.main.SetStartMenu(PvpButton.PvpButtonType.Shop);
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END));
    }


    public IEnumerator PlayOpenSound()
    {
        // 1. 팝업 오픈 직후 사운드처리
        yield return new WaitForSeconds(0.25f);
        SoundManager.main.PlayFx(vOpenSound);
    }


}
