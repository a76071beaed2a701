/*
 * Exposes one inspector-assigned GameObject, UiPos, with no behaviour of its own.
 */
using UnityEngine;

public class StagePlayerTombStone : MonoBehaviour {

    public GameObject UiPos;

}
