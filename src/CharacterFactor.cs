/*
 * Displays one upgrade stat of the player's character as a rank icon, a fill gauge, up to four cap
 * blocks and a max badge, and animates a change between two states. The caller runs Initialize,
 * then PushPrevData to keep that snapshot, then Initialize again after the stat changes, then
 * SetGaugeAnim to compare the two. The animation flags set by SetGaugeAnim are shared with Update
 * and the coroutines: while mIsSetLightAnim is set, each frame starts another step of the light
 * gauge. Disabling the object calls Clear, which hides blocks and the badge and drops the stored
 * snapshot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CharacterFactor : MonoBehaviour
{
	public JumpUpgradeUISpec.FactorType vFactorType;

	public Image vIconRank;
	public Image vIconRankAdd;

	public Image vGauge;

	public GameObject[] vBlock;
	public GameObject vImageMax;

	public Image vGaugeLight;
	public UGUITweenColor vGauegeLightTweenColor;

	public AudioClip vSoundProgressBar;
	public AudioClip vSoundChangeStat;

	protected bool mIsSetLightAnim = false;
	protected bool mIsSetRankAnim = false;
	protected bool mIsSetMaxAnim = false;

	protected float mUpdateDelta;
	protected float mIsPrevGauge;

	protected bool mIsSetLightAnimSound = false;

	protected Animator mRankAnimator = null;
	protected Animator mMaxAnimator = null;

	protected FactorInfo mFactorInfo;	

	protected FactorInfo mPrevFactorInfo;


	protected void Awake()
	{
		Logger.Log("vFactorType - " + vFactorType + " - " + this);
		if(vIconRank == null)
		{
			Logger.LogError("vIconRank is Empty - " + this);
		}

		if(vIconRankAdd == null)
		{
			Logger.LogError("vIconRankAdd is Empty - " + this);
		}

		if(vGauge == null)
		{
			Logger.LogError("vGauge is Empty - " + this);
		}

		if(vBlock.Length <= 0 )
		{
			Logger.LogError("vBlock is Empty - " + this);
		}

		if(vImageMax == null)
		{
			Logger.LogError("vImageMax is Empty - " + this);
		}		

		if(vGaugeLight == null)
		{
			Logger.LogError("vGaugeLight is Empty - " + this);
		}

		if(vGauegeLightTweenColor == null)
		{
			Logger.LogError("vGauegeLightTweenColor is Empty - " + this);
		}

		if(vSoundProgressBar == null)
		{
			Logger.LogError("vSoundProgressBar is Empty - " + this);
		}

		if(vSoundChangeStat == null)
		{
			Logger.LogError("vSoundChangeStat is Empty - " + this);
		}
	}

	/// <summary>
	/// While the flag stays set, every frame starts a fresh UpdateGaugeLightAnim run, so the light
	/// gauge gains one mUpdateDelta per frame.
	/// </summary>
	protected void Update()
	{
		if(mIsSetLightAnim)
		{
			StartCoroutine(UpdateGaugeLightAnim());
		}
	}


	protected void OnEnable()
	{

	}

	protected void OnDisable()
	{
		Clear();
	}

	public virtual void Initialize()
	{
		JumpCharacter mJumpCharacter = GameManager.main.vUserData.aPlayerCharacter;
		JumpCharacterSpec mJumpCharacterSpec = mJumpCharacter.aJumpCharacterSpec;

		mFactorInfo = FactorInfo.NewInstance(mJumpCharacter, vFactorType);

		vIconRank.sprite = Spawner.sGetCharacterRankIcon(mFactorInfo.vStatRank);

		vGauge.fillAmount = mFactorInfo.vFillGauge;

		// The thresholds go 0.75, 0.5, 0.25 and 0 for blocks 3 down to 0. If vMaxGauge is 0.6,
		// only block 3 is switched on, so blocks cover the part of the bar above the cap. vBlock
		// needs at least four entries.
		float pFillGauge = 1.00f;
		float pRankGap = 0.25f;
		for(int i = 3; i >= 0; i --)
		{
			pFillGauge = pFillGauge - pRankGap;

			if(mFactorInfo.vMaxGauge <= pFillGauge)
			{
				vBlock[i].SetActive(true);
			}
		}

		// A factor of 2 or more counts as fully upgraded and shows the max badge.
		if(mFactorInfo.vFactor >= 2)
		{
			vImageMax.SetActive(true);
		}	

		InitAnim();

		Logger.Log("name : " + mJumpCharacterSpec.aSpecName + " : Factor stat : " + vFactorType + " : " + mFactorInfo.vStatRank + " : gauge amount : " + mFactorInfo.vFillGauge);
	}

	public virtual void Clear()
	{
		for(int i = 0 ; i < vBlock.Length ; i ++)
		{
			vBlock[i].SetActive(false);
		}	

		vImageMax.SetActive(false);

		// A null snapshot makes SetGaugeAnim do nothing until PushPrevData is called again.
		mPrevFactorInfo = null;

		mIsSetLightAnim = false;
		mIsSetRankAnim = false;
		mIsSetMaxAnim = false;
	}

	public void PushPrevData()
	{
		mPrevFactorInfo = mFactorInfo;
	}

	public void SetGaugeAnim()
	{
		if(mPrevFactorInfo == null)
		{
			return;
		}

		// The step is a twentieth of the target fill, so the light gauge goes from 0 to the target
		// in about 20 frames. A target of 0.6 gives 0.03 per frame.
		mUpdateDelta = mFactorInfo.vFillGauge / 20;

		if(mPrevFactorInfo.vFillGauge != mFactorInfo.vFillGauge)
		{
			mIsSetLightAnim = true;

			mIsSetLightAnimSound = true;

			vGaugeLight.fillAmount = 0;
			vGaugeLight.color = new Color32(255, 255, 255,255);					

			// The main gauge is put back to the old value, so the growing light gauge shows the
			// gain on top of it.
			vGauge.fillAmount = mPrevFactorInfo.vFillGauge;
		}		

		if(mPrevFactorInfo.vStatRank != mFactorInfo.vStatRank && vIconRank != null)
		{
			mIsSetRankAnim = true;
			// The old rank stays on the icon until UpdateRankAnim swaps in the new one after the
			// gauge animation.
			vIconRank.sprite = Spawner.sGetCharacterRankIcon(mPrevFactorInfo.vStatRank);

			if(vIconRank != null)
			{
				vIconRank.sprite = Spawner.sGetCharacterRankIcon(mPrevFactorInfo.vStatRank);
			}
		}

		// The badge is hidden and stamped in later only when this change crosses from below 2 to 2
		// or more.
		if(mPrevFactorInfo.vFactor < 2 && mFactorInfo.vFactor >= 2)
		{
			vImageMax.SetActive(false);
			mIsSetMaxAnim = true;
		}	
	}

	public IEnumerator UpdateGaugeLightAnim()
	{
		// The flag keeps the progress sound to one play per gauge animation, although many runs of
		// this coroutine start.
		if(mIsSetLightAnimSound)
		{
			SoundManager.main.PlayFx(vSoundProgressBar);
			mIsSetLightAnimSound = false;
		}

		vGaugeLight.fillAmount += mUpdateDelta;

		// On reaching the target, both gauges are clamped to it and a 1.2 second color tween runs.
		// Then the max stamp plays with a 0.4 second gap, then the rank stamp with its sound.
		if(vGaugeLight.fillAmount >= mFactorInfo.vFillGauge)
		{
			vGaugeLight.fillAmount = mFactorInfo.vFillGauge;
			vGauge.fillAmount = mFactorInfo.vFillGauge;

			StartCoroutine(UpdateGaugeLightTween());

			yield return new WaitForSeconds(1.2f);

			mIsSetLightAnim = false;

			if(mIsSetMaxAnim)
			{
				StartCoroutine(UpdateMaxAnim());
				yield return new WaitForSeconds(0.4f);
			}
				
			if(mIsSetRankAnim)
			{
				SoundManager.main.PlayFx(vSoundChangeStat);
				StartCoroutine(UpdateRankAnim());
			}

			yield return new WaitForSeconds(1f);
		}

		yield return null;
	}

	public IEnumerator UpdateGaugeLightTween()
	{
		vGauegeLightTweenColor.enabled = true;
		vGauegeLightTweenColor.PlayForward();

		yield return new WaitForSeconds(1.2f);

		vGauegeLightTweenColor.ResetToBeginning();
		vGauegeLightTweenColor.enabled = false;
	}

	public IEnumerator UpdateRankAnim()
	{
		vIconRank.sprite = Spawner.sGetCharacterRankIcon(mFactorInfo.vStatRank);
		vIconRankAdd.sprite = Spawner.sGetCharacterRankIcon(mFactorInfo.vStatRank);
		PlayRankAnim();

		mIsSetRankAnim = false;

		yield return null;
	}

	public IEnumerator UpdateMaxAnim()
	{
		vImageMax.SetActive(true);
		PlayMaxAnim();

		mIsSetMaxAnim = false;

		yield return null;
	}

	/// <summary>
	/// PlayRankAnim and PlayMaxAnim use the animators cached here, so Initialize must run before
	/// them. vImageMax must be set.
	/// </summary>
	protected void InitAnim()
	{
		mMaxAnimator = vImageMax.GetComponent<Animator>();

		if(vIconRank == null)
		{
			return;
		}

		mRankAnimator = vIconRank.gameObject.GetComponent<Animator>();
	}

	protected void PlayRankAnim()
	{
		if(vIconRank == null)
		{
			return;
		}
		// Turning the object off and on again resets its Animator before the trigger is set.
		mRankAnimator.gameObject.SetActive(false);
		mRankAnimator.gameObject.SetActive(true);
		mRankAnimator.SetTrigger("PlayStampRank");
	}

	protected void PlayMaxAnim()
	{
		mMaxAnimator.SetTrigger("PlayStampMax");
	}	
}
