/*
 * Shows a stat as a percentage: the fill as "+N%" text, and the part of the bar above the cap as a
 * reverse-filled image in place of cap blocks. It uses the base class's snapshot and gauge, rank
 * and max animation flow. Its own Awake checks a smaller set of references, because the rank icons
 * and text are optional here.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterFactorPercent : CharacterFactor
{
	public Text vTextPercent;

	public Image vReverseGauge;

	private new void Awake()
	{
		if(vGauge == null)
		{
			Logger.LogError("vGauge is Empty - " + this);
		}

		if(vImageMax == null)
		{
			Logger.LogError("vImageMax is Empty - " + this);
		}		 

		if(vReverseGauge == null)
		{
			Logger.LogError("vReverseGauge is Empty - " + this);
		}

		if(vGaugeLight == null)
		{
			Logger.LogError("vGaugeLight is Empty - " + this);
		}

		if(vGauegeLightTweenColor == null)
		{
			Logger.LogError("vGauegeLightTweenColor is Empty - " + this);
		}
	}

	private new void Update()
	{
		if(mIsSetLightAnim)
		{
			StartCoroutine(UpdateGaugeLightAnim());
		}
	}


	private new void OnEnable()
	{

	}

	private new void OnDisable()
	{
		Clear();
	}

	public override void Initialize()
	{		
		JumpCharacter mJumpCharacter = GameManager.main.vUserData.aPlayerCharacter;
		JumpCharacterSpec mJumpCharacterSpec = mJumpCharacter.aJumpCharacterSpec;

		mFactorInfo = FactorInfo.NewInstance(mJumpCharacter, vFactorType);

		vGauge.fillAmount = mFactorInfo.vFillGauge;

		if(vTextPercent != null)
		{
			// The value is truncated, so a fill of 0.375 reads "+37%".
			vTextPercent.text = "+" +  (int) (vGauge.fillAmount *100)+ "%";
		}

		if(vIconRank != null)
		{
			vIconRank.sprite = Spawner.sGetCharacterRankIcon(mFactorInfo.vStatRank);
		}			

		if(vIconRankAdd != null)
		{
			vIconRankAdd.sprite = Spawner.sGetCharacterRankIcon(mFactorInfo.vStatRank);
		}	

		// With vMaxGauge 0.6 the reverse fill is 1 - 0.6 - 0.004 = 0.396. A cap of 1 would go
		// below zero and is clamped to 0.
		vReverseGauge.fillAmount = Mathf.Max(0f, 1f - mFactorInfo.vMaxGauge - 0.004f);

		if(mFactorInfo.vFactor >= 2)
		{
			vImageMax.SetActive(true);
		}

		InitAnim();

		Logger.Log("name : " + mJumpCharacterSpec.aSpecName + " : Factor stat : " + vFactorType + " : " + mFactorInfo.vStatRank + ": max gauge : " + mFactorInfo.vMaxGauge + ": gauge amount : " + mFactorInfo.vFillGauge);
	}

	/// <summary>
	/// The base Clear still loops over vBlock, so this variant needs a non-null vBlock array, even
	/// an empty one.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
	}

}
