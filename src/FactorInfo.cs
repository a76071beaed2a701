/*
 * Snapshot of one upgrade stat of a character: its factor level, its cap and its current fill. The
 * spec's percentage values are turned into fractions from 0 to 1. vStatRank turns the fill into
 * one of eight ranks on equal bands of 0.125.
 */
using UnityEngine;

public class FactorInfo 
{
	public int vFactor;

	public float vMaxGauge;

	public float vFillGauge;

	public static FactorInfo NewInstance(JumpCharacter pJumpCharacter, JumpUpgradeUISpec.FactorType pFactorType)
	{

		JumpCharacterSpec mJumpCharacterSpec = pJumpCharacter.aJumpCharacterSpec;

		FactorInfo mFactorInfo = new FactorInfo();				


		// Each case divides the spec's percentage by 100 and caps it at 1. The fill reads the
		// gauge array at the factor level, so that level must be a valid index. A max of 80 gives
		// 0.8, and a gauge entry of 130 gives 1.
		switch (pFactorType) 
		{
		case JumpUpgradeUISpec.FactorType.Jump:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aJumpMaxGauge / 100f);
			mFactorInfo.vFactor = pJumpCharacter.aJumpFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aJumpGauge[mFactorInfo.vFactor] /100f);
			break;
		case JumpUpgradeUISpec.FactorType.Spring:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aSpringMaxGauge / 100f);					
			mFactorInfo.vFactor = pJumpCharacter.aSpringFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aSpringGauge[mFactorInfo.vFactor] /100f);
			break;
		case JumpUpgradeUISpec.FactorType.SkillA:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aSkillAMaxGauge / 100f);
			mFactorInfo.vFactor = pJumpCharacter.aSkillAFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aSkillAGauge[mFactorInfo.vFactor] /100f);
			break;
		case JumpUpgradeUISpec.FactorType.SkillB:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aSkillBMaxGauge / 100f);
			mFactorInfo.vFactor = pJumpCharacter.aSkillBFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aSkillBGauge[mFactorInfo.vFactor] /100f);
			break;
		case JumpUpgradeUISpec.FactorType.Delay:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aDelayMaxGauge / 100f);
			mFactorInfo.vFactor = pJumpCharacter.aDelayFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aDelayGauge[mFactorInfo.vFactor] /100f);
			break;
		// Any other factor type is read as Jump.
		default:
			mFactorInfo.vMaxGauge = Mathf.Min(1, mJumpCharacterSpec.aUpgradeUISpec.aJumpMaxGauge / 100f);
			mFactorInfo.vFactor = pJumpCharacter.aJumpFactor;
			mFactorInfo.vFillGauge = Mathf.Min(1,mJumpCharacterSpec.aUpgradeUISpec.aJumpGauge[mFactorInfo.vFactor] /100f);
			break;
		}


		return mFactorInfo;
	}

	public JumpUpgradeUISpec.StatRank vStatRank 
	{
		get 
		{
			// Index 7 is kept when the fill never drops below a band edge. A fill of 1.0 is not
			// below the last edge of 1.0, so it gets index 7.
			int mSelectRank = 7;		
			int mMaxRankRange = 8;

			float mRank = 1 / 8.0f; //0.125	
			float mRankGauge = 0;

			// The loop picks the first edge above the fill. For a fill of 0.3, the edges 0.125 and
			// 0.25 fail and 0.375 passes, giving index 2, rank B. Multiples of 0.125 are exact in
			// float, so the edges do not drift.
			for(int i = 0 ; i < mMaxRankRange; i ++)
			{
				mRankGauge += mRank;

				if(vFillGauge < mRankGauge)
				{
					mSelectRank = i ;
					break;
				}
			}

			// The default covers index 7, which the switch does not list.
			JumpUpgradeUISpec.StatRank mStateRank = JumpUpgradeUISpec.StatRank.SPlus;

			switch (mSelectRank) 
			{
			case 0:
				mStateRank = JumpUpgradeUISpec.StatRank.C;
				break;
			case 1:
				mStateRank = JumpUpgradeUISpec.StatRank.CPlus;
				break;
			case 2:
				mStateRank = JumpUpgradeUISpec.StatRank.B;
				break;
			case 3:
				mStateRank = JumpUpgradeUISpec.StatRank.BPlus;
				break;
			case 4:
				mStateRank = JumpUpgradeUISpec.StatRank.A;
				break;
			case 5:
				mStateRank = JumpUpgradeUISpec.StatRank.APlus;
				break;
			case 6:
				mStateRank = JumpUpgradeUISpec.StatRank.S;
				break;
			}

			return mStateRank;
		}
	} 

}
