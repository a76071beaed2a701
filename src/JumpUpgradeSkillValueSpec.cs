public class JumpUpgradeSkillValueSpec
{
	public int aSpecNo { get; internal set; }
	public int[] aUpgradeValue { get; internal set; } // 강화 단계별 점프 높이
}
