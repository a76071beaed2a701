/*
 * Shows a notice panel only when the localizing language is Korean, and opens a configured URL
 * from that panel. In the shop variant, a shown notice also raises the scroll area's bottom offset
 * to 180. The offset is not reset when the notice is hidden.
 */
using UnityEngine;

public class CoolingOff : MonoBehaviour {
	public GameObject vCoolingOffObj;

	public RectTransform vScrollRect;

	public void UpdateShopCoolingOff() {
		bool bCoolingOff = UpdateCoolingOff();
		if (vScrollRect != null) {
			if (bCoolingOff == true) {
				Vector2 aRectTransform = vScrollRect.offsetMin;
				aRectTransform.y = 180.0f;
				vScrollRect.offsetMin = aRectTransform;
			}
		}
	}

	public bool UpdateCoolingOff() {
		string lLocalizingLanguage = LocalizingTable.GetLocalizingLanguage();

		if (lLocalizingLanguage == LocalizingLanguage.Korean.ToString()) {
			vCoolingOffObj.SetActive(true);

			return true;
		}
		else {
			vCoolingOffObj.SetActive(false);
		}

		return false;
	}

	public void OnClickCoolingOffUrl() {
		Application.OpenURL(GameConfig.@get.aEvsavoCoolingOffUrl);
	}
}
