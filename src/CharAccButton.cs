/*
 * Shows one accessory slot on a button, either from an accessory the player owns or from the
 * accessory spec table. SetAccInfo picks the path with vUseAccSerial. On first display each path
 * gets a pooled AccItem through CheckInitialized, then shows the item's grade effect. Only the
 * owned-accessory path uses vMark, which signals that an accessory could be equipped in an empty
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharAccButton : MonoBehaviour{
	public JumpAccSpec.Parts vParts; 


	public GameObject vMark;

	public float vAccItemScale = 0.45f;

	private AccItem mAccItem;

	private bool mIsLocked = false;

	public bool vUseAccSerial = true;

	public GameUserData.GameUserAcc aUserAcc{ get; private set;}

	public JumpAccSpec aAccSpec{
		get{
			if (mAccItem == null) {
				return null;
			} else {
				return mAccItem.aAccSpec;
			}
		}
	}
	public void SetAccInfo(bool pIsLocked, int pSerial,int pCharNumber)
	{
		// With vUseAccSerial set, pSerial is read as the serial of a player-owned accessory;
		// otherwise the same number is passed on as a spec-table id.
		if (vUseAccSerial) {
			SetMyAccInfo (pIsLocked, pSerial, pCharNumber);
		} else {			
			SetOtherAccInfo (pIsLocked, pSerial, pCharNumber);
		}
	}

	private void SetMyAccInfo(bool pIsLocked,int pSerial,int pCharNumber){

		aUserAcc = GameManager.main.vUserData.GetAcc(pSerial);

		if(aUserAcc != null)
		{
			CheckInitialized();

			mAccItem.gameObject.SetActive(true);

			mAccItem.SetUserAcc(aUserAcc);
			mAccItem.ShowGradeEffect();


	
			if(vMark)
			{
				vMark.SetActive(false);
			}
		}
		else
		{
			// The item exists only after a first successful display, so an empty slot may have
			// nothing to hide yet.
			if(mAccItem != null)
			{
				mAccItem.gameObject.SetActive(false);
			}

			if(vMark)
			{
				var vUserData = GameManager.main.vUserData;
				// The mark shows only when the slot is unlocked and the user has some accessory
				// for this part and character that can be equipped.
				vMark.SetActive(!pIsLocked && vUserData.HasEquippableAcc(vParts,pCharNumber));
			}
		}   
	}
	private void SetOtherAccInfo(bool pIsLocked,int pAccId,int pCharNumber){
		
		var tAccSpec = CSVTableSingleton<JumpAccSpecTable>.get.GetSpec(pAccId);

		// An unknown id clears the spec on an existing item, but does not allocate one when there
		// is none.
		if (tAccSpec == null) {
			if(mAccItem != null)
			{
				mAccItem.SetAccSpec(null);
			}

			return;
		}
		CheckInitialized();

		mAccItem.gameObject.SetActive(true);
	
		mAccItem.SetAccSpec(tAccSpec);

		mAccItem.ShowGradeEffect();

	}

	void CheckInitialized()
	{
		if(mAccItem == null) {
			ButtonMain mButton = GetComponent<ButtonMain>();

			// The item goes under the button's target image when a ButtonMain is present,
			// otherwise under this object.
			Transform m_parent = mButton == null? this.transform: mButton.vTargetButtonImg.transform;
				
			mAccItem = AccItemPool.Allocate(m_parent);

			mAccItem.transform.localPosition = new Vector3(0f, -1f, 0f);
			mAccItem.transform.localScale = new Vector3(vAccItemScale, vAccItemScale, vAccItemScale);

			mAccItem.SetNotClickable();
		}
	}
}
