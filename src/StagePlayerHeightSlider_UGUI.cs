/*
 * Drives one player's height gauge in the UI. Init binds a JumpPlayer, shows the gauge and fills
 * in the flag and profile portrait. UpdateHeight then writes the record-height label and sets
 * every slider to where the player sits in a window centred on an average height. Awake has to run
 * first, because it creates the StringBuilder the label uses and the gray colour that
 * GameOverSliderAnimation applies.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StagePlayerHeightSlider_UGUI : MonoBehaviour {

    public Text vHeightLabel;
    public Slider[] vHeightSliders;
    public Image vPortraitBG;
    public RawImage vPortrait;
    public Image vNationalFlag;
    public Image vFill;
    public Image[] vFillEffect;
    public Sprite[] vGauge;
    /// <summary>
    /// Values serve as indices into vGauge and sliderColor, so both arrays need at least two
    /// entries.
    /// </summary>
    public enum SLIDE_GAUGE_TYPE
    {
        MY,
        OTHER = 1,
    }
    public GameObject vHyperGauge;
    public GameObject vHyperEffect;
    public Animator vGameOverAni;
    public Transform vEmoticonRoot;
    public Color[] sliderColor;

    private StringBuilder mStringBuilder;

    private const int cSliderScaleDistance = 500;
    private const float cEffectSliderSizeDelta = 50f;

    void Awake()
    {
        if (vHeightLabel == null)
            Logger.LogError("vHeightLabel is empty - " + this);
        if (vPortraitBG == null)
            Logger.LogError("vPortraitBG is empty - " + this);
        if (vPortrait == null)
            Logger.LogError("vPortrait is empty - " + this);
        if (vNationalFlag == null)
            Logger.LogError("vNationalFlag is empty - " + this);

        mStringBuilder = new StringBuilder();

        aGrayColor = new Color(0.2f, 0.3f, 0.4f);
        // Replaces any inspector-assigned animator with the Animator on this same GameObject.
        vGameOverAni = GetComponent<Animator>();
        // Starts with the hyper gauge and effect hidden, so vHyperGauge and vHyperEffect must
        // already be assigned here.
        ActiveCombo2Skill(false);
    }

    public void Init(JumpPlayer pJumpPlayer)
    {
        aJumpPlayer = pJumpPlayer;
        // Clearing the flag first stops ShowHeightSlider's early return from skipping activation
        // when the flag was left true earlier.
        aIsShowHeightSlider = false;

        ShowHeightSlider(true);

        vNationalFlag.sprite = Spawner.sGetCountryIcon(aJumpPlayer.aCountry);
        // Hides the flag image when no sprite comes back for the country.
        vNationalFlag.gameObject.SetActive(vNationalFlag.sprite != null);

        vPortraitBG.color = new Color(87f / 255f, 59f / 255f, 46f / 255f);
        vPortrait.gameObject.GetComponent<DownloadProfileImage>().SetProfileData(
            aJumpPlayer.aPlatformID, GamePlatform.ConvertPlatformType(aJumpPlayer.aPlatform), aJumpPlayer.aProfileUrl);
    }

    public void UpdateHeight(int pAvgHeight)
    {
        // Hegiht값 적용 후 실제 높이에 대한 텍스트 표출
        vHeightLabel.text = _GetHeightString(GameConfig.get.GetRecordHeight(aJumpPlayer.aMaxJumpHeight));

        _UpdateHeightSliders(pAvgHeight);
    }

    public void ShowHeightSlider(bool pIsShow)
    {
        // No-op when the requested state is already current, so SetActive runs only on a change.
        if (aIsShowHeightSlider == pIsShow)
            return;

        aIsShowHeightSlider = pIsShow;
        gameObject.SetActive(pIsShow);
    }

    public void ChangeSliderImage(bool pIsMine)
    {
        if (pIsMine)
        {
            vFill.sprite = vGauge[(int)SLIDE_GAUGE_TYPE.MY];
            vPortraitBG.color = sliderColor[(int)SLIDE_GAUGE_TYPE.MY];
        }
        else
        {
            vFill.sprite = vGauge[(int)SLIDE_GAUGE_TYPE.OTHER];
            vPortraitBG.color = sliderColor[(int)SLIDE_GAUGE_TYPE.OTHER];
        }
    }

    public void ActiveCombo2Skill(bool pActive)
    {
        vHyperGauge.SetActive(pActive);
        vHyperEffect.SetActive(pActive);
    }

    /// <summary>
    /// Centres a window of plus or minus distance on the average, with its floor held at 0. For
    /// example, with distance 300 and average 1000 the window is 700 to 1300, and a max height of
    /// 1150 gives (1150-700)/600 = 0.75. With average 100 the window becomes 0 to 400.
    /// </summary>
    private void _UpdateHeightSliders(int pAvgHeight)
    {
        // 스케일 여유분의 높이
        float distance = GameConfig.get.GetJumpHeight(cSliderScaleDistance);            // 500m

        // 현재 슬라이더 스케일 최소 높이
        float tMinHeight = Mathf.Max(pAvgHeight - distance, 0);

        // 현재 슬라이더 스케일 최대 높이
        float tMaxHeight = pAvgHeight + distance;
        
        // Clamping keeps players outside the window pinned at an end, so the ratio below stays
        // within 0 to 1.
        float tHeight = aJumpPlayer.aMaxJumpHeight;
        
        // 슬라이더 바 결정
        if (tHeight < tMinHeight)
        {
            tHeight = tMinHeight;
        }
        else if (tHeight > tMaxHeight)
        {
            tHeight = tMaxHeight;
        }
        float heightRange = (tHeight - tMinHeight) / (tMaxHeight - tMinHeight);

        foreach (Slider heightSlider in vHeightSliders)
        {
            // Null array entries are skipped instead of throwing.
            if (heightSlider != null)
            {
                heightSlider.value = heightRange;
            }
        }
    }

    public void GameOverSliderAnimation()
    {
        vPortrait.color = aGrayColor;
        vGameOverAni.SetTrigger("GameOver");
    }
    public void OnUpdateSliderScale(float t)
    {
        return;
    }

    /// <summary>
    /// Reuses one builder by resetting its length. The sign is dropped and digits are grouped per
    /// the current culture, so -12345 shows as "12,345m".
    /// </summary>
    private string _GetHeightString(int pHeight)
    {
        mStringBuilder.Length = 0;
        mStringBuilder.Append(Mathf.Abs(pHeight).ToString("#,##0"));
        mStringBuilder.Append("m");

        return mStringBuilder.ToString();
    }

    /// <summary>
    /// Set only in Init, so UpdateHeight depends on Init having run first.
    /// </summary>
    public JumpPlayer aJumpPlayer { get; private set; }
    public bool aIsShowHeightSlider { get; private set; }
    public Color aGrayColor { get; private set; }
}
