/*
 * Fills one achievement notice slot from a quest spec and lets the player open the full
 * achievement popup from it. Init runs the base setup, then looks up the player's own record for
 * that quest id. It then swaps the reward icon for diamond rewards and turns on the slide effect.
 * The completed and rewarded flags read that record, so they depend on Init having found it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class QuestNoticeAchievement : QuestBaseUI
{
    /************************************************
    inspector
    ************************************************/
    [Header("#####  Notice Achievement Reward Slot Inspector")]
    public Sprite vRewardCrystalIcon;



    /************************************************
    property
    ************************************************/
    public JumpQuestSpec aMyQuestSpec { get; private set; }
    public GameUserData.GameUserQuest aMyQuest { get; private set; }
    public QuestPopup aQuestPopup { get; private set; }
    
    public bool aIsCompleted
    {
        // A counter of 1 or more counts as set, so any positive value means completed.
        get { return aMyQuest.aCompleted >= 1; }
    }
    public bool aIsRewarded
    {
        get { return aMyQuest.aRewarded >= 1; }
    }



    /************************************************
    MonoBehavior function
    ************************************************/
    void Awake()
    {
        if (vRewardCrystalIcon == null)
            Logger.Log("vRewardCrystalIcon is empty - " + this);
    }

    // Use this for initialization
    void Start()
    {
       
    }
	
	// Update is called once per frame
	void Update()
    {

    }



	/************************************************
    class public function
    ************************************************/
    public override void Init(JumpQuestSpec pQuestSpec)
    {
        base.Init(pQuestSpec);

        aMyQuestSpec = pQuestSpec;
		aMyQuest = GameManager.main.vUserData.GetQuest(aMyQuestSpec.aId);

        // When the player has no record for this quest, the method stops after logging, so the
        // icon and effect stay as they were.
        if (aMyQuest == null)
        {
            Logger.LogError("Init - Not found MyQuest ID - " + pQuestSpec.aId + " - " + this);
            return;
        }

        bool lIsDia = (aMyQuestSpec.aRewardType == GiftItem.GIFT_TYPE.DIAMOND);

        if (lIsDia)
        {
            vRewardIcon.sprite = vRewardCrystalIcon;
        }

        StartQuestCompleteEffect(0);
    }


    /// <summary>
    /// The diamond value argument is not used. This only turns on the slide effect object when one
    /// is assigned.
    /// </summary>
    public override void StartQuestCompleteEffect(int pDiamondValue = 0)
    {
        if (vSlideEffectPrev != null)
            vSlideEffectPrev.SetActive(true);
    }


	/************************************************
    바인딩 function
    ************************************************/
    public void OnClickOpenAchievementPopup()
    {
        GameObject lRootMainCanvasGameObject;

		// The popup's parent differs by scene: the "Matching" scene uses MainCanvas_Depth0 and
		// every other scene uses CanvasTransRoot. GameObject.Find returns only active objects, so
		// the chosen canvas must be active when this runs.
		if (SceneManager.GetActiveScene().name != "Matching")
		{
			lRootMainCanvasGameObject = GameObject.Find("CanvasTransRoot");
		}
		else
		{
			lRootMainCanvasGameObject = GameObject.Find("MainCanvas_Depth0");
		}

		GameObject lPopup = Resources.Load("Prefabs0/Popup/Popup_Achievement") as GameObject;
		AchievementPopup lAchivementPopup = lPopup.GetComponent<AchievementPopup>();
        ObjectUtil.InstantiateComponentObject<AchievementPopup>(lAchivementPopup, lRootMainCanvasGameObject.transform);
	}

}
