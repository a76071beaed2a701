/*
 * Drives one player's HUD: two combo-skill gauges, a left/right direction arrow and a new-record
 * effect. Init binds a JumpPlayer, loads the skill icons, and hides the gauge for network-updated
 * or bot players while showing their name and icon panel instead. UpdateComboCount is the main
 * per-combo entry point. It turns the combo count into fill ratios, and when the ready-skill index
 * changes it starts a coroutine that flips the gauge root to swap gauge A for gauge B. Public
 * calls and coroutines share mReadyToSkillIdx, aIsShowGauge, aIsShowDirectionArrow and
 * isSkillCasting, and the coroutines re-check these after waiting.
 */
using System.Collections;
using UnityEngine;

public class StagePlayerHudEx : MonoBehaviour
{
    public enum ArrowDirection
    {
        None,
        Left,
        Right,
    }

    public enum HudActionType
    {
        Hide = 0,
    }

    public enum SkillType
    {
        SkillA,
        SkillB,
    }

    /// <summary>
    /// When true and skill index 1 is reported, UpdateComboCount can still fall back to gauge A and
    /// its activation circle; see the check there.
    /// </summary>
    public bool vIsShowMaxGauge = true;
	public Transform vGaugeRoot;

    /// <summary>
    /// Ten grid cells are separated by nine divider lines, and each Line array is expected to hold
    /// exactly cGaugeLineCount objects.
    /// </summary>
    private const int cGaugeGridCount = 10;
    private const int cGaugeLineCount = 9;
    /// <summary>
    /// Seconds that _HideDirectionArrow waits before it actually deactivates the arrows.
    /// </summary>
    private const float cDirectionArrowHideDelay = 0.5f;

    /// <summary>
    /// Duration in seconds of the gauge-flip rotation in _UpdateGaugeMode; it is also the divisor
    /// for its lerp factor.
    /// </summary>
    public float vGaugeModeChangeDelay = 0.4f;
    /// <summary>
    /// Degrees per second; 540 gives one and a half turns each second.
    /// </summary>
    public float vActivationCircleRotationSpeed = 540f;

    public Transform vComboAActivationCircle;
    public UILabel vComboACountLabel;
    public UILabel vComboACountEffLabel;
    public Animator vComboACountAnim;
    public UISlider vComboASliderA;
    public UISlider vComboASliderB;
    public UILabel vComboAPercentLabelA;
    public UILabel vComboAPercentLabelB;
    public GameObject[] vComboALineAs;
    public GameObject[] vComboALineBs;
    public Transform vComboAEdgeA;
    public Transform vComboAEdgeB;
    public float  vComboAEdgeMinX = -98f;
    public float vComboAEdgeMaxX = 108f;
    public Animator vComboAAnim;

    public Transform vComboBActivationCircle;
    public UILabel vComboBCountLabel;
    public UILabel vComboBCountEffLabel;
    public Animator vComboBCountAnim;
    public UISlider vComboBSliderB;
    public UILabel vComboBPercentLabelB;
    public GameObject[] vComboBLineBs;
    public Transform vComboBEdgeB;
    public float vComboBEdgeMinX = -98f;
    public float vComboBEdgeMaxX = 108f;
    public Animator vComboBRoot;

    public GameObject vLeftArrowObject;
    public GameObject vRightArrowObject;

    public GameObject vNewRecordFxObject;
    /// <summary>
    /// Seconds the new-record effect stays active for each ShowNewRecord call.
    /// </summary>
    public float vNewRecordFxShowDelay = 3f;

    public JumpPlayer aJumpPlayer { get; private set; }
    public Transform aTransform { get; private set; }

    public bool aIsShowGauge { get; private set; }
    public bool aIsShowDirectionArrow { get; private set; }

	public Transform vActorAnchor;

	public  GameObject vSkillGaugeA;
	public  GameObject vSkillGaugeB;

	public UITexture  vSkillAShade;
	public UITexture  vSkillBShade;

	public UITexture  vSkillAIcon;
	public UITexture  vSkillBIcon;

	public Transform vPlayerInfoRoot;
	public UITexture vPlayerIconTexture;
	public UILabel   vPlayerNameLabel;

	/// <summary>
	/// Wait after the "Active" animator trigger before the flip rotation starts.
	/// </summary>
	public float skillTransitionDelay= 0.5f;

