/*
 * Quits the application on release of either configured key or on an OnClick message. When a
 * FadingObjectManager is assigned, it first waits for that manager's ScrollObjects(false)
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class ExitButton : MonoBehaviour
{
	public FadingObjectManager vFadingObjectManager;
	
	public KeyCode vButtonKeyCode1 = KeyCode.Backspace;
	public KeyCode vButtonKeyCode2 = KeyCode.Escape;


    //
    // MonoBehaviour functions
    //
    void Start()
	{
	}
	
	void Update()
	{
		if (Input.GetKeyUp(vButtonKeyCode1))
		{
			StartCoroutine(FadeAndQuit());
		}
		else if (Input.GetKeyUp(vButtonKeyCode2))
		{
			StartCoroutine(FadeAndQuit());
		}
	}

    void OnClick()
	{
		StartCoroutine(FadeAndQuit());
	}

    /// <summary>
    /// Yielding on the nested StartCoroutine holds the quit until the scroll finishes, then one
    /// more frame passes. Each key release or click starts its own copy of this coroutine.
    /// </summary>
    public IEnumerator FadeAndQuit()
    {
        if (vFadingObjectManager != null)
        {
            yield return StartCoroutine(vFadingObjectManager.ScrollObjects(false));
        }
        yield return null;

		Debug.Log("Application.Quit() - " + this);
		Application.Quit();
	}
}
