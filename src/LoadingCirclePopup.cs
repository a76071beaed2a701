using UnityEngine;
using UnityEngine.UI;

public class LoadingCirclePopup : MonoBehaviour
{
    public Animator vCircleAnim;
    // Use this for initialization
    void Awake()
    {
        // Logs at wake-up when the animator reference is not assigned.
        if (vCircleAnim == null)
            Logger.LogError("vCircleAnim is empty - " + vCircleAnim);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

}