	/// <summary>
	/// True while _UpdateGaugeMode runs; _ShowGauge reads it to delay hiding by 0.5 s.
	/// </summary>
	public bool  isSkillCasting;

	/// <summary>
	/// Gauge mode last switched to: 0 shows gauge A and 1 shows gauge B. UpdateComboCount compares
	/// it with the incoming index to detect a mode change.
	/// </summary>
	private int mReadyToSkillIdx;
	/// <summary>
	/// Side of the arrow currently shown; it only matters while aIsShowDirectionArrow is true.
	/// </summary>
	private bool mIsLeftDirectionArrow;

	// main
	private void Awake()
	{
		// The count animators come from the count labels and replace any value set in the
		// inspector.
		vComboACountAnim = vComboACountLabel.GetComponent<Animator>();
		vComboBCountAnim = vComboBCountLabel.GetComponent<Animator>();

		// Gauge B starts hidden, because the initial mode set below is 0, which is gauge A.
		vSkillGaugeB.SetActive(false);

		if(vGaugeRoot == null)
		{
			Logger.LogError("vGaugeRoot is empty - " + this);
		}

		if(vComboAActivationCircle == null)
		{
			Logger.LogError("vComboAActivationCircle is empty - " + this);
		}

		if(vComboACountLabel == null)
		{
			Logger.LogError("vComboACountLabel is empty - " + this);
		}

		if(vComboASliderA == null)
		{
			Logger.LogError("vComboASliderA is empty - " + this);
		}

		if(vComboASliderB == null)
		{
			Logger.LogError("vComboASliderB is empty - " + this);
		}

		if(vComboAPercentLabelA == null)
		{
			Logger.LogError("vComboAPercentLabelA is empty - " + this);
		}

		if(vComboAPercentLabelB == null)
		{
			Logger.LogError("vComboAPercentLabelB is empty - " + this);
		}

		if(vComboALineAs.Length != cGaugeLineCount)
		{
			Logger.LogError("vComboALineAs.Length mismatch - " + this);
		}
		for(int iLine = 0; iLine < cGaugeLineCount; ++iLine)
		{
			if(vComboALineAs[iLine] == null)
			{
				Logger.LogError("vComboALineAs[iLine] is empty - " + this);
			}
		}

		if(vComboALineBs.Length != cGaugeLineCount)
		{
			Logger.LogError("vComboALineBs.Length mismatch - " + this);
		}
		for(int iLine = 0; iLine < cGaugeLineCount; ++iLine)
		{
			if(vComboALineBs[iLine] == null)
			{
				Logger.LogError("vComboALineBs[iLine] is empty - " + this);
			}
		}

		if(vComboAEdgeA == null)
		{
			Logger.LogError("vComboAEdgeA is empty - " + this);
		}

		if(vComboAEdgeB == null)
		{
			Logger.LogError("vComboAEdgeB is empty - " + this);
		}

		if(vComboBActivationCircle == null)
		{
			Logger.LogError("vComboBActivationCircle is empty - " + this);
		}

		if(vComboBCountLabel == null)
		{
			Logger.LogError("vComboBCountLabel is empty - " + this);
		}

		if(vComboBSliderB == null)
		{
			Logger.LogError("vComboBSliderB is empty - " + this);
		}

		if(vComboBPercentLabelB == null)
		{
			Logger.LogError("vComboBPercentLabelB is empty - " + this);
		}

		if(vComboBLineBs.Length != cGaugeLineCount)
		{
			Logger.LogError("vComboBLineBs.Length mismatch - " + this);
		}
		for(int iLine = 0; iLine < cGaugeLineCount; ++iLine)
		{
			if(vComboBLineBs[iLine] == null)
			{
				Logger.LogError("vComboBLineBs[iLine] is empty - " + this);
			}
		}

		if(vComboBEdgeB == null)
		{
			Logger.LogError("vComboBEdgeB is empty - " + this);
		}

		if(vLeftArrowObject == null)
		{
			Logger.LogError("vLeftArrowObject is empty - " + this);
		}
		if(vRightArrowObject == null)
		{
			Logger.LogError("vRightArrowObject is empty - " + this);
		}
		vLeftArrowObject.SetActive(false);
		vRightArrowObject.SetActive(false);

		if(vNewRecordFxObject == null)
		{
			Logger.LogError("vNewRecordFxObject is empty - " + this);
		}
		vNewRecordFxObject.SetActive(false);

		if(vPlayerInfoRoot == null)
		{
			Logger.LogError("vPlayerInfoRoot is empty - " + this);
		}

		if(vPlayerIconTexture == null)
		{
			Logger.LogError("vPlayerIconTexture is empty - " + this);
		}

		if(vPlayerNameLabel == null)
		{
			Logger.LogError("vPlayerNameLabel is empty - " + this);
		}


		// aTransform is the actor anchor, not this component's own transform.
		aTransform = vActorAnchor;

		mReadyToSkillIdx = 0;
		// Setting this true first keeps ShowGauge(false) from returning at its equality check, so
		// the hide coroutine actually starts.
		aIsShowGauge = true;
		ShowGauge(false);

		aIsShowDirectionArrow = false;

		vComboAActivationCircle.gameObject.SetActive(false);
		vComboBActivationCircle.gameObject.SetActive(false);
	}

