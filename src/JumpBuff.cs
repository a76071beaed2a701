/*
 * Models timed buffs in a JumpRoom as pooled objects. Each static Create method takes an instance
 * from ObjectPool and fills the parameter object for its effect. It then calls _OnCreateBuff,
 * which adds the buff to the room's aBuffList, runs the effect's start handler and notifies
 * players. Effects are dispatched through static delegate tables indexed by
 * JumpBuffEffectFunction, so SetUpStaticProperty must run before any buff is created or queried.
 * OnDestroyBuff reverses creation and runs again on pool disposal. Backup and LoadBackup snapshot
 * the duration and room for rollback.
 */
using UnityEngine;

public class JumpBuff : PoolingObject, IJumpBackup {

	/// <summary>
	/// Bits tested independently by the SpeedScale handler: move speed, jump speed, or both if both
	/// are set.
	/// </summary>
	public const uint cMoveBuffFlag = 1u << 0;
	public const uint cJumpBuffFlag = 1u << 1;

	private const int cTypeCount = 5;
	/// <summary>
	/// Sizes the delegate and flag tables, so every JumpBuffEffectFunction value cast to int must
	/// be below 5.
	/// </summary>
	private const int cEffectFunctionCount = 5;


	/// <summary>
	/// Indexed by effect function; a null entry means that effect does nothing at that point.
	/// </summary>
	private static OnBuffStartDelegate[] sOnBuffStartDelegates;
	private static OnBuffEndDelegate[] sOnBuffEndDelegates;
	private static OnAffectPlayerDelegate[] sOnAffectPlayerDelegates;
	private static bool[] sIsPlayerBuffs;

	private JumpMap mMap;
	private JumpBuffEffectFunction mEffectFunction;

	/// <summary>
	/// Allocated once per instance and reused across pool allocations. Only the one matching
	/// mEffectFunction is rewritten on creation, so the others hold stale values.
	/// </summary>
	private SpringParam mSpringParam;
	private SpeedScaleParam mSpeedScaleParam;
	private ComboAddParam mComboAddParam;


	private class SpringParam {
		internal int mBuffCoordY;
		internal int mChangeRange;
	}

	private class SpeedScaleParam {
		internal int mSpeedScale;
		internal uint mBuffFlag;
	}

	private class ComboAddParam {
		internal int mComboAdd;
	}

	private int mBackupDurationTime;
	private JumpRoom mBackupRoom;


	// constructer
	public JumpBuff() {
		mSpringParam = new SpringParam();
		mSpeedScaleParam = new SpeedScaleParam();
		mComboAddParam = new ComboAddParam();
	}

	// override
	public override string ToString() {
		return string.Format("JumpBuff<Type:{0} EffectFunction:{1} TargetPlayer[{2}] DurationTime:{3}>", this.aType, mEffectFunction, (this.aExclusiveTargetPlayer != null) ? (object)this.aExclusiveTargetPlayer.aPlayerIdx : "none", this.aDurationTime);
	}

	// static public
	static public void SetUpStaticProperty() {
		// Guard on the first table makes repeated calls no-ops.
		if (sOnBuffStartDelegates != null) {
			return;
		}

		sOnBuffStartDelegates = new OnBuffStartDelegate[cEffectFunctionCount];
		sOnBuffEndDelegates = new OnBuffEndDelegate[cEffectFunctionCount];
		sOnAffectPlayerDelegates = new OnAffectPlayerDelegate[cEffectFunctionCount];


		// Entries left unassigned stay null: ComboAdd has no start or end handler, and None and
		// Balloon have no handlers at all.
		sOnBuffStartDelegates[(int)JumpBuffEffectFunction.Spring] = _OnBuffStart_Spring;
		sOnBuffEndDelegates[(int)JumpBuffEffectFunction.Spring] =  _OnBuffEnd_Spring;
		sOnAffectPlayerDelegates[(int)JumpBuffEffectFunction.Spring]  = null;
		sOnBuffStartDelegates[(int)JumpBuffEffectFunction.SpeedScale] = null;
		sOnBuffEndDelegates[(int)JumpBuffEffectFunction.SpeedScale] = null;

		sOnAffectPlayerDelegates[(int)JumpBuffEffectFunction.SpeedScale] = _OnAffectPlayer_SpeedScale;
		sOnAffectPlayerDelegates[(int)JumpBuffEffectFunction.ComboAdd] = _OnAffectPlayer_ComboAdd;

		// 버프가 귀속 시킬 대상을 지정한다.
		sIsPlayerBuffs = new bool[cEffectFunctionCount];
		// All five listed effect functions are marked true, so each such buff triggers
		// NotifyPlayerBuffUpdate on create and destroy.
		sIsPlayerBuffs[(int)JumpBuffEffectFunction.None] = true;
		sIsPlayerBuffs[(int)JumpBuffEffectFunction.SpeedScale] = true;
		sIsPlayerBuffs[(int)JumpBuffEffectFunction.ComboAdd] = true;
		sIsPlayerBuffs[(int)JumpBuffEffectFunction.Spring] = true;
		sIsPlayerBuffs[(int)JumpBuffEffectFunction.Balloon] = true;
	}

