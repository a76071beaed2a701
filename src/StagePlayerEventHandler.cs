/*
 * Relays named events to the StagePlayer in vPlayer and to its stage's view, skill control and
 * other players. Awake sets _SliceAmount to 1 on every character renderer's shared material and
 * makes an inactive copy of each non-null startVfx prefab. DoPlayStartVFX later switches those
 * copies on by index, and Dissolve lowers the slice value back to 0. The camera, screen-fade,
 * cutscene and touch-start handlers return at once unless vPlayer.aIsControlPlayer is true, while
 * the rest act for any player. DoPlayStartVFX needs Awake to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class StagePlayerEventHandler : MonoBehaviour
{
    public StagePlayer vPlayer;
    public Transform vEventCameraParent;
    public Transform vEventCameraPositionRoot;
    public Transform vEventCameraDirectionRoot;
    /// <summary>
    /// Prefabs copied once in Awake; null slots are allowed.
    /// </summary>
    public List<VfxRecache> startVfx;
    /// <summary>
    /// Parallel to startVfx: entry i is the copy of startVfx[i], or null where that slot is null.
    /// </summary>
    List<VfxRecache> mVfxRecacheList = new List<VfxRecache>();

    void Awake()
    {
        // These checks only log; Awake carries on either way.
        if (vPlayer == null)
        {
            Logger.LogError("vPlayer is empty - " + this);
        }

        if (vEventCameraParent == null)
        {
            Logger.LogError("vEventCameraParent is empty - " + this);
        }

        if (vEventCameraPositionRoot == null)
        {
            Logger.LogError("vEventCameraPositionRoot is empty - " + this);
        }

        if (vEventCameraDirectionRoot == null)
        {
            Logger.LogError("vEventCameraDirectionRoot is empty - " + this);
        }

        // Animation 에 숨김 기능 때문에 깜빡거림 현상을 방지하기 위해 시작시 숨긴다.
        for (int i = 0; i < vPlayer.vCharacterRenderers.Length; ++i)
        {
            // Written to sharedMaterial, so every renderer sharing that material gets the value;
            // Dissolve later takes it from 1 to 0.
            vPlayer.vCharacterRenderers[i].sharedMaterial.SetFloat("_SliceAmount", 1F);
        }

        for (int i = 0; i < startVfx.Count; i++)
        {
            if (startVfx[i] != null)
            {
                VfxRecache tempFx = (VfxRecache)GameObject.Instantiate(startVfx[i]);
                // Copies stay inactive until DoPlayStartVFX.
                tempFx.gameObject.SetActive(false);
                mVfxRecacheList.Add(tempFx);
            }
            else
                mVfxRecacheList.Add(null);
        }
    }

    public void RotatePC(string vector)
    {
        // Back and any unrecognised string use 0.5; the other four use 0.25, with PrePos mapping
        // to the Side view.
        switch (vector)
        {
            case "Back":
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Back, 0.5F);
                break;
            case "Front":
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Front, 0.25F);
                break;
            case "PrePos":
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Side, 0.25F);
                break;
            case "Left":
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Left, 0.25F);
                break;
            case "Right":
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Right, 0.25F);
                break;
            default:
                vPlayer.SetCharacterView(StagePlayer.CharacterView.Back, 0.5F);
                break;
        }        
    }

    public void RotateByScreenPos()
    {
        vPlayer.SetCharacterView(StagePlayer.CharacterView.OppositeSide, 0.25F);
    }

    public void AnimRotateDirection(string direction)
    {
        // Anything other than exactly Right, including null, counts as left; isInversRot swaps the
        // result, so Right with it set stores Left.
        if (direction == "Right")
        {
            if (vPlayer.isInversRot)
                vPlayer.animDirection = StagePlayer.CharacterView.Left;
            else
                vPlayer.animDirection = StagePlayer.CharacterView.Right;

        }
        else
        {
            if (vPlayer.isInversRot)
                vPlayer.animDirection = StagePlayer.CharacterView.Right;
            else
                vPlayer.animDirection = StagePlayer.CharacterView.Left;
        }

    }

    public void ScreenAction(string state)
    {
        // Strings other than FadeOut and FadeIn do nothing.
        if (vPlayer.aIsControlPlayer == false)
        {
            return;
        }

        switch (state)
        {
            case "FadeOut":
                vPlayer.aStage.stagePlayerSkillControl.ActivePlayerFadeScreen();
                for (int i = 0; i < vPlayer.aStage.aPlayers.Length; i++)
                {
                    // Skips null slots and the controlled player's own HUD; FadeIn shows the same
                    // HUDs again.
                    if (vPlayer.aStage.aPlayers[i] != null && vPlayer.aStage.aPlayers[i].aIsControlPlayer == false)
                    {
                        vPlayer.aStage.aPlayers[i].aHud.InfoHudOnOff(false);
                    }
                }

                break;
            case "FadeIn":
                vPlayer.aStage.stagePlayerSkillControl.DeactivePlayerFadeScreen();
                for (int i = 0; i < vPlayer.aStage.aPlayers.Length; i++)
                {
                    if (vPlayer.aStage.aPlayers[i] != null && vPlayer.aStage.aPlayers[i].aIsControlPlayer == false)
                    {
                        vPlayer.aStage.aPlayers[i].aHud.InfoHudOnOff(true);
                    }
                }

                break;
        }        
    }

    public void FollowCam(float transTime)
    {
		if (vPlayer.aIsControlPlayer == false)
		{
			return;
		}

        // ReturnCam undoes this through ResetEventCamera with its own transition time.
        vPlayer.aStage.vView.SetEventCamera(vEventCameraParent, vEventCameraPositionRoot, vEventCameraDirectionRoot, transTime);
    }

    public void ReturnCam(float transTime)
    {
		if (vPlayer.aIsControlPlayer == false)
		{
			return;
		}

        vPlayer.aStage.vView.ResetEventCamera(transTime);
    }

    public void PlayCutscene(int pCutsceneIdx)
    {
		if (vPlayer.aIsControlPlayer == false)
		{
			return;
		}

        vPlayer.PlayCutscene(pCutsceneIdx);
    }

    public void GetTouchTouchInputStart()
    {
		if (vPlayer.aIsControlPlayer == false)
		{
			return;
		}

        vPlayer.GetTouchTouchInputStart();
    }

    public void GetTouchTouchInputEnd()
    {
        // No aIsControlPlayer check here, unlike GetTouchTouchInputStart.
        vPlayer.GetTouchTouchInputEnd();
    }

    public void WarpPoint()
    {
        vPlayer.SetWarpPoint();
    }

    public void PlayEventFx(int pEventIdx)
    {
        vPlayer.PlayEventFx(pEventIdx);
    }

    public void HideRenderMesh()
    {
        vPlayer.vCharacterRoot.gameObject.SetActive(false);
        if (vPlayer.isDead)
        {
            vPlayer.GenerateTombStone();
        }
    }

    public void ZoomInCam()
    {
        vPlayer.DoPlayOppCamAnim("ZoomIn");
    }

    public void ZoomOutCam()
    {
        vPlayer.DoPlayOppCamAnim("ZoomOut");
    }

    public void ZoomBasicCam()
    {
        vPlayer.DoPlayOppCamAnim("ZoomBasic");
    }

    public void RotationCam()
    {
        // Rotation, Spiraling, FallDown and LiftUp pass true as the second argument; the zoom
        // handlers omit it.
        vPlayer.DoPlayOppCamAnim("Rotation", true);
    }

    public void Spiraling()
    {
        vPlayer.DoPlayOppCamAnim("Spiraling", true);
    }

    public void FallDown()
    {
        vPlayer.DoPlayOppCamAnim("FallDown", true);
    }

    public void LiftUp()
    {
        vPlayer.DoPlayOppCamAnim("LiftUp", true);
    }

    public void DissolveColor()
    {
        StartCoroutine(Dissolve());
    }

    public void DoPlayStartVFX(int index)
    {
        // Checks the prefab slot but activates the copy at the same index, which Awake must have
        // created; an index outside startVfx throws.
        if (startVfx[index] != null)
        {
            VfxRecache temp = mVfxRecacheList[index];
            temp.gameObject.SetActive(true);
            temp.stagePlayer = vPlayer;
            
            temp.ActiveVfx();
        }
    }

    #region PlayerMaterial

    /// <summary>
    /// dissolveValue grows by three times the frame time, so it reaches 1 after about a third of a
    /// second; at 60 frames per second each step adds 0.05, so it takes about 20 frames.
    /// </summary>
    IEnumerator Dissolve()
    {
        float dissolveValue = 0;

        while (true)
        {
            yield return null;
            dissolveValue += Time.deltaTime * 3;

            for (int i = 0; i < vPlayer.vCharacterRenderers.Length; ++i)
            {

                // The last frame can overshoot, for example 1 - 1.03 = -0.03.
                vPlayer.vCharacterRenderers[i].sharedMaterial.SetFloat("_SliceAmount", 1F - dissolveValue);

            }

            if (dissolveValue >= 1F)
                break;
        }

        for (int i = 0; i < vPlayer.vCharacterRenderers.Length; ++i)
        {
            // basicMaterialList is indexed in step with vCharacterRenderers; a null entry leaves
            // that renderer's material unchanged.
            if (vPlayer.basicMaterialList[i] != null)
                vPlayer.vCharacterRenderers[i].sharedMaterial = vPlayer.basicMaterialList[i];
        }
    }
    #endregion
}
