/// <summary>
/// One character skill, filled by JumpSkillSpecTable; AffectPlayer runs the effect function through
/// the static table that SetUpStaticProperty builds.
/// </summary>
public class JumpSkillSpec
{
	/// <summary>
	/// One handler per JumpSkillEffectFunction value, indexed by its int and shared by every spec;
	/// null until SetUpStaticProperty runs.
	/// </summary>
	private static OnAffectPlayerDelegate[] sOnAffectPlayerDelegates;

	public int aIdx { get; internal set; }
	public int aBalanceNo { get; internal set; }
	public int aSpecNo { get; internal set; }
	public string aSpecName { get; internal set; }
	public string aLabelKey { get; internal set; }
	public string aDescKey { get; internal set; }

	public JumpSkillActivationType aActivationType { get; internal set; }
	public JumpSkillMovementType aMovementType { get; internal set; }
	public bool aIsCutscene { get; internal set; }
	public int aComboCount { get; internal set; }
	public int aDuration { get; internal set; }
	public bool aIsComboUpJump { get; internal set; }
	public bool aIsLandingMovement { get; internal set; }

	public JumpSkillEffectFunction aEffectFunction { get; internal set; }
	public SkillJumpParam aSkillJumpParam { get; internal set; }
	public JumpSpeedAddParam aJumpSpeedAddParam { get; internal set; }

	public string aVisualHandlerName { get; internal set; }
	public int aPreActivationDelay { get; internal set; }
	public int aPostActivationDelay { get; internal set; }
	public AssetKey aCastingFxAssetKey { get; internal set; }
	public string aCastingSoundKey { get; internal set; }
	public AssetKey aActivationFxAssetKey { get; internal set; }
	public string aActivationSoundKey { get; internal set; }
	public AssetKey aIconAssetKey { get; internal set; }
	public string aIconName { get; internal set; }

	public JumpUpgradeSkillValueSpec aUpgradeValueSepc { get; internal set; }

	public override string ToString()
	{
		return string.Format("JumpSkillSpec<[{0}] No={1} Name={2}>", aIdx, aSpecNo, aSpecName);
	}

	public static void SetUpStaticProperty()
	{
		// Later calls return early and keep the first table.
		if (sOnAffectPlayerDelegates != null)
			return;

		// Sized to the enum's member count (3) and indexed by each member's int value; the None
		// slot is left null.
		sOnAffectPlayerDelegates = new OnAffectPlayerDelegate[System.Enum.GetValues(typeof(JumpSkillEffectFunction)).Length];
		sOnAffectPlayerDelegates[(int)JumpSkillEffectFunction.SkillJump] = _OnAffectPlayer_SkillJump;
		sOnAffectPlayerDelegates[(int)JumpSkillEffectFunction.JumpSpeedAdd] = _OnAffectPlayer_JumpSpeedAdd;
	}

	public void AffectPlayer(JumpPlayer pPlayer)
	{
		// SetUpStaticProperty must run first, or the null array throws here; a function whose slot
		// is null, such as None, does nothing.
		if (sOnAffectPlayerDelegates[(int)aEffectFunction] != null)
			sOnAffectPlayerDelegates[(int)aEffectFunction](this, pPlayer);
	}

	private static void _OnAffectPlayer_SkillJump(JumpSkillSpec pSpec, JumpPlayer pPlayer)
	{
		pPlayer.aJumpObject.SkillJump(pSpec);
	}

	private static void _OnAffectPlayer_JumpSpeedAdd(JumpSkillSpec pSpec, JumpPlayer pPlayer)
	{
		// Adds to the jump object's running total, so each call stacks another aJumpSpeedAdd;
		// nothing here takes it back.
		pPlayer.aJumpObject.aPassiveJumpSpeedAdd += pSpec.aJumpSpeedAddParam.aJumpSpeedAdd;
	}

	private delegate void OnAffectPlayerDelegate(JumpSkillSpec pSpec, JumpPlayer pPlayer);

	/// <summary>
	/// A skill jump of up to aMaxJumpCount rises, each aJumpUpTime long with aJumpUpIntervalTimes
	/// between them.
	/// </summary>
	public class SkillJumpParam
	{
		public int aBaseJumpUpDistance;
		public int aDisplayJumpUpDistance;
		public int aTouchJumpUpDistance;
		public int aMaxTouchCount;
		public int aMaxJumpCount;
		public int aTouchInputTime;
		public int aJumpUpTime;
		public int[] aJumpUpIntervalTimes;
		public bool aIsJumpUpIntervalPositionLock;

		/// <summary>
		/// The first rise covers pBaseDistance, each further one pTouchDistance.
		/// </summary>
		public int GetJumpUpDistance(int pCount, int pBaseDistance, int pTouchDistance)
		{
			// E.g. count 3, base 100, touch 20 gives 100 + 20 × 2 = 140; count 1 gives the base
			// alone.
			return pBaseDistance + pTouchDistance * (pCount - 1);
		}

		public int GetTotalJumpUpTime(int pCount)
		{
			int lTime = aJumpUpTime * pCount;
			// Only the gaps between rises count, pCount - 1 of them, and missing interval entries
			// add nothing: aJumpUpTime 200, count 3, intervals {50, 80} gives 600 + 130 = 730;
			// with intervals {50} it gives 650.
			for (int i = 0; i < pCount - 1 && i < aJumpUpIntervalTimes.Length; i++)
				lTime += aJumpUpIntervalTimes[i];
			return lTime;
		}
	}

	public class JumpSpeedAddParam
	{
		public int aJumpSpeedAdd;
	}
}