	/// <summary>
	/// Spring targets no player (null) and uses no alarm time.
	/// </summary>
	static public void CreateSpringBuff(JumpRoom pRoom, int pBuffCoordY, int pDurationTime, int pChangeRange) {
		JumpBuff vBuff = ObjectPool<JumpBuff>.@get.Allocate();
		vBuff.aType = JumpBuffType.Spring;

		SpringParam vSpringParam = vBuff.mSpringParam;
		vSpringParam.mBuffCoordY = pBuffCoordY;
		vSpringParam.mChangeRange = pChangeRange;

		vBuff._OnCreateBuff(pRoom, null, pDurationTime, 0, JumpBuffEffectFunction.Spring);
	}

	/// <summary>
	/// pSpeedDownScale is per mille: 500 halves the move speed scale, as in 1000 * 500 / 1000 =
	/// 500.
	/// </summary>
	static public void CreateSlowBuff(JumpRoom pRoom, JumpPlayer pTargetPlayer, int pDurationTime, int pSpeedDownScale) {
		JumpBuff vBuff = ObjectPool<JumpBuff>.@get.Allocate();
		vBuff.aType = JumpBuffType.Slow;

		SpeedScaleParam vSpeedScaleParam = vBuff.mSpeedScaleParam;
		vSpeedScaleParam.mSpeedScale = pSpeedDownScale;
		vSpeedScaleParam.mBuffFlag = cMoveBuffFlag;

		vBuff._OnCreateBuff(pRoom, pTargetPlayer, pDurationTime, 0, JumpBuffEffectFunction.SpeedScale);
	}

	/// <summary>
	/// Same SpeedScale effect as Slow, but on the jump bit and with the configured end-alarm time.
	/// </summary>
	static public void CreateJumpBoostBuff(JumpRoom pRoom, JumpPlayer pTargetPlayer, int pDurationTime, int pJumpUpScale) {
		JumpBuff vBuff = ObjectPool<JumpBuff>.@get.Allocate();
		vBuff.aType = JumpBuffType.JumpBoost;

		SpeedScaleParam vSpeedScaleParam = vBuff.mSpeedScaleParam;
		vSpeedScaleParam.mSpeedScale = pJumpUpScale;
		vSpeedScaleParam.mBuffFlag = cJumpBuffFlag;

		vBuff._OnCreateBuff(pRoom, pTargetPlayer, pDurationTime, GameConfig.@get.aBuffEndAlarmTime, JumpBuffEffectFunction.SpeedScale);
	}


	static public void CreateComboBoostBuff(JumpRoom pRoom, JumpPlayer pTargetPlayer, int pDurationTime, int pComboBoost) {
		JumpBuff vBuff = ObjectPool<JumpBuff>.@get.Allocate();
		vBuff.aType = JumpBuffType.ComboBoost;

		ComboAddParam vComboAddParam = vBuff.mComboAddParam;
		vComboAddParam.mComboAdd = pComboBoost;

		vBuff._OnCreateBuff(pRoom, pTargetPlayer, pDurationTime, 0, JumpBuffEffectFunction.ComboAdd);
	}

	/// <summary>
	/// Effect None has no handlers, so a barrier acts only through its presence in aBuffList and
	/// the player notification.
	/// </summary>
	static public void CreateBarrierBuff(JumpRoom pRoom, JumpPlayer pTargetPlayer, int pDurationTime) {
		JumpBuff vBuff = ObjectPool<JumpBuff>.@get.Allocate();
		vBuff.aType = JumpBuffType.Barrier;

		vBuff._OnCreateBuff(pRoom, pTargetPlayer, pDurationTime, GameConfig.@get.aBuffEndAlarmTime, JumpBuffEffectFunction.None);
	}

	// private
	private void _OnCreateBuff(JumpRoom pRoom, JumpPlayer pExclusiveTargetPlayer, int pDurationTime, int pAlarmTime, JumpBuffEffectFunction pEffectFunction) {
		this.aRoom = pRoom;
		mMap = pRoom.aMap;

		// 버프 공통.
		this.aExclusiveTargetPlayer = pExclusiveTargetPlayer;
		this.aDurationTime = pDurationTime;
		this.aAlarmTime = pAlarmTime;

		mEffectFunction = pEffectFunction;

		this.aRoom.aBuffList.AddLast(this);

		if (sOnBuffStartDelegates[(int)mEffectFunction] != null) {
			sOnBuffStartDelegates[(int)mEffectFunction](this);
		}

		if (this.aIsPlayerBuff) {
			this.aRoom.NotifyPlayerBuffUpdate(this, true);
		}
	}

	/// <summary>
	/// Clears mBackupRoom first so a pooled instance keeps no room reference.
	/// </summary>
	protected override void OnPoolingDispose() {
		mBackupRoom = null;
		this.OnDestroyBuff();
	}

