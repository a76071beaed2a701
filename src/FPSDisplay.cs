/*
 * Runs a per-frame coroutine that writes the current frame rate and an average refreshed about
 * once per second to this object's GUIText, and quits the application when the configured key is
 * released.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// FPSDisplay
/// </summary>
[RequireComponent(typeof(GUIText))]
public class FPSDisplay : MonoBehaviour
{
    public const float cFPSUpdateDelay = 1f;

    private float mFPSSum;
    private int mFPSCounter;
    private float mFPSCurrent = 1f;
    private float mFPSAverage = 1f;
    private float mFPSUpdateTimer = 1f;

    public KeyCode applicationExitKey;

    public float aFPSCurrent { get { return mFPSCurrent; } }
    public float aFPSAverage { get { return mFPSAverage; } }

    void Start()
    {
        StartCoroutine(_UpdateFPS());
    }

    /// <summary>
    /// _UpdateFPS()
    /// </summary>
    IEnumerator _UpdateFPS()
    {
        while (true)
        {
            // Paused frames with zero deltaTime are skipped entirely, avoiding division by zero,
            // and the exit key is checked only on other frames.
            if (Time.deltaTime > 0f)
            {
                mFPSSum += Time.deltaTime;
                ++mFPSCounter;
                mFPSCurrent = 1f / Time.deltaTime;
                mFPSUpdateTimer -= Time.deltaTime;

                if (mFPSUpdateTimer <= 0f)
                {
                    // Frames divided by summed time, e.g. 60 frames totalling 1.0 s gives 60.
                    mFPSAverage = 1f / (mFPSSum / mFPSCounter);
                    mFPSSum = 0f;
                    mFPSCounter = 0;
                    mFPSUpdateTimer = cFPSUpdateDelay;
                }

                // deltaTime is scaled by Time.timeScale, so multiplying back reports real-time
                // frame rates.
                GetComponent<GUIText>().text = string.Format("FPS {0:F} ({1:F})", mFPSAverage * Time.timeScale, mFPSCurrent * Time.timeScale);

                if (Input.GetKeyUp(applicationExitKey))
                {
                    Debug.Log("Application.Quit() - " + this);
                    Application.Quit();
                }
            }

            yield return null;
        }
    }
}
