/*
 * Toggles an accessory tooltip for character accessory buttons. On each click, OnClickAccParts
 * creates the tooltip if needed and hides it. It then opens the character screen, or closes the
 * tooltip when the same part is clicked again or the button has no spec, or fills and places the
 * tooltip. mSelectedParts remembers which part is open. Enabling the component hides the tooltip
 * and clears that part.
 */
using UnityEngine;

public class AccItemTooltipController : MonoBehaviour
{
	public Vector3 vTooltipPosOffset;
	public LobbyMenuMatch vLobbyMenuMatch;
	public bool aEnableTooltip { get; set; }
	public bool vFixedPosition;
	public bool vShowActionButton = true;

	AccItemTooltip mTooltip;
	JumpAccSpec.Parts mSelectedParts;

	void Awake()
	{
		aEnableTooltip = true;
	}

	void OnEnable()
	{
		HideTooltip();
	}

	public void HideTooltip()
	{
		if (mTooltip != null)
		{
			mTooltip.gameObject.SetActive(false);
			mSelectedParts = JumpAccSpec.Parts.None;
		}
	}

	public void OnClickAccParts(CharAccButton pCharAccBtn)
	{
		if (!aEnableTooltip)
			return;

		CheckInitialized();

		JumpAccSpec.Parts prevSelectedParts = mSelectedParts;
		mSelectedParts = pCharAccBtn.vParts;

		mTooltip.gameObject.SetActive(false);

		// A button that uses an accessory serial but has no user accessory skips the tooltip and
		// goes straight to the character screen for the clicked part.
		if (pCharAccBtn.vUseAccSerial && pCharAccBtn.aUserAcc == null)
		{
			GotoCharacter();
			return;
		}

		// A second click on the open part finds the new part equal to the previous one, so it
		// closes the tooltip and resets the selection.
		if (mSelectedParts == prevSelectedParts || pCharAccBtn.aAccSpec == null)
		{
			// 이미 선택된게 선택되면 끔.
			mSelectedParts = JumpAccSpec.Parts.None;
			mTooltip.gameObject.SetActive(false);
			return;
		}

		mTooltip.SetAccSpec(pCharAccBtn.aAccSpec);
		if (vFixedPosition)
		{
			mTooltip.transform.localPosition = vTooltipPosOffset;
		}
		else
		{
			// The offset is relative to the button. A button at (100,0,0) with offset (0,50,0)
			// places the tooltip at (100,50,0).
			mTooltip.transform.localPosition = pCharAccBtn.transform.localPosition + vTooltipPosOffset;
		}
		mTooltip.gameObject.SetActive(true);

		if (vShowActionButton)
		{
			mTooltip.ShowActionButton(true, () => 
			{
				GotoCharacter();
			});
		}
	}


	void CheckInitialized()
	{
		if (mTooltip == null)
		{
			var resource = AssetManager.@get.Load<GameObject>(AssetManager.@get.CreateAssetKey("Prefabs0", "Accessory/AccItemTooltip"));
			mTooltip = ObjectUtil.AddChildMaintainLocalTran(transform, resource).GetComponent<AccItemTooltip>();
		}
	}

	void GotoCharacter()
	{
		if (vLobbyMenuMatch == null)
			return;


		vLobbyMenuMatch.ShowSelectStage();
		// The part passed here is the one stored by the latest OnClickAccParts.
		PVPLobbyMgr.sMain.ShowLobbyCharacter(0, mSelectedParts);
	}
}
