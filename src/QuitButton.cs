/*
 * Logs, then calls Application.Quit when the object receives an OnClick message.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{	
	//
	// MonoBehaviour functions
	//
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnClick()
	{
		Debug.Log("Application.Quit() - " + this);
		Application.Quit();
	}
}
