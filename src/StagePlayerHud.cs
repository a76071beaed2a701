/*
 * Drives a player's HUD: a charge gauge with a rotating arrow, combo labels with a segmented skill
 * gauge whose sprites change with the ready-skill index, left and right direction arrows, and a
 * timed new-record effect. Awake caches the transform, hides the arrows and the record effect, and
 * shows the gauge. The show methods and UpdateComboCount compare against cached state
 * (aIsShowGauge, aIsShowDirectionArrow, mReadyToSkillIdx) and skip work when nothing changes.
 * Hiding the direction arrows is delayed by a coroutine that a later ShowDirectionArrow call
 * stops.
 */
using UnityEngine;
using System.Collections;

public class StagePlayerHud : MonoBehaviour
{
    public enum ArrowDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Seconds _HideDirectionArrow waits, counted only once the HUD object is active in the
    /// hierarchy.
    /// </summary>
    const float cDirectionArrowHideDelay = 0.5F;
    public GameObject vGaugeRoot;
    public UISlider vChargeGauge;
    public UILabel vComboCountLabel;
    public UILabel vComboPercentLabel;
    public UISprite vSkillGaugeBackground;
    public Transform vSkillGaugeArrowRoot;
    public UISprite vSkillGaugeArrow;
    public float vSkillGaugeArrowRotationMin;
    /// <summary>
    /// Arrow angle in degrees at full charge; vSkillGaugeArrowRotationMin, 0 unless set, is the
    /// angle at zero charge.
    /// </summary>
    public float vSkillGaugeArrowRotationMax = -180;
    public UISprite[] vSkillGaugeGradationSprites;
    public GameObject vLeftArrowObject;
    public GameObject vRightArrowObject;
    public GameObject vNewRecordFxObject;
    /// <summary>
    /// Slider values for 0% and 100% charge, so an empty charge still shows 0.4 of the bar.
    /// </summary>
    public float vChargeGaugeMin = 0.4f;
    public float vChargeGaugeMax = 0.92f;
    /// <summary>
    /// Indexed by the ready-skill index, so each of these three arrays is read at 0, 1 or 2; Awake
    /// logs when a length is not 3.
    /// </summary>
    public string[] vSkillGaugeBackgroundSpriteNames = { "gauge_bg_01", "gauge_bg_02", "gauge_bg_02" };
    public string[] vSkillGaugeArrowSpriteNames = { "gauge_arrow_01", "gauge_arrow_02", "gauge_arrow_02" };
    public string[] vSkillGaugeGradationSpriteNames = { "gauge_skill_01", "gauge_skill_02", "gauge_skill_02" };
    public float vNewRecordFxShowDelay = 3F;

    public Transform aTransform { get; private set; }
    public bool aIsShowGauge { get; private set; }
    public bool aIsShowDirectionArrow { get; private set; }
    /// <summary>
    /// -1 matches no array index, so the first UpdateComboCount with a real index applies the
    /// sprite names.
    /// </summary>
    private int mReadyToSkillIdx;
    private bool mIsLeftDirectionArrow;
    /// <summary>
    /// Pending delayed hide, kept so ShowDirectionArrow can stop it.
    /// </summary>
    private Coroutine mHideDirectionArrowCoroutine;

    #region MonoBehaviour functions

    void Awake()
    {
        if (vGaugeRoot == null)
        {
            Logger.LogError("vGaugeRoot is empty - " + this);
        }

        if (vChargeGauge == null)
        {
            Logger.LogError("vChargeGauge is empty - " + this);
        }

        if (vComboCountLabel == null)
        {
            Logger.LogError("vComboCountLabel is empty - " + this);
        }

        if (vComboPercentLabel == null)
        {
            Logger.LogError("vComboPercentLabel is empty - " + this);
        }

        if (vSkillGaugeBackground == null)
        {
            Logger.LogError("vSkillGaugeBackground is empty - " + this);
        }

        if (vSkillGaugeArrowRoot == null)
        {
            Logger.LogError("vSkillGaugeArrowRoot is empty - " + this);
        }

        if (vSkillGaugeArrow == null)
        {
            Logger.LogError("vSkillGaugeArrow is empty - " + this);
        }

        if (vSkillGaugeGradationSprites.Length <= 0)
        {
            Logger.LogError("vSkillGaugeGradationSprites is empty - " + this);
        }

        if (vSkillGaugeBackgroundSpriteNames.Length != 3)
        {
            Logger.LogError("vSkillGaugeBackgroundSpriteNames.Length mismatch - " + this);
        }

        if (vSkillGaugeArrowSpriteNames.Length != 3)
        {
            Logger.LogError("vSkillGaugeArrowSpriteNames.Length mismatch - " + this);
        }

        if (vSkillGaugeGradationSpriteNames.Length != 3)
        {
            Logger.LogError("vSkillGaugeGradationSpriteNames.Length mismatch - " + this);
        }

        if (vLeftArrowObject == null)
        {
            Logger.LogError("vLeftArrowObject is empty - " + this);
        }

        if (vRightArrowObject == null)
        {
            Logger.LogError("vRightArrowObject is empty - " + this);
        }

        if (vNewRecordFxObject == null)
        {
            Logger.LogError("vNewRecordFxObject is empty - " + this);
        }

        vNewRecordFxObject.SetActive(false);
        aTransform = transform;
        // ShowGauge(true) returns early if aIsShowGauge is already true, so the flag is set to
        // false first.
        mReadyToSkillIdx = -1;
        aIsShowGauge = false;
        ShowGauge(true);
        aIsShowDirectionArrow = false;
        vLeftArrowObject.SetActive(false);
        vRightArrowObject.SetActive(false);
    }

