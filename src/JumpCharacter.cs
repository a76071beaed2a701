/*
 * Holds one character's upgrade factors and equipped accessory ids, and derives stats and assets
 * from its JumpCharacterSpec. NewIntance builds an instance. The overload taking a spec number
 * also parses upgrade data from JSON into Bind. Init must run before any derived property, since
 * each dereferences aJumpCharacterSpec. Factors 1 and 2 select upgrade table entries and other
 * values fall back to base values. When the five factors sum to at least 10, the special costume
 * replaces the base one. Bind rebuilds accessory options grouped by work category, but only in the
 * battle stage scene.
 */
using System.Collections.Generic;

public class JumpCharacter {
	/// <summary>
	/// Sum of the five factors at full upgrade, as in 2+2+2+2+2 = 10.
	/// </summary>
	private const int mMaxFactor = 10;
	
	/// <summary>
	/// Base delay values built in Init, used when aDelayFactor is neither 1 nor 2.
	/// </summary>
	private JumpUpgradeCharValueSpec.JumpDelayFactor mJumpDelayFactor;
	/// <summary>
	/// Null until Bind runs in the battle stage scene; GetAccOptions returns null before that.
	/// </summary>
	private Dictionary<JumpAccSpec.WorkCategory, List<JumpAccSpec>> mAccOptionsByWorkCategory;

	/// <summary>
	/// Leaves aJumpCharacterSpec null; callers must follow with Init before reading derived
	/// properties.
	/// </summary>
	public JumpCharacter()
	{
		this.aCharNumber = 0;
		aJumpFactor = 0;
		aSpringFactor = 0;
		aSkillAFactor = 0;
		aSkillBFactor = 0;
		aDelayFactor = 0;
		aAccNecklace = 0;
		aAccLeftRing = 0;
		aAccRightRing = 0;
	}

	public static JumpCharacter NewIntance(JumpCharacterSpec pJumpCharacterSpec) {

		JumpCharacter aNewInstance = new JumpCharacter();

		aNewInstance.Init(pJumpCharacterSpec);

		return aNewInstance;
	}

	/// <summary>
	/// Each value is read as a string and passed to int.Parse, which throws FormatException on
	/// non-numeric text.
	/// </summary>
	public static JumpCharacter NewIntance(int pSpecNo, CombatJson.JSONObject pUpgradeInfo) {

		JumpCharacterSpec aJumpCharacterSpec = JumpCharacterSpecTable.@get.FindSpec(pSpecNo);
		JumpCharacter aNewInstance = NewIntance(aJumpCharacterSpec);

		aNewInstance.Bind(
			int.Parse(pUpgradeInfo["jump_factor"].s),
			int.Parse(pUpgradeInfo["spring_factor"].s),
			int.Parse(pUpgradeInfo["skillA_factor"].s),
			int.Parse(pUpgradeInfo["skillB_factor"].s),
			int.Parse(pUpgradeInfo["delay_factor"].s),
			int.Parse(pUpgradeInfo["acc_necklace"].s),
			int.Parse(pUpgradeInfo["acc_left_ring"].s),
			int.Parse(pUpgradeInfo["acc_right_ring"].s)
			
		);

		return aNewInstance;
	}

	public int aCharNumber { get; private set; }
	public int aJumpFactor { get; private set; }
	public int aSpringFactor { get; private set; }
	public int aSkillAFactor { get; private set; }
	public int aSkillBFactor { get; private set; }
	public int aDelayFactor { get; private set; }
	public int aAllFactor { get { return this.aJumpFactor + this.aSpringFactor + this.aSkillAFactor + this.aSkillBFactor + this.aDelayFactor; } }

	public bool aIsMaxLv
	{
		get
		{
			// Requires exactly 10; a sum above 10 reports false here, yet _GetCostumeSpec still
			// picks the special costume.
			if(this.aJumpFactor + this.aSpringFactor + this.aSkillAFactor + this.aSkillBFactor + this.aDelayFactor == mMaxFactor)
			{
				return true;
			}

			return false;
		}
	}