    /// <summary>
    /// Combo skill slots 0 and 1 supply the icons for gauges A and B, and each icon is loaded only
    /// when its spec and icon key are non-null.
    /// </summary>
    public void Init(JumpPlayer pJumpPlayer)
    {
        aJumpPlayer = pJumpPlayer;

        if (pJumpPlayer.aCharacterSpec.aComboSkillSpecs[0] != null && pJumpPlayer.aCharacterSpec.aComboSkillSpecs[0].aIconAssetKey != null)
        {
            vSkillAIcon.mainTexture = AssetManager.get.Load<Texture>(pJumpPlayer.aCharacterSpec.aComboSkillSpecs[0].aIconAssetKey);
        }

		if (pJumpPlayer.aCharacterSpec.aComboSkillSpecs[1] != null && pJumpPlayer.aCharacterSpec.aComboSkillSpecs[1].aIconAssetKey != null)
		{
			vSkillBIcon.mainTexture = AssetManager.get.Load<Texture>(pJumpPlayer.aCharacterSpec.aComboSkillSpecs[1].aIconAssetKey);
		}

		// The name and icon panel is shown only for network-updated or bot players, and the gauge
		// root is hidden for them below, so only the local player sees gauges.
		vPlayerInfoRoot.gameObject.SetActive(pJumpPlayer.aIsNetworkUpdating || pJumpPlayer.aIsBot);

		if (pJumpPlayer.aIsNetworkUpdating || pJumpPlayer.aIsBot)
		{
			vPlayerIconTexture.mainTexture = AssetManager.get.Load<Texture>(pJumpPlayer.aCharacter.aIconAssetKey);

			vPlayerNameLabel.text = pJumpPlayer.aPlayerName;
		}

		if(aJumpPlayer.aIsNetworkUpdating || pJumpPlayer.aIsBot)
		{
			vGaugeRoot.gameObject.SetActive(false);
		}

		gameObject.SetActive(true);
    }

    public void UpdateJumpCharge(int pChargePercent)
    {
    }

