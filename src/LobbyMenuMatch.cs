/*
 * Drives the match screen of the PVP lobby, switching between a stage-selection view and a
 * character-selection view and starting a game once a choice passes the map's character-limit
 * check. Initialize in Awake maps state 0 to the stage objects and state 1 to the character
 * objects, and _SetMenuMatchState shows one group while hiding the other. While the character view
 * is up, ShowSelectStage is hooked to the popup manager's quit delegate so quitting returns to the
 * stage view. MoveMenuObject slides the panel horizontally by whole screen widths and then keeps
 * it active only if it was the requested menu.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class LobbyMenuMatch : MonoBehaviour, PVPLobbyMgr.ILobbyMenuPanel
{
    [Header("#####  LobbyMenuStageContents")]
    public LobbyMenuStage vStage;
    public LobbyMenuSelectCharacter vSelectCharacter;
    [Header("#####  Depth Obj List")]
    public Dictionary<int, List<GameObject>> vSelectStateDict;
    public List<GameObject> vSelectStageLists;
    public List<GameObject> vSelectCharacterLists;
    private bool testIsSame;
    private float fDestPosX;
    public Transform characterSelectRootTarget;

    public int aSelectCharacterIdx
    {
        get
        {
            return vSelectCharacter.aCurrentCharacterIndex;
        }
    }

    public int aSelectStageIdx
    {
        get
        {
            return vStage.aCurrentStageIndex;
        }
    }

    public List<string> aCharacterNameList { get; private set; }
    public List<bool> aCharactereUnLockInfo { get; private set; }

    public PVPLobbyMgr.ELobbyMenuType GetMenuType()
    {
        return PVPLobbyMgr.ELobbyMenuType.MainLobby;
    }

    public void SetActive(bool pActive)
    {
        gameObject.SetActive(pActive);
    }

    void Awake()
    {
        Logger.Log("match awake", false);
        Initialize();
        characterSelectRootTarget = GameObject.Find("CharacterSelectRootTarget").gameObject.transform;
        // The third character-selection object is moved under the shared root after Initialize so
        // the state dictionary still holds the same reference.
        if (vSelectCharacterLists[2] != null && characterSelectRootTarget != null)
        {
            vSelectCharacterLists[2].transform.SetParent(characterSelectRootTarget);
        }
    }

    public void ShowSelectCharacter()
    {
        // Each call adds another subscription, and each ShowSelectStage call removes one, so the
        // two must be paired.
        PopUpManager.main.aOnQuitDelegate += new PopUpManager.OnQuitDelegate(ShowSelectStage);
        _SetMenuMatchState(1);
    }

    public void ShowSelectStage()
    {
        PopUpManager.main.aOnQuitDelegate -= new PopUpManager.OnQuitDelegate(ShowSelectStage);        
        _SetMenuMatchState(0);
    }

    private void _SetMenuMatchState(int pTarget)
    {
        // Every group other than pTarget is deactivated, so exactly one state's objects stay
        // visible.
        for (int i = 0; i < vSelectStateDict.Count; i++)
        {
            List<GameObject> nObjList = vSelectStateDict[i];
            if (i == pTarget)
            {
                for (int j = 0; j < nObjList.Count; j++)
                {
                    nObjList[j].SetActive(true);
                }
            }
            else
            {
                for (int j = 0; j < nObjList.Count; j++)
                {
                    nObjList[j].SetActive(false);
                }
            }
        }
    }

    public void StartGame()
    {
        JumpMapSpec nMapSpec = vStage.aCurrentMapSpec;
        JumpMapSpecCharLimit nSpecCharLimit = JumpMapSpecCharLimitTable.get.GetMapSpecCharLimit(nMapSpec.aSpecNo);
        if (nSpecCharLimit != null)
        {
            bool nIsLimit = false;
            JumpCharacter nSelectCharacter = vSelectCharacter.characters[vSelectCharacter.aCurrentCharacterIndex].aJumpCharacter;

            int nIntnSelectCharacterSpecNo = nSelectCharacter.aJumpCharacterSpec.aSpecNo;
            // A spec number missing from the limit table leaves nIsLimit false and falls to the
            // not-allowed message.
            nSpecCharLimit.aDictCharacterLimit.TryGetValue(nIntnSelectCharacterSpecNo, out nIsLimit);

            if (nIsLimit)
            {
                // Entry requires the character to be unlocked, unless the tutorial is not yet
                // cleared, in which case any permitted character starts.
                if (GameManager.main.vUserData.CheckIsCharacterUnlocked(nSelectCharacter) == true || GameManager.main.vUserData.IsClearTutorial() == false)
                
                {
                    //캐릭터를 보유하고 있는 경우
                    GameManager.main.StartGame();
                }
                else
                {
                    CommonPopup.MessageBox("캐릭터를 보유 하고 있지 않습니다.", "Character_Exception_Msg_NoCharacter", UIPopupState.OK, UIPopupImageList.NONE);
                }               
            }
            else
            {
                CommonPopup.MessageBox("선택한 캐릭터는 입장 불가입니다", "Character_Exception_Msg_LimitChannel", UIPopupState.OK, UIPopupImageList.NONE);

            }
        }
    }

    private void Initialize()
    {
        vStage.Init();
        vSelectStateDict = new Dictionary<int, List<GameObject>>();
        vSelectStateDict.Add(0, vSelectStageLists);
        vSelectStateDict.Add(1, vSelectCharacterLists);
    }

    private float _GetSlidePosition(int pMenuIdx)
    {
        // The result reduces to Screen.width * (own type - pMenuIdx): the panel's own menu gives
        // 0, one index higher gives -Screen.width, one lower gives +Screen.width.
        float nMaxWidth = Screen.width * ((int)this.GetMenuType() - 2);
        return nMaxWidth - Screen.width * (pMenuIdx - 2);
    }

    public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
    {
        // Stored in a field because MoveObject reads it after the slide finishes; a newer call
        // before then changes which value it uses.
        testIsSame = pMenuType == GetMenuType();
        if (testIsSame == true)
        {
            SetActive(true);
        }

        if (gameObject.activeSelf == true)
        {
            float nPos = _GetSlidePosition((int)pMenuType);
            StartCoroutine(MoveObject(nPos));
        }
    }

    private IEnumerator MoveObject(float pPosX)
    {
        fDestPosX = pPosX;
        Vector3 myPos = this.gameObject.transform.localPosition;
        Vector3 lVecDestPos = new Vector3(fDestPosX, 0, 0);
        float t = 0.0f;
        do
        {
            // Speed 4 makes the slide last about a quarter second regardless of frame rate.
            t += Time.deltaTime * 4.0f;
            gameObject.transform.localPosition = Vector3.Lerp(myPos, lVecDestPos, t);
            yield return null;
            if (t >= 1.0f)
            {
                break;
            }
        } while (t < 1.0f);

        // Panels that are not the requested menu hide themselves only after sliding off.
        SetActive(testIsSame);
    }

    private void OnEnable()
    {
        if (vSelectCharacter.characters.Count <= 0)
        {
        }
    }

    private void OnDisable()
    {
        // Drops a pending quit subscription so a disabled panel is not called back; the null check
        // covers a popup manager already destroyed.
        if (PopUpManager.main != null) PopUpManager.main.aOnQuitDelegate -= new PopUpManager.OnQuitDelegate(ShowSelectStage);
    }
}
