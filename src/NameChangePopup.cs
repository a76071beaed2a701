/*
 * Checks a nickname typed into the popup's input field and, when it passes, sends it to the server
 * through the shared HTTP network object. CheckName runs when editing ends and again before each
 * request. It sets aIsInvalid and switches the warning text's localization key and colour.
 * OnClickChangeName sends only when neither aIsInvalid nor aIsRequesting is set. The response
 * callback refreshes the top user info and closes the popup whether or not the request succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NameChangePopup : PopUpManagerObject
{
    public InputField vInputName = null;
    public Text vTextWarning = null;

    public bool aIsRequesting { get; private set; }
    public bool aIsInvalid { get; private set; }

    private void Awake()
    {
        if (vInputName == null) Logger.LogError("vInputName is empty - " + this);
        if (vTextWarning == null) Logger.LogError("vTextWarning is empty - " + this);

        aIsRequesting = false;
        aIsInvalid = false;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void OnEditEnd()
    {
        Logger.Log("OnEditEnd - " + vInputName.text + " - " + this);
        CheckName();
    }

    public void OnClickChangeName()
    {
        Logger.Log("OnClickChangeName - " + vInputName.text + " - " + this);
        CheckName();

        // aIsRequesting is only ever set back to false in Awake, so after one request goes out,
        // further clicks do nothing until the popup closes.
        if (aIsRequesting || aIsInvalid) return;

        aIsRequesting = true;

        GameManager.main.vHttpNetwork.Request_SetNickname(
            vInputName.text,
            (error, userInfo) =>
            {
                Logger.Log(name + " : Change Nickname Response Delegate : " + error);

                // Only error 0 updates the name: the response is cast to a string-keyed
                // dictionary, and its "nickname" entry becomes the display name.
                if (error == 0)
                {
                    Dictionary<string, object> lFieldRoot = (Dictionary<string, object>)userInfo;

                    GameManager.main.vUserData.SetDisplayName((string)lFieldRoot["nickname"].ToString());
                }

                TopUserInfo.UpdateUserInfo();
                OnClickDestroy();
            }
        );
    }

    public void NameChangeRefocus()
    {
        vInputName.Select();
    }

    public void CheckName()
    {
        string lInputNickName = vInputName.text;
        LocalizingText lLocalize = vTextWarning.GetComponent<LocalizingText>();
        lLocalize.aKey = "PopUp_NameChange_Info";

        vTextWarning.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_WHITE);
        aIsInvalid = false;

        // An empty input fails, and so does any name for which RegexMatchName returns true. For
        // example, "" has Length 0, which gives the warning key, red text and aIsInvalid = true.
        if (lInputNickName.Length < 1 || GameManager.main.RegexMatchName(lInputNickName))
        {
            lLocalize.aKey = "PopUp_NameChangeWarning_Info";
            vTextWarning.color = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_RED);
            aIsInvalid = true;
        }
    }
}