    /// <summary>
    /// Ratios are the remainder of the combo count within each skill's combo count. For example,
    /// with aComboCount 10 for A and pComboCount 23, ratio A is 3/10 = 0.3, shown as "30%". An
    /// exact multiple gives 0. An aComboCount of 0 makes the integer modulo throw
    /// DivideByZeroException.
    /// </summary>
    public void UpdateComboCount(JumpSkillSpec[] pJumpSkillSpecs, int pReadyToSkillIdx, int pComboCount)
    {
        bool vIsShowComboAIndicator = false;
        bool vIsShowComboBIndicator = false;

        if (vIsShowMaxGauge)
        {
            if (pReadyToSkillIdx == 1)
            {
                // Example: A needs 10 and B needs 15. At 20 combos, 20 % 10 = 0 and 20 % 15 = 5,
                // so the mode is forced back to 0 and A's circle shows. At 30 combos both
                // remainders are 0, so B stays active.
                if (pComboCount % pJumpSkillSpecs[0].aComboCount == 0 && pComboCount % pJumpSkillSpecs[1].aComboCount != 0)
                {
                    pReadyToSkillIdx = 0;
                    vIsShowComboAIndicator = true;
                    vIsShowComboBIndicator = false;
                }
                else
                {
                    vIsShowComboAIndicator = false;
                    vIsShowComboBIndicator = true;
                }
            }
        }
        else
        {
            if(pReadyToSkillIdx == 1)
            {
                vIsShowComboBIndicator = true;
            }
        }

        float vComboRatioA = (float)(pComboCount % pJumpSkillSpecs[0].aComboCount) / (float)pJumpSkillSpecs[0].aComboCount;
        float vComboRatioB = (float)(pComboCount % pJumpSkillSpecs[1].aComboCount) / (float)pJumpSkillSpecs[1].aComboCount;
    
		// The new index is stored before the branch below, so that branch already follows the new
		// mode. When switching to 1, gauge A is still given its final values while it is being
		// flipped away.
		if(mReadyToSkillIdx != pReadyToSkillIdx)
		{
			StartCoroutine(_UpdateGaugeMode(pReadyToSkillIdx,pComboCount));
			mReadyToSkillIdx  = pReadyToSkillIdx;

			if(pReadyToSkillIdx == 1)
			{
				StartCoroutine(_GaugeSliderValueAction(SkillType.SkillA, vComboRatioA, vComboRatioB));
				
				vComboACountLabel.text = pComboCount.ToString();
				vComboACountEffLabel.text = pComboCount.ToString();
				vComboACountAnim.SetTrigger("Count");
			}
		}

		if (mReadyToSkillIdx == 0)
		{
			vComboACountLabel.text = pComboCount.ToString();

			if (vComboACountAnim.isActiveAndEnabled)
			{
				vComboACountAnim.SetTrigger("Count");
			}

			StartCoroutine(_GaugeSliderValueAction(SkillType.SkillA, vComboRatioA, vComboRatioB));
			vComboAPercentLabelA.text = Mathf.RoundToInt(vComboRatioA * 100.0f).ToString() + "%";
			vComboAPercentLabelB.text = Mathf.RoundToInt(vComboRatioB * 100.0f).ToString() + "%";
		}
		else
		{
			vComboBCountLabel.text = pComboCount.ToString();
			vComboBCountEffLabel.text = pComboCount.ToString();

			if (vComboBCountAnim.isActiveAndEnabled)
			{
				vComboBCountAnim.SetTrigger("Count");
			}

			StartCoroutine(_GaugeSliderValueAction(SkillType.SkillB, 0f, vComboRatioB));
			vComboBPercentLabelB.text = Mathf.RoundToInt(vComboRatioB * 100.0f).ToString() + "%";
		}

		// Toggling only on a change starts one rotation coroutine per show, and that coroutine
		// ends once the circle is deactivated.
		if (vComboAActivationCircle.gameObject.activeInHierarchy != vIsShowComboAIndicator)
        {
            vComboAActivationCircle.gameObject.SetActive(vIsShowComboAIndicator);
            if (vIsShowComboAIndicator)
            {
                StartCoroutine(_UpdateActivationCircle(vComboAActivationCircle));
            }
        }
        
        if (vComboBActivationCircle.gameObject.activeInHierarchy != vIsShowComboBIndicator)
        {
            vComboBActivationCircle.gameObject.SetActive(vIsShowComboBIndicator);
            if (vIsShowComboBIndicator)
            {
                StartCoroutine(_UpdateActivationCircle(vComboBActivationCircle));
            }
        }
    }

	/// <summary>
	/// The new state is recorded at once, but SetActive happens in _ShowGauge after its wait. That
	/// coroutine re-checks aIsShowGauge, so a later opposite call wins.
	/// </summary>
	public void ShowGauge(bool pIsShow)
	{
		if (aIsShowGauge == pIsShow)
		{
			return;
		}

		aIsShowGauge = pIsShow;

		StartCoroutine(_ShowGauge(pIsShow));
	}

