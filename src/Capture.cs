/*
 * Saves a screenshot as a PNG file whose name includes a number.
 */
using UnityEngine;

public class Capture : MonoBehaviour {

	private int id;
	// Use this for initialization
	void Start () {
		
	}

	void CaptureImmage(int id)
	{
		ScreenCapture.CaptureScreenshot("Capture"+id+".png");
	}
}
