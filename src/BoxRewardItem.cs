/*
 * One entry in the box reward list. Init sets the box sprite, the platform art and effects chosen
 * by spec id. A click forwards the spec to the BoxRewardPopup, and AnimStart reveals the root
 * animation after a delay. The box Animator is disabled on Awake and is enabled only between
 * StartMoveAction and OnEndBoxMoveAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BoxRewardItem : MonoBehaviour
{
    public Image vBoxImg;
    public Animator vAnim;
    public Animator vRootAnim;

    public Image vPlatform;

    public Sprite vNextPlatform;
    public Sprite vNormalPlatform;

    public GameObject vBoxEffect;
    public GameObject vBlinkEffect;

    private JumpBoxRewardSpec mSpec;

    private void Awake()
    {
        SetAnimEnable(false);
    }

    public void StartMoveAction()
    {
        SetAnimEnable(true);
    }

    public void OnEndBoxMoveAction()
    {
        SetAnimEnable(false);
    }

    private void SetAnimEnable(bool pEnable)
    {
        if(vAnim != null)
            vAnim.enabled = pEnable;
    }

    public void Init(Sprite pSprite, JumpBoxRewardSpec pSpec, bool pNextPlatform) {

        vBoxImg.sprite = pSprite;
        mSpec = pSpec;

        vPlatform.sprite = pNextPlatform ? vNextPlatform : vNormalPlatform;

        // Spec ids 103 and 104 both get the blink effect; only 104 also gets the box effect.
        bool lPotionEffect = mSpec.aId == 103;
        bool lEpicEffect = mSpec.aId == 104;

        vBlinkEffect.SetActive(lPotionEffect || lEpicEffect);
        vBoxEffect.SetActive(mSpec.aId == 104);
    }

    public void OnClickRewardItem()
    {
        // Clicks before Init has assigned a spec are ignored.
        if (mSpec != null) {
            BoxRewardPopup lPopup = FindObjectOfType<BoxRewardPopup>();
            lPopup.OnClickBoxListInfo(mSpec);
        }
    }

    public void AnimStart(float delay) {
        StartCoroutine(AnimPlay(delay));
    }

    IEnumerator AnimPlay(float delay) {
        yield return new WaitForSeconds(delay);

        // The root is activated just before the trigger fires, so it can stay hidden until the
        // delay elapses.
        vRootAnim.gameObject.SetActive(true);
        vRootAnim.SetTrigger("Action");
    }
}
