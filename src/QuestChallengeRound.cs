using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/***
 * @brief 퀘스트 라운드 UI을 갖고 있는 클래스
 */
public class QuestChallengeRound : MonoBehaviour
{
    public enum CHALLENGE_ROUND_STATUS { CLEAR, NOW, NOT_CLEAR }

    public Image vIcon;
    public Image vRoundNum;
    public GameObject vActiveObj;
    public GameObject vCompleteObj; 

    /***
     * @brief 초기화
     * @param pQuestTypeImg 퀘스트 종류UI 스프라이트
     * @param pRoundImg 라운드 UI 스프라이트
     */
    public void Init(Sprite pQuestTypeImg, Sprite pRoundImg)
    {
        // Sprite's implicit bool check skips null and destroyed sprites, keeping the existing
        // icon.
        if(pQuestTypeImg)
            vIcon.sprite = pQuestTypeImg;

        if(vRoundNum != null)
            vRoundNum.sprite = pRoundImg;
    }

    /***
     * @brief 현재 라운드 활성화
     * @param pStatus 라운드 상태
     */
    public void SetNowRoundActive(CHALLENGE_ROUND_STATUS pStatus)
    {
        if (vActiveObj != null)
        {
            if (pStatus == CHALLENGE_ROUND_STATUS.NOW)
            {
                vActiveObj.SetActive(true);

                StartCoroutine(_PlayRoundActive());
            }
            else
                vActiveObj.SetActive(false);
        }

        if (vRoundNum != null)
        {
            vRoundNum.color = (pStatus == CHALLENGE_ROUND_STATUS.NOW) ? Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_CHALLENGE_YELLOW) : Spawner.sGetFontColor(Spawner.E_FONT_COLOR.E_CHALLENGE_BROWN);
        }

        // Cleared rounds are dimmed to half alpha; the current and upcoming rounds stay fully
        // opaque.
        float _Transparency = (pStatus != CHALLENGE_ROUND_STATUS.CLEAR) ? 1.0f : 0.5f;
        Color _ChangeColor = vIcon.color;
        _ChangeColor.a = _Transparency;

        vIcon.color = _ChangeColor;
    }

    /// <summary>
    /// The sound is delayed half a second, presumably so it lines up with the activation visuals.
    /// </summary>
    private IEnumerator _PlayRoundActive()
    {
        yield return new WaitForSeconds(0.5f);

        AssetInfo lAssetInfo = new AssetInfo("QUEST_NEXT_EFX01", "Sounds0");

        SoundManager.main.PlayFx(lAssetInfo);
    }

    /***
     * @brief 다 끝낸 라운드에 대한 완료 이펙트 시작함수
     */
    public void StartCompleteEffect()
    {
        // Plays the complete animation; the sound follows 1.2 seconds later.
        vCompleteObj.SetActive(true);

        StartCoroutine(_PlayCompleteFx());
    }

    private IEnumerator _PlayCompleteFx()
    {
        yield return new WaitForSeconds(1.2f);

        AssetInfo vCompleteAssetInfo = new AssetInfo("QUEST_NEXT_EFX02", "Sounds0");

        SoundManager.main.PlayFx(vCompleteAssetInfo);
    }

    /***
     * @brief 다 끝낸 라운드에 대한 완료 이펙트("애니메이션" 제외) 시작함수 - 데일리 퀘스트 로드시, 이미 클리어 한 퀘스트 보여주기
     */
    public void StartCompleteEffectNoAnim()
    {
        vCompleteObj.SetActive(true);
        
        Animator _CompleteAnim = vCompleteObj.GetComponent<Animator>();
        if(_CompleteAnim != null)
            _CompleteAnim.enabled = false;
    }
}
