using UnityEngine;

public class TestSlate : MonoBehaviour {

	//test slate
	public Slate.Cutscene[] slate;
	// Use this for initialization
	void Start () {
		// Each non-null entry is replaced by an instance parented here at zero offset and unit
		// scale; nulls stay.
		for (int i =0; i< slate.Length; i++)
		{
			//instantiate this object incase want to have multiple
			if (slate[i] != null)
			{
				Slate.Cutscene clone = GameObject.Instantiate(slate[i]) as Slate.Cutscene;
				Transform xform = clone.transform;
				xform.parent = transform;
				xform.localPosition = Vector3.zero;
				xform.localScale = Vector3.one;
				slate[i] = clone;
			}			
		}
	}
	/// <summary>
	/// Plays only the first entry; an empty array throws.
	/// </summary>
	public void PlaySlate()
	{
		slate[0].Play();
	}
	// Update is called once per frame
	void Update () {
		if ( Input.GetKeyDown(KeyCode.T) )
		{			
			Debug.Log ("Play");
			slate[0].Play();
		}
	}
}
