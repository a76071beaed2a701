/*
 * Builds and drives a confirmation popup for paying or receiving a currency. PayMessageBox
 * instantiates the prefab from Resources, fills its texts, icons and value colour, and stores two
 * callbacks. The action and cancel buttons destroy the popup and then run the matching callback,
 * and a base close also runs the cancel callback. StartNumberAction is a coroutine that animates a
 * text value after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PayPopup : PopUpManagerObject
{
	public Text vTitle;
	public Text vMessage;
	public Text vCurrent;
	public Text vPay;
	public Text vCurrentValue;
	public Text vPayValue;
	public Text vActionText;
	public Image[] vIcons;
	public Sprite[] vPayIconSprites;

	System.Action mOnClickActionDelegate;
	System.Action mOnClickCancelDelegate;

	public static PayPopup PayMessageBox(string pTitle, string pMessage, string pCurrent, string vPay, string vActionText, GiftItem.GIFT_TYPE pPayType, int pCurrentValue, int pPayValue, System.Action pOkDelegate, System.Action pCancelDelegate=null)		
	{
		GameObject payPopupPrefab = Resources.Load("Prefabs0/Popup/Popup_Pay") as GameObject;
		PayPopup payPopup = Instantiate(payPopupPrefab).GetComponent<PayPopup>();
		payPopup.vTitle.text = pTitle;
		payPopup.vMessage.text = pMessage;
		payPopup.vCurrent.text = pCurrent;
		payPopup.vPay.text = vPay;
		payPopup.vActionText.text = vActionText;
		// N0 adds group separators and no decimals, e.g. 1500 becomes "1,500" in a culture that
		// groups with commas. Only positive pay values also get a leading plus sign, and zero
		// takes the same colour as positive values.
		payPopup.vCurrentValue.text = pCurrentValue.ToString("N0");
		payPopup.vPayValue.text = pPayValue.ToString("N0");
		if( pPayValue > 0 )
			payPopup.vPayValue.text = "+" + payPopup.vPayValue.text;
		payPopup.vPayValue.color = (pPayValue >= 0) ? new Color32(0xFF, 0xC6, 0x00, 0xFF) : new Color32(0xFF, 0x6F, 0x72, 0xFF);
		payPopup.mOnClickActionDelegate = pOkDelegate;
		payPopup.mOnClickCancelDelegate = pCancelDelegate;

		for(int i=0; i<payPopup.vIcons.Length; ++i)
		{
			// Every icon shows the same sprite, picked by the pay type's enum value, so
			// vPayIconSprites must be ordered to match GiftItem.GIFT_TYPE.
			payPopup.vIcons[i].sprite = payPopup.vPayIconSprites[(int)pPayType];
		}

		return payPopup;
	}

	public void OnClickAction()
	{
		Destroy(gameObject);
		if( mOnClickActionDelegate != null )
			mOnClickActionDelegate();
	}

	public void OnClickCancel()
	{
		Destroy(gameObject);			
		if( mOnClickCancelDelegate != null )
			mOnClickCancelDelegate();
	}

	public override void OnClickDestroy ()
	{
		base.OnClickDestroy();
		if( mOnClickCancelDelegate != null )
			mOnClickCancelDelegate();
	}


	public IEnumerator StartNumberAction(Text pTextUI, int pStartValue, int pEndValue, float pDelay, string pSoundName)
	{
		yield return new WaitForSeconds(pDelay);

		NumberAction lNumberAction = pTextUI.gameObject.AddComponent<NumberAction>();
		lNumberAction.Init(pStartValue, pEndValue, null);

		if( !string.IsNullOrEmpty(pSoundName) )
		{
			AudioClip lAudioClip = SoundManager.main.LoadSound(AssetManager.@get.CreateAssetKey("Sounds0", pSoundName));
			// If the clip does not load, no sound plays, but the number animation still runs.
			if (lAudioClip)
			{
				SoundManager.main.PlayFx(lAudioClip);
			}
		}
	}
}
