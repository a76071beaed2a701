/*
 * Passes a target string through to the linked TutorialIconSwitching.
 */
using UnityEngine;

public class TutorialIconEventBridge : MonoBehaviour 
{
    public TutorialIconSwitching tutorialIconSwitching;

    public void SetIcon(string Target)
    {
        tutorialIconSwitching.SetIcon(Target);
    }
}
