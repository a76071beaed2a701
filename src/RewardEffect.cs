/*
 * Plays a reward burst. ShowRewardffect adds the RewardEffect prefab under a canvas root chosen by
 * scene and calls Init, which spawns item prefabs that each fly to the gold or cash icon, plays a
 * sound and tracks the items in mDictPool by spawn index. Items report back through EffectDestroy:
 * the first report starts the top bar's number animation, and the last one destroys the effect.
 * While any effect is alive, Physics.gravity is replaced by vSetupInfo.fGravity, with a static
 * counter so that overlapping effects restore the original gravity only when the last one ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Tuning values read by every item. The time ranges feed WaitForSeconds, the angle range feeds the
/// random torque, and the V1 and V2 angles rotate the Bezier control points about z.
/// </summary>
[System.Serializable]
public class RewardEffectSetupInfo
{
    public float fStartPowerMin;
    public float fStartPowerMax;
    [Range(0f, 360)]
    public float fAngleMin;
    [Range(0f, 360)]
    public float fAngleMax;
    public float fGravity;
    public float fDisappearTimeMin;
    public float fDisappearTimeMax;
    public float fStopTime;
    public float fV1Power;
    [Range(0f, 360)]
    public float fV1Angle;
    public float fV2Power;
    [Range(0f, 360)]
    public float fV2Angle;

    /// <summary>
    /// fDeltaTimeMin and fDeltaTimeMax bound each item's speed along its curve.
    /// fDeltaScaleStartFactor is the curve parameter after which items shrink toward
    /// fDeltaScaleTargetSize.
    /// </summary>
    public float fDeltaTimeMin;
    public float fDeltaTimeMax;
    [Range(0f, 1f)]
    public float fDeltaScaleStartFactor;
    public float fDeltaScaleTargetSize;
}

public class RewardEffect : MonoBehaviour {

    /// <summary>
    /// Points at the most recently woken effect, so each new burst overwrites it.
    /// </summary>
    private static RewardEffect _instance;

    [Header("#####  Effect Option")]
    public Vector3 vTargetGoldPos = new Vector3(-190f, 540f, 0f);
    public Vector3 vTargetDiamondPos = new Vector3(74f, 540f, 0f);
    public Vector3 vTargetTempMatchingPos = new Vector3(-250f, 515f, 0f);

    public GameObject vFirstBoomEffect;
    public int fShowCount;
    public RewardEffectSetupInfo vSetupInfo;

    /// <summary>
    /// Must hold at least one scale, because Init picks a random entry for every item.
    /// </summary>
    public List<Vector3> vScaleVecList = new List<Vector3>();
    /// <summary>
    /// Keyed by spawn index. Only items carrying a RewardEffectItem are stored, and the effect ends
    /// when this is empty after a report.
    /// </summary>
    public Dictionary<int, RewardEffectItem> mDictPool = new Dictionary<int, RewardEffectItem>();

    public AudioClip vAudioGoldFX;
    public AudioClip vAudioCrystalFX;

    private Vector3 vDefaultGravity;
    /// <summary>
    /// sActiveGravityCount counts live effects holding the gravity override. sSavedGravity is the
    /// gravity captured when that count went from zero to one, and mHoldsGravity keeps one effect
    /// from being counted twice.
    /// </summary>
    private static int sActiveGravityCount;
    private static Vector3 sSavedGravity;
    private bool mHoldsGravity;

    public static RewardEffect instance
    {
        get
        {
            return _instance;
        }
        set
        {
           _instance = value;
        }
    }

    /// <summary>
    /// Stays true from Init until the first item report, so the number animation runs once per
    /// burst.
    /// </summary>
    public bool aNumAnim { get; private set; }
    public GiftItem.GIFT_TYPE aNumType { get; private set; }
    public int aStartCount { get; private set; }

    private void Awake()
    {
        _instance = this;

        aNumAnim = false;
        aNumType = GiftItem.GIFT_TYPE.GOLD;
        aStartCount = 0;
    }

    [ContextMenu("OnTestPlay")]
    public void OnTestPlay()
    {

    }

    public static void ShowRewardffect(int pNumAnimStartCount, int pValue, int pType = 0, GameObject pTargetObj = null)
    {
        GameObject lResRewardEff = (GameObject)Resources.Load("Prefabs0/Reward/RewardEffect");
        GameObject lRoot = null;

        Scene lScene = SceneManager.GetActiveScene();

        if (lScene.name != "Matching")
        {
            lRoot = GameObject.Find("CanvasTransRoot");
        }
        else
        {
            lRoot = GameObject.Find("MainCanvas_Depth0");
        }

        GameObject lAddObj = ObjectUtil.AddChild(lRoot, lResRewardEff);

        RewardEffect lRwd = lAddObj.GetComponent<RewardEffect>();

        // pValue only changes the count for type 1. Up to 20 it is used as is; above that it
        // becomes pValue divided by pValue / 20, floored, which keeps the count between 20 and 39:
        // 50 gives 50 / 2 = 25 items, 100 gives 100 / 5 = 20, and 39 gives 39 / 1 = 39. Every
        // other type spawns 50 items.
        int lFxCount = 50;
        if (pType == 1)
        {
            if (pValue <= 20)
            {
                lFxCount = pValue;
            }
            else
            {
                int lSpawnCount = pValue / 20;

                float lConvertFloat = ((float)(pValue)) / lSpawnCount;
                lFxCount = Mathf.FloorToInt(lConvertFloat);
            }
        }
        lRwd.Init(lFxCount, pType, pNumAnimStartCount);
    }
    
    private void Init(int pValue, int pType, int pNumAnimStartCount)
    {
        mDictPool.Clear();

        aNumAnim = true;
        aNumType = (GiftItem.GIFT_TYPE)pType;
        aStartCount = pNumAnimStartCount;

        // With two overlapping bursts, the first saves the current gravity and raises the count to
        // 1. The second finds 1, keeps the saved value and raises it to 2. Both therefore remember
        // the original gravity rather than the overridden one.
        if (mHoldsGravity == false)
        {
            if (sActiveGravityCount == 0)
            {
                sSavedGravity = Physics.gravity;
            }
            sActiveGravityCount++;
            mHoldsGravity = true;
        }
        vDefaultGravity = sSavedGravity;
        Physics.gravity = new Vector3(0f, vSetupInfo.fGravity);
        Vector3 lPos = transform.localPosition;

        // Pulls the effect to z = -250 while keeping its x and y.
        transform.localPosition = new Vector3(lPos.x, lPos.y, -250f);

        Scene lActiveScene = SceneManager.GetActiveScene();
        if(lActiveScene.name == "Matching")
        {
            ObjectUtil.ChangeLayersRecursively(this.transform, 15);
        }
        
        for(int i = 0; i < pValue; i++)
        {
            GameObject lResRewardEffItem = (GameObject)Resources.Load("Prefabs0/Reward/RewardEffectItem");
            // Items are parented under the prefab's first child, so that child must exist.
            GameObject lAddObj = ObjectUtil.AddChild(transform.GetChild(0).gameObject, lResRewardEffItem);

            int lRandIdx = Random.Range(0, vScaleVecList.Count);
            lAddObj.transform.localScale = new Vector3(vScaleVecList[lRandIdx].x, vScaleVecList[lRandIdx].y, vScaleVecList[lRandIdx].z);

            RewardEffectItem lItem = lAddObj.GetComponent<RewardEffectItem>();
            if (lItem != null)
            {
                if(SceneManager.GetActiveScene().name != "Matching")
                {
                    GameObject lEndMatchingTargetObj = null;
                    if (pType == 1)
                    {
                        // Outside Matching, type 1 flies to the cash icon and any other type to
                        // the gold icon; in Matching every item goes to the left gold icon. Each
                        // of these objects must exist, or the chained Find calls throw.
                        lEndMatchingTargetObj = GameObject.Find("CashField").transform.Find("Icon_Cash").gameObject;
                    }
                    else
                    {
                        lEndMatchingTargetObj = GameObject.Find("GoldField").transform.Find("IconGold").gameObject;
                    }

                    lItem.Init(this, i, lEndMatchingTargetObj.transform.position, vSetupInfo, pType);
                }
                else
                {
                    GameObject lTempMatchingGoldTargetObj = GameObject.Find("GoldArea_L").transform.Find("Icon_Gold").gameObject;
                    lItem.Init(this, i, lTempMatchingGoldTargetObj.transform.position, vSetupInfo, pType);
                }
                
                mDictPool.Add(i, lItem);
            }
        }

        if(vFirstBoomEffect != null)
        {
            vFirstBoomEffect.SetActive(true);
        }

        // Only type 0 plays the gold sound; every other type plays the crystal sound.
        if(pType == 0)
        {
            SoundManager.main.PlayFx(vAudioGoldFX);
        }
        else
        {
            SoundManager.main.PlayFx(vAudioCrystalFX);
        }
    }

    /// <summary>
    /// Each item reports its id twice: once from EndSpread when it reaches the target, and again
    /// from its OnDestroy after being destroyed here. The repeat finds no entry to remove, and
    /// mHoldsGravity stops the shared counter from being decremented a second time.
    /// </summary>
    public void EffectDestroy(int pID)
    {
        if(aNumAnim == true)
        {
            TopUserInfo.UpdateNumberAnim(this.aNumType, this.aStartCount, 0);
            aNumAnim = false;
        }

        RewardEffectItem lItem = null;

        mDictPool.TryGetValue(pID, out lItem);
        
        if(lItem != null)
        {
            mDictPool.Remove(pID);
            // Destruction is deferred to later in the frame, which is when the item's OnDestroy
            // sends its repeat report.
            DestroyObject(lItem.gameObject);
        }

        if(mDictPool.Count == 0)
        {
            if (mHoldsGravity)
            {
                mHoldsGravity = false;
                sActiveGravityCount--;
                // Only the last live effect restores gravity, using the value saved before the
                // first override.
                if (sActiveGravityCount == 0)
                {
                    Physics.gravity = vDefaultGravity;
                }
            }
            DestroyObject(gameObject);
        }
    }
}
