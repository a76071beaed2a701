using UnityEngine;
using ArabicSupport;

public class FixGUITextCS : MonoBehaviour {



	public string text;	
	public bool tashkeel = true;
	public bool hinduNumbers = true;

	
	// Use this for initialization
	void Start () {		
		// Shaped once at Start; needs a GUIText on this object, later edits ignored.
		gameObject.GetComponent<GUIText>().text = ArabicFixer.Fix (text, tashkeel, hinduNumbers);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
