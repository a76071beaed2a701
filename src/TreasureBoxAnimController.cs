/*
 * Receives animation events from a treasure box Animator and sets its triggers. Awake finds the
 * scene's BoxRewardOpenMgr and this object's Animator. The event handlers forward to the manager
 * and do nothing if none was found, while the trigger methods need the Animator to exist.
 */
using UnityEngine;

public class TreasureBoxAnimController : MonoBehaviour {
	private Animator vAnim;

	private BoxRewardOpenMgr mgr;

	private void Awake() {
		mgr = FindObjectOfType<BoxRewardOpenMgr>();

		vAnim = GetComponent<Animator>();
	}

	public void OnFirstAutoAction() {
		if (mgr != null) {
			mgr.ShowRewardItem(true);
		}
	}

	public void OutItemAnimation() {
		vAnim.SetTrigger("Out");
	}

	public void CloseItemAnimation() {
		vAnim.SetTrigger("Close");
	}

	public void OnOpenActionEnd() {
		if (mgr != null) {
		}
	}

	public void OnClickNextReward() {
		vAnim.SetTrigger("Action");
	}

	public void OnMoveDownEnd() {
		if (mgr != null) {
			mgr.MoveDownEnd();
		}
	}

	public void OnOutEnd() {
		if (mgr != null) {
			mgr.Clear();
		}
	}
}
