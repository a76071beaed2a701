/*
 * Stages skill cut-ins for the local player and for an opponent. ActiveOpponentSkill applies the
 * target's fade material, snaps a separate camera rig onto the target and turns on tracking.
 * LateUpdate then aims that camera at the target's head, eases the rig toward the target and keeps
 * screenRoot at the scroll camera's height. The player fade swaps the scroll camera's layers and
 * fires animator triggers. After Exit, tracking is kept for playerFadeScreenExitTime seconds by a
 * coroutine, so screenRoot still follows during the exit animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StagePlayerSkillControl : MonoBehaviour{
    public Animator fadeScreenPlayer;
    public Animator fadeScreenOpponent;
    public Renderer oppentSkillBackGround;
    public Transform oppCam;
    public Renderer fadeScreenOpponentRend;
    public Animator oppCamRootAnim;
    public Animator oppCameraAnim;
    public Camera oppCamera;
    public StageScrollCamera StageScrollCamera;

    public GameObject screenRoot;

    private bool isTrackOppCam = false;
    private bool isTrackPlayer = false;

    /// <summary>
    /// Climbs by 0.3 per second and wraps to 0 after reaching 1, so the lerp step repeatedly ramps
    /// from small to large.
    /// </summary>
    private float camLerpValue = 0.0f;
    
    private GameObject oppCamTarget;

    private StagePlayer targetPlayer;

    // 밑의 시간은 플레이어 스킬 발동 시점인 시간에 맞추어 발동 시 걸리는 시간이다
    private float playerFadeScreenExitTime = 1.0f;

    void Start()
    {
        // Overwrites any inspector value with the Animator found on oppCamera.
        oppCameraAnim = oppCamera.GetComponent<Animator>();

        // The opponent camera rig stays off until ActiveOpponentSkill enables it.
        oppCam.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (isTrackOppCam)
        {
            // Each frame the rig moves camLerpValue of its remaining gap to the target. About one
            // second in, t is roughly 0.3, so the rig covers about 30% of what remains per frame.
            if (camLerpValue >= 1)
                camLerpValue = 0;
            camLerpValue += Time.deltaTime * 0.3f;

            Vector3 targetDir = targetPlayer.headPos.transform.position - oppCamera.gameObject.transform.position;
            targetDir.Normalize();

            Quaternion rotTmp = Quaternion.LookRotation(targetDir);
            oppCamera.gameObject.transform.rotation = rotTmp;

            // Only y follows the scroll camera, with x kept and z forced to 0.
            screenRoot.transform.position = new Vector3(screenRoot.transform.position.x, StageScrollCamera.transform.position.y, 0);

            oppCam.transform.position = Vector3.Lerp(oppCam.transform.position, oppCamTarget.transform.position, camLerpValue);
        }

        if (isTrackPlayer)
        {
            screenRoot.transform.position = new Vector3(screenRoot.transform.position.x, StageScrollCamera.transform.position.y, 0);
        }
    }

    void Initailize()
    {
        // Each object is switched off only when it is currently active.
        if (oppentSkillBackGround.gameObject.activeSelf)
            oppentSkillBackGround.gameObject.SetActive(false);

        if (oppCam.gameObject.activeSelf)
            oppCam.gameObject.SetActive(false);
    }

    public void ActiveOpponentSkill(GameObject target)
    {
        // 상대방 플레이어 정보(ex. 이름의 )를 표출하기 전, 먼저 플레이어 스킬이 불린 경우 그 구도를 처리하는 구문
        if (targetPlayer == null || oppCamTarget != target)
        {
            targetPlayer = target.GetComponent<StagePlayer>();
            oppCamTarget = target;
        }

        fadeScreenOpponentRend.sharedMaterial = targetPlayer.fadeScreenMat;
        oppentSkillBackGround.sharedMaterial = targetPlayer.fadeScreenMat;

        oppentSkillBackGround.gameObject.transform.position = new Vector3(oppentSkillBackGround.gameObject.transform.position.x, target.transform.position.y, oppentSkillBackGround.gameObject.transform.position.z);

        // Starts the rig exactly on the target so LateUpdate's easing begins from there.
        oppCam.transform.position = oppCamTarget.transform.position;

        fadeScreenOpponent.SetTrigger("Start");

        fadeScreenOpponentRend.gameObject.SetActive(true);
        oppCam.gameObject.SetActive(true);

        isTrackOppCam = true;
    }

    public void DeactiveOppentSkill()
    {
        // Ignored when no opponent skill is running, so Exit is not triggered twice.
        if (!isTrackOppCam)
        {
            return;
        }
        
        fadeScreenOpponent.SetTrigger("Exit");

        fadeScreenOpponentRend.gameObject.SetActive(false);

        isTrackOppCam = false;
        
        oppCam.gameObject.SetActive(false);
    }

    public void PlayCamAnim(string key, bool isRootAnim)
    {
        // The root animator's readiness also gates triggers sent to oppCameraAnim.
        if (oppCamRootAnim.isInitialized)
        {
            if (isRootAnim)
                oppCamRootAnim.SetTrigger(key);
            else
                oppCameraAnim.SetTrigger(key);
        }
    }

    public void ActivePlayerFadeScreen()
    {
        isTrackPlayer = true;

        StageScrollCamera.SetSkillLayer();

        fadeScreenPlayer.SetTrigger("Start");
    }

    public void DeactivePlayerFadeScreen()
    {
        if (!isTrackPlayer)
            return;

        //페이드 색이 입혀진 상황에서 아미고 스킬 등이  겹쳐 일어날 경우 카메라의 레이 영역이 섞이는 현상을 해결하기 위한 설정
        StageScrollCamera.SetBasicLayer();

        fadeScreenPlayer.SetTrigger("Exit");
        // If ActivePlayerFadeScreen is called again within the delay, the pending coroutine still
        // clears isTrackPlayer when it finishes.
        StartCoroutine(ExitPlayerScreenTrack());
    }

    IEnumerator ExitPlayerScreenTrack()
    {
        yield return new WaitForSeconds(playerFadeScreenExitTime);

        isTrackPlayer = false;
    }


}
