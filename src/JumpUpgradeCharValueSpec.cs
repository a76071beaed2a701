/// <summary>
/// Describes one upgrade value entry: its index, number and name, plus arrays of jump, spring and
/// delay values whose setters are internal, so only code in the same assembly fills them. ToString
/// formats the three identity fields for logs.
/// </summary>
public class JumpUpgradeCharValueSpec
{
    public const int cMaxValueCount = 2;       // 최대 값은 2개

    public int aIdx { get; internal set; }
    public int aSpecNo { get; internal set; }
    public string aSpecName { get; internal set; }

    public int[] aJumpValue { get; internal set; }   // 0 : 기본값, 1 : 세팅 값.
    public int[] aSpringValue { get; internal set; } // 0 : 기본값, 1 : 세팅 값.
    public JumpDelayFactor[] aDelayValue { get; internal set; }   // 0 : 기본값, 1 : 세팅 값.

    public override string ToString()
    {
        return string.Format("JumpUpgradeValueSpec<[{0}] No={1} Name={2}>", aIdx, aSpecNo, aSpecName);
    }

    public static void SetUpStaticProperty()
    {
    }

    /// <summary>
    /// NewInstance sets all three fields; built with new alone, the two delays start at 0 and the
    /// speed scale at its default of 0f.
    /// </summary>
    public class JumpDelayFactor
    {
        public int aHoldMoveDelayOnJumping = 0;
        public int aHoldMoveDelayOnLanding = 0;
        public float aLandAnimationSpeedScale;

        public static JumpDelayFactor NewInstance(int pHoldMoveDelayOnJumping, int pHoldMoveDelayOnLanding, float pLandAnimationSpeedScale)
        {
            JumpDelayFactor lJumpDelayFactor = new JumpDelayFactor();

            lJumpDelayFactor.aHoldMoveDelayOnJumping = pHoldMoveDelayOnJumping;
            lJumpDelayFactor.aHoldMoveDelayOnLanding = pHoldMoveDelayOnLanding;
            lJumpDelayFactor.aLandAnimationSpeedScale = pLandAnimationSpeedScale;

            return lJumpDelayFactor;
        }
    }
}
