/*
 * Fills one shop slot's icon, amount, name and gray cover from a GameShopData.ShopItem, choosing
 * the setup by item type in Init. Gold and diamond slots show a comma-formatted count and a
 * "slot_"-prefixed icon. Character slots gray out when that character is already unlocked, and
 * package slots show a treasure-box sprite and a localized name. Update reads the aIsFreeGold
 * flag, which only _InitGoldItem sets, so the free gold countdown begins only after Init. Each
 * frame it compares server UTC time with the shop's free gold reset time and toggles the attention
 * icon, gray cover and countdown.
 */
using static GameShopData;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemContent : MonoBehaviour
{
    public GameShopData.ShopItem aShopItem { get; private set; }
    public bool aIsFreeGold { get; private set; }

    public Image vIcon;
    public Text vAmount;
    public Image vAttentionIcon;
    public Text vName;

    public GameObject vImageGray;
    public Text vRemainTime;

    void Awake()
    {
        if (vIcon == null) { Logger.LogError("vIcon is empty - " + this); }
    }

    void Start()
    {
    }

    void Update()
    {
        _UpdateFreeGoldItem();
    }

    public void Init(GameShopData.ShopItem pShopItem)
    {
        // The free-gold flag and gray cover are reset before dispatching, so nothing set by an
        // earlier Init call on this slot carries over; only the matching _Init method turns them
        // on again.
        aIsFreeGold = false;
        vImageGray.SetActive(false);
        aShopItem = pShopItem;

        switch (aShopItem.aShopItemType)
        {
            case E_SHOP_ITEM_TYPE.Gold:
                _InitGoldItem();
                break;
            case E_SHOP_ITEM_TYPE.Character:
                _InitCharacterItem();
                break;
            case E_SHOP_ITEM_TYPE.Diamond:
                _InitDiamondItem();
                break;
            case E_SHOP_ITEM_TYPE.Package:
                _InitPackageItem();
                break;
            case E_SHOP_ITEM_TYPE.RandomBox:
                _InitRandomBoxItem();
                break;
            default:
                Logger.LogError("can not find shop item type - " + aShopItem.aShopItemType + " - " + this);
                break;
        }
    }

    private void _InitGoldItem()
    {
        if (vAmount == null) { Logger.LogError("vAmount is empty - " + this); }
        // aItemKind1Count is the quantity the slot sells, shown with thousands separators.
        vAmount.text = StringBuilderUtil.@get.GetNumberComma(aShopItem.aItemKind1Count);

        if (vIcon == null) { Logger.LogError("vIcon is empty - " + this); }
        // The icon key is "slot_" followed by the spec's icon code.
        vIcon.sprite = Spawner.sGetShopIcon("slot_" + aShopItem.aJumpShopItemSpec.aItemIconCode);

        // Free gold is a Gold-category gold item priced at zero or below; only this case gets the
        // live countdown in Update.
        if (aShopItem.aShopCategory == GameShopData.E_SHOP_CATEGORY.Gold &&
            aShopItem.aShopItemType == E_SHOP_ITEM_TYPE.Gold &&
            aShopItem.aPrice <= 0)
        {
            aIsFreeGold = true;
            if (vRemainTime == null) { Logger.LogError("vRemainTime is empty - _InitGoldItem() - " + this); }
        }
    }

    private void _UpdateFreeGoldItem()
    {
        // Runs every frame from Update but returns at once for any slot that is not free gold.
        if (aIsFreeGold == false) { return; }

        // Once server time reaches the reset time the free gold can be taken, so the slot shows
        // the attention icon and no gray cover; before that it stays grayed with a countdown to
        // the reset time.
        if (GameManager.main.vUserData.aServerUTCTime >= GameManager.main.vGameShopData.aFreeGoldResetTime)
        {
            if (vAttentionIcon != null) { vAttentionIcon.gameObject.SetActive(true); }
            vImageGray.SetActive(false);
        }
        else
        {
            if (vAttentionIcon != null) { vAttentionIcon.gameObject.SetActive(false); }
            vImageGray.SetActive(true);
            vRemainTime.text = StringBuilderUtil.@get.GetRemainTimeString(GameManager.main.vGameShopData.aFreeGoldResetTime);
        }
    }

    private void _InitCharacterItem()
    {
        // For character items, aItemKind1Count is used as the character id, both for the cut-scene
        // sprite and for the unlock lookup below.
        vIcon.sprite = Spawner.sGetShopCharCutScene(aShopItem.aItemKind1Count, 5);

        // A non-null unlocked-character result means the player already owns it, so the slot is
        // covered in gray.
        if (GameManager.main.vUserData.GetUnlockedCharacter(aShopItem.aItemKind1Count) != null)
        {
            vImageGray.SetActive(true);
        }
    }

    private void _InitDiamondItem()
    {
        if (vAmount == null) { Logger.LogError("vAmount is empty - " + this); }
        vAmount.text = StringBuilderUtil.@get.GetNumberComma(aShopItem.aItemKind1Count);

        if (vIcon == null) { Logger.LogError("vIcon is empty - " + this); }
        vIcon.sprite = Spawner.sGetShopIcon("slot_" + aShopItem.aJumpShopItemSpec.aItemIconCode);
    }

    private void _InitPackageItem()
    {
        if (vIcon == null) { Logger.LogError("vIcon is empty - " + this); }
        if (vName == null) { Logger.LogError("vName is empty - " + this); }
        if (vImageGray == null) { Logger.LogError("vImageGray is empty - " + this); }

        // Package items without a box reward spec keep whatever sprite vIcon already had.
        if (aShopItem.aJumpBoxRewardSpec != null)
        {
            vIcon.sprite = Spawner.sGetTreasureBoxSprite(aShopItem.aJumpBoxRewardSpec.aBoxPrefabId);
        }
        vName.text = LocalizingTable.@get.GetLocalizingText(aShopItem.aItemNameTextCode);
    }

    private void _InitRandomBoxItem(){}
}
