/*
 * Shows the lobby notice held in the static sNoticeText, with its first line as the title and the
 * rest as the message. Closing it unpauses the game alarm, queues a wait-for-PvP-result flow
 * alarm, then destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CombatJson;

public class LobbyNoticePopup : PopUpManagerObject
{
    public static string sNoticeText = string.Empty;
    public static bool sMustShow = true;

    public Text vTitle;
    public Text vMessage;

    // Use this for initialization
    void Start ()
    {
        string[] arrNotices = sNoticeText.Split('\n');
        vTitle.text = arrNotices[0];
        // The message keeps the leading newline, e.g. "Title\nBody" gives "\nBody"; text without a
        // newline leaves the message empty.
        vMessage.text = sNoticeText.Substring(arrNotices[0].Length);
    }

    override public void OnClickDestroy()
    {
        GameManager.main.vGameAlarm.ExecutePause(false);
        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_WAIT_PVP_RESULT));

        base.OnClickDestroy();
    }
}
