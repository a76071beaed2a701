using UnityEngine;

/// <summary>
/// A start effect kept for reuse: activating it places it at its player's center, facing as the
/// player does.
/// </summary>
public class VfxRecache : MonoBehaviour
{
	public StagePlayer stagePlayer;

	public void ActiveVfx()
	{
		transform.position = stagePlayer.vCenterFxRoot.position;
		transform.rotation = stagePlayer.aTransform.rotation;
	}
}
