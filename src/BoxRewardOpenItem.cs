/*
 * Shows one reward (gold, crystal or accessory) during a treasure box opening, both as the single
 * animated item the manager reuses for each reveal and as the static copies in the summary rows.
 * SetRewardInfo fills the icon, texts and grade effects and also writes the name and grade labels
 * that live on the shared BoxRewardOpenMgr. PlayItemAnimation starts a reveal with everything
 * hidden. StopItemAnimation and ItemInfoAnimation then show the texts and call
 * mgr.OnEndOpenAnimation, which lets the manager accept the next click. OnDisable puts the object
 * back in its starting layout so it can be shown again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class BoxRewardOpenItem : AccItem
{
    public Animator              vItemAni;
    public Text                  vValue;
    public GameObject            vItemInfo;

    public Text                  vShortEffect;
    public Text                  vShortCondition;
    public Text                  vCharacter;

    public GameObject            vReceiveEffect; //장비 획득시 잠금 효과
    public GameObject            vGachaEffectRoot;
    public List<GameObject>      vGachaGradeEffectList;
 
    public CanvasGroup           blindScreen;

    /// <summary>
    /// Looked up once in Awake. The reveal methods do nothing when no manager exists in the scene.
    /// </summary>
    private BoxRewardOpenMgr     mgr;
    /// <summary>
    /// Captured in Awake so OnDisable can move the item back after an animation has moved it.
    /// </summary>
    private Vector3              vOriginalPos;
    private GiftItem.GIFT_TYPE   mType;
    private int                  mGrade;

    /// <summary>
    /// Indexed by grade in GetGradeBraceStringForBox, so only grades 0 to 4 have a colour.
    /// </summary>
    private Color32[] sGradeColorForBox = new Color32[]{ new Color32(238, 191, 159, 255), 
                                                          new Color32(200, 246, 102, 255), 
                                                          new Color32(79, 232, 255, 255), 
                                                          new Color32(206, 100, 255, 255),
                                                          new Color32(255, 200, 69, 255) };

    private void Awake()
    {
        mgr = FindObjectOfType<BoxRewardOpenMgr>();
        vOriginalPos = transform.localPosition;
    }

    /// <summary>
    /// ReUse 할 수 있게금 원복 시켜주어야 합니다.
    /// </summary>
    private void OnDisable()
    {
        transform.localPosition = vOriginalPos;
        vItemInfo.SetActive(false);
        vValue.gameObject.SetActive(false);
        vGachaEffectRoot.SetActive(false);
    }

    public void BlindSwitch()
    {
        // Grades 3 and 4 are also the ones that get their own info triggers and the one-second
        // click delay in ItemInfoAnimation.
        if (mGrade == 3 || mGrade == 4)
            blindScreen.gameObject.SetActive(true);
        else
            blindScreen.gameObject.SetActive(false);
    }

    public void PlayItemAnimation()
    {
        // Every grade effect is switched off so each reveal starts clean. StopItemAnimation later
        // turns on the one for the accessory's grade.
        if (vGachaEffectRoot.activeSelf == false)
            vGachaEffectRoot.SetActive(true);

        for (int i = 0; i < vGachaGradeEffectList.Count; ++i)
            vGachaGradeEffectList[i].SetActive(false);

        // Grades 0 and 1 get the plain appear sound, and every higher grade gets the _02 variant.
        if (mGrade <= 1)
            SoundManager.main.PlayUi(new AssetInfo("ITEMBOX_ITEM_APPEAR", "Sounds0"));
        else
            SoundManager.main.PlayUi(new AssetInfo("ITEMBOX_ITEM_APPEAR_02", "Sounds0"));

        vItemAni.SetTrigger("ItemAction");

        // Value and info stay hidden while the reveal plays. SetActiveValue and ItemInfoAnimation
        // bring them back.
        vValue.gameObject.SetActive(false);
        vItemInfo.SetActive(false);
    }

    public void StopItemAnimation()
    {
        if (mgr != null)
        {
            // For accessories, indexes 0 and 1 are always off, and from index 2 on only the entry
            // equal to mGrade is shown. For example, grade 3 lights index 3 only, while grades 0
            // and 1 light nothing.
            if (mType == GiftItem.GIFT_TYPE.ACCESSARY)
            {
                for (int i = 0; i < vGachaGradeEffectList.Count; ++i)
                {
                    if (i < 2)
                        vGachaGradeEffectList[i].SetActive(false);
                    else
                        vGachaGradeEffectList[i].SetActive(i == mGrade);
                }

                // On the accessory path this method does not unlock clicking. ItemInfoGradeDelay
                // only fires an animator trigger, and ItemInfoAnimation is the method here that
                // calls OnEndOpenAnimation for accessories.
                StartCoroutine(ItemInfoGradeDelay());
            }
            else
            {
                // Gold and crystal need no info step. Their name is shown with the grade label
                // hidden, because pIsAcc is false here, then the amount is shown and clicking is
                // unlocked at once.
                mgr.ShowItemText(true, mType == GiftItem.GIFT_TYPE.ACCESSARY);
                SetActiveValue();

                mgr.OnEndOpenAnimation();
            }
        }
    }

     /// <summary>
     /// Grades 4 and 3 fire their own trigger at once, each with its own sound. Grade 2 plays its
     /// sound and waits 1.1 seconds before the plain ItemInfo trigger. Lower grades fire ItemInfo
     /// immediately with no sound.
     /// </summary>
     IEnumerator ItemInfoGradeDelay()
     {
         if(mGrade == 4)
         {
             SoundManager.main.PlayUi(new AssetInfo("ACCESSORY_L_03", "Sounds0"));
             vItemAni.SetTrigger("ItemInfo_Legend");
         }
         else if(mGrade == 3)
         {
             SoundManager.main.PlayUi(new AssetInfo("ACCESSORY_H_02", "Sounds0"));
             vItemAni.SetTrigger("ItemInfo_Hero");
         }
         else if(mGrade == 2)
         {
             SoundManager.main.PlayUi(new AssetInfo("ACCESSORY_R_01", "Sounds0"));
             yield return new WaitForSeconds(1.1f);
             vItemAni.SetTrigger("ItemInfo");
         }
         else
         {
             vItemAni.SetTrigger("ItemInfo");
         }
     }

     /// <summary>
     /// Holds clicks back for one second after the info of a grade 3 or 4 item appears.
     /// </summary>
     IEnumerator HighGradeClickDelay()
     {
         yield return new WaitForSeconds(1.0f);
         mgr.OnEndOpenAnimation();
     }

    /// <summary>
    /// SetActiveValue keeps the amount hidden for accessories, so for them only the info panel and
    /// labels appear here.
    /// </summary>
    public void ItemInfoAnimation()
    {
        if (mgr != null)
        {
            mgr.ShowItemText(true, mType == GiftItem.GIFT_TYPE.ACCESSARY);
            vItemInfo.SetActive(true);
            SetActiveValue();
            if (mGrade >= 3)
            {
                StartCoroutine(HighGradeClickDelay());
            }
            else
            {
                mgr.OnEndOpenAnimation();
            }
        }
    }

    /// <summary>
    /// pType is cast to GIFT_TYPE. pValue is an amount for gold and crystal but a spec id for
    /// accessories. The grade label is first written from pGrade, and the accessory case then
    /// overwrites it with the coloured version.
    /// </summary>
    public void SetRewardInfo(int pType, int pGrade, int pValue)
    {
        mGrade = pGrade;
        _SetRewardGrade(pGrade);

        mType = (GiftItem.GIFT_TYPE)pType;

        switch (mType)
        {
            case GiftItem.GIFT_TYPE.GOLD:
                {
                    vAccIcon.sprite = Spawner.sGetAccIcon("Items_gold");
                    mgr.vItemName.text = LocalizingTable.get.GetLocalizingText("TreasureBox_RewardEffect_LabelGold");
                    vValue.text = StringBuilderUtil.get.GetNumberComma(pValue);
                    SetGradeBG(pGrade);
                    // Currency always uses grade effect index 0, whatever pGrade is.
                    ShowGradeEffect(0, true);
                }
                break;
            case GiftItem.GIFT_TYPE.DIAMOND:
                {
                    vAccIcon.sprite = Spawner.sGetAccIcon("Items_crystal");
                    mgr.vItemName.text = LocalizingTable.get.GetLocalizingText("TreasureBox_RewardEffect_LabelCrystal");
                    vValue.text = StringBuilderUtil.get.GetNumberComma(pValue);
                    SetGradeBG(pGrade);
                    ShowGradeEffect(0, true);
                }
                break;
            case GiftItem.GIFT_TYPE.ACCESSARY:
                {
                    // The spec's own grade drives the accessory's effect and label colour, not
                    // pGrade.
                    JumpAccSpec pSpec = CSVTableSingleton<JumpAccSpecTable>.get.GetSpec(pValue);
                    int pEffGrade = (int)pSpec.aGrade;

                    SetAccSpec(pSpec);
                    ShowGradeEffect(pEffGrade, true);

                    // Replaces the plain label from _SetRewardGrade with one coloured from
                    // sGradeColorForBox.
                    mgr.vItemGrade.text = GetGradeBraceStringForBox((int)pSpec.aGrade, pSpec.GetGradeLocalizingKey());
                    mgr.vItemName.text = LocalizingTable.get.GetLocalizingText(pSpec.GetAccNameLocalizingKey());

                    vShortEffect.text       = string.Format("{0} : {1}", LocalizingTable.get.GetLocalizingText("AccDetail_Desc_Effect"), pSpec.GetEffectString());
                    vShortCondition.text    = string.Format("{0} : {1}", LocalizingTable.get.GetLocalizingText("AccDetail_Desc_Condition"), pSpec.GetConditionString());
                    vCharacter.text         = string.Format("{0} : {1}", LocalizingTable.get.GetLocalizingText("AccDetail_Desc_Limit"), LocalizingTable.get.GetLocalizingText(pSpec.GetCharacterLocalizingKey()));
                }
                break;
        }

        // Runs last because the offset depends on the mType set above.
        _SetIconPosition();
    }

    public void ActiveReceiveEffect()
    {
        vReceiveEffect.SetActive(true);
    }

#region ### PRIVATE FUNCTIONS
    private void _SetRewardGrade(int pGrade)
    {
        mgr.vItemGrade.text = JumpAccSpec.GetGradeBraceString((JumpAccSpec.Grade)pGrade);
    }

    /// <summary>
    /// Only the y coordinate changes: 0 for accessories and 20 for currency. x and z keep their
    /// values.
    /// </summary>
    private void _SetIconPosition()
    {
        if (mType == GiftItem.GIFT_TYPE.ACCESSARY)
        {
            Vector3 pPos = vAccIcon.transform.localPosition;
            pPos.y = 0.0f;
            vAccIcon.transform.localPosition = pPos;
        }
        else
        {
            Vector3 pPos = vAccIcon.transform.localPosition;
            pPos.y = 20.0f;
            vAccIcon.transform.localPosition = pPos;
        }
    }
#endregion

#region ### PUBLIC FUNCTUONS
    private string GetGradeBraceStringForBox(int pGrade, string pString)
    {
        // pGrade must be 0 to 4. For example, grade 2 gives (79,232,255,255) as 4FE8FFFF,
        // producing "<color=#4FE8FFFF>[name]</color>".
        return string.Format("<color=#{0}>[{1}]</color>", ColorUtility.ToHtmlStringRGBA(sGradeColorForBox[pGrade]), LocalizingTable.get.GetLocalizingText(pString));
    }

    public void SetActiveValue()
    {
        if (mType == GiftItem.GIFT_TYPE.ACCESSARY)
            vValue.gameObject.SetActive(false);
        else
            vValue.gameObject.SetActive(true);
    }

    /// <summary>
    /// The call is ignored without pForce, and every call in this class passes true. Exactly one
    /// effect stays on, the one whose index equals pGrade.
    /// </summary>
    public override void ShowGradeEffect(int pGrade, bool pForce = false)
    {
        if(!pForce)
        {
            return;
        }

        vGradeEffect.SetActive(true);
        for (int i = 0; i < vGradeEffectList.Count; ++i)
        {
            vGradeEffectList[i].SetActive(i == pGrade);
        }
    }

#endregion
}
