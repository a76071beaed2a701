/*
 * Sets the EventSystem drag threshold once in Awake, so a drag starts after a physical distance of
 * 0.5 cm whatever the screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class EventSystemControl : MonoBehaviour
{
    public EventSystem eventSystem;

    float inchToCm = 2.54f;
    float dragThresholdCM = 0.5f;

    void Awake()
    {
        SetDragThreshold();
    }

    private void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // Pixels equal centimeters times dots per inch divided by 2.54, truncated. At 326 dpi
            // that is 0.5 × 326 / 2.54 ≈ 64.2, giving 64. Unity reports a dpi of 0 when it is
            // unknown, which gives a threshold of 0.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }
}