    #endregion

    #region public functions

    public void UpdateJumpCharge(int pChargePercent)
    {
        // Turns the percent into a 0 to 1 factor: 50 gives 0.5, so the slider reads Lerp(0.4,
        // 0.92, 0.5) = 0.66 and the arrow sits at -90 with the default angles. Mathf.Lerp clamps,
        // so values outside 0 to 100 stop at the ends.
        float chargePercent = pChargePercent * 0.01F;;

        vChargeGauge.value = Mathf.Lerp(vChargeGaugeMin, vChargeGaugeMax, chargePercent);
        vSkillGaugeArrowRoot.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(vSkillGaugeArrowRotationMin, vSkillGaugeArrowRotationMax, chargePercent));
    }

    public void UpdateComboCount(int pComboCount, int pReadyToSkillIdx, int pReadyToSkillPercent)
    {
        // Sprite names are swapped only when the ready-skill index changes.
        if (mReadyToSkillIdx != pReadyToSkillIdx)
        {
            _UpdateReadyToSkill(pReadyToSkillIdx);
        }

        vComboCountLabel.text = pComboCount.ToString();
        vComboPercentLabel.text = pReadyToSkillPercent.ToString() + "%";

        // Integer division. With 4 gradation sprites, 60% gives 2, and every i below 2 is lit.
        // This means the sprites fill in proportion to the percent.
        int comboPerSprite = pReadyToSkillPercent * vSkillGaugeGradationSprites.Length / 100;
        for (int i = 0; i < vSkillGaugeGradationSprites.Length; ++i)
        {
            bool isActive = i < comboPerSprite;
            if (vSkillGaugeGradationSprites[i].gameObject.activeSelf != isActive)
            {
                // Only objects whose state differs are toggled.
                NGUITools.SetActive(vSkillGaugeGradationSprites[i].gameObject, isActive);
		    }
		}
	}
    public void ShowGauge(bool pIsShow)
    {
        if (aIsShowGauge == pIsShow)
        {
            return;
        }

        aIsShowGauge = pIsShow;
        vGaugeRoot.SetActive(pIsShow);
    }

    public void ShowDirectionArrow(bool pIsLeft)
    {
        // Repeating the shown direction does nothing; switching sides, or showing again after a
        // hide, stops any pending hide first.
        if (aIsShowDirectionArrow && mIsLeftDirectionArrow == pIsLeft)
        {
            return;
        }

        if (mHideDirectionArrowCoroutine != null)
        {
            StopCoroutine(mHideDirectionArrowCoroutine);
            mHideDirectionArrowCoroutine = null;
        }

        aIsShowDirectionArrow = true;
        mIsLeftDirectionArrow = pIsLeft;
        vLeftArrowObject.SetActive(pIsLeft);
        // Exactly one arrow is active afterwards.
        vRightArrowObject.SetActive(!pIsLeft);
    }

    /// <summary>
    /// The flag clears at once, but the objects stay visible for 0.5 seconds. A ShowDirectionArrow
    /// call made during that delay cancels the pending hide.
    /// </summary>
    public void HideDirectionArrow()
    {
        if (aIsShowDirectionArrow == false)
        {
            return;
        }

        aIsShowDirectionArrow = false;
        mHideDirectionArrowCoroutine = StartCoroutine(_HideDirectionArrow());
    }

    public void ShowNewRecord()
    {
        // Each call starts its own coroutine; an earlier one still running switches the effect off
        // when its own delay ends.
        StartCoroutine(_ShowNewRecord());
    }

    #endregion

    #region private functions

    private void _UpdateReadyToSkill(int pReadyToSkillIdx)
    {
        mReadyToSkillIdx = pReadyToSkillIdx;

        // pReadyToSkillIdx must be 0, 1 or 2 for these three-entry arrays; every gradation sprite
        // gets the same name.
        vSkillGaugeBackground.spriteName = vSkillGaugeBackgroundSpriteNames[pReadyToSkillIdx];
        vSkillGaugeArrow.spriteName = vSkillGaugeArrowSpriteNames[pReadyToSkillIdx];

        for (int i = 0; i < vSkillGaugeGradationSprites.Length; ++i)
        {
            vSkillGaugeGradationSprites[i].spriteName = vSkillGaugeGradationSpriteNames[pReadyToSkillIdx];
        }

        if (vSkillGaugeBackground != null)
        {
            // Resizes the background so its size follows the new sprite.
            vSkillGaugeBackground.MakePixelPerfect();
        }
    }

    private IEnumerator _ShowNewRecord()
    {
        vNewRecordFxObject.SetActive(true);

        yield return new WaitForSeconds(vNewRecordFxShowDelay);

        vNewRecordFxObject.SetActive(false);
    }

    private IEnumerator _HideDirectionArrow()
    {
        // Polls each frame until the HUD object is active in the hierarchy before the delay
        // starts.
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }

        yield return new WaitForSeconds(cDirectionArrowHideDelay);

        vLeftArrowObject.SetActive(false);
        vRightArrowObject.SetActive(false);
    }

    #endregion
}
