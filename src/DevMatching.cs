/*
 * Hands the inspector-chosen targetState to matchingMgr whenever Setstate is called.
 */
using UnityEngine;

public class DevMatching : MonoBehaviour {

	public MatchingMgr.MatchingState targetState;
	public MatchingMgr matchingMgr;

	public void Setstate()
	{
		matchingMgr.SetState ( targetState );
	}
}
