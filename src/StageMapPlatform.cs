/*
 * Shows one JumpMapPlatform in the scene. OnNewPlatform does per-instance setup. OnCreatePlatform
 * binds the instance to a data platform by pointing its callbacks at private handlers, then places
 * it. OnDestroyPlatform clears those callbacks before pooling. The handlers set blockAnim's
 * "Index" and fire "Walk" or "Jump" for tile steps and jumps. Trap events play the EventAnim
 * "Action" trigger with an optional sound and effect. Data coordinates are integers scaled by
 * 0.001 into world units.
 */
using System.Collections;
using UnityEngine;

public abstract class StageMapPlatform : MonoBehaviour
{
	public enum TileAnimationType
	{
		None,
		SingleObject,
		MultipleObject
	}

	private const float cStepAnimationFadeLangth = 0.2f;

	private const float cJumpAnimationFadeLangth = 0.1f;

	private const float cTrapAnimationFadeLangth = 0.1f;

	private AudioClip mTrapEventAudioClip;

	public Animator blockAnim;

	public AssetInfo vTrapEventSoundAssetInfo;

	public Animator EventAnim;

	/// <summary>
	/// Length of the EventAnim clip whose name contains "Action". It stays 0 when no clip matches,
	/// which makes the trap wait end after zero seconds.
	/// </summary>
	private float eventAnimTime;

	/// <summary>
	/// Makes the first enter after a create or a jump play nothing.
	/// </summary>
	private bool mIsSkippedEnteringStep;

	/// <summary>
	/// While set, Reaction trap events are ignored.
	/// </summary>
	private bool mIsPlayingTrapEventAnimation;

	private bool mAddedAccEffectMaterial;

	public Transform aTransform { get; private set; }

	public StageMap aMap { get; private set; }

	public JumpMapPlatform aJumpMapPlatform { get; private set; }

	public AssetKey aAssetKey { get; private set; }

	public Transform aLinkObjectRoot { get; private set; }

	private void Awake()
	{
		OnNewPlatform();
	}

	public virtual void OnNewPlatform()
	{
		ValidateTransform();
		// Child root kept at the identity local transform, so objects parented to it follow the
		// platform.
		GameObject gameObject = new GameObject("LinkObjectRoot");
		aLinkObjectRoot = gameObject.transform;
		aLinkObjectRoot.parent = aTransform;
		aLinkObjectRoot.localPosition = Vector3.zero;
		aLinkObjectRoot.localRotation = Quaternion.identity;
		aLinkObjectRoot.localScale = Vector3.one;
		if (EventAnim != null)
		{
			AnimationClip[] animationClips = EventAnim.runtimeAnimatorController.animationClips;
			for (int i = 0; i < animationClips.Length; i++)
			{
				// When several clips match, the length of the last one is kept.
				if (animationClips[i].name.Contains("Action"))
				{
					eventAnimTime = animationClips[i].length;
				}
			}
		}
	}

	public virtual void OnCreatePlatform(StageMap pMap, JumpMapPlatform pJumpMapPlatform)
	{
		aMap = pMap;
		aJumpMapPlatform = pJumpMapPlatform;
		// Assignment replaces any handlers the data platform held before. OnDestroyPlatform sets
		// them to null again.
		aJumpMapPlatform.aOnObjectEnterTile = _OnObjectEnterTile;
		aJumpMapPlatform.aOnObjectLeaveTile = _OnObjectLeaveTile;
		aJumpMapPlatform.aOnObjectJumpTile = _OnObjectJumpTile;
		aJumpMapPlatform.aOnObjectLandTile = _OnObjectLandTile;
		aJumpMapPlatform.aOnTrapEvent = _OnTrapEvent;
		aJumpMapPlatform.aOnUpdatePosition = _OnUpdatePosition;
		aAssetKey = aJumpMapPlatform.aAssetKey;
		if (vTrapEventSoundAssetInfo.CheckValid())
		{
			mTrapEventAudioClip = SoundManager.main.LoadSound(AssetManager.get.CreateAssetKey(vTrapEventSoundAssetInfo));
		}
		// Reset because a pooled instance may carry flags from its previous use.
		mIsSkippedEnteringStep = false;
		mIsPlayingTrapEventAnimation = false;
		_OnUpdatePosition();
	}

	public virtual void OnDestroyPlatform()
	{
		// A platform destroyed before any create, as in pool prewarming, has no bound data
		// platform.
		if (aJumpMapPlatform != null)
		{
			aJumpMapPlatform.aOnObjectEnterTile = null;
			aJumpMapPlatform.aOnObjectLeaveTile = null;
			aJumpMapPlatform.aOnObjectJumpTile = null;
			aJumpMapPlatform.aOnObjectLandTile = null;
			aJumpMapPlatform.aOnTrapEvent = null;
			aJumpMapPlatform.aOnUpdatePosition = null;
		}
		RemoveTrapEffectMaterial();
		aMap = null;
		aJumpMapPlatform = null;
	}

	public void ValidateTransform()
	{
		if (aTransform == null)
		{
			aTransform = base.transform;
		}
	}

