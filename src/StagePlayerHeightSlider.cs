/*
 * Shows the player's recorded jump height as a label such as 1,234m and toggles its own GameObject
 * on and off. Init must run before UpdateHeight, since UpdateHeight reads
 * aJumpPlayer.aMaxJumpHeight and passes it through GameConfig.get.GetRecordHeight.
 */
using UnityEngine;
using System.Text;

public class StagePlayerHeightSlider : MonoBehaviour
{
    private const int cSliderScaleDistance = 500;
    public UILabel vHeightLabel;
    public UISlider[] vHeightSliders;
    public UISprite vPortraitBG;
    public UISprite vPortrait;

    public JumpPlayer aJumpPlayer { get; private set; }
    public bool aIsShowHeightSlider { get; private set; }
    public Color aGrayColor { get; private set; }
    private StringBuilder mStringBuilder;

    #region MonoBehaviour functions

    void Awake()
    {
        if (vHeightLabel == null)
        {
            Logger.LogError("vHeightLabel is empty - " + this);
        }

        mStringBuilder = new StringBuilder();
        aGrayColor = new Color(0.2f, 0.3f, 0.4f);
    }

    #endregion

    #region public functions

    public void Init(JumpPlayer pJumpPlayer)
    {
        aJumpPlayer = pJumpPlayer;

        // Clearing the flag first lets ShowHeightSlider(true) pass its early return and activate
        // the object.
        aIsShowHeightSlider = false;
        ShowHeightSlider(true);
    }

    public void UpdateHeight()
    {
        vHeightLabel.text = _GetHeightString(GameConfig.get.GetRecordHeight(aJumpPlayer.aMaxJumpHeight));
    }

    public void ShowHeightSlider(bool pIsShow)
    {
        if (aIsShowHeightSlider == pIsShow)
        {
            return;
        }

        aIsShowHeightSlider = pIsShow;

        gameObject.SetActive(pIsShow);
    }

    #endregion

    #region private functions

    private string _GetHeightString(int pHeight)
    {
        // One builder is reused; Abs drops the sign and #,##0 adds group separators, so -1234
        // becomes 1,234m where the culture groups with commas.
        mStringBuilder.Length = 0;
        mStringBuilder.Append(Mathf.Abs(pHeight).ToString("#,##0"));
        mStringBuilder.Append("m");

        return mStringBuilder.ToString();
    }

    #endregion
}
