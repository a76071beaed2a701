/*
 * Plays the treasure box reward sequence. StartBoxEffect gathers gold, crystal and accessory
 * rewards into contentsList, creates the reusable reveal item and the box prefab, and prebuilds a
 * grid of static item copies spread over rows. Clicks go through OnClickNextReward, which is gated
 * by aCanClick. That flag is cleared when a reveal starts and set again by the item through
 * OnEndOpenAnimation. Each click shows the next reward until all are shown, then closes the box,
 * then plays its out animation. MoveDownEnd reveals the summary grid, and Clear resets state,
 * destroys the grid and box, and runs the result callback once.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward entry. type holds a GIFT_TYPE as an int, and value is an amount or an accessory spec
/// id. grade is set only for accessories and stays 0 for currency.
/// </summary>
public class BoxRewardContent
{
    public int type;
    public int grade;
    public int value;

    public BoxRewardContent()
    {
    }

    public BoxRewardContent(int pType, int pValue)
    {
        type  = pType;
        value = pValue;

        if (pType == (int)GiftItem.GIFT_TYPE.ACCESSARY)
        {
            JumpAccSpec pSpec = CSVTableSingleton<JumpAccSpecTable>.get.GetSpec(pValue);
            // An unknown spec id leaves grade at 0.
            if(pSpec != null)
            {
                grade = (int)pSpec.aGrade;
            }
        }
    }

    
}

public class BoxRewardOpenMgr : MonoBehaviour
{

#region ### PUBLICS
    /// <summary>
    /// Of these states, only OPENING and CLOSE are assigned in this class.
    /// </summary>
    public enum BOX_ANIMATION_STATE
    {
        STARTING = 0,
        OPENING,
        STAY,
        CLOSE,
        OUT
    }

    public GameObject[]            vActiveObjects;
    public Text                    vTouch;
    public GameObject              vButtonLayout;

    public GameObject              vBoxRoot;
    public TreasureBoxAnimController vTreasureBoxAnim;

    public Text                    vItemName;
    public Text                    vItemGrade;
    
    public Text                    vCompleteTitle;

    public Transform               vItemObjRoot;

    /// <summary>
    /// Clear invokes this once and then nulls it, so a second Clear does not run it again.
    /// </summary>
    public System.Action           aOnResultDelegate { get; set; }

    public UGUITweenAlpha          vTweenAlphaBG;

    public GameObject              vLineRoot;
    public GameObject[]            vLinePos;

    /// <summary>
    /// Row spacing used when there are seven or more rewards. It has no default here and takes its
    /// value from the inspector.
    /// </summary>
    public int                     vBigSpacing;
    
#endregion
    
#region ### PRIVATES

    /// <summary>
    /// False while a reveal animation plays. OnEndOpenAnimation, called by the item, sets it true
    /// again.
    /// </summary>
    private bool                    aCanClick;
    private BOX_ANIMATION_STATE     aBoxAniState;
    /// <summary>
    /// Number of rewards revealed so far. ShowRewardItem shows the entry at this index and then
    /// increments it.
    /// </summary>
    private int                     aBoxRewardIdx;
    private bool                    aHasAccessary;
    /// <summary>
    /// One instance, created on first use and reused for every reveal. It also serves as the
    /// template cloned into the summary grid.
    /// </summary>
    private BoxRewardOpenItem       aItemObj;
    private System.Action           aExtendActionDelegate;

#endregion
    
#region ### TESTS
    public int vTestCount;
    public int vTestBoxID;
#endregion

    // =================================
    // 스케일 관련 설정 값
    // =================================

    private float vSmallScale = 0.7f;
    private float vMediumScale = 0.9f;
    private float vBigScale = 1.0f;

    public int vSmallSpacing = 60;
    public int vMediumSpacing = 50;

    public int vSmallSubSpacing = 120;
    public int vMediumSubSpacing = 100;
    public int vBigSubSpacing = 54;
    // =================================

    private List<BoxRewardContent> contentsList = new List<BoxRewardContent>();
    /// <summary>
    /// The grid copies built by PreCreateRewardList. MoveDownEnd turns on their receive effect.
    /// </summary>
    private List<BoxRewardOpenItem> createList = new List<BoxRewardOpenItem>();

    private Color32 [] aGradeColor = { new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };

    public void StartBoxEffect(int pBoxPrefab, int pGold, int pCrystal, Dictionary<string, object> pAccList = null )
    {
        // The list is filled in a fixed order: gold, then crystal, then accessories in input
        // order. That order is both the reveal order and the grid order.
        contentsList.Clear();

        // Zero amounts add no entry.
        if (pGold != 0)
        {
            BoxRewardContent pContents = new BoxRewardContent( (int)GiftItem.GIFT_TYPE.GOLD, pGold);
            contentsList.Add(pContents);
        }

        if (pCrystal != 0)
        {
            BoxRewardContent pContents = new BoxRewardContent( (int)GiftItem.GIFT_TYPE.DIAMOND, pCrystal);
            contentsList.Add(pContents);
        }

        List<int> vAccIDList = new List<int>();

        if (pAccList != null)
        {
            if (pAccList.ContainsKey("list"))
            {
                // Expects a "list" key holding dictionaries, each with an "acc_id". The id goes
                // through ToString and int.Parse, so numbers and numeric strings both work, and
                // anything else throws FormatException.
                List<object> vAccList = (List<object>)pAccList["list"];
                if (vAccList != null)
                {
                    foreach (Dictionary<string, object> item in vAccList)
                    {
                        vAccIDList.Add(int.Parse(item["acc_id"].ToString()));
                    }
                }
            }
        }

        for (int ii = 0; ii < vAccIDList.Count; ++ii)
        {
            BoxRewardContent pContents = new BoxRewardContent( (int)GiftItem.GIFT_TYPE.ACCESSARY, vAccIDList[ii]);
            contentsList.Add(pContents);
        }

        // Decides whether MoveDownEnd offers the buttons layout or the touch prompt.
        aHasAccessary = vAccIDList.Count > 0;

        StartBoxEffect(pBoxPrefab);
    }

    private string _GetStartBoxSoundName(int pBoxPrefab)
    {
        // The sound name is 1-based: prefab 0 gives "ITEMBOX_01" and prefab 2 gives "ITEMBOX_03".
        return "ITEMBOX_0" + (pBoxPrefab + 1);
    }

    public void StartBoxEffect(int pBoxPrefab)
    {
        SoundManager.main.PlayBgm(new AssetInfo("ITEMBOX_BGM", "Sounds0"), false);
        SoundManager.main.PlayUi(new AssetInfo(_GetStartBoxSoundName(pBoxPrefab), "Sounds0"));

        // Created only on the first call. Later calls just reactivate the kept instance.
        if (aItemObj == null)
            aItemObj = ResourceUtil.InstantiateComponentObject<BoxRewardOpenItem>("Prefabs0/Reward/3dUI_TreasureBox_Item", vItemObjRoot);

        if (aItemObj != null)
            aItemObj.gameObject.SetActive(true);

        // The grid is built after aItemObj exists because it clones that object.
        CreateTreasureBox(pBoxPrefab);

        PreCreateRewardList();

        // Moving the background to the last sibling draws it above the other children of its
        // parent before it fades in.
        vTweenAlphaBG.transform.SetAsLastSibling();
        vTweenAlphaBG.PlayForward();

        SetTreasureBoxActive(true);
    }

    public void Clear()
    {
        PVPLobbyMgr vMenu = FindObjectOfType<PVPLobbyMgr>();
        if (vMenu != null)
            vMenu.vSoundBGMRelay.OnClickPlaySound();

        // Reset so the next StartBoxEffect reveals from the first reward again.
        aBoxRewardIdx = 0;
        aHasAccessary = false;
        aCanClick = false;

        vLineRoot.gameObject.SetActive(false);

        vTouch.gameObject.SetActive(false);
        vButtonLayout.gameObject.SetActive(false);

        ShowItemText(false);

        vCompleteTitle.gameObject.SetActive(false);

        SetTreasureBoxActive(false);

        // Destroy is deferred to the end of the frame, so childCount and the child indexes stay
        // valid while this loop runs.
        for (int i = 0; i < vLinePos.Length; ++i)
        {
            int itemCount = vLinePos[i].transform.childCount;
            for (int k = 0; k < itemCount; k++)
            {
                Transform child = vLinePos[i].transform.GetChild(k);
                DestroyObject(child.gameObject);
            }
        }
        
        // Cleared after invoking so the callback runs only once per sequence.
        if (aOnResultDelegate != null)
        {
            aOnResultDelegate.Invoke();
            aOnResultDelegate = null;
        }
        
        // Relies on the box made by CreateTreasureBox being the first child of vBoxRoot.
        Transform trTreasureBox = vBoxRoot.transform.GetChild(0);
        DestroyObject(trTreasureBox.gameObject);
    }

    public void SetTreasureBoxActive(bool pShow)
    {
        for (int i = 0; i < vActiveObjects.Length; ++i)
        {
            vActiveObjects[i].SetActive(pShow);
        }
    }

    public void PreCreateRewardList()
    {
        // There are three tiers. Seven or more rewards get scale 0.7, 4 per row and the big
        // spacing. Five or six get 0.9 and 3 per row. Fewer get 1.0 and 2 per row.
        _SetSpacing(contentsList.Count);

        int vLineIndex = 0;
        int vCurrentLine = 0;

        float scale = _GetItemScale(contentsList.Count);

        int vLineMaxCount = _GetMaxLineItem(contentsList.Count);

        createList.Clear();
        for (int i = 0; i < contentsList.Count; ++i)
        {
            // Copies are cloned from aItemObj. The Animator is disabled on each so the grid items
            // stay still.
            GameObject go = ObjectUtil.AddChild(vLinePos[vCurrentLine], aItemObj.gameObject);
            if (go == null)
            {
                Logger.LogError("BoxRewardOpenMgr Prefab Create FAIL!", false);
                return;
            }

            go.transform.localRotation = Quaternion.identity;
            go.GetComponent<Animator>().enabled = false;
            Vector3 pScale = go.transform.localScale;
            pScale.x = pScale.y = scale;
            go.transform.localScale = pScale;

            BoxRewardOpenItem script = go.GetComponent<BoxRewardOpenItem>();
            
            script.SetRewardInfo(contentsList[i].type, contentsList[i].grade, contentsList[i].value);
            script.SetActiveValue();

            createList.Add(script);

            // Items fill a row until vLineMaxCount, then move to the next vLinePos. For example, 5
            // rewards at 3 per row put items 0 to 2 in row 0 and 3 to 4 in row 1, and 9 rewards at
            // 4 per row need three rows in vLinePos.
            ++vLineIndex;

            if (vLineIndex == vLineMaxCount)
            {
                vLineIndex = 0;
                vCurrentLine++;
            }
        }
    }

    private void _SetSpacing(int pCount)
    {
        int pSpacing = 0;
        int pSubSpacing = 0;

        if (pCount >= 7)
        {            
            pSpacing = vBigSpacing;
            pSubSpacing = vBigSubSpacing;
        }
        else if (pCount >= 5)
        {
            pSpacing = vMediumSpacing;
            pSubSpacing = vMediumSubSpacing;
        }
        else
        {
            pSpacing = vSmallSpacing;
            pSubSpacing = vSmallSubSpacing;
        }

        for (int i = 0; i < vLinePos.Length; ++i)
        {
            HorizontalLayoutGroup pGroup = vLinePos[i].GetComponent<HorizontalLayoutGroup>();
            pGroup.spacing = (float)pSubSpacing;
        }

        VerticalLayoutGroup pMainGroup = vLineRoot.GetComponent<VerticalLayoutGroup>();
        pMainGroup.spacing = (float)pSpacing;
    }

    private float _GetItemScale(int pCount)
    {
        if (pCount >= 7)
        {
            return vSmallScale;
        }
        else if (pCount >= 5)
        {
            return vMediumScale;
        }

        return vBigScale;
    }

    /// <summary>
    /// Counts below 5 return 2 in both remaining branches.
    /// </summary>
    private int _GetMaxLineItem(int pCount)
    {
        int pRowCount = 1;

        if (pCount >= 7)
        {
            pRowCount = 4;
        }
        else if (pCount >= 5)
        {
            pRowCount = 3;
        }
        else if (pCount >= 3)
        {
            pRowCount = 2;
        }
        else
        {
            pRowCount = 2;
        }
        return pRowCount;
    }

    public void CreateTreasureBox(int pType)
    {
        // Box types are 1-based in the path, so type 0 loads "3dUI_TreasureBox1".
        string pFindStr = "Prefabs0/Reward/3dUI_TreasureBox" + (pType + 1);

        var go = Resources.Load(pFindStr) as GameObject;
        var acc = ObjectUtil.AddChild(vBoxRoot, go);

        // Each new box replaces the inspector reference with its own animation controller.
        vTreasureBoxAnim = acc.GetComponentInChildren<TreasureBoxAnimController>();
    }

    public void OnEndOpenAnimation()
    {
        aCanClick = true;
    }

    public void ShowRewardItem(bool pFirst = false)
    {
        if (pFirst)
            SoundManager.main.PlayExclusiveFx(new AssetInfo("ITEMBOX_BELLTREE", "Sounds0"), true);

        aBoxAniState = BOX_ANIMATION_STATE.OPENING;
        aCanClick = false;

        // When the index is already past the end, the item keeps its previous info and replays it.
        if (aBoxRewardIdx < contentsList.Count)
            aItemObj.SetRewardInfo(contentsList[aBoxRewardIdx].type, contentsList[aBoxRewardIdx].grade, contentsList[aBoxRewardIdx].value);

        aItemObj.PlayItemAnimation();
        
        ++aBoxRewardIdx;

        // The touch prompt shows only after the first reveal.
        vTouch.gameObject.SetActive(aBoxRewardIdx == 1);

    }

    /// <summary>
    /// With 2 rewards, the first reveal sets the index to 1. The first click sees 1 is not 2 and
    /// reveals the next reward, making it 2. The second click matches the count while OPENING and
    /// closes the box. aCanClick is left true there, so the third click reaches the CLOSE branch
    /// and plays the out animation.
    /// </summary>
    public void OnClickNextReward()
    {
        if (aCanClick == false)
            return;

        ShowItemText(false);

        if (aBoxAniState == BOX_ANIMATION_STATE.CLOSE)
        {
            vTouch.gameObject.SetActive(false);

            vLineRoot.SetActive(false);

            vTreasureBoxAnim.OutItemAnimation();
        }
        else if (contentsList.Count == aBoxRewardIdx && aBoxAniState == BOX_ANIMATION_STATE.OPENING)
        {
            aBoxAniState = BOX_ANIMATION_STATE.CLOSE;

            aItemObj.gameObject.SetActive(false);

            vTreasureBoxAnim.CloseItemAnimation();

            SoundManager.main.PlayUi(new AssetInfo("ITEMBOX_CLOSE", "Sounds0"));

            SoundManager.main.StopExclusiveFx();
        }
        else
        {
            vTreasureBoxAnim.OnClickNextReward();
            
            ShowRewardItem(false);
        }
    }

    /// <summary>
    /// Accessory results show the buttons layout instead of the touch prompt.
    /// </summary>
    public void MoveDownEnd()
    {
        SoundManager.main.PlayUi(new AssetInfo("ITEMBOX_ITEM_CHECK", "Sounds0"));

        vLineRoot.gameObject.SetActive(true);
        for (int i = 0; i < createList.Count; ++i)
        {
            createList[i].ActiveReceiveEffect();
        }

        if(aHasAccessary)
        {
            vTouch.gameObject.SetActive(false);
            vButtonLayout.gameObject.SetActive(true);
        }
        else 
        {
            vTouch.gameObject.SetActive(true);
        }

        vCompleteTitle.gameObject.SetActive(true);
    }

    void SetGrade(JumpAccSpec.Grade pGrade)
    {
        // The grade is used as an index into the five entries of aGradeColor.
        vItemGrade.color = aGradeColor[(int)pGrade];
        vItemGrade.text = pGrade.ToString();
    }

    public void ShowItemText(bool pShow, bool pIsAcc = true)
    {
        vItemName.gameObject.SetActive(pShow);
        vItemGrade.gameObject.SetActive(pShow);

        // For non-accessory rewards the name is shown without a grade label.
        if(pShow && !pIsAcc)
        {
            vItemGrade.gameObject.SetActive(false);
        }
    }

    public void OnClickGotoEquip()
    {
        aExtendActionDelegate = () =>
        {
        };

        // After setting the delegate, it advances exactly like a normal click, including the
        // aCanClick check.
        OnClickNextReward();
    }
}
