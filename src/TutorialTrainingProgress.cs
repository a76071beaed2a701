/*
 * Shows the tutorial win count against a fixed goal of 3 with a fill gauge, refreshing on every
 * enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTrainingProgress : MonoBehaviour
{
    public Text vNowProgress;
    public Text vGoalProgress;
    public Image vCharIcon;
    public Image vGauge;
    public UGUITweenRotate vTweenRotate;
    public float vWaitIconWaitTime;

    void OnEnable()
    {
        Init();
    }

    public void CheckSetActive(bool pActive)
    {
        if (!GameManager.main.vUserData.IsClearTutorial())
        {
            gameObject.SetActive(pActive);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Init()
    {
        gameObject.SetActive(true);
        int winCount = 3;
        int nowProgress = GameManager.main.vUserData.aTutorialWinCount;
        vNowProgress.text = nowProgress.ToString();
        vGoalProgress.text = winCount.ToString();

        // Fill is truncated to two decimals: 1 win gives 33.33, truncated to 33, so 0.33; 2 wins
        // give 0.66; 3 wins give 1.
        vGauge.fillAmount = (float)(System.Math.Truncate(nowProgress * 100.0 / winCount)) / 100f;
    }
}
