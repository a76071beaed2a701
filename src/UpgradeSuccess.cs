/*
 * The success variant shows which stat improved after the base cutscene. The factor name picks a
 * stat type and a localized label. The Delay stat shows a percentage text, while every other stat
 * shows a rank icon instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeSuccess : UpgradeCharacter
{
    public Image vRankIcon = null;
    public Text vDelayText = null;
    public Text vFactorText = null;

    private JumpUpgradeUISpec.FactorType mFactorType;
    private string mFactorText;

    protected override void Awake()
    {
        base.Awake();

        if (vRankIcon == null)
        {
            Logger.LogError("vRankIcon is empty - " + this);
        }
        if (vDelayText == null)
        {
            Logger.LogError("vDelayText is empty - " + this);
        }
        if (vFactorText == null)
        {
            Logger.LogError("vSkillText is empty - " + this);
        }
    }

    // pFactorName로 스킬 - 딜레이 이네이블 처리
    public override void Init(JumpCharacter pJumpCharacter, bool pSuccess, string pFactorName)
    {
        base.Init(pJumpCharacter, pSuccess, pFactorName);

        // Must run before FactorInfo is built, because the lookup reads mFactorType.
        _SetFactorType(pFactorName);

        FactorInfo lFactorInfo = FactorInfo.NewInstance(pJumpCharacter, mFactorType);
        // The cast truncates, so a vFillGauge of 0.257 displays "+25%".
        vDelayText.text = "+" + ((int)(lFactorInfo.vFillGauge * 100)).ToString() + "%"; // vFill은 0~1이다.
        // The icon is assigned for every stat, but the next line hides it for Delay.
        vRankIcon.sprite = Spawner.sGetCharacterRankIcon(lFactorInfo.vStatRank);
        vRankIcon.gameObject.SetActive(!mFactorType.Equals(JumpUpgradeUISpec.FactorType.Delay));
        vDelayText.gameObject.SetActive(mFactorType.Equals(JumpUpgradeUISpec.FactorType.Delay));
        vFactorText.text = mFactorText;
    }

    private void _SetFactorType(string pFactorName)
    {
        // Defaults make an unknown or null name fall back to the Jump stat and its label.
        mFactorType = JumpUpgradeUISpec.FactorType.Jump;
        mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatA");

        switch (pFactorName)
        {
            case "jump_factor":
                mFactorType = JumpUpgradeUISpec.FactorType.Jump;
                mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatA");
                break;
            case "spring_factor":
                mFactorType = JumpUpgradeUISpec.FactorType.Spring;
                mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatB");
                break;
            case "skillA_factor":
                mFactorType = JumpUpgradeUISpec.FactorType.SkillA;
                mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatC");
                break;
            case "skillB_factor":
                mFactorType = JumpUpgradeUISpec.FactorType.SkillB;
                mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatD");
                break;
            case "delay_factor":
                mFactorType = JumpUpgradeUISpec.FactorType.Delay;
                mFactorText = LocalizingTable.@get.GetLocalizingText("PlayerInfoPanel_StatE");
                break;
        }
    }
}
