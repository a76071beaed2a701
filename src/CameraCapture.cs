/*
 * Coroutine that points the target cameras at a render texture for one frame, then detaches them
 * and toggles two lists of game objects. Run it with StartCoroutine. An empty camera list or a
 * missing texture only produces a log message.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Camera capture.
/// </summary>
/// <remarks>
/// only desktop environment
/// </remarks>
public class CameraCapture : MonoBehaviour
{
    #region instance
    public Camera[] targetCameras;
    public RenderTexture captureImage;
    public GameObject[] inactivatingObjects;
    public GameObject[] activatingObjects;

    #endregion


    #region methods
    public IEnumerator Capture()
    {
        if (targetCameras.Length == 0)
        {
            Logger.LogError("targetCameras is empty. - " + gameObject);
        }

        if (captureImage == null)
        {
            Logger.LogError("captureImage is empty. - " + gameObject);
        }

        // begin capturing
        for (int i = 0; i < targetCameras.Length; i++)
        {
            targetCameras[i].targetTexture = captureImage;
        }
            
        // Waiting one frame lets each camera render once into captureImage.
        yield return null;
        
        // end capturing
        for (int i = 0; i < targetCameras.Length; i++)
        {
            targetCameras[i].targetTexture = null;   
        }
            
        // Deactivation runs before activation, so an object in both lists ends up active.
        for (int i = 0; i < inactivatingObjects.Length; i++)
        {
            inactivatingObjects[i].SetActive(false);
        }

        for (int i = 0; i < activatingObjects.Length; i++)
        {
            activatingObjects[i].SetActive(true);
        }
    }
    #endregion
}
