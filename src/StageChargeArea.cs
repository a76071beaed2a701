using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The touch area of the match: with Touch input a press jumps; with Charge input a press starts
/// the charge and the release jumps.
/// </summary>
public class StageChargeArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Stage vStage;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (GameConfig.get.aGameInputType == GameInputType.Touch)
			Jump();
		else if (vStage.aJumpProtocol.aControlJumpPlayer != null)
			vStage.aJumpProtocol.aControlJumpPlayer.StartCharge();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (GameConfig.get.aGameInputType == GameInputType.Charge)
			Jump();
	}

	public void Jump()
	{
		vStage.aJumpProtocol.Input_Jump();
	}
}
