/*
 * A popup that logs an analytics event, opens the page held in vAOSStoreURL, then closes itself
 * through PopUpManagerObject.OnClickDestroy. Both URL fields can be set per instance in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvalPopup : PopUpManagerObject {
	public string vIOSStoreURL = "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8";
	public string vAOSStoreURL = "market://details?id=YOUR_PACKAGE_NAME";

	// Use this for initialization
	private void Awake() {
	}

	private void Start() {
	}

	// Update is called once per frame
	private void Update() {
	}

	public void OnClickGoToAppStore() {
		Logger.Log("OnClickGoToAppStore - " + this);

		GameManager.main.vAnalytics.LogEvalPopupClick();

		Application.OpenURL(vAOSStoreURL);

		this.OnClickDestroy();
	}
}
