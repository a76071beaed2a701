/*
 * Writes an instantaneous frame rate, 1 / Time.smoothDeltaTime, to this object's GUIText every
 * frame.
 */
using UnityEngine;

/// <summary>
/// FpsGuiText
/// </summary>
public class FpsGuiText : MonoBehaviour
{
    public GUIText vGUIText;

    void Start()
    {
        if (vGUIText == null) Debug.LogError("vGUIText is empty - " + this);
    }

    void Update()
    {
        GetComponent<GUIText>().text = "FPS " + (1f / Time.smoothDeltaTime);
    }
}