	public int aAccNecklace { get; private set; }
	public int aAccLeftRing { get; private set; }
	public int aAccRightRing { get; private set; }

	public JumpCharacterSpec aJumpCharacterSpec { get; private set; }
	
	
	public AssetKey	aMatchingPrefabAssetKey
	{
		get
		{
			return _GetCostumeSpec().aMatchingPrefabAssetKey;
		}
	}

	public AssetKey	aLobbyPrefabAssetKey
	{
		get
		{
			return _GetCostumeSpec().aLobbyPrefabAssetKey;
		}
	}

	public AssetKey	aStagePrefabAssetKey
	{
		get
		{
			return _GetCostumeSpec().aStagePrefabAssetKey;
		}
	}

	public AssetKey	aIconAssetKey
	{
		get
		{
			return _GetCostumeSpec().aIconAssetKey;
		}
	}

	public string aIconName
	{
		get
		{
			return _GetCostumeSpec().aIconName;
		}
	}

	public string aLabelKey
	{
		get
		{
			return _GetCostumeSpec().aLabelKey;
		}
	}

	public int aNormalJumpSpeedMin
	{
		get
		{
			int vSpeed = 0;

			// Factor 1 reads aJumpValue[0] and 2 reads aJumpValue[1]. 0 and any other value, such
			// as 3 or -1, use the base speed.
			switch(this.aJumpFactor)
			{
			case 0:
				vSpeed = aJumpCharacterSpec.aNormalJumpBaseSpeed;
				break;

			case 1:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aJumpValue[0];
				break;

			case 2:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aJumpValue[1];
				break;

			default:
				vSpeed = aJumpCharacterSpec.aNormalJumpBaseSpeed;
				break;
			}

			return vSpeed;
		}
	}

	public int aNormalJumpSpeedMax
	{
		get
		{

			int vSpeed = 0;

			// Same mapping as aNormalJumpSpeedMin.
			switch(this.aJumpFactor)
			{
			case 0:
				vSpeed = aJumpCharacterSpec.aNormalJumpBaseSpeed;
				break;

			case 1:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aJumpValue[0];
				break;

			case 2:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aJumpValue[1];
				break;

			default:
				vSpeed = aJumpCharacterSpec.aNormalJumpBaseSpeed;
				break;
			}

			return vSpeed;
		}
	}

	public int aSpringJumpSpeedMin
	{
		get
		{
			int vSpeed = 0;

			// Same 0/1/2 mapping as the jump speed, over aSpringValue and the spring base speed.
			switch(this.aSpringFactor)
			{
			case 0:
				vSpeed = aJumpCharacterSpec.aSpringJumpBaseSpeed;
				break;

			case 1:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aSpringValue[0];
				break;

			case 2:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aSpringValue[1];
				break;

			default:
				vSpeed = aJumpCharacterSpec.aSpringJumpBaseSpeed;
				break;
			}

			return vSpeed;
		}
	}

	public int aSpringJumpSpeedMax
	{
		get
		{
			int vSpeed = 0;

			switch(this.aSpringFactor)
			{
			case 0:
				vSpeed = aJumpCharacterSpec.aSpringJumpBaseSpeed;
				break;

			// 4단계 업그레이드 때 상향 수치.
			case 1:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aSpringValue[0];
				break;

			// 8단계 업그레이드 때 상향 수치.
			case 2:
				vSpeed = aJumpCharacterSpec.aUpgradeValueSpec.aSpringValue[1];
				break;

			default:
				vSpeed = aJumpCharacterSpec.aSpringJumpBaseSpeed;
				break;
			}

			return vSpeed;
		}
	}

