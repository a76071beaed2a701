// The Loading scene (FLOW.md §1.3, §1.7): the GameManager object with its child managers pointed at this machine,
// LoadingControl with its login popup and the Korean terms popup (its toggles and all-agree button; the terms from
// src/Resources/Clause), StoryLoadingActor,
// and the DDOL roots the loading and login use.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// The HTTP base URL the game is pointed at (GameHttpNetwork.vLocalServerUrl); a test sets its server's free port here.
	public static string sServerUrl = "http://127.0.0.1:38400/";

	static void Loading()
	{
		AssetManager lAssets = Root<AssetManager>("AssetManager");
		lAssets.vIsResourceMode = true;
		Engine.Fill(lAssets.gameObject);
		lAssets.vAssetBundleLoader.vAssetBundleInfos = new[] { Bundle("Prefabs0"), Bundle("Sounds0"), Bundle("Images0") };

		GameManager lManager = Root<GameManager>("GameManager");
		Engine.Fill(lManager.gameObject);
		lManager.vHttpNetwork.vConnectionServer = GameHttpNetwork.ConnectionServer.PVPLocal;
		lManager.vHttpNetwork.vLocalServerUrl = sServerUrl;
		lManager.vPatchMgr.vUseClientTable = true;
		Object.DestroyImmediate(lManager.vTutorialMgr.aActiveTutorial.gameObject);
		Transform lPlatforms = lManager.vGamePlatform.transform;
		Part<GameGuest>(lPlatforms.gameObject, "GameGuest");
		GameFaceBook lFaceBook = Part<GameFaceBook>(lPlatforms.gameObject, "GameFaceBook");
		lFaceBook.vLinkURL = lFaceBook.vLinkPrevImageURL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME";
		Part<GameBot>(lPlatforms.gameObject, "GameBot");

		Root<SoundManager>("SoundManager");
		Root<PopUpManager>("PopUpManager");
		EventSystem lEvents = Root<EventSystem>("EventSystem");
		lEvents.gameObject.AddComponent<EventSystemControl>().eventSystem = lEvents;
		Part<NetworkStatus>(Root<Canvas>("Canvas").gameObject, "NetworkStatus");

		LoadingControl lLoading = Root<LoadingControl>("LoadingControl");
		lLoading.vLoginPopUpObject = Part(lLoading.gameObject, "LoginPopUp");
		Button(lLoading.vLoginPopUpObject, "GuestButton", lLoading.OnLoginGuest);
		Button(lLoading.vLoginPopUpObject, "FaceBookButton", lLoading.OnLoginFaceBook);
		Button(lLoading.vLoginPopUpObject, "QuitButton", lLoading.QuitGame);
		Button(lLoading.vLoginPopUpObject, "SingleVersionButton", lLoading.OnClickOffLine_SingleVersion);
		lLoading.vLoginPopUpObject.SetActive(false);
		lLoading.vEulaTextAsset = (TextAsset)Resources.Load("Clause/Eula", typeof(TextAsset));
		lLoading.vPrivacyPolicyTextAsset = (TextAsset)Resources.Load("Clause/PrivacyPolicy", typeof(TextAsset));
		Engine.Fill(lLoading.gameObject);
		Button(lLoading.vClauseAgreePopup.gameObject, "AllAgreeButton", lLoading.vClauseAgreePopup.OnClickAllAgree);
		lLoading.vClauseAgreePopup.gameObject.SetActive(false);
		lLoading.vPushStateInfo.gameObject.SetActive(false);
		Root<StoryLoadingActor>("StoryLoadingActor");
	}

	static AssetBundleLoader.AssetBundleInfo Bundle(string pName)
	{
		return new AssetBundleLoader.AssetBundleInfo { vName = pName, vProjectFolder = pName };
	}
}
