/*
 * Holds the stage's main and background cameras, caches its own Transform in aTransform, and
 * switches the main camera's culling mask between basicMask and skillMask.
 */
using UnityEngine;

public class StageScrollCamera : MonoBehaviour
{
	public Camera						vMainCamera;
	public Camera						vBackgroundCamera;
    public LayerMask basicMask;
    public LayerMask skillMask;

	public Transform					aTransform { get; private set; }
	
	void Awake()
	{
		if(null == vMainCamera)				Logger.LogError("vMainCamera is empty - " + this);
		if(null == vBackgroundCamera)		Logger.LogError("vBackgroundCamera is empty - " + this);
		
		ValidateTransform();
	}
	
	/// <summary>
	/// StageView calls this from its own Awake, which may run before this one.
	/// </summary>
	public void ValidateTransform()
	{
		if(null == aTransform)
		{
			aTransform = transform;
		}
	}

    public void SetSkillLayer()
    {
        vMainCamera.cullingMask = skillMask;
    }

    public void SetBasicLayer()
    {
        vMainCamera.cullingMask = basicMask;
    }
}
