/*
 * Shows a carousel of the characters offered for free, one 3D model at a time with its skill and
 * rank info, and sends the chosen one to the server. On Awake the three display roots are moved
 * out of the popup into scene objects found by name, keeping their saved transforms and layers.
 * The order list is then built from tutorial specs and drives both the spawned models and the icon
 * row, so model index i and icon index i match. aSelectCharacterIdx is the shared cursor, and
 * OnDisable destroys the moved roots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI.Extensions;

public class FreeCharacterPopup : MonoBehaviour
{
    /// <summary>
    /// Serialized group of scene references for the 3D model, its info panel and the list;
    /// characters holds the spawned models in the same order as the list passed to
    /// GenerateCharacter.
    /// </summary>
    [System.Serializable]
    public class CharacterCommonInfo
    {
        public List<PvpLobbyCharacter> characters = new List<PvpLobbyCharacter>();

        public List<Sprite> vNameTagList;
        public Image vCharImageTag;
        public Text vCharName;

        public GameObject vCharacter3DRoot;
        public GameObject vCharacterListRoot;
        public GameObject vCharacterInfoRoot;

        public Transform vCharacter3DTrans;
        public MenuCharacterInfoSkill[] vInfoSkill;
        public MenuCharacterInfoRank vInfoRank;

        /// <summary>
        /// Saved transforms keyed by GameObject name; because SaveTransformInfo uses Add, two roots
        /// with the same name, or a second SetChangeDepth on the same instance, would throw
        /// ArgumentException.
        /// </summary>
        protected Dictionary<string, TempTransformInfo> vTempTransformInfoDict = new Dictionary<string, TempTransformInfo>();

        /// <summary>
        /// Spawns one lobby model per entry under vCharacter3DTrans and appends it to characters
        /// without clearing the list first. Only the first model (i == 0) starts active, which
        /// matches aSelectCharacterIdx starting at 0 when OnClickMoveCharacter first hides the
        /// current model.
        /// </summary>
        public void GenerateCharacter(List<JumpCharacter> pOrderList)
        {
            for (int i = 0; i < pOrderList.Count; i++)
            {
                JumpCharacter lJC = pOrderList[i];

                GameObject lCharacterObj = Spawner.sSpawnObject(lJC.aLobbyPrefabAssetKey, vCharacter3DTrans);
                PvpLobbyCharacter lCharacter = lCharacterObj.GetComponent<PvpLobbyCharacter>();
                if (lCharacter == null)
                {
                    Logger.LogError("PvpLobbyCharacter GetComponent Fail!");
                }
                lCharacter.Initalize(lJC.aJumpCharacterSpec.aSpecName, lJC, false);
                lCharacter.gameObject.SetActive(i == 0);

                // Applies layer 17 to the model and every child, not just the root.
                ObjectUtil.ChangeLayersRecursively(lCharacter.transform, 17);
                characters.Add(lCharacter);
            }
        }


        /// <summary>
        /// Sets the viewport of the camera tagged Selected3dCam, then re-homes the three roots
        /// under the scene objects named CommonCharacterObj and DepthCanvas. Each root's transform
        /// is captured before SetParent and written back after it, so the stored values win over
        /// whatever SetParent leaves. If either scene object is missing, the roots stay inside the
        /// popup untouched.
        /// </summary>
        public void SetChangeDepth()
        {
            // Camera setting
            GameObject lSelected3DCamObj = GameObject.FindGameObjectWithTag("Selected3dCam");
            Camera lSelected3DCam;

            if (lSelected3DCamObj != null)
            {
                lSelected3DCam = lSelected3DCamObj.GetComponent<Camera>();
                if (lSelected3DCam != null)
                {
                    lSelected3DCam.rect = new Rect(0.040f, 0f, 1f, 0.86f);
                }
            }

            GameObject lDepthCanvasObj = GameObject.Find("DepthCanvas");
            GameObject lCommonCharacterObj = GameObject.Find("CommonCharacterObj");

            if (lDepthCanvasObj != null && lCommonCharacterObj != null)
            {
                // The 3D root keeps its local position and gets layer 16; the two UI roots store
                // their position in main-camera space and get layer 15.
                SaveTransformInfo(vCharacter3DRoot, 16, true);
                SaveTransformInfo(vCharacterInfoRoot, 15, false);
                SaveTransformInfo(vCharacterListRoot, 15, false);

                vCharacter3DRoot.transform.SetParent(lCommonCharacterObj.transform);
                vCharacterInfoRoot.transform.SetParent(lDepthCanvasObj.transform, true);
                vCharacterListRoot.transform.SetParent(lDepthCanvasObj.transform, true);

                LoadTransformInfo(vCharacter3DRoot);
                LoadTransformInfo(vCharacterInfoRoot);
                LoadTransformInfo(vCharacterListRoot);
            }
        }

        /// <summary>
        /// Records scale, local rotation, a position and the layer to apply later. With pIsLocal
        /// false the world position is converted into Camera.main's local space, and
        /// LoadTransformInfo later assigns that value as localPosition under the new parent, so the
        /// object sits at the same offset from its new parent as it had from the camera.
        /// Camera.main must exist in that case.
        /// </summary>
        private void SaveTransformInfo(GameObject pObj, int pLayer, bool pIsLocal)
        {
            TempTransformInfo lTti = new TempTransformInfo();

            lTti.vScale = pObj.transform.localScale;
            if (pIsLocal)
            {
                lTti.vPosition = pObj.transform.localPosition;
            }
            else
            {
                Vector3 lWordLocalPos = Camera.main.transform.InverseTransformPoint(pObj.transform.position);
                lTti.vPosition = lWordLocalPos;
            }
            lTti.vRotate = pObj.transform.localRotation;
            lTti.vLayer = pLayer;

            vTempTransformInfoDict.Add(pObj.name, lTti);
        }

        /// <summary>
        /// Writes back what SaveTransformInfo stored under the object's name and relayers the whole
        /// hierarchy; objects never saved are left as they are.
        /// </summary>
        private void LoadTransformInfo(GameObject pObj)
        {
            if (vTempTransformInfoDict.ContainsKey(pObj.name))
            {
                pObj.transform.localScale = vTempTransformInfoDict[pObj.name].vScale;
                pObj.transform.localPosition = vTempTransformInfoDict[pObj.name].vPosition;
                pObj.transform.localRotation = vTempTransformInfoDict[pObj.name].vRotate;
                ObjectUtil.ChangeLayersRecursively(pObj.transform, vTempTransformInfoDict[pObj.name].vLayer);
            }
        }


        /// <summary>
        /// Fills the info panel from the character spec. The loop reads exactly two combo skills,
        /// so vInfoSkill and aComboSkillSpecs must each hold at least two entries. For example, a
        /// combo count of 3 shows "Combo 3" and a display distance of 12 shows "12m".
        /// </summary>
        public void SetCharInfo(JumpCharacter pJumpCharacter)
        {
            JumpCharacterSpec lJCS = pJumpCharacter.aJumpCharacterSpec;

            for (int i = 0; i < 2; ++i)
            {
                vInfoSkill[i].vIconSkill.sprite = Spawner.sGetSkillIcon(lJCS.aComboSkillSpecs[i].aIconName);
                vInfoSkill[i].vSkillName.GetComponent<LocalizingText>().vLocalizingKey = lJCS.aComboSkillSpecs[i].aLabelKey;
                vInfoSkill[i].vSkillName.GetComponent<LocalizingText>().UpdateText();

                vInfoSkill[i].vTextCombo.text = "Combo " + lJCS.aComboSkillSpecs[i].aComboCount;
                vInfoSkill[i].vDistance.text = lJCS.aComboSkillSpecs[i].aSkillJumpParam.aDisplayJumpUpDistance + "m";
            }

            // Builds a FactorInfo for each of the four upgrade factors and maps its stat rank to
            // an icon.
            FactorInfo lFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.Jump);
            vInfoRank.vIconJump.sprite = Spawner.sGetCharacterRankIcon(lFactorInfo.vStatRank);
            lFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.Spring);
            vInfoRank.vIconSpring.sprite = Spawner.sGetCharacterRankIcon(lFactorInfo.vStatRank);
            lFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.SkillA);
            vInfoRank.vIconSkillA.sprite = Spawner.sGetCharacterRankIcon(lFactorInfo.vStatRank);
            lFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.SkillB);
            vInfoRank.vIconSkillB.sprite = Spawner.sGetCharacterRankIcon(lFactorInfo.vStatRank);

            vCharName.text = LocalizingTable.get.GetLocalizingText(lJCS.aBaseCostumeSpec.aLabelKey);
            // vNameTagList is indexed directly by aCharacterType, so it needs an entry for every
            // character type value.
            vCharImageTag.sprite = vNameTagList[lJCS.aCharacterType];
        }
    }

    public class TempTransformInfo
    {
        public Vector3 vScale;
        public Vector2 vRectTransformPos;
        public Vector3 vPosition;
        public Quaternion vRotate;
        public int vLayer;
    }

    public CharacterCommonInfo vCharacterCommonInfo;

    public List<LobbyCharacterSelectItem> vCharactersIconList;

    /// <summary>
    /// Free characters in tutorial order; built in Init and shared by model spawning and icon
    /// generation.
    /// </summary>
    private List<JumpCharacter> mFreeCharacterOrderList = new List<JumpCharacter>();
    public GameObject vPrevButton;
    public GameObject vNextButton;
    public Transform vIconParent;

    public HorizontalScrollSnap horizontalScrollSnap;

    [Header("#####  LobbyCharacterSelectItem Prefab")]
    public LobbyCharacterSelectItem vSelectCharacterPrefab;

    [Header("#####  Character UI")]
    public List<GameObject> vIconRootList;

    /// <summary>
    /// Index of the visible character, used for both characters and vCharactersIconList.
    /// </summary>
    protected int aSelectCharacterIdx = 0;

    /// <summary>
    /// SetChangeDepth runs first, so the roots have already moved when Init spawns the models and
    /// selects index 0.
    /// </summary>
    void Awake()
    {
        vCharacterCommonInfo.SetChangeDepth();
        Init();
    }


    /// <summary>
    /// The three roots were moved out of this object's hierarchy in SetChangeDepth, so they are not
    /// destroyed along with it. They are removed explicitly whenever the popup is disabled or
    /// destroyed.
    /// </summary>
    public void OnDisable()
    {
        Destroy(vCharacterCommonInfo.vCharacter3DRoot);
        Destroy(vCharacterCommonInfo.vCharacterInfoRoot);
        Destroy(vCharacterCommonInfo.vCharacterListRoot);
    }

    public void Init()
    {
        _InitFreeCharacterOrder();
        vCharacterCommonInfo.GenerateCharacter(mFreeCharacterOrderList);
         _GenerateCharacterIcon();
        OnClickMoveCharacter(0);
    }

    /// <summary>
    /// Clearing isInputDrag lets OnClickSwitchCharacter accept button steps again.
    /// </summary>
    public void StopMove()
    {
        horizontalScrollSnap.isInputDrag = false;
    }

    /// <summary>
    /// Scrolls the snap view to the page of the current selection.
    /// </summary>
    public void GotoScreen()
    {
        horizontalScrollSnap.GoToScreenClick(aSelectCharacterIdx);
    }

    /// <summary>
    /// Steps the selection by pValue while no drag is in progress; targets outside the icon range
    /// are ignored rather than clamped. Example: with 3 icons at index 2, pValue 1 gives 3, which
    /// is &gt;= 3, so nothing changes.
    /// </summary>
    public void OnClickSwitchCharacter(int pValue)
    {
        if (horizontalScrollSnap.isInputDrag)
        {
            return;
        }

        int lTargetIdx = aSelectCharacterIdx + pValue;

        if (lTargetIdx < 0)
        {
            return;
        }

        if (lTargetIdx >= vCharactersIconList.Count)
        {
            return;
        }

        OnClickMoveCharacter(lTargetIdx);
    }

    /// <summary>
    /// Hides the current model, clamps the new index to 0..aSpecCount-1 of the spec table, fills
    /// the info panel and shows the new model. The prev and next buttons are hidden when
    /// Spawner.sIsSide reports the index at the head or tail of 0..characters.Count-1.
    /// </summary>
    public void OnClickMoveCharacter(int pValue)
    {
        vCharacterCommonInfo.characters[aSelectCharacterIdx].gameObject.SetActive(false);

        aSelectCharacterIdx = pValue;

        if (aSelectCharacterIdx < 0)
        {
            aSelectCharacterIdx = 0;
        }

        if (aSelectCharacterIdx >= JumpCharacterSpecTable.get.aSpecCount)
        {
            aSelectCharacterIdx = JumpCharacterSpecTable.get.aSpecCount - 1;
        }

        JumpCharacter lJC = vCharacterCommonInfo.characters[aSelectCharacterIdx].aJumpCharacter;
        vCharacterCommonInfo.SetCharInfo(lJC);

        vCharacterCommonInfo.characters[aSelectCharacterIdx].gameObject.SetActive(true);

        vPrevButton.SetActive(!Spawner.sIsSide(Spawner.ESideType.HEAD, aSelectCharacterIdx, vCharacterCommonInfo.characters.Count - 1));
        vNextButton.SetActive(!Spawner.sIsSide(Spawner.ESideType.TAIL, aSelectCharacterIdx, vCharacterCommonInfo.characters.Count - 1));
    }

    /// <summary>
    /// Reads the character number before Destroy because the popup is gone when the packet is sent;
    /// the empty callback means nothing here reacts to the reply.
    /// </summary>
    public void OnClickRequestFreeCharacter()
    {
        int lCharacterNumber = vCharacterCommonInfo.characters[aSelectCharacterIdx].aJumpCharacter.aCharNumber;

        Destroy(this.gameObject);
        GameManager.main.vUserData.SendTutorialPacket(90, lCharacterNumber,
        delegate ()
        {
        });
    }

    /// <summary>
    /// Keeps only lobby characters that have a tutorial spec and orders them by aOrder ascending
    /// through the SortedDictionary. Two specs sharing an aOrder would make Add throw. Example:
    /// orders 3, 1, 2 give the list order 1, 2, 3.
    /// </summary>
    private void _InitFreeCharacterOrder()
    {
        SortedDictionary<int, JumpCharacter> lSortedDic = new SortedDictionary<int, JumpCharacter>();

        List<Spawner.JumpCharacterInfo> lpList = Spawner.sGetLobbyCharactersBase();
        for (int i = 0; i < lpList.Count; i++)
        {
            JumpCharacter lJC = lpList[i].vJumpCharacter;

            int lSpecNo = lJC.aJumpCharacterSpec.aSpecNo;
            JumpTutorialCharacterSpec lSpcSpec = CSVTableSingleton<JumpTutorialCharacterSpecTable>.get.GetSpec(lSpecNo);

            // 튜토리얼에서 설정을 해준 캐릭터는 optional 캐릭터로 인식한다
            // 캐릭터의 언락 조건은 아니다
            if (lSpcSpec != null)
            {
                lSortedDic.Add(lSpcSpec.aOrder, lJC);
            }
        }

        foreach (KeyValuePair<int, JumpCharacter> lPair in lSortedDic)
        {
            mFreeCharacterOrderList.Add(lPair.Value);
        }
    }

    /// <summary>
    /// Destroys any icons already in the list, then creates one per free character. Init gets the
    /// index and total count, so icon i lines up with characters[i].
    /// </summary>
    void _GenerateCharacterIcon()
    {
        for (int i = 0; i < vCharactersIconList.Count; i++)
        {
            Destroy(vCharactersIconList[i].gameObject);
        }

        vCharactersIconList.Clear();

        for (int i = 0; i < mFreeCharacterOrderList.Count; i++)
        {
            JumpCharacter lJumpCharacter = mFreeCharacterOrderList[i];

            LobbyCharacterSelectItem lCharacterItem =
                ObjectUtil.InstantiateComponentObject<LobbyCharacterSelectItem>(vSelectCharacterPrefab, vIconParent);

            Sprite lIconSprite = Spawner.sGetCharacterIcon(lJumpCharacter.aIconName);

            lCharacterItem.Init(i, mFreeCharacterOrderList.Count, lIconSprite);
            vCharactersIconList.Add(lCharacterItem);
        }
    }
}
