/*
 * Scrolls the main, mask and bump texture offsets of a skinned mesh by panningVector about every
 * 0.01 seconds. The step runs at most once per frame, so the real scroll speed depends on frame
 * rate.
 */
using UnityEngine;
using System.Collections;


public class UvPanner : MonoBehaviour {
	
	public Vector2 panningVector;
	private SkinnedMeshRenderer rend;
	
	void Awake(){
		rend = GetComponent<SkinnedMeshRenderer>();
		StartCoroutine("UVPanning");
	}
		IEnumerator UVPanning(){
			
			while(Application.isPlaying){
				rend.material.SetTextureOffset("_MainTex", rend.material.GetTextureOffset("_MainTex") + panningVector);
				rend.material.SetTextureOffset("_MaskTex", rend.material.GetTextureOffset("_MaskTex") + panningVector);
				rend.material.SetTextureOffset("_BumpMap", rend.material.GetTextureOffset("_BumpMap") + panningVector);

				yield return new WaitForSeconds(0.01f);
			}
	}
	
	void OnEnable(){
		// Disabling the object stops its coroutines, so panning is restarted here; stopping first
		// keeps the Awake start from running twice.
		StopCoroutine("UVPanning");
		StartCoroutine("UVPanning");
	}
}