	public JumpUpgradeCharValueSpec.JumpDelayFactor aJumpDelayFactor
	{
		get
		{
			JumpUpgradeCharValueSpec.JumpDelayFactor vDelayFactor;

			// Factor 0 and out-of-range values return the delay set built from the spec in Init.
			switch(this.aDelayFactor)
			{
			case 0:
				vDelayFactor = mJumpDelayFactor;
				break;

			case 1:
				vDelayFactor = aJumpCharacterSpec.aUpgradeValueSpec.aDelayValue[0];
				break;

			case 2:
				vDelayFactor = aJumpCharacterSpec.aUpgradeValueSpec.aDelayValue[1];
				break;

			default:
				vDelayFactor = mJumpDelayFactor;
				break;
			}

			return vDelayFactor;
		}
	}

	public void Init(JumpCharacterSpec pJumpCharacterSpec)
	{
		this.aJumpCharacterSpec = pJumpCharacterSpec;

		this.aCharNumber = this.aJumpCharacterSpec.aSpecNo;

		// Combines the spec's hold-move delays on jumping and landing with its landing animation
		// speed scale.
		this.mJumpDelayFactor = JumpUpgradeCharValueSpec.JumpDelayFactor.NewInstance(
			this.aJumpCharacterSpec.aHoldMoveDelayOnJumping, 
			this.aJumpCharacterSpec.aHoldMoveDelayOnLanding, 
			this.aJumpCharacterSpec.aLandAnimationSpeedScale);
	}

