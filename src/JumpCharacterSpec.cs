/*
 * Holds one character's tuning values: collider size, horizontal move limits, mass, delays,
 * animation and jump speeds, plus links to its costume, skill, upgrade and price specs. The
 * setters are internal, so only code in the same assembly can fill an instance, and ToString gives
 * a short label for logs.
 */
using UnityEngine;

public class JumpCharacterSpec
{
	public const int cMaxPassiveSkillCount = 3;
	public const int cMaxComboSkillCount = 3;

	public int aIdx { get; internal set; }
	public int aBalanceNo { get; internal set; }
	public int aSpecNo { get; internal set; }
	public int aCharacterType { get; internal set; }
	public int aCharacterRank { get; internal set; }
	public int aCharacterCode { get; internal set; }
	public string aSpecName { get; internal set; }
	public int aColliderHalfWidth { get; internal set; }
	public int aColliderHeight { get; internal set; }
	public int aMoveMinX { get; internal set; }
	public int aMoveMaxX { get; internal set; }
	public int aMass { get; internal set; }
	public int aPreLandingDistance { get; internal set; }
	public int aHoldMoveDelayOnJumping { get; internal set; }
	public int aHoldMoveDelayOnLanding { get; internal set; }

	public bool aIsPlatformMoveOnJumping { get; internal set; }
	public bool aIsPlatformMoveOnLanding { get; internal set; }
	public bool aIsPassiveJumpUp { get; internal set; }

	public float aLandAnimationSpeedScale { get; internal set; }

	public int aMoveSpeed { get; internal set; }
	public int aNormalJumpBaseSpeed { get; internal set; }
	public int aSpringJumpBaseSpeed { get; internal set; }
	public int aPassingSlowStartVelocity { get; internal set; }
	public int aPassingSlowScale { get; internal set; }

	public int aCostumeChangeUpgrade { get; internal set; }
	public JumpUpgradeCostumeSpec aBaseCostumeSpec { get; internal set; }
	public JumpUpgradeCostumeSpec aSpecialCostumeSpec { get; internal set; }
	public JumpSkillSpec aSuperSpringJumpSkillSpec { get; internal set; }
	public JumpSkillSpec aBarrierJumpSkillSpec { get; internal set; }
	/// <summary>
	/// The array length is not set here; whatever builds the spec decides how many passive entries
	/// there are.
	/// </summary>
	public JumpSkillSpec[] aPassiveSkillSpecs { get; internal set; }
	public JumpSkillSpec[] aComboSkillSpecs { get; internal set; }
	public JumpUpgradeCharValueSpec aUpgradeValueSpec { get; internal set; }
	public JumpUpgradeUISpec aUpgradeUISpec { get; internal set; }
	public JumpUpgradePriceGoldSpec aUpgradeGoldSpec { get; internal set; }
	public JumpUpgradePriceCashSpec aUpgradeCashSpec { get; internal set; }

	public override string ToString()
	{
		// For example, aIdx 3, aSpecNo 1001 and aSpecName "Hero" give
		// "JumpCharacterSpec[3]<No=1001 Name=Hero>".
		return string.Format("JumpCharacterSpec[{0}]<No={1} Name={2}>", aIdx, aSpecNo, aSpecName);
	}
}
