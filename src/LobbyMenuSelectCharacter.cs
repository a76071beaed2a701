/*
 * Drives the lobby's character-pick panel. On enable it spawns one 3D lobby model and one scroll
 * icon for each listed character, then selects the player's saved character; on disable it
 * destroys both sets. The model list (characters) and the icon list (vCharactersIconList) are
 * built in the same order over the same count, so aCurrentCharacterIndex indexes both.
 * SwitchCharacter is the one path that changes the selection: it toggles models, saves the choice
 * to user data, and refreshes the lock, name tag, upgrade, accessory, arrow and enter-button
 * state. The current map comes from the stage panel (aLobbyMenuMatch.vStage), and its character
 * limits decide whether the enter button is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LobbyMenuSelectCharacter : MonoBehaviour
{
    public LobbyMenuMatch aLobbyMenuMatch;
    /// <summary>
    /// Indexes both characters and vCharactersIconList. OnDisable does not reset it, so the next
    /// OnEnable first shows the model at the old index.
    /// </summary>
    public int aCurrentCharacterIndex { get; private set; }

    /// <summary>
    /// Values 0 to 4 line up with the five vIconRootList slots that SetMoveCharacter fills, from
    /// two places left of the selection to two places right.
    /// </summary>
    public enum SELECT_CHARACTER_POSITION
    {
        PRE_SELECT_LAST = 0,
        PRE_SELECT = 1,
        SELECT = 2,
        POST_SELECT = 3,
        POST_SELECT_LAST = 4
    }

    [Header("#####  LobbyCharacterSelectItem Prefab")]
    public LobbyCharacterSelectItem vSelectCharacterPrefab;

    [Header("#####  Character UI")]
    public List<GameObject> vIconRootList;
    /// <summary>
    /// Entry 0 is the name tag shown for any locked character; unlocked characters use the entry at
    /// their spec's aCharacterType.
    /// </summary>
    public List<Sprite> vNameTagList;
    public Image vNameTagImg;

    public GameObject vLockImage;
    public Transform v3DCharacterTrans;
    public GameObject vUpgradeGauge;
    public MenuCharacterInfoUpgradeGauge vUpgradeGaugeInfo;
    public GameObject vMaxUpgradeLock;
    public GameObject vCharacterName;
    public GameObject vBuyButton;
    public GameObject vUpgradePanel;
    public MenuCharacterAccessoryPanel vAccessory;


    [Header("#####  Button UI")]
    public GameObject buttonCharacterNext;
    public GameObject buttonCharacterPre;
    public Button vEnterButton;
    public GameObject vButtonEffect;
    public GameObject vButtonClickEffect;
    /// <summary>
    /// Seconds the click effect plays before _OnClickStartButton starts the game.
    /// </summary>
    public float fClickEffectTime;
    public Text vButtonText;
    public UnityEngine.UI.Outline[] vButtonOutline;
    public UnityEngine.UI.Shadow[] vButtonShadow;
    public Transform vIconParent;

    public HorizontalScrollSnap horizontalScrollSnap;


    [Header("#####  Attribute")]
    public List<PvpLobbyCharacter> characters;
    public List<LobbyCharacterSelectItem> vCharactersIconList;

    #region SYSTEM_METHOD

    void OnEnable()
    {
        // Cached here because _CheckAvailableCharacter, reached through _InitPlayerCharacter
        // below, recolors these arrays. Outline derives from Shadow, so vButtonShadow also holds
        // the Outline components.
        vButtonOutline = vButtonText.GetComponents<Outline>();
        vButtonShadow = vButtonText.GetComponents<Shadow>();

        SoundManager.main.PlayFx(new AssetInfo("BTN_VS", "Sounds0"));

        // Models and icons must exist before UpdateLayout and before _InitPlayerCharacter. That
        // method searches characters and bounds its move against vCharactersIconList.
        GenerateCharacter();
        GenerateCharacterIcon();

        horizontalScrollSnap.UpdateLayout();

        _InitPlayerCharacter();

        _CheckCharacterButtonOnOff();
    }

    void OnDisable()
    {
        // Unity defers DestroyObject to the end of the frame, so childCount stays stable during
        // this loop. Clearing both lists keeps the next OnEnable from appending to stale entries.
        for (int i = 0; i < v3DCharacterTrans.childCount; ++i)
        {
            Transform child = v3DCharacterTrans.GetChild(i);
            if (child != null)
                DestroyObject(child.gameObject);
        }
        characters.Clear();

        for (int i = 0; i < vCharactersIconList.Count; ++i)
        {
            DestroyObject(vCharactersIconList[i].gameObject);
        }
        vCharactersIconList.Clear();
    }

    #endregion SYSTEM_METHOD


    #region MAIN_METHOD

    /// <summary>
    /// Hides the next arrow when Spawner.sIsSide reports the current index at the TAIL of the range
    /// ending at the last index. It hides the previous arrow when it reports HEAD.
    /// </summary>
    void _CheckCharacterButtonOnOff()
    {
        buttonCharacterNext.SetActive(!Spawner.sIsSide(Spawner.ESideType.TAIL, aCurrentCharacterIndex, characters.Count - 1));
        buttonCharacterPre.SetActive(!Spawner.sIsSide(Spawner.ESideType.HEAD, aCurrentCharacterIndex, characters.Count - 1));
    }

    void GenerateCharacter()
    {
        List<Spawner.JumpCharacterInfo> jumpCharacterInfoList = Spawner.sGetLobbyCharacters();

        int charCount = 0;

        // True once the tutorial is cleared; then every lobby character is listed with its own
        // lock flag. Otherwise only the first entry is listed, and it is treated as unlocked.
        bool startTutorial = GameManager.main.vUserData.IsClearTutorial();

        if (startTutorial)
        {
            charCount = jumpCharacterInfoList.Count;
        }
        else
        {
            charCount = 1;
        }



        for (int i = 0; i < charCount; i++)
        {
            JumpCharacter jumpCharacter = jumpCharacterInfoList[i].vJumpCharacter;
            bool isLock = startTutorial ? jumpCharacterInfoList[i].vLock : false;

            GameObject model = Spawner.sSpawnObject(jumpCharacter.aLobbyPrefabAssetKey, v3DCharacterTrans);

            var lobbyChar = model.GetComponent<PvpLobbyCharacter>();
            if (lobbyChar == null)
            {
                Logger.LogError("PvpLobbyCharacter GetComponent Fail!");
            }

            lobbyChar.Initalize(jumpCharacter.aJumpCharacterSpec.aSpecName, jumpCharacter, isLock);
            // Only the model at the current index starts visible; SwitchCharacter toggles them
            // afterwards.
            lobbyChar.gameObject.SetActive(aCurrentCharacterIndex == i);

            characters.Add(lobbyChar);
        }
    }

    void GenerateCharacterIcon()
    {
        int charCount = 0;
        List<Spawner.JumpCharacterInfo> jumpCharacterInfoList = Spawner.sGetLobbyCharacters();
        bool startTutorial = GameManager.main.vUserData.IsClearTutorial();

        if (startTutorial)
        {
            charCount = jumpCharacterInfoList.Count;
        }
        else
        {
            charCount = 1;
        }

        // The map's character-limit entry decides each icon's available flag;
        // _CheckAvailableCharacter reads the same table for the enter button.
        JumpMapSpec mapSpec =   aLobbyMenuMatch.vStage.aCurrentMapSpec;
        JumpMapSpecCharLimit charLimit  =   JumpMapSpecCharLimitTable.get.GetMapSpecCharLimit(mapSpec.aSpecNo);
        for (int i = 0; i < charCount; i++)
        {
            bool available = false;
            JumpCharacter jumpCharacter = jumpCharacterInfoList[i].vJumpCharacter;
            int             charSpecNo  =   jumpCharacter.aJumpCharacterSpec.aSpecNo;

            bool isLock = startTutorial ? jumpCharacterInfoList[i].vLock : false;

            // A character missing from the stage's limit table keeps available as false. charLimit
            // is null-checked here, as in _CheckAvailableCharacter.
            if (charLimit != null)
                charLimit.aDictCharacterLimit.TryGetValue(charSpecNo, out available);

            int index = i + 2;

            int value = Mathf.Min(index, 4);


            LobbyCharacterSelectItem icon = ObjectUtil.InstantiateComponentObject<LobbyCharacterSelectItem>(vSelectCharacterPrefab, vIconParent);

            Sprite model = Spawner.sGetCharacterIcon(jumpCharacter.aIconName);

            // Each icon gets its index and the total count along with sprite, lock and
            // availability. SwitchCharacter later reads aLock and aCharLock back from it.
            icon.Init(i, charCount, model, isLock, available);
            vCharactersIconList.Add(icon);
        }
    }



    /// <summary>
    /// Turns the saved player character into a relative offset for OnClickSwitchCharacter. Example:
    /// current index 0 and the saved spec found at 3 give offset 3, so SwitchCharacter(3) runs. If
    /// the saved spec is not listed, the offset stays 0 and the current index is reapplied, which
    /// still refreshes all panel state.
    /// </summary>
    void _InitPlayerCharacter()
    {
        int movingOffset = 0;
        JumpCharacter jumpCharacter = GameManager.main.vUserData.aPlayerCharacter;

        Logger.Log("InitPlayerCharacterStage : " + jumpCharacter.aJumpCharacterSpec.aSpecName);

        for (int i = 0; i < characters.Count; i++)
        {
            var    lobbyCharacter  =   characters[i];

            if (lobbyCharacter.aJumpCharacter.aJumpCharacterSpec.aSpecNo == jumpCharacter.aJumpCharacterSpec.aSpecNo)
            {
                movingOffset    =   i - aCurrentCharacterIndex;
                Logger.Log("InitPlayerCharacterStage : a : " + i + " : index :  : lobby : " + lobbyCharacter.aJumpCharacter.aJumpCharacterSpec.aSpecName);
                break;
            }
        }

        OnClickSwitchCharacter(movingOffset);

        Logger.LogWarning("aCurrentCharacterIndex : " + aCurrentCharacterIndex);

        // The scroll snap moves to the chosen index 0.1 seconds later, after the layout update
        // done in OnEnable.
        StartCoroutine(_SetPlayerCharIconPos());

    }

    IEnumerator _SetPlayerCharIconPos()
    {
        yield return new WaitForSeconds(0.1f);
        horizontalScrollSnap.GoToScreenClick(aCurrentCharacterIndex);
    }


    /// <summary>
    /// Relative step from the arrow buttons. It is ignored while the scroll snap reports a drag,
    /// and when the target falls outside 0 to icon count minus one. Example: index 2 with pValue -3
    /// gives -1, so nothing happens.
    /// </summary>
    public void OnClickSwitchCharacter(int pValue)
    {
        bool    isMove  =   horizontalScrollSnap.isInputDrag;

        if (isMove == true)
            return;

        int    nNextIdx    =   aCurrentCharacterIndex + pValue;

        if (nNextIdx < 0)
            return;

        if (nNextIdx >= vCharactersIconList.Count)
            return;

        SwitchCharacter(nNextIdx);
    }

    public void StopMove()
    {
        horizontalScrollSnap.isInputDrag = false;
    }

    public void GotoScreen()
    {
        horizontalScrollSnap.GoToScreenClick(aCurrentCharacterIndex);
    }

    /// <summary>
    /// Takes an absolute index with no bounds check, so callers must keep it within characters. The
    /// index is stored before the helpers below run, since each of them reads
    /// aCurrentCharacterIndex.
    /// </summary>
    public void SwitchCharacter(int pValue)
    {
        characters[aCurrentCharacterIndex].gameObject.SetActive(false);
        aCurrentCharacterIndex = pValue;
        characters[aCurrentCharacterIndex].gameObject.SetActive(true);
        
       	GameManager.main.vUserData.SetPlayerCharacter(characters[aCurrentCharacterIndex].aJumpCharacter);
        JumpCharacter jumpCharacter = characters[aCurrentCharacterIndex].aJumpCharacter;

        // The lock state here comes from the icon item, while _CheckAvailableCharacter uses the
        // model's aIsLock.
        bool isLock = vCharactersIconList[aCurrentCharacterIndex].aLock;

        vLockImage.SetActive(isLock);
        vBuyButton.SetActive(isLock);
        vUpgradePanel.SetActive(vCharactersIconList[aCurrentCharacterIndex].aCharLock);
        vUpgradeGauge.SetActive(!isLock);
        vButtonEffect.SetActive(!isLock);

	vNameTagImg.sprite = isLock ? vNameTagList[0] : vNameTagList[jumpCharacter.aJumpCharacterSpec.aCharacterType];

        LocalizingText text = vCharacterName.GetComponent<LocalizingText>();

        if(text != null)
        {
            text.vLocalizingKey = characters[aCurrentCharacterIndex].aJumpCharacter.aLabelKey;
            text.UpdateText();
        }

        _UpdateUpgradeStatus(jumpCharacter.aAllFactor);

        _UpdateAccessory(jumpCharacter);

        _CheckCharacterButtonOnOff();
        _CheckAvailableCharacter();
    }

    /// <summary>
    /// Moves the icons within two steps of the selection into the five root slots and hides the
    /// rest. Example: with selection 3, icon 1 goes to slot 0, 2 to slot 1, 3 to slot 2, 4 to slot
    /// 3 and 5 to slot 4. This needs at least five entries in vIconRootList; only the centred icon
    /// uses Move's default second argument.
    /// </summary>
    void SetMoveCharacter()
    {
        for (int i = 0; i < vCharactersIconList.Count; i++)
        {
            if (aCurrentCharacterIndex == i)
            {
                vCharactersIconList[i].Move(vIconRootList[2]);
            }
            else if (aCurrentCharacterIndex - 1 == i)
            {
                if (vCharactersIconList[i].isActiveAndEnabled == false)
                    vCharactersIconList[i].gameObject.SetActive(true);

                vCharactersIconList[i].Move(vIconRootList[1], false);
            }
            else if (aCurrentCharacterIndex + 1 == i)
            {
                if (vCharactersIconList[i].isActiveAndEnabled == false)
                    vCharactersIconList[i].gameObject.SetActive(true);

                vCharactersIconList[i].Move(vIconRootList[3], false);
            }
            else if (aCurrentCharacterIndex - 2 == i)
            {
                if (vCharactersIconList[i].isActiveAndEnabled == false)
                    vCharactersIconList[i].gameObject.SetActive(true);

                vCharactersIconList[i].Move(vIconRootList[0], false);
            }
            else if (aCurrentCharacterIndex + 2 == i)
            {
                if (vCharactersIconList[i].isActiveAndEnabled == false)
                    vCharactersIconList[i].gameObject.SetActive(true);

                vCharactersIconList[i].Move(vIconRootList[4], false);
            }
            else
            {
                vCharactersIconList[i].gameObject.SetActive(false);
            }
        }
    }

    void _UpdateUpgradeStatus(int pAllFactor)
    {
        vUpgradeGaugeInfo.SetAllFactor(pAllFactor);

    }

    void _UpdateAccessory(JumpCharacter pJumpCharacter)
    {
        vAccessory.SetAccessory(pJumpCharacter);
    }


    /// <summary>
    /// When the current map has no limit entry, nothing changes and the enter button keeps its
    /// previous state and colors. Otherwise the button is enabled only if the character's spec maps
    /// to true in the limit dictionary and its model is not locked; a missing key leaves available
    /// false.
    /// </summary>
    void _CheckAvailableCharacter()
    {
        JumpMapSpec     mapSpec =   aLobbyMenuMatch.vStage.aCurrentMapSpec;
        JumpMapSpecCharLimit    limitSpec   =   JumpMapSpecCharLimitTable.get.GetMapSpecCharLimit(mapSpec.aSpecNo);

        if (limitSpec != null)
        {
            bool    available           =   false;

            JumpCharacter   jumpCharacter       =   characters[aCurrentCharacterIndex].aJumpCharacter;

            int             charSpecNo  =   jumpCharacter.aJumpCharacterSpec.aSpecNo;
            
            limitSpec.aDictCharacterLimit.TryGetValue(charSpecNo, out available);

            if (available)
            {
                if (characters[aCurrentCharacterIndex].aIsLock == false)
                {
                    vEnterButton.enabled    =   true;
                }
                else
                {
                    vEnterButton.enabled    =   false;
                }
            }
            else
            {
                vEnterButton.enabled = false;
            }

            // Blue outline for an enabled button, gray for a disabled one, applied to every cached
            // Outline and Shadow.
            Spawner.E_FONT_COLOR outlineColor =   Spawner.E_FONT_COLOR.E_OUTLINE_BLUE;

            if (vEnterButton.enabled == false)
                outlineColor =   Spawner.E_FONT_COLOR.E_OUTLINE_GRAY;

            for (int i = 0; i < vButtonOutline.Length; ++i)
            {
                vButtonOutline[i].effectColor  =    Spawner.sGetFontColor(outlineColor);;
            }

            for (int i = 0; i < vButtonShadow.Length; ++i)
            {
                vButtonShadow[i].effectColor  =    Spawner.sGetFontColor(outlineColor);;
            }
        }
}

    /// <summary>
    /// Wraps an index by one list length. Example with 5 characters: 6 gives 1 and -1 gives 4;
    /// values beyond one extra length are not wrapped further.
    /// </summary>
    int GetCurrentModel(int pIndex)
    {
        int value = pIndex >= characters.Count ? pIndex - characters.Count : pIndex;
        if (pIndex < 0)
            value += characters.Count;
        return value;
    }

    #endregion MAIN_METHOD


    #region CALLBACK_METHOD

    /// <summary>
    /// Leaves character select for the stage view and sets the shop as the start menu, focused on
    /// the character category. It then raises the end-of-flow lobby popup alarm.
    /// </summary>
    public void OnClickBuyCharacter()
    {
        aLobbyMenuMatch.ShowSelectStage();
        GameManager.main.SetStartMenu(PvpButton.PvpButtonType.Shop);
        GameManager.main.vGameShopData.SetFocusCategory(GameShopData.E_SHOP_CATEGORY.Character);

        GameManager.main.vGameAlarm.RecvAlarm(LobbyPopupFlowAlarm.NewInstance(LobbyPopupFlowAlarm.E_FLOW_TYPE.E_END));
    }

    public void OnClickStartButton()
    {
        StartCoroutine(_OnClickStartButton());        
    }

    IEnumerator _OnClickStartButton()
    {
       SoundManager.main.PlayFx(new AssetInfo("CLICK_ENTER", "Sounds0"));

       // Switching the effect off and then on restarts it, even if it is still active from an
       // earlier click.
       vButtonClickEffect.SetActive(false);
       vButtonClickEffect.SetActive(true);
       yield return new WaitForSeconds(fClickEffectTime);

       vButtonClickEffect.SetActive(false);

       // The game starts only after fClickEffectTime seconds, once the click effect has been
       // hidden.
       aLobbyMenuMatch.StartGame();
    }

    #endregion CALLBACK_METHOD
}