	public void OnDestroyBuff() {
		// 이미 삭제되었다면 무시한다.
		if (this.aRoom == null) {
			return;
		}

		// The end handler runs only when the room's aSyncTime is not -1. Notification and list
		// removal happen either way.
		if (this.aRoom.aSyncTime != -1 && sOnBuffEndDelegates[(int)mEffectFunction] != null) {
			sOnBuffEndDelegates[(int)mEffectFunction](this);
		}

		if (this.aIsPlayerBuff) {
			this.aRoom.NotifyPlayerBuffUpdate(this, false);
		}

		this.aRoom.aBuffList.Remove(this);
		// Clearing aRoom makes later calls, including the one from OnPoolingDispose, return early.
		this.aRoom = null;
	}


	/// <summary>
	/// Only duration and room are snapshotted; alarm time, target and parameters are not restored
	/// by LoadBackup.
	/// </summary>
	public void Backup() {
		mBackupDurationTime = this.aDurationTime;
		mBackupRoom = this.aRoom;
	}

	public void LoadBackup() {
		this.aDurationTime = mBackupDurationTime;
		this.aRoom = mBackupRoom;
	}

	/// <summary>
	/// No clamping, so aDurationTime can drop below zero.
	/// </summary>
	public void Update(int pUpdateDelta) {
		this.aDurationTime -= pUpdateDelta;
	}

	public void SetAlarmed() {
		this.aAlarmTime = 0;
	}

	/// <summary>
	/// Callers apply this per player. Effects without an affect handler (Spring, None, Balloon) do
	/// nothing here.
	/// </summary>
	public void AffectPlayer(JumpPlayer pPlayer) {
		if (sOnAffectPlayerDelegates[(int)mEffectFunction] != null) {
			sOnAffectPlayerDelegates[(int)mEffectFunction](this, pPlayer);
		}
	}

	// private
	static private void _OnBuffStart_Spring(JumpBuff pBuff) {
		// The end handler reverts the same span from mSpringParam, so those values must stay
		// unchanged while the buff lives.
		pBuff.mMap.ChangePlatformsType(pBuff.mSpringParam.mBuffCoordY, pBuff.mSpringParam.mBuffCoordY + pBuff.mSpringParam.mChangeRange, JumpMapPlatformType.Spring);
	}

	static private void _OnBuffEnd_Spring(JumpBuff pBuff) {
		pBuff.mMap.RevertPlatformsType(pBuff.mSpringParam.mBuffCoordY, pBuff.mSpringParam.mBuffCoordY + pBuff.mSpringParam.mChangeRange);
	}

	static private void _OnAffectPlayer_SpeedScale(JumpBuff pBuff, JumpPlayer pPlayer) {
		SpeedScaleParam vSpeedParam = pBuff.mSpeedScaleParam;
		if ((vSpeedParam.mBuffFlag & cMoveBuffFlag) != 0) {
			// Scales compound multiplicatively with integer truncation. Two 700 slows give 1000 *
			// 700 / 1000 = 700, then 700 * 700 / 1000 = 490.
			pPlayer.aJumpObject.aBuffMoveSpeedScale = pPlayer.aJumpObject.aBuffMoveSpeedScale * vSpeedParam.mSpeedScale / 1000;
		}
		if ((vSpeedParam.mBuffFlag & cJumpBuffFlag) != 0) {
			pPlayer.aJumpObject.aBuffJumpSpeedScale = pPlayer.aJumpObject.aBuffJumpSpeedScale * vSpeedParam.mSpeedScale / 1000;
		}
	}

	static private void _OnAffectPlayer_ComboAdd(JumpBuff pBuff, JumpPlayer pPlayer) {
		ComboAddParam vComboAddParam = pBuff.mComboAddParam;
		// Keeps the maximum, not the sum: combo buffs of 2 and 3 leave aBuffJumpCountAdd at 3.
		if (pPlayer.aJumpObject.aBuffJumpCountAdd < vComboAddParam.mComboAdd) {
			pPlayer.aJumpObject.aBuffJumpCountAdd = vComboAddParam.mComboAdd;
		}
	}

	// property
	public JumpBuffType aType { get; private set; }
	public JumpRoom aRoom { get; private set; }

	/// <summary>
	/// Reads the static table, so it throws until SetUpStaticProperty has run.
	/// </summary>
	public bool aIsPlayerBuff { get { return sIsPlayerBuffs[(int)mEffectFunction]; } }
	/// <summary>
	/// Null means the buff has no exclusive target player.
	/// </summary>
	public JumpPlayer aExclusiveTargetPlayer { get; set; }

	public int aDurationTime { get; private set; }
	public int aAlarmTime { get; private set; }

	// delegate
	private delegate void OnBuffStartDelegate(JumpBuff pBuff);
	private delegate void OnBuffEndDelegate(JumpBuff pBuff);
	private delegate void OnAffectPlayerDelegate(JumpBuff pBuff, JumpPlayer pPlayer);
}
