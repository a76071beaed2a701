using UnityEngine;

public class TestScr : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {



	}

	/// <summary>
	/// Only writes a log message; no camera is moved here.
	/// </summary>
	public void CamShake()
	{
		Debug.Log ("Shake~");
	}
}
