/*
 * Holds references for a tutorial event: its type, camera position, UI rect, fade canvas,
 * highlight camera and picked block. ActiveQuestEvent logs the id it receives. TutorialEventSetup
 * is a serializable bundle of in and out speeds, a camera offset and popup objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageUITutorialEvent : MonoBehaviour
{
	public enum EventType
	{
		ZoomPlayer,
		ZoomComboUI,
	}

	public EventType currentEventType;

	public GameObject camPos;


	public RectTransform uiRectTransform;


	public GameObject fadeRoot;
	public CanvasGroup fadeCanvas;

	public GameObject highLightCam;
	public GameObject pickedBlock;
	
	void Start ()
	{

	}
	
	void Update ()
	{
	}

	public void CameraZoomIn(Vector3 targetPos)
	{

	}
	public void CameraZoomOut()
	{

	}

	public void ActiveQuestEvent(int id, GameObject targetBlock)
	{
		Logger.Log ("GetEvent/ID"+id.ToString());
	}
}

[System.Serializable]
public class TutorialEventSetup
{
	public float inSpeed = 1;
	public float outSpeed = 1;


	public Vector2 camPosOffset;

	public List<GameObject> eventPopups;

}
