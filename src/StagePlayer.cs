/*
 * Mirrors one JumpPlayer in the scene. Init binds the player, HUD and height slider and subscribes
 * animator triggers to the jump object's jump, fall and land delegates and to the player's death.
 * Each frame, Update copies the simulation coordinates to the transform, feeds the record height
 * to the slider and eases the character root toward the yaw chosen by SetCharacterView. Update
 * does nothing until Init has set a JumpPlayer. The remaining public methods act on the view's
 * current position or on inspector arrays picked by index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player's view in the match: follows its JumpPlayer's coordinates, turns the character to
/// the views its animation events ask for, and shows jumps, landings and the game over.
/// </summary>
public class StagePlayer : MonoBehaviour
{
	public enum CharacterView
	{
		Front,
		Back,
		Side,
		OppositeSide,
		Left,
		Right,
	}

	/// <summary>
	/// How a player left the room, as the stage server's exit type (2: the game finished).
	/// </summary>
	public enum USEROUTTYPE
	{
		None,
		Exit,
		Finish,
	}

	public Animator vAnimator;
	public Renderer[] vCharacterRenderers = new Renderer[0];
	public Transform vCharacterRoot;
	public Transform vCenterFxRoot;
	public Transform vCenterStackFxRoot;
	public Transform vHeadFxRoot;
	public Transform vFootsFxRoot;
	public Transform vTrailFxRoot;
	public Transform vChestFxRoot;
	public Transform[] vLinkPointRoots;
	public Slate.Cutscene[] vCutscenes;
	public GameObject[] vEventFxs;
	public StagePlayerTombStone vTombStonePrefab;
	public StagePlayerGateWarpSkill vWarpGate;
	public GameObject headPos;
	public Material fadeScreenMat;
	public List<Material> basicMaterialList = new List<Material>();
	public CharacterView animDirection;

	public Stage aStage { get; private set; }
	public JumpPlayer aJumpPlayer { get; private set; }
	public JumpRoom aJumpRoom { get { return aJumpPlayer.aRoom; } }
	public bool aIsControlPlayer { get; private set; }
	public Transform aTransform { get; private set; }
	public StagePlayerHeightSlider_UGUI aHeightSlider { get; private set; }
	public StagePlayerHud_UGUI aHud { get; private set; }
	public USEROUTTYPE aUserOutType { get; set; }
	public bool isDead { get { return aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.Falling || aJumpPlayer.aGameOverState == JumpPlayer.GameOverState.FlameTouch; } }
	public bool isInversRot { get { return aJumpPlayer.aJumpObject.aVelocityX < 0; } }

	private Quaternion mViewFrom;
	private Quaternion mViewTo;
	private float mViewTime;
	private float mViewTimer;

	void Awake()
	{
		aTransform = transform;
		// Appends each renderer's shared material in renderer order, so entry i of
		// basicMaterialList pairs with vCharacterRenderers[i] after any entries the list already
		// held.
		for (int i = 0; i < vCharacterRenderers.Length; ++i)
			basicMaterialList.Add(vCharacterRenderers[i].sharedMaterial);
	}

	public void Init(Stage pStage, JumpPlayer pJumpPlayer, bool pIsControlPlayer, StagePlayerHeightSlider_UGUI pHeightSlider, StagePlayerHud_UGUI pHud)
	{
		aStage = pStage;
		aJumpPlayer = pJumpPlayer;
		aIsControlPlayer = pIsControlPlayer;
		aHeightSlider = pHeightSlider;
		aHud = pHud;

		aHeightSlider.Init(pJumpPlayer);
		aHeightSlider.ChangeSliderImage(pIsControlPlayer);
		aHud.vMyPlayerArrow.SetActive(pIsControlPlayer);

		JumpObject lObject = pJumpPlayer.aJumpObject;
		// A jump with a skill spec fires "SkillJump", one without fires "Jump"; each Init call
		// adds a further subscription to these delegates.
		lObject.aOnJumpingDelegate += (pSkillSpec, pJumpCount) => vAnimator.SetTrigger(pSkillSpec == null ? "Jump" : "SkillJump");
		lObject.aOnFallingDelegate += () => vAnimator.SetTrigger("Fall");
		lObject.aOnLandingDelegate += pSkillSpec => vAnimator.SetTrigger("Land");
		pJumpPlayer.aOnDieDelegate += ShowGameOverAction;
		// Only the control player's view forwards its time-scale changes to the protocol, as a
		// Slow sync event.
		if (pIsControlPlayer)
			pJumpPlayer.aOnChangeTimeScaleDelegate += (pSlowState, pMilliTimeScale, pPlayer) => aStage.aJumpProtocol.SyncEvent(SyncEventType.Slow);

		// mViewTime is still 0 here, so Update's slerp does not run until SetCharacterView sets a
		// duration.
		mViewTo = mViewFrom = aTransform.rotation;
		// Places the view at the player's coordinates before its first Update.
		_UpdatePosition();
	}

	void Update()
	{
		if (aJumpPlayer == null)
			return;

		_UpdatePosition();
		aHeightSlider.UpdateHeight(aJumpPlayer.aRecordHeight);

		// The clamp holds the final factor at 1 on overshoot: with pTime 0.2 and frames of 0.15 s,
		// the factor goes 0.75, then 1 (0.30 clamped), and the slerp stops.
		if (mViewTimer < mViewTime)
		{
			mViewTimer += Time.deltaTime;
			vCharacterRoot.localRotation = Quaternion.Slerp(mViewFrom, mViewTo, Mathf.Clamp01(mViewTimer / mViewTime));
		}
	}

	/// <summary>
	/// Side faces the way the player moves, OppositeSide the other way.
	/// </summary>
	public void SetCharacterView(CharacterView pView, float pTime)
	{
		// Side and OppositeSide read isInversRot once, at call time; a later change in velocity
		// does not re-aim a turn already under way.
		float lYaw = 0f;
		switch (pView)
		{
			case CharacterView.Front: lYaw = 180f; break;
			case CharacterView.Back: lYaw = 0f; break;
			case CharacterView.Left: lYaw = -90f; break;
			case CharacterView.Right: lYaw = 90f; break;
			case CharacterView.Side: lYaw = isInversRot ? -90f : 90f; break;
			case CharacterView.OppositeSide: lYaw = isInversRot ? 90f : -90f; break;
		}

		// Starting from the current local rotation and resetting the timer lets a call made
		// mid-turn continue smoothly from where the root is.
		mViewFrom = vCharacterRoot.localRotation;
		mViewTo = Quaternion.Euler(0f, lYaw, 0f);
		mViewTime = pTime;
		mViewTimer = 0f;
	}

	/// <summary>
	/// The opponent camera replays an opponent's camera moves.
	/// </summary>
	public void DoPlayOppCamAnim(string pAnim, bool pFlag = false)
	{
		if (!aIsControlPlayer)
			aStage.stagePlayerSkillControl.PlayCamAnim(pAnim, pFlag);
	}

	public void PlayCutscene(int pIdx)
	{
		vCutscenes[pIdx].Play();
	}

	public void PlayEventFx(int pIdx)
	{
		// Deactivating first makes SetActive(true) enable the object again even when it was
		// already active, so its OnEnable handlers run again.
		vEventFxs[pIdx].SetActive(false);
		vEventFxs[pIdx].SetActive(true);
	}

	public void SetWarpPoint()
	{
		// The gate is moved and shown but never hidden here.
		vWarpGate.transform.position = aTransform.position;
		vWarpGate.gameObject.SetActive(true);
	}

	public void GenerateTombStone()
	{
		// Each call spawns a new, unparented tomb stone at the player's current position; none are
		// removed here.
		StagePlayerTombStone lTombStone = Instantiate(vTombStonePrefab);
		lTombStone.transform.position = aTransform.position;
	}

	/// <summary>
	/// The skill's touch count starts with the control player's animation and is sent when it ends.
	/// </summary>
	public void GetTouchTouchInputStart()
	{
		// Unlike the end call, this runs for every view, not only the control player's.
		aStage.vUi.vTouchInput.gameObject.SetActive(true);
	}

	public void GetTouchTouchInputEnd()
	{
		// Only the control player's view hides the input and sends the touch count it gathered.
		if (!aIsControlPlayer)
			return;
		StageTouchInput lTouchInput = aStage.vUi.vTouchInput;
		lTouchInput.gameObject.SetActive(false);
		aStage.aJumpProtocol.SyncEvent(SyncEventType.TouchInput, lTouchInput.aTouchCount);
	}

	public void ShowGameOverAction()
	{
		vAnimator.SetTrigger("Die");
		aHeightSlider.GameOverSliderAnimation();
	}

	private void _UpdatePosition()
	{
		JumpObject lObject = aJumpPlayer.aJumpObject;
		// Coordinates are integers in thousandths: aCoordX 2500 puts the view at x = 2.5, while z
		// keeps the view's own depth.
		aTransform.position = new Vector3(lObject.aCoordX * 0.001f, lObject.aCoordY * 0.001f, aTransform.position.z);
	}
}