	public void Bind(int pJumpFactor, int pSpringFactor, int pSkillAFactor, int pSkillBFactor, int pDelayFactor, int pAccNecklace, int pAccLeftRing, int pAccRightRing)
	{
		this.aJumpFactor = pJumpFactor;
		this.aSpringFactor = pSpringFactor;
		this.aSkillAFactor = pSkillAFactor;
		this.aSkillBFactor = pSkillBFactor;
		this.aDelayFactor = pDelayFactor;	
		
		this.aAccNecklace = pAccNecklace;
		this.aAccLeftRing = pAccLeftRing;
		this.aAccRightRing = pAccRightRing;

		// 이전에 썼던 고유 장비템들을 재활용 하면서 꼬이게 되어서 장비템 옵션이 누적되는 현상이 발생되어서 클리어 처리는 이쪽으로 옮김. 
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameManager.main.vBattleStageSceneName) {
			// A fresh dictionary on each Bind, so options from earlier calls are discarded rather
			// than appended to.
			mAccOptionsByWorkCategory = new Dictionary<JumpAccSpec.WorkCategory, List<JumpAccSpec>>();
			AddJumpAccOption(aAccNecklace);
			AddJumpAccOption(aAccLeftRing);
			AddJumpAccOption(aAccRightRing);
		}
	}
	
	public void SetJumpFactor(int pJumpFactor)
    {
        this.aJumpFactor = pJumpFactor;
    }

    public void SetSpringFactor(int pSpringFactor)
    {
        this.aSpringFactor = pSpringFactor;
    }

    public void SetSkillAFactor(int pSkillAFactor)
    {
        this.aSkillAFactor = pSkillAFactor;
    }

    public void SetSkillBFactor(int pSkillBFactor)
    {
        this.aSkillBFactor = pSkillBFactor;
    }

    public void SetDelayFactor(int pDelayFactor)
    {
        this.aDelayFactor = pDelayFactor;
    }

    /// <summary>
    /// Like the factor setters, these change only the stored id; accessory options are rebuilt only
    /// by Bind.
    /// </summary>
    public void SetAccNecklace(int pAccNecklace)
    {
        this.aAccNecklace = pAccNecklace;
    }

    public void SetAccLeftRing(int pAccLeftRing)
    {
        this.aAccLeftRing = pAccLeftRing;
    }
    public void SetAccRightRing(int pAccRightRing)
    {
        this.aAccRightRing = pAccRightRing;
    }

	/// <summary>
	/// Finds pSkillSpec among the combo skills by spec number. Index 0 yields aSkillAFactor and any
	/// later index yields aSkillBFactor. Null entries are skipped, and no match returns 0.
	/// </summary>
	public int GetUpgradeFactor(JumpSkillSpec pSkillSpec) {
		int vFactor = 0;

		for (int iSkillSpec = 0; iSkillSpec < this.aJumpCharacterSpec.aComboSkillSpecs.Length; iSkillSpec++) {
			JumpSkillSpec vSkillSpec = this.aJumpCharacterSpec.aComboSkillSpecs[iSkillSpec];

			if (vSkillSpec == null || pSkillSpec.aSpecNo != vSkillSpec.aSpecNo) {
				continue;
			}

			vFactor = (iSkillSpec > 0) ? this.aSkillBFactor : this.aSkillAFactor;
			break;
		}

		return vFactor;
	}

	public List<JumpAccSpec> GetAccOptions(JumpAccSpec.WorkCategory pWorkCategory) {
		if (mAccOptionsByWorkCategory == null) {
			return null;
		}

		if (mAccOptionsByWorkCategory.ContainsKey(pWorkCategory)) {
			return mAccOptionsByWorkCategory[pWorkCategory];
		}
		return null;
	}

	/// <summary>
	/// Ring maps to the left ring. Unlisted parts return 0.
	/// </summary>
	public long GetPartsAcc(JumpAccSpec.Parts pParts) {
		switch (pParts) {
			case JumpAccSpec.Parts.Necklace:
				return this.aAccNecklace;
			case JumpAccSpec.Parts.Ring:
				return this.aAccLeftRing;
			case JumpAccSpec.Parts.Ring_Right:
				return this.aAccRightRing;
		}
		return 0;
	}

	/// <summary>
	/// Parts other than the three listed leave every slot unchanged.
	/// </summary>
	public void SetPartsAcc(JumpAccSpec.Parts pParts, int pAccSN) {
		switch (pParts) {
			case JumpAccSpec.Parts.Necklace:
				this.aAccNecklace = pAccSN;
				break;
			case JumpAccSpec.Parts.Ring:
				this.aAccLeftRing = pAccSN;
				break;
			case JumpAccSpec.Parts.Ring_Right:
				this.aAccRightRing = pAccSN;
				break;
		}
	}

	/// <summary>
	/// Checks necklace, then left ring, then right ring, so when one id sits in two slots the
	/// earlier slot wins.
	/// </summary>
	public JumpAccSpec.Parts GetEquippedParts(long pAccSN) {
		if (this.aAccNecklace == pAccSN) {
			return JumpAccSpec.Parts.Necklace;
		} else if (this.aAccLeftRing == pAccSN) {
			return JumpAccSpec.Parts.Ring;
		} else if (this.aAccRightRing == pAccSN) {
			return JumpAccSpec.Parts.Ring_Right;
		}
		return JumpAccSpec.Parts.None;
	}

	private JumpUpgradeCostumeSpec _GetCostumeSpec()
	{
		JumpUpgradeCostumeSpec vCostumeSpec = this.aJumpCharacterSpec.aBaseCostumeSpec;

		// 업그레이드 처리 되었을 때 스페셜 프리팹에 필요한 에셋키를 얻어오도록 하고. 모두 업그레이드 했을 시에 스페셜 프리팹의 에셋키로 처리되게 되는 부분.
		if(this.aAllFactor >= mMaxFactor)
		{
			vCostumeSpec = this.aJumpCharacterSpec.aSpecialCostumeSpec;
		}

		return vCostumeSpec;
	}

	private void AddJumpAccOption(int pAccId) {
		
		JumpAccSpec vJumpAccSpec = CSVTableSingleton<JumpAccSpecTable>.@get.GetSpec(pAccId);
	
		// Ids with no spec in the table add nothing.
		if (vJumpAccSpec == null) {
			return;
		}

		// Each category's list is created on first use. The same accessory in two slots is added
		// twice.
		if (!mAccOptionsByWorkCategory.ContainsKey(vJumpAccSpec.aWorkCatetory)) {
			mAccOptionsByWorkCategory[vJumpAccSpec.aWorkCatetory] = new List<JumpAccSpec>();
		}
		mAccOptionsByWorkCategory[vJumpAccSpec.aWorkCatetory].Add(vJumpAccSpec);

	}
}
