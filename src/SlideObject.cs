/*
 * Slides a menu panel horizontally to the position for a lobby menu index by animating its local
 * position over about half a second.
 */
using UnityEngine;
using System.Collections;


public class SlideObject : MonoBehaviour
{
	/************************************************
	inspector	
	************************************************/
    public GameObject vTarget;

    public bool vIsEndInactive;



	/************************************************
    member
    ************************************************/
    private float fDestPosX;



	/************************************************
	MonoBehavior function	
	************************************************/
    void Awake()
    {
        if(vTarget == null)
        {
            vTarget = this.gameObject;
        }
    }

    float _GetSlidePosition(int pMenuIdx)
    {
        // Index 2 maps to x 0, and each step away moves one screen width. On a 1080 px screen,
        // index 3 gives -1080 and index 0 gives 2160.
        return -1 * (Screen.width * (pMenuIdx - 2));
    }

    public void MoveMenuObject(PVPLobbyMgr.ELobbyMenuType pMenuType)
    {
        gameObject.SetActive(true);
        float fPosX = _GetSlidePosition((int)pMenuType);
                
        StartCoroutine(MoveObject(fPosX));
    }

    IEnumerator MoveObject(float pPosX)
    {
        fDestPosX = pPosX;
        Vector3 myPos = gameObject.transform.localPosition;
        // The destination uses half the computed x and resets y and z to 0. With index 3 on a 1080
        // px screen it ends at -540.
        Vector3 lVecDestPos = new Vector3(fDestPosX / 2.0f, 0.0f, 0.0f);

        float t = 0.0f;

        do
        {
            // t grows twice as fast as time, so the slide lasts about 0.5 seconds. Vector3.Lerp
            // clamps t above 1, so the last frame lands exactly on the destination.
            t += Time.deltaTime * 2;
            gameObject.transform.localPosition = Vector3.Lerp(myPos, lVecDestPos, t);

            yield return null;

            if (t >= 1.0f)
            {
                break;
            }

        } while (t < 1.0f);
    }
}
