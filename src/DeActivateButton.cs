/*
 * Hides a target object when either configured key is released or when this object receives an
 * OnClick message. Start only logs an error if no target is set.
 */
using UnityEngine;

public class DeActivateButton : MonoBehaviour
{

    public GameObject vDeActivateObject;

    public KeyCode vButtonKeyCode1 = KeyCode.Return;
    public KeyCode vButtonKeyCode2 = KeyCode.Escape;

    void Start()
    {
        if (vDeActivateObject == null)
            Debug.LogError("vDeActivateObject is empty - " + this);
    }

    void Update()
    {
        // GetKeyUp is true only on the frame the key is released, so holding the key does not
        // repeat the call.
        if (Input.GetKeyUp(vButtonKeyCode1) || Input.GetKeyUp(vButtonKeyCode2))
        {
            vDeActivateObject.gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        vDeActivateObject.gameObject.SetActive(false);
    }
}
