/*
 * Toggles a target object's active state on click, or only activates it when vIsOnlyActivate is
 * set.
 */
using UnityEngine;

public class ActivationToggleButton : MonoBehaviour
{
	public GameObject vToggleObject;
    public bool vIsOnlyActivate = false;
	
	void OnClick()
	{
		if (vToggleObject != null)
			vToggleObject.SetActive(!vToggleObject.activeInHierarchy || vIsOnlyActivate);
	}	
}
