using UnityEngine;

public class ChkBlend : MonoBehaviour {

	public Renderer rend;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void SetValue(float Value){
		rend = GameObject.Find("PlaneDtoE").GetComponent<Renderer>();
		// Renderer.material gives this renderer its own material copy, so other planes are
		// unaffected.
		rend.material.SetFloat("_blendPow1", Value);
	}
}
