/*
 * In play mode, Start deactivates the GameObject or disables only its Renderer, per the action;
 * Static does nothing.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour
{
	public enum Action{
		InactivateOnPlay,
		HideOnPlay,
		Static,
	}

	public Action action;
	// Use this for initialization
	void Start () {
		if(action==Action.InactivateOnPlay)
        {
            if (Application.isPlaying)
            {
                gameObject.SetActive(false);
            }
        }
        else if(action == Action.HideOnPlay && GetComponent<Renderer>() != null)
        {
            // Without a Renderer, HideOnPlay does nothing and the object stays active.
            if(Application.isPlaying)
            {
                GetComponent<Renderer>().enabled = false;
            }
        }
	}
}
