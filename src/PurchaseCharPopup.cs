/*
 * Shows a purchase popup for one character and runs its purchase. Init takes a shop item, or finds
 * one by character number. It works out whether the player can buy it from the pay type and price,
 * formats the price, and then has the nested CharacterCommonInfo spawn the character's lobby model
 * and fill in its skill, rank and name UI. OnClickPurchase either opens a go-to-shop popup or
 * sends a buy request. The request's callback updates currencies and owned characters, runs the
 * after-purchase action and can switch to the character info screen. Init must run before
 * OnClickPurchase, which reads aShopItem and aIsAvailable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CombatJson;

public class PurchaseCharPopup : PopUpManagerObject
{
    /// <summary>
    /// Serializable so the inspector can assign these references on the popup prefab.
    /// </summary>
    [Serializable]
    public class CharacterCommonInfo
    {
        /// <summary>
        /// Indexed directly by aCharacterType in SetCharInfo, so it needs an entry for every
        /// character type value used.
        /// </summary>
        public List<Sprite> vNameTagList = null;
        public Image vCharImageTag = null;
        public Text vCharName = null;
        public GameObject vCharacter3DRoot = null;
        public GameObject vCharacterInfoRoot = null;
        public Transform vCharacter3DTrans = null;
        /// <summary>
        /// SetCharInfo writes slots 0 and 1, so at least two entries are required.
        /// </summary>
        public MenuCharacterInfoSkill[] vInfoSkill = null;
        public MenuCharacterInfoRank vInfoRank = null;
        public PvpLobbyCharacter vCurrentCharacter = null;

        /// <summary>
        /// Keys are GameObject names. SaveTransformInfo uses Add, so each name can be saved only
        /// once per dictionary.
        /// </summary>
        protected Dictionary<string, TempTransformInfo> vTempTransformInfoDict = new Dictionary<string, TempTransformInfo>();

        /// <summary>
        /// Reparents the roots first, then scans the lobby character list and spawns only the first
        /// entry whose aCharNumber matches. The spawned object goes under vCharacter3DTrans, is
        /// initialised and is shown. If nothing matches, vCurrentCharacter keeps its earlier value
        /// (null at start), and SetCharInfo is skipped when it is null.
        /// </summary>
        public void GenerateCharacter(int pCharNumber)
        {
            SetChangeDepth();

            List<Spawner.JumpCharacterInfo> vLobbyCharacterList = Spawner.sGetLobbyCharactersBase();
            for (int i = 0; i < vLobbyCharacterList.Count; i++)
            {
                JumpCharacter vCharInfo = vLobbyCharacterList[i].vJumpCharacter;
                if (vCharInfo.aCharNumber == pCharNumber)
                {
                    var vObject = Spawner.sSpawnObject(vCharInfo.aLobbyPrefabAssetKey, vCharacter3DTrans);
                    vCurrentCharacter = vObject.GetComponent<PvpLobbyCharacter>();
                    if (vCurrentCharacter == null)
                        Logger.LogError("PvpLobbyCharacter GetComponent Fail!");
                    vCurrentCharacter.Initalize(vCharInfo.aJumpCharacterSpec.aSpecName, vCharInfo, false);
                    vCurrentCharacter.gameObject.SetActive(true);

                    // Moves the whole spawned hierarchy, children included, onto the
                    // lobby-character layer.
                    ObjectUtil.ChangeLayersRecursively(vCurrentCharacter.transform, (int)E_GAME_LAYERS.Name17_LobbyChar);
                    break;
                }
            }

            if (vCurrentCharacter != null)
                SetCharInfo(vCurrentCharacter.aJumpCharacter);

            // 카메라 화면 변경.
            GameObject vCharacterCamObj = GameObject.FindGameObjectWithTag("Selected3dCam");
            // Viewport rect values are normalized: x 0.05 shifts the view 5% right, y 0 keeps it
            // on the bottom edge, and height 0.8 uses the lower 80% of the screen. Nothing changes
            // if no object carries the tag or it has no Camera.
            if (vCharacterCamObj != null)
            {
                Camera vCharacterCam = vCharacterCamObj.GetComponent<Camera>();
                if (vCharacterCam != null)
                    vCharacterCam.rect = new Rect(0.05f, 0.0f, 1, 0.8f);
            }
        }

        /// <summary>
        /// Does nothing unless both scene objects "DepthCanvas" and "CommonCharacterObj" exist. In
        /// that case the roots stay where the prefab put them.
        /// </summary>
        public void SetChangeDepth()
        {
            GameObject vInfoParent = GameObject.Find("DepthCanvas");
            GameObject vCharacterParent = GameObject.Find("CommonCharacterObj");

            if (vInfoParent != null && vCharacterParent != null)
            {
                // Saving must come before SetParent, which by default keeps world pose and so
                // rewrites local values. The layers stored here are the ones applied on load, not
                // the objects' current layers.
                SaveTransformInfo(vCharacter3DRoot, (int)E_GAME_LAYERS.Name16_3DCharacter, true);
                SaveTransformInfo(vCharacterInfoRoot, (int)E_GAME_LAYERS.Name15_UI_Object, true);

                vCharacter3DRoot.transform.SetParent(vCharacterParent.transform);
                vCharacterInfoRoot.transform.SetParent(vInfoParent.transform);

                RectTransform vInfoRect = vCharacterInfoRoot.GetComponent<RectTransform>();

                // Reapplies the pre-move local scale, position and rotation so each root keeps its
                // prefab-relative layout under the new parent.
                LoadTransformInfo(vCharacter3DRoot);
                LoadTransformInfo(vCharacterInfoRoot);

                // Applied after the restore, so this anchored position overrides the restored
                // local position of the info root.
                vInfoRect.anchoredPosition3D = new Vector3(137.1187f, 24.0f, 0.0f);
            }
        }

        /// <summary>
        /// With pIsLocal false the world position is stored, yet LoadTransformInfo always writes
        /// the value back as localPosition. Both callers here pass true.
        /// </summary>
        private void SaveTransformInfo(GameObject pObj, int pLayer, bool pIsLocal)
        {
            TempTransformInfo vTempTransform = new TempTransformInfo();
            vTempTransform.vScale = pObj.transform.localScale;
            vTempTransform.vPosition = (pIsLocal) ? pObj.transform.localPosition : pObj.transform.position;
            vTempTransform.vRotate = pObj.transform.localRotation;
            vTempTransform.vLayer = pLayer;

            vTempTransformInfoDict.Add(pObj.name, vTempTransform);
        }

        /// <summary>
        /// Silently does nothing for objects whose name was never saved.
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
        /// Fills two combo-skill slots, four rank icons, the localized name and the name tag
        /// sprite. For a skill with combo count 3 and display distance 12, the labels read "Combo
        /// 3" and "12m".
        /// </summary>
        public void SetCharInfo(JumpCharacter pJumpCharacter)
        {
            JumpCharacterSpec vJumpSpec = pJumpCharacter.aJumpCharacterSpec;
            int i;
            for (i = 0; i < 2; i++)
            {
                vInfoSkill[i].vIconSkill.sprite = Spawner.sGetSkillIcon(vJumpSpec.aComboSkillSpecs[i].aIconName);
                // The localization key is set before UpdateText so the label refreshes with the
                // new skill's text.
                vInfoSkill[i].vSkillName.GetComponent<LocalizingText>().vLocalizingKey = vJumpSpec.aComboSkillSpecs[i].aLabelKey;
                vInfoSkill[i].vSkillName.GetComponent<LocalizingText>().UpdateText();
                vInfoSkill[i].vTextCombo.text = "Combo " + vJumpSpec.aComboSkillSpecs[i].aComboCount;
                vInfoSkill[i].vDistance.text = vJumpSpec.aComboSkillSpecs[i].aSkillJumpParam.aDisplayJumpUpDistance + "m";
            }

            // One FactorInfo is built per factor type, and its vStatRank picks the matching rank
            // icon: Jump, Spring, SkillA, then SkillB.
            FactorInfo vFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.Jump);
            vInfoRank.vIconJump.sprite = Spawner.sGetCharacterRankIcon(vFactorInfo.vStatRank);
            vFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.Spring);
            vInfoRank.vIconSpring.sprite = Spawner.sGetCharacterRankIcon(vFactorInfo.vStatRank);
            vFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.SkillA);
            vInfoRank.vIconSkillA.sprite = Spawner.sGetCharacterRankIcon(vFactorInfo.vStatRank);
            vFactorInfo = FactorInfo.NewInstance(pJumpCharacter, JumpUpgradeUISpec.FactorType.SkillB);
            vInfoRank.vIconSkillB.sprite = Spawner.sGetCharacterRankIcon(vFactorInfo.vStatRank);

            // The display name comes from the base costume's label key, not the character spec
            // itself.
            vCharName.text = LocalizingTable.get.GetLocalizingText(vJumpSpec.aBaseCostumeSpec.aLabelKey);
            vCharImageTag.sprite = this.vNameTagList[pJumpCharacter.aJumpCharacterSpec.aCharacterType];
        }
    }

    public class TempTransformInfo
    {
        public Vector3 vScale = new Vector3();
        public Vector3 vPosition = new Vector3();
        public Quaternion vRotate = new Quaternion();
        public int vLayer = 0;
    }

    public Image vIconPrice = null;
    public Text vTextPrice = null;
    public Sprite vIconPriceGold = null;
    public Sprite vIconPriceDiamond = null;
    public Button vPurchaseButton = null;
    /// <summary>
    /// Prefab that is instantiated when the item cannot be bought.
    /// </summary>
    public GotoShopPopup vGoToShopPopup = null;
    public CharacterCommonInfo vCharacterCommonInfo = null;
    public AudioClip vOpenSound = null;

    public GameShopData.ShopItem aShopItem { get; private set; }
    /// <summary>
    /// Blocks a second buy request while one is pending. The success path and the error box's OK
    /// callback clear it.
    /// </summary>
    public bool aIsPurchasing { get; private set; }
    /// <summary>
    /// Set true in Awake. Init clears it for cash-priced items or insufficient funds, and forces it
    /// back to true for free items.
    /// </summary>
    public bool aIsAvailable { get; private set; }
    public Color32 aDisableColor { get; private set; }
    public System.Action aAfterPurchaseDelegate { get; private set; }
    /// <summary>
    /// Only the three-argument Init sets this. It stays null when the popup is opened by character
    /// number.
    /// </summary>
    public LobbyMenuShop aLobbyMenuShop { get; private set; }

    /// <summary>
    /// Instantiates the popup prefab from its resource path. The caller must then call Init.
    /// </summary>
    public static PurchaseCharPopup Create()
    {
        return ObjectUtil.InstantiateComponentObject<PurchaseCharPopup>
        (
            "Prefabs0/Shop/Popup_PurchaseChar"
        );
    }

    /// <summary>
    /// Missing references are only logged. Execution continues and later uses of them will fail.
    /// </summary>
    private void Awake()
    {
        if (vIconPrice == null) { Logger.LogError("vIconPrice is empty - " + this); }
        if (vTextPrice == null) { Logger.LogError("vTextPrice is empty - " + this); }
        if (vIconPriceGold == null) { Logger.LogError("vIconPriceGold is empty - " + this); }
        if (vIconPriceDiamond == null) { Logger.LogError("vIconPriceDiamond is empty - " + this); }
        if (vGoToShopPopup == null) { Logger.LogError("vGoToShopPopup is empty - " + this); }
        if (vOpenSound == null) { Logger.LogError("vOpenSound is empty - " + this); }

        aDisableColor = Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_COIN_RED);
        aIsPurchasing = false;
        aIsAvailable = true;
    }

    private void Start()
    {
        ;
    }

    private void Update()
    {
        ;
    }

    /// <summary>
    /// Closes the popup and its character roots before sending the request, so the outcome reaches
    /// the player through CommonPopup message boxes.
    /// </summary>
    public void OnClickPurchase()
    {
        Logger.Log("OnClickPurchase() - " + this);

        // Covers cash-priced items and unaffordable prices. The popup closes and the go-to-shop
        // popup takes its place.
        if (!aIsAvailable)
        {
            OnClickDestroy();
            ObjectUtil.InstantiateComponentObject<GotoShopPopup>(vGoToShopPopup);
            return;
        }
        if (aIsPurchasing == true)
            return;

        aIsPurchasing = true;

        // Disabling the button stops further clicks while the request is in flight.
        vPurchaseButton.enabled = false;
        OnClickDestroy();
        GameManager.main.vHttpNetwork.Request_BuyShopItem
                (
                    (int)aShopItem.aShopCategory,
                    (int)aShopItem.aShopItemType,
                    aShopItem.aShopItemIndex,
                    aShopItem.aItemKind1Count,
                    aShopItem.aPrice,
                    delegate(int pError, object pResult)
                    {
                        Dictionary<string, System.Object> vResponseError = (Dictionary<string, System.Object>)pResult;
                        // An error code of 0 means success. Any other value goes to the error box.
                        if (pError == 0)
                        {
                            GameShopData.PurchaseResultData vPurchaseResult = GameShopData.PurchaseResultData.GetInstance(pResult);
                            Logger.Log("OnRecvPurchaseResult - add_gold - " + vPurchaseResult.aAddGold + ", add_dia - " + vPurchaseResult.aAddDiamond);

                            // Applies the server's gold, diamond, paid diamond and free-gold timer
                            // values before the new character is added.
                            GameManager.main.vGameShopData.RecvGoldDiaReward(
                                    vPurchaseResult.aLastFreeGoldTime,
                                    vPurchaseResult.aGold,
                                    vPurchaseResult.aDiamond,
                                    vPurchaseResult.aPayDiamond);

                            // The character is added first and the list is sorted afterwards.
                            GameManager.main.vUserData.AddCharacter(vPurchaseResult.aCharInfo);
                            GameManager.main.vUserData.SortCharacter();

                            aIsPurchasing = false;

                            if (aAfterPurchaseDelegate != null)
                                aAfterPurchaseDelegate();

                            // When the player presses OK, the first CharacterInfo bottom button is
                            // found and the new character is selected by the shop item index,
                            // which doubles as the character number. The button's action then
                            // runs. If no such button exists, nothing happens.
                            CommonPopup.MessageBox("캐릭터 구매가 완료되었습니다.", "Popup_Char_Purchased", UIPopupState.OK, UIPopupImageList.NONE, null, delegate(UIPopupState state)
                            {
                                var vPvpButtons = GameObject.FindObjectsOfType<PvpButtonUnder>();
                                foreach (var vPvpButton in vPvpButtons)
                                {
                                    if (vPvpButton.vButtonType == PvpButton.PvpButtonType.CharacterInfo)
                                    {
                                        JumpCharacter vNewCharInfo = GameManager.main.vUserData.GetUnlockedCharacter(this.aShopItem.aShopItemIndex);

                                        if (vNewCharInfo != null)
                                            GameManager.main.vUserData.SetPlayerCharacter(vNewCharInfo);

                                        vPvpButton.ButtonAction();
                                        break;
                                    }
                                }
                            }, null);
                        }
                        else
                        {
                            // The raw error code is shown. aIsPurchasing clears only when the
                            // player dismisses the box.
                            CommonPopup.MessageBox("code : [ " + pError + "]", "Popup_UnKnown_Error", UIPopupState.OK, UIPopupImageList.WARNING, null, delegate(UIPopupState state)
                            {
                                aIsPurchasing = false;
                            }, null);
                        }
                    }
                );
    }

    /// <summary>
    /// The two character roots are destroyed here because SetChangeDepth moved them under other
    /// scene objects, outside this popup's hierarchy.
    /// </summary>
    public override void OnClickDestroy()
    {
        if (aLobbyMenuShop != null)
            aLobbyMenuShop.aIsShowPopup = false;

        DestroyObject(vCharacterCommonInfo.vCharacter3DRoot);
        DestroyObject(vCharacterCommonInfo.vCharacterInfoRoot);
        base.OnClickDestroy();
    }

    /// <summary>
    /// Looks up the character-category shop item whose aShopItemIndex equals pCharNumber. If none
    /// matches, Init is never called and the popup stays unconfigured.
    /// </summary>
    public void Init(int pCharNumber, System.Action pAfterPurchaseDelegate)
    {
        var vList = GameManager.main.vGameShopData.GetItemList(GameShopData.E_SHOP_CATEGORY.Character);
        foreach(var vItem in vList)
        {
            if(vItem.aShopItemIndex == pCharNumber)
            {
                Init(vItem, pAfterPurchaseDelegate);
                break;
            }
        }
    }

    /// <summary>
    /// Example: a gold item priced 1500 with 1200 gold leaves aIsAvailable false and paints the
    /// price text in aDisableColor. With 2000 gold it stays available.
    /// </summary>
    public void Init(GameShopData.ShopItem pShopItem, System.Action pAfterPurchaseDelegate, LobbyMenuShop pMenuShop = null)
    {
        aShopItem = pShopItem;
        aAfterPurchaseDelegate = pAfterPurchaseDelegate;
        aLobbyMenuShop = pMenuShop;

        // Cash-priced characters always become unavailable here, so clicking purchase routes to
        // the go-to-shop popup.
        if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.Cash)
        {
            vIconPrice.gameObject.SetActive(false);
            vTextPrice.alignment = TextAnchor.MiddleCenter;

            aIsAvailable = false;
        }
        else if (aShopItem.aJumpShopItemSpec.aPayType == GiftItem.GIFT_TYPE.DIAMOND)
        {
            vIconPrice.sprite = vIconPriceDiamond;
            // Diamond prices are compared against aTotalCash.
            if (GameManager.main.vUserData.aTotalCash < aShopItem.aPrice)
            {
                aIsAvailable = false;
            }
        }
        else
        {
            vIconPrice.sprite = vIconPriceGold;
            if (GameManager.main.vUserData.aGold < aShopItem.aPrice)
            {
                aIsAvailable = false;
            }
        }

        vTextPrice.text = StringBuilderUtil.get.GetNumberComma(aShopItem.aPrice);
        // A price of zero or below overrides the earlier checks, even for cash items: the item
        // becomes available and the price shows the localized free label.
        if (aShopItem.aPrice <= 0)
        {
            aIsAvailable = true;
            vIconPrice.gameObject.SetActive(false);
            vTextPrice.alignment = TextAnchor.MiddleCenter;
            vTextPrice.text = LocalizingTable.get.GetLocalizingText("Purchase_Price_Free");
        }

        if (!aIsAvailable)
        {
            vTextPrice.color = aDisableColor;
        }

        // The shop item index is used as the character number to spawn.
        vCharacterCommonInfo.GenerateCharacter(aShopItem.aShopItemIndex);

        StartCoroutine(PlayOpenSound());
    }

    /// <summary>
    /// The open sound is delayed by 0.25 seconds.
    /// </summary>
    public IEnumerator PlayOpenSound()
    {
        yield return new WaitForSeconds(0.25f);
        SoundManager.main.PlayFx(vOpenSound);
    }
}
