/*
 * Controls one storyboard panel: playing fires the Animator's "Play" trigger, and PlayNext passes
 * this panel's index to StoryMgr, then hides the panel unless it is the last one.
 */
using UnityEngine;

public class StoryBoard : MonoBehaviour
{
    public int index;
    private Animator anim;

    public float trasitionTime;
    public GameObject root;

    public AnimatorClipInfo AnimatorClipInfo;

    public bool isLast;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void PlayStoryBoard()
    {
        anim.SetTrigger("Play");
    }

    public void StopStoryBoard()
    {
        // Without an assigned root, StopStoryBoard does nothing.
        if(root!=null)
        {
            root.SetActive(false);
        }
    }

    public void PlayNext()
    {
        StoryMgr.Instance.SwitchingBoard(index);
        if(!isLast)
        {
            gameObject.SetActive(false);
        }
    }

    public void PageSkipOn()
    {

    }
}