	/// <summary>
	/// Copies aCenterX to x each frame while aRoundTripTime is positive. It stops when the object
	/// is deactivated, as coroutines do.
	/// </summary>
	private IEnumerator _UpdateMovingPlatform()
	{
		while (aJumpMapPlatform.aRoundTripTime > 0)
		{
			Vector3 lUpdatePosition = aTransform.position;
			// 0.001 converts data units to world units, so an aCenterX of 1500 gives x 1.5.
			lUpdatePosition.x = (float)aJumpMapPlatform.aCenterX * 0.001f;
			aTransform.position = lUpdatePosition;
			yield return null;
		}
	}

	private void _OnObjectEnterTile(int pTileIdx)
	{
		// The sequence jump, enter, land plays Jump, then nothing, then Walk, so a landing shows
		// one step animation.
		if (!mIsSkippedEnteringStep)
		{
			mIsSkippedEnteringStep = true;
		}
		else
		{
			_PlayStepAnimation(pTileIdx);
		}
	}

	private void _OnObjectLeaveTile(int pTileIdx)
	{
	}

	private void _OnObjectJumpTile(int pTileIdx)
	{
		mIsSkippedEnteringStep = false;
		_PlayJumpAnimation(pTileIdx);
	}

	private void _OnObjectLandTile(int pTileIdx)
	{
		_PlayStepAnimation(pTileIdx);
	}

	private void _OnTrapEvent(JumpMapPlatformTrapEvent pTrapEvent, bool pAccEffect)
	{
		// Reaction events are dropped while a trap animation plays. Other event types start a new
		// run every time.
		if (EventAnim != null && (!mIsPlayingTrapEventAnimation || pTrapEvent != JumpMapPlatformTrapEvent.Reaction))
		{
			StartCoroutine(_PlayTrapEventAnimation(pTrapEvent, pAccEffect));
		}
	}

	private void _OnUpdatePosition()
	{
		aTransform.position = new Vector3((float)aJumpMapPlatform.aCenterX * 0.001f, (float)aJumpMapPlatform.aHeightY * 0.001f, aMap.vPlatformZ);
		if (aJumpMapPlatform.aRoundTripTime > 0)
		{
			StartCoroutine(_UpdateMovingPlatform());
		}
	}

	private void _PlayStepAnimation(int pTileIdx)
	{
		// An index outside 0 to aTileCount-1 is logged and no animation is played.
		if (pTileIdx < 0 || pTileIdx >= aJumpMapPlatform.aTileCount)
		{
			Logger.LogError("pTileIdx=" + pTileIdx, false);
		}
		else if (blockAnim != null)
		{
			blockAnim.SetInteger("Index", pTileIdx);
			blockAnim.SetTrigger("Walk");
		}
	}

	private void _PlayJumpAnimation(int pTileIdx)
	{
		if (pTileIdx < 0 || pTileIdx >= aJumpMapPlatform.aTileCount)
		{
			Logger.LogError("pTileIdx=" + pTileIdx, false);
		}
		else if (blockAnim != null)
		{
			blockAnim.SetInteger("Index", pTileIdx);
			blockAnim.SetTrigger("Jump");
		}
	}

	private IEnumerator _PlayTrapEventAnimation(JumpMapPlatformTrapEvent pTrapEvent, bool pAccEffect)
	{
		mIsPlayingTrapEventAnimation = true;
		if (mTrapEventAudioClip != null)
		{
			aMap.vPlatformAudioSource.PlayOneShot(mTrapEventAudioClip, 1f);
		}
		if (EventAnim != null)
		{
			EventAnim.SetTrigger("Action");
		}
		// The acceleration effect spawns one frame after the trigger.
		yield return null;
		if (pAccEffect)
		{
			CreateTrapAccEffect();
		}
		// The flag is cleared only after the Action clip's length has passed.
		yield return new WaitForSeconds(eventAnimTime);
		mIsPlayingTrapEventAnimation = false;
	}

	private void CreateTrapAccEffect()
	{
		// The effect is parented to EventAnim, so it moves with the animated object.
		StageFx stageFx = aMap.vStage.vFxManager.CreateFx(aMap.vStage.vFxManager.aTrapAccEffectAssetKey, EventAnim.transform.position, EventAnim.transform);
		if ((bool)stageFx)
		{
			((Component)stageFx).transform.localScale = Vector3.one;
			// Pit and Hole traps offset the effect by +0.4 and -0.4 on local z. Other trap types
			// keep it at the EventAnim position.
			if (aJumpMapPlatform.aTrapType == JumpMapPlatformTrapType.Pit)
			{
				((Component)stageFx).transform.localPosition = new Vector3(0f, 0f, 0.4f);
			}
			else if (aJumpMapPlatform.aTrapType == JumpMapPlatformTrapType.Hole)
			{
				((Component)stageFx).transform.localPosition = new Vector3(0f, 0f, -0.4f);
			}
		}
	}

	private void AddTrapEffectMaterial()
	{
	}

	private void RemoveTrapEffectMaterial()
	{
	}
}
