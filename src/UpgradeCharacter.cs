/*
 * Plays a character's upgrade cutscene: four frame images plus one result image, each loaded from
 * Spawner by character number and a 1-based frame index. Subclasses add the outcome-specific
 * details.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCharacter : MonoBehaviour
{
    public Image[] vCutScene = null;
    public Image vCutResult = null;

    private int mCutSceneCount = 4;

    protected virtual void Awake()
    {
        if(vCutScene.Length != mCutSceneCount)
        {
            Logger.LogError("vCutScene is empty - " + this);
        }
        if(vCutResult == null)
        {
            Logger.LogError("vCutResult is empty - " + this);
        }
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public virtual void Init(JumpCharacter pJumpCharacter, bool pSuccess, string pFactorName)
    {
        for (int n = 0; n < vCutScene.Length; ++n)
        {
            vCutScene[n].sprite = Spawner.sGetCharUpgradeCutScene(pJumpCharacter.aCharNumber, n + 1);
        }
        
        // Frames use indices 1 to 4, so the result image uses 5 on success and 6 on failure.
        int lIdx = mCutSceneCount + 1;
        if(pSuccess == false)
            lIdx += 1;
        
        vCutResult.sprite = Spawner.sGetCharUpgradeCutScene(pJumpCharacter.aCharNumber, lIdx);
    }
}