    /// <summary>
    /// Ignored for network-updated and bot players. A repeated call for the side already shown
    /// returns early, while a call for the other side swaps which arrow is active.
    /// </summary>
    public void ShowDirectionArrow(bool pIsLeft)
    {
        if (aJumpPlayer.aIsNetworkUpdating || aJumpPlayer.aIsBot)
        {
            return;
        }

        if (aIsShowDirectionArrow && mIsLeftDirectionArrow == pIsLeft)
        {
            return;
        }

        aIsShowDirectionArrow = true;
        mIsLeftDirectionArrow = pIsLeft;

        vLeftArrowObject.SetActive(pIsLeft);
        vRightArrowObject.SetActive(!pIsLeft);
    }

    public void HideDirectionArrow()
    {
        if (!aIsShowDirectionArrow)
        {
            return;
        }

        aIsShowDirectionArrow = false;

        // The delayed hide checks aIsShowDirectionArrow, so a ShowDirectionArrow within the delay
        // keeps the arrow shown.
        StartCoroutine(_HideDirectionArrow());
    }

    /// <summary>
    /// Only for the local player. Each call runs its own timer, and when calls overlap, the
    /// earliest timer to finish hides the effect.
    /// </summary>
    public void ShowNewRecord()
    {
        if (aJumpPlayer.aIsNetworkUpdating || aJumpPlayer.aIsBot)
        {
            return;
        }

        StartCoroutine(_ShowNewRecord());
    }

    /// <summary>
    /// isSkillCasting stays true from the first line until the rotation ends. With a nonzero combo
    /// count, an "Active" trigger plays first and the flip waits skillTransitionDelay. At count 0
    /// the flip starts at once.
    /// </summary>
    private IEnumerator _UpdateGaugeMode(int pChangeToSkillIdx, int comboCount)
    {
        isSkillCasting = true;

        if (comboCount != 0)
        {
            if (pChangeToSkillIdx == 1)
            {
                if (vComboAAnim.isActiveAndEnabled)
                {
                    vComboAAnim.SetTrigger("Active");
                }
                yield return new WaitForSeconds(skillTransitionDelay);
            }
            else
            {
                if (vComboAAnim.isActiveAndEnabled)
                {
                    vComboBRoot.SetTrigger("Active");
                }
                yield return new WaitForSeconds(skillTransitionDelay);
            }
        }

        // Switching to 1 rotates X from 0 to 180. Switching back rotates from 180 to 360, which
        // faces the same way as 0, so two switches make one full turn.
        float vRotationFrom = (pChangeToSkillIdx == 1) ? 0.0f : 180.0f;
        float vRotationTo = (pChangeToSkillIdx == 1) ? 180.0f : 360.0f;

        float vGaugeModeChangeTimer = 0f;

        do
        {
            // Clamping makes the lerp factor reach exactly 1, which ends the loop on the final
            // angle. With a 0.4 s delay, at timer 0.25 the factor is 0.625, so the gauges swap at
            // 112.5 degrees on the way to mode 1.
            vGaugeModeChangeTimer += Time.deltaTime;
            if (vGaugeModeChangeTimer > vGaugeModeChangeDelay)
            {
                vGaugeModeChangeTimer = vGaugeModeChangeDelay;
            }

            float lLerpFactor = vGaugeModeChangeTimer / vGaugeModeChangeDelay;
            vGaugeRoot.transform.localRotation = Quaternion.Euler(Mathf.Lerp(vRotationFrom, vRotationTo, lLerpFactor), 0f, 0f);

            // 절반 이후에 회전이 끝났을 때 계기판 변경
            if (lLerpFactor > 0.5)
            {
                if (pChangeToSkillIdx == 0)
                {
                    vSkillGaugeA.SetActive(true);
                    vSkillGaugeB.SetActive(false);
                }
                else if (pChangeToSkillIdx == 1)
                {
                    vSkillGaugeA.SetActive(false);
                    vSkillGaugeB.SetActive(true);
                }
            }

            yield return null;

        } while (vGaugeModeChangeTimer < vGaugeModeChangeDelay);


        isSkillCasting = false;

    }

