using UnityEngine;

/// <summary>
/// One player's in-match head-up display: its info panel, the arrow over the own player and the
/// root emoticons of that player appear under.
/// </summary>
public class StagePlayerHud_UGUI : MonoBehaviour
{
	public GameObject vInfoRoot;
	public GameObject vMyPlayerArrow;
	public Transform vEmoticonRoot;

	public void InfoHudOnOff(bool pIsOn)
	{
		vInfoRoot.SetActive(pIsOn);
	}
}