    /// <summary>
    /// The angle is never wrapped and keeps growing. The loop exits after the frame in which the
    /// circle's own active flag is found false.
    /// </summary>
    private IEnumerator _UpdateActivationCircle(Transform pActivationCircleTransform)
    {
        float vRotationAngle = 0.0f;

        do
        {
            pActivationCircleTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, vRotationAngle);
            vRotationAngle += vActivationCircleRotationSpeed * Time.deltaTime;

            yield return null;
        } while (pActivationCircleTransform.gameObject.activeSelf);
        yield return null;
    }

    private void _UpdateComboGaugeGrid(GameObject[] pComboLines, Transform pComboEdge, float pComboRatio, float pEdgeMinX, float pEdgeMaxX)
    {
        int iShowComboLineCount = (int)(pComboRatio / (1.0f / 10.0f)) - 1;
        for (int iComboLine = 0; iComboLine < cGaugeLineCount; ++iComboLine)
        {
            pComboLines[iComboLine].SetActive(iComboLine <= iShowComboLineCount);
        }
    }

    private IEnumerator _ShowNewRecord()
    {
        vNewRecordFxObject.SetActive(true);
        yield return new WaitForSeconds(vNewRecordFxShowDelay);
        vNewRecordFxObject.SetActive(false);
    }

    /// <summary>
    /// The coroutine first waits until the HUD is active in the hierarchy, then waits the delay. It
    /// aborts if ShowDirectionArrow set the flag again in the meantime.
    /// </summary>
    private IEnumerator _HideDirectionArrow()
	{
		while(!gameObject.activeInHierarchy)
		{
			yield return null;
		}

		yield return new WaitForSeconds(cDirectionArrowHideDelay);
		if (aIsShowDirectionArrow)
		{
			yield break;
		}
		vLeftArrowObject.SetActive(false);
		vRightArrowObject.SetActive(false);
	}


	// Show / Hide
	private IEnumerator _ShowGauge(bool pIsShow)
	{
        float holdTimeValue = 0f;

		if (pIsShow == true)
		{
            holdTimeValue = 0f;
		}
		else
		{
			if (isSkillCasting == true)
			{
				// 스킬이 발동중일때 
				holdTimeValue = 0.5f;
			}else{
				// 스킬 발동중이 아니면
				holdTimeValue = 0f;
			}
		}

        yield return new WaitForSeconds(holdTimeValue);

        if (aIsShowGauge != pIsShow || aJumpPlayer.aIsNetworkUpdating || aJumpPlayer.aIsBot)
            yield break;

        vGaugeRoot.gameObject.SetActive(pIsShow);
	}


	/// <summary>
	/// transValue grows by 5 per second, so each slider moves from its starting value to the target
	/// in about 0.2 s, which is roughly 12 frames at 60 fps. Mathf.Lerp clamps t, so the last step
	/// lands exactly on the target. Calls in quick succession start overlapping coroutines that all
	/// write the same sliders.
	/// </summary>
	private IEnumerator _GaugeSliderValueAction(SkillType type, float TargetValueA, float TargetValueB)
	{
		float transValue = 0;
		if(type == SkillType.SkillA)
		{
			float vComboASliderAPre = vComboASliderA.value;
			float vComboASliderBPre = vComboASliderB.value;

			do
			{
				yield return null;
				transValue += Time.deltaTime * 5.0f;

				float calcAValue = Mathf.Lerp(vComboASliderAPre, TargetValueA, transValue);
				float calcBValue = Mathf.Lerp(vComboASliderBPre, TargetValueB, transValue);
				vComboASliderA.value = calcAValue;
				vComboASliderB.value = calcBValue;
			}while(transValue <  1.0f);

			
			// The A grids are set once, after the slide finishes, from the target ratios.
			_UpdateComboGaugeGrid(vComboALineAs,vComboAEdgeA,TargetValueA,vComboAEdgeMinX,vComboAEdgeMaxX);
			_UpdateComboGaugeGrid(vComboALineBs, vComboAEdgeB, TargetValueB, vComboAEdgeMinX, vComboAEdgeMaxX);

		}else // SkillB
		{

			float vComboBSliderBPre = vComboBSliderB.value;
			do
			{
				yield return null;
				transValue += Time.deltaTime * 5.0f;

				float calcBValue = Mathf.Lerp(vComboBSliderBPre, TargetValueB, transValue);
				vComboBSliderB.value = calcBValue;

				// The B grid is refreshed every frame, but always with the target ratio, not the
				// current slider value.
				_UpdateComboGaugeGrid(vComboBLineBs, vComboBEdgeB, TargetValueB, vComboBEdgeMinX, vComboBEdgeMaxX);
			}while(transValue <  1.0f);
		}


	}
}
