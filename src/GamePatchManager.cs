/*
 * Checks for server maintenance and app version against a patch server, then loads every data
 * table, downloading newer encrypted table files and caching them in PlayerPrefs. Awake picks the
 * patch root URL and the app version key from the connection server, then loads the client version
 * table. It prefers a stored PlayerPrefs copy unless the built-in copy is newer. LoadDataTable
 * reads mServerVersionInfo, so CheckVersionInfo must fill it before StartLoadDataTable runs.
 * LoadCSVText then serves a cached patched table when one exists, and falls back to the built-in
 * resource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

public class GamePatchManager : MonoBehaviour
{
	/// <summary>
	/// Supplies the built-in encrypted version string and the decryption key. It must be assigned
	/// before Awake, because LoadPlayerPrefVersion reads it there.
	/// </summary>
	public GameVersionConfig	vVersionConfig		= null;
	/// <summary>
	/// When true, the maintenance check, the server version check and all downloads are skipped.
	/// Awake keeps it only for PVPLocal and PVPLocalDev.
	/// </summary>
	public bool					vUseClientTable		= false;

	/// <summary>
	/// The version table that backs local data: the built-in table, the PlayerPrefs copy, or the
	/// server table after a table update.
	/// </summary>
	private VersionInfo			mClientVersionInfo	= null;
	/// <summary>
	/// Set by RequestServerVersionInfo. It stays null until that request finishes, and after a
	/// failed one.
	/// </summary>
	private VersionInfo			mServerVersionInfo	= null;

	private string				mServerPatchRootUrl = string.Empty;
	/// <summary>
	/// The patch root plus the app version with its last three characters cut. For example,
	/// "1.05.12" gives root + "1.05/".
	/// </summary>
	private string				mServerPatchVersionUrl = string.Empty;

	private const string		cDevelopPatchFolderUrl = "https://patch-dev.game.example/jumparena/";
	private const string		cLivePatchFolderUrl = "https://patch.game.example/jumparena/";

	/// <summary>
	/// Built as "Android_" plus the enum name, for example "Android_PVPLive". Awake does this
	/// before LoadPlayerPrefVersion because that method indexes version tables by this key.
	/// </summary>
	private string				mAppVersionKey		= string.Empty;

	/// <summary>
	/// PlayerPrefs key holding the encrypted server version table after at least one table was
	/// downloaded.
	/// </summary>
	private const string		cVersionPlayerPrefKey = "GameVersion";
	/// <summary>
	/// Appended to each data file name to form its download URL.
	/// </summary>
	private const string		cFileExtension = ".nwa";

	///----------------------------------------------------------------------------
	/// Initialize
	///----------------------------------------------------------------------------
	void Awake()
	{
		// Any server other than the two local ones forces the remote patch path.
		if( GameManager.main.vHttpNetwork.vConnectionServer != GameHttpNetwork.ConnectionServer.PVPLocal && GameManager.main.vHttpNetwork.vConnectionServer != GameHttpNetwork.ConnectionServer.PVPLocalDev )
			vUseClientTable = false;

		// 인증서 체크
		ServicePointManager.ServerCertificateValidationCallback = _ServerCertificateValidationCallback;
        
		// App 버전 딕셔너리의 키
		mAppVersionKey = "Android_";
		// PVPLocalDev shares PVPLocal's entry in the version table.
		if( GameManager.main.vHttpNetwork.vConnectionServer == GameHttpNetwork.ConnectionServer.PVPLocalDev )
			mAppVersionKey += GameHttpNetwork.ConnectionServer.PVPLocal;
		else
			mAppVersionKey += GameManager.main.vHttpNetwork.vConnectionServer;

		// 버전 정보 로드
		mServerPatchRootUrl = string.Empty;
		// The develop and local servers share the develop folder. Any unlisted server leaves the
		// root empty and only logs.
		switch( GameManager.main.vHttpNetwork.vConnectionServer )
		{
			case GameHttpNetwork.ConnectionServer.PVPLive:
				mServerPatchRootUrl = cLivePatchFolderUrl;
				break;
			case GameHttpNetwork.ConnectionServer.PVPDevelop:
			case GameHttpNetwork.ConnectionServer.PVPLocal:
			case GameHttpNetwork.ConnectionServer.PVPLocalDev:
				mServerPatchRootUrl = cDevelopPatchFolderUrl;
				break;
			default:
				Logger.Log("Invalid Version URL");
				break;
		}

		string appVersion = Application.version;
		mServerPatchVersionUrl = string.Format("{0}{1}/", 
												mServerPatchRootUrl,
												appVersion.Remove(appVersion.Length-3));
		
		// Runs last because it needs mAppVersionKey.
		LoadPlayerPrefVersion();
	}

	///----------------------------------------------------------------------------
	/// 서버점검 정보 체크
	///----------------------------------------------------------------------------
	public void CheckMaintenanceInfo(Action pCallback)
	{
		// In local-table mode maintenance is never checked.
		if( vUseClientTable )
		{
			pCallback();
			return;
		}

		// onMaintenance is true only when the popup closed while the window was still open. In
		// that case the server's "maintenance" request, sent with this device's id, decides
		// whether startup goes on.
		StartCoroutine(RequestMaintenanceInfo((onMaintenance) =>
		{
			if( onMaintenance )
			{
				WWWForm lForm = new WWWForm();
				lForm.AddField("udid", SystemInfo.deviceUniqueIdentifier);
				StartCoroutine(
					GameManager.main.vHttpNetwork.vHttpConnector.Request(lForm, "maintenance", (HttpConnector.OnResponseDelegate)delegate(Dictionary<string, object> result, HttpConnector.ErrorCode err)
                {
                    if (err != HttpConnector.ErrorCode.None)
                        Application.Quit();

                    // Only an errcode equal to SUCCESS continues startup. A missing errcode or any
                    // other value quits.
                    if (result.ContainsKey("errcode") && int.Parse(result["errcode"].ToString()) == (int)ErrorCode.SUCCESS)
                        pCallback();
                    else
                        Application.Quit();
                })
					);
			}
			else
				pCallback();
		}));
	}

	///----------------------------------------------------------------------------
	/// 버전 체크
	///----------------------------------------------------------------------------
	public void CheckVersionInfo(Action pCallback)
	{
		if( vUseClientTable )
		{
			// In local-table mode the client table doubles as the server table, so no update or
			// review branch can trigger.
			mServerVersionInfo = mClientVersionInfo;
			pCallback();
			return;
		}

		StartCoroutine(RequestServerVersionInfo((success) =>
		{
			// A failed request, or a table without this app key, shows an error popup that quits
			// instead of comparing versions.
			if( !success || mServerVersionInfo == null || !mServerVersionInfo.vAppVersions.ContainsKey(mAppVersionKey) || !mClientVersionInfo.vAppVersions.ContainsKey(mAppVersionKey) )
			{
				NoticeErrorAppQuit();
				return;
			}

			string[] lAppVersion = mServerVersionInfo.vAppVersions[mAppVersionKey].Split('.');
			string[] lClientVersion = mClientVersionInfo.vAppVersions[mAppVersionKey].Split('.');
			// Major and minor parts are packed as major*10000 + minor*100. For example, server
			// "1.5.3" gives 10500 and client "1.4.9" gives 10400, which forces an update.
			int lAppVersionNum = int.Parse(lAppVersion[0]) * 10000 + int.Parse(lAppVersion[1]) * 100;
			int lClientVersionNum = int.Parse(lClientVersion[0]) * 10000 + int.Parse(lClientVersion[1]) * 100;

			// 외부 업데이트 필요
			if( lAppVersionNum > lClientVersionNum )
			{
				NoticeForceUpdate();
			}
			// 심사팝업
			else if( lAppVersionNum + int.Parse(lAppVersion[2]) < lClientVersionNum + int.Parse(lClientVersion[2]) )
			{
				if( GameManager.main.vHttpNetwork.vConnectionServer == GameHttpNetwork.ConnectionServer.PVPLive )
					GameManager.main.vHttpNetwork.ChangeConnectionServer(GameHttpNetwork.ConnectionServer.PVPReview);
				pCallback();
			}
			// 패치 후 시작
			else
			{
				// Same major and minor, with the client patch not ahead: startup continues and
				// table patching follows.
				pCallback();
			}
		}));
	}


	///----------------------------------------------------------------------------
	/// 데이터테이블 로드
	///----------------------------------------------------------------------------
	public void StartLoadDataTable(Action<int, int> pProgressCallback)
	{
		StartCoroutine(_StartLoadDataTable(pProgressCallback));
	}



	public string LoadCSVText(string pTableName)
	{
		if( mClientVersionInfo != null )
		{
			// GetDataIndex returns -1 for tables absent from the client version table, which skips
			// the cache lookup.
			int lIndex = mClientVersionInfo.GetDataIndex(pTableName);
			if( lIndex != -1 )
			{
				string lPatchFile = GetPatchFileName(lIndex);

				if( PlayerPrefs.HasKey(lPatchFile) )
				{
					// Downloaded tables are cached still encrypted and are decrypted on every
					// read.
					return Decrypt(PlayerPrefs.GetString(lPatchFile));
				}
			}
		}

		// Fallback to the table bundled under Resources/Tables0. Returns null when neither source
		// has it.
		TextAsset lText = Resources.Load("Tables0/" + pTableName) as TextAsset;
		if( lText != null )
			return lText.text;

		return null;
	}



	///----------------------------------------------------------------------------
	/// App 버전 체크
	///----------------------------------------------------------------------------
	public bool IsLatestApp()
	{
		// Exact string match of the running app version against the server entry. It needs a prior
		// successful version check, since a null table or a missing key throws.
		return Application.version == mServerVersionInfo.vAppVersions[mAppVersionKey];
	}

	///----------------------------------------------------------------------------
	/// 서버 인증서 체크
	///----------------------------------------------------------------------------
	private bool _ServerCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		// Stays true unless a chain rebuild below fails.
		bool lHasOnlyWarnning = true;

		// A host-name mismatch or a missing certificate is rejected outright.
		if( (sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None )
			return false;

		if( sslPolicyErrors != SslPolicyErrors.None )
		{
			// Every chain status other than an unknown revocation state triggers a full rebuild
			// with online revocation checks over the entire chain. A chain whose only problems are
			// unknown revocation states is accepted.
			for( int i=0; i<chain.ChainStatus.Length; ++i )
			{
				if( chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown )
				{
					// servicepoint에서 인증서를 가져와서 각각 설정해줘야 한다 가장 상위 버전은 RevocationMode.Online, RevocationFlag.EntireChain
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
					chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
					// Allows one minute to fetch revocation data.
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);	
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

					bool lValidation = chain.Build((X509Certificate2)certificate);

					if( !lValidation ) lHasOnlyWarnning = false;
				}
			}
		}

		return lHasOnlyWarnning;
	}

	///----------------------------------------------------------------------------
	/// PlayerPref 버전 로드
	///----------------------------------------------------------------------------
	private void LoadPlayerPrefVersion()
	{
		// The built-in table is loaded first and kept if there is no stored copy or the stored
		// copy is discarded.
		mClientVersionInfo = new VersionInfo(Decrypt(vVersionConfig.vVersionStr), vVersionConfig.vVersionStr);

        if (!PlayerPrefs.HasKey(cVersionPlayerPrefKey))
            return;

        string lEncryptedPlayerPrefVersionStr = PlayerPrefs.GetString(cVersionPlayerPrefKey);
        VersionInfo lPlayerPrefVersionInfo = new VersionInfo(Decrypt(lEncryptedPlayerPrefVersionStr), lEncryptedPlayerPrefVersionStr);

        string[] lClientAppVersion = mClientVersionInfo.vAppVersions[mAppVersionKey].Split('.');
        string[] lPlayerPrefAppVersion = lPlayerPrefVersionInfo.vAppVersions[mAppVersionKey].Split('.');

        // Compares the three version parts left to right. For example, built-in 1.05.12 against
        // stored 1.05.10 finds 12 > 10 at the third part, so the stored table and every cached
        // dataNNN entry it lists are deleted.
        for( int i=0 ; i<3 ; ++i )
        {
            if (int.Parse(lClientAppVersion[i]) > int.Parse(lPlayerPrefAppVersion[i]))
            {
                PlayerPrefs.DeleteKey(cVersionPlayerPrefKey);
				foreach(KeyValuePair<string, VersionInfo.DataTableVersion> pair in lPlayerPrefVersionInfo.vDataVersions)
				{
					PlayerPrefs.DeleteKey(GetPatchFileName(pair.Value.vIndex));
				}				
                return;
            }
        }

		// The stored table, written after earlier downloads, becomes the client table so those
		// tables are not fetched again.
		mClientVersionInfo = lPlayerPrefVersionInfo;
	}

	///----------------------------------------------------------------------------
	/// 시리얼 복호화
	///----------------------------------------------------------------------------
	private string Decrypt(string pEncryptedStr)
	{
		// Every encrypted payload here, built-in or downloaded, uses the one key from
		// vVersionConfig.
		return StringEncryption.Decrypt(pEncryptedStr, vVersionConfig.aEncryptKey);
	}

	///----------------------------------------------------------------------------
	/// 서버점검 정보 요청
	///----------------------------------------------------------------------------
	private IEnumerator RequestMaintenanceInfo(Action<bool> pCompleteCallback)
	{
		// maintenance.txt sits at the patch root and is read as "start,end".
		string lUrl = mServerPatchRootUrl + "maintenance.txt";
		WWW lWWW = new WWW(lUrl);
		yield return lWWW;

		// A missing or empty file means no maintenance.
		if( lWWW.error != null || string.IsNullOrEmpty(lWWW.text) )
		{
			pCompleteCallback(false);
			yield break;
		}

		String text = lWWW.text;
		if( string.IsNullOrEmpty(text) )
		{
			pCompleteCallback(false);
			yield break;
		}

		string[] lTimeStr = text.Split(',');
		// Both times are compared with UtcNow, so the file's times are read as UTC. Text without a
		// comma throws at lTimeStr[1].
		DateTime lStartTime = DateTime.Parse(lTimeStr[0]);
		DateTime lEndTime = DateTime.Parse(lTimeStr[1]);
		DateTime lUtcNow = DateTime.UtcNow;
		if( lUtcNow >= lStartTime && lUtcNow <= lEndTime ) // 점검 중이면
		{
			// The notice file is optional. Without it the popup uses the localized default text.
			WWW lWWWNotice = new WWW(mServerPatchRootUrl + "maintenance_notice.txt");
			yield return lWWWNotice;

			List<string> lNoticeList = null;
			if( lWWWNotice.error == null && !string.IsNullOrEmpty(lWWWNotice.text) )
			{
				lNoticeList = LoadMaintenanceNotice(lWWWNotice.text);
			}

			// One handler quits. The other reports maintenance only if the end time has not yet
			// passed. A popup closed after the window therefore lets the caller continue normally.
			CommonPopup lPopup = CommonPopup.MessageBox(string.Empty, null, UIPopupState.CANCEL, UIPopupImageList.WARNING, null,
															delegate(UIPopupState state)
															{
																Application.Quit();
															},
															delegate(UIPopupState state)
															{
																pCompleteCallback(DateTime.UtcNow <= lEndTime);
															});

			StartCoroutine(UpdateMaintenanceTimer(lPopup, lEndTime, lNoticeList));
		}
		else
		{
			pCompleteCallback(false);
		}
	}

	private IEnumerator UpdateMaintenanceTimer(CommonPopup pPopup, DateTime pEndTime, List<string> pNoticeList)
	{
		// Fixed negative spacing applied to the popup's layout group before the text is set.
		pPopup.GetComponentInChildren<VerticalLayoutGroup>().spacing = -50;

		string lNotice = string.Empty;
		// Notice rows are indexed by the current language's enum value. A missing row falls back
		// to the default message.
		if( pNoticeList != null && pNoticeList.Count > (int)LocalizingTable.@get.aLanguage )
		{
			lNotice = pNoticeList[(int)LocalizingTable.@get.aLanguage];
		}

		string lMessage;
		if( string.IsNullOrEmpty(lNotice) )
			lMessage = LocalizingTable.@get.GetLocalizingText("Maintenance_Notice");
		else
			lMessage = lNotice + "\n" + LocalizingTable.@get.GetLocalizingText("Maintenance_Remain");

		while(true)
		{
			// Stops when the popup is destroyed or hidden.
			if( pPopup == null || !pPopup.gameObject.activeSelf )
				yield break;

			// The window ended while the popup was still up, so the app quits.
			if( pEndTime < DateTime.UtcNow )
			{
				Application.Quit();
				yield break;
			}

			TimeSpan ts = pEndTime - DateTime.UtcNow;
			// The remaining span is formatted through a DateTime. For example, 1 h 2 m 3 s shows
			// as "01:02:03".
			pPopup.vMessageLabel.text = string.Format(lMessage, new DateTime(ts.Ticks).ToString("HH:mm:ss"));

			// Refreshes once per frame.
			yield return null;
		}
	}

	private List<string> LoadMaintenanceNotice(string pText)
	{
		List<string> lNoticeList = new List<string>();

		CSVObject lCSVObject = new CSVObject();
		// Row i holds the notice for language index i in its first column. Literal "\n" sequences
		// become real newlines.
		lCSVObject.LoadCSV(pText, -1);

		int lRowCount = lCSVObject.RowNum;

		for( int i=0; i<lRowCount; ++i )
		{
			string lMessage = lCSVObject.Get(i, 0);
			lMessage = lMessage.Replace("\\n", "\n");
			lNoticeList.Add(lMessage);
		}

		return lNoticeList;
	}

	private IEnumerator RequestServerVersionInfo(Action<bool> pCompleteCallback)
	{
		// Cleared first so a failed request leaves null, which CheckVersionInfo treats as an
		// error.
		mServerVersionInfo = null;

		if( vUseClientTable )
		{
			mServerVersionInfo = mClientVersionInfo;
			pCompleteCallback(true);
			yield break;
		}

		// The version file sits at the patch root, not in the app version folder.
		string lVersionFileUrl = mServerPatchRootUrl + "version.nwa";

		WWW lWWW = new WWW(lVersionFileUrl);
		yield return lWWW;

		if( lWWW.error != null || string.IsNullOrEmpty(lWWW.text) )
		{
			pCompleteCallback(false);
			yield break;
		}

		string lVersionInfoString = Decrypt(lWWW.text);
		// The encrypted text is kept so _StartLoadDataTable can store it in PlayerPrefs unchanged.
		mServerVersionInfo = new VersionInfo(lVersionInfoString, lWWW.text);

		pCompleteCallback(true);
	}

	private void NoticeErrorAppQuit()
	{
		CommonPopup.MessageBox(LocalizingTable.@get.GetLocalizingText("PopUp_Login_Fail"), null,
								UIPopupState.OK, UIPopupImageList.WARNING, null,
								delegate
								{
									Application.Quit();
								});
	}

	private void NoticeForceUpdate()
	{
        CommonPopup.MessageBox(string.Empty, "PopUp_UpdateCompulsory_Info",
								UIPopupState.OK, UIPopupImageList.WARNING, null,
								delegate
								{
									// Opens the store page, then quits.
									Application.OpenURL( GameConfig.@get.aUpdateUrlAndroid );
                                    Application.Quit();
                                });
	}


	///----------------------------------------------------------------------------
	/// 데이터테이블 로드
	///----------------------------------------------------------------------------
	private IEnumerator LoadDataTable(DataTableJob pJob)
	{
		// Jobs with no table name, or a table absent from the client version table, just run their
		// delegate without any version check.
		if( vUseClientTable || string.IsNullOrEmpty(pJob.vTableName) || pJob.vIndex == -1 )
		{
			pJob.vOnLoadCSVDelegate();
			yield break;
		}

		VersionInfo lClientVersionInfo = mClientVersionInfo;
		VersionInfo lServerVersionInfo = mServerVersionInfo;

		// GetDataVersion returns -1 for an unknown table, so a table missing on the server is
		// never downloaded.
		int lClientVersion = lClientVersionInfo.GetDataVersion(pJob.vTableName);
		int lServerVersion = lServerVersionInfo.GetDataVersion(pJob.vTableName);

		// Only a strictly newer server version triggers a download.
		if( lClientVersion < lServerVersion )
		{
			yield return StartCoroutine(DownloadDataTable(pJob));
			if( pJob.vHasError )
			{
				// The delegate is skipped. _StartLoadDataTable sees vHasError and quits with a
				// popup.
				yield break;
			}
		}

		// Runs only after any download has been written to PlayerPrefs.
		pJob.vOnLoadCSVDelegate();
	}


	private IEnumerator DownloadDataTable(DataTableJob pJob)
	{
		string lPatchFileName = GetPatchFileName(pJob.vIndex);

		// For example, index 7 gives "<version folder>data007.nwa".
		string lDataUrl = mServerPatchVersionUrl + lPatchFileName + cFileExtension;

		WWW lWWW = new WWW(lDataUrl);
		yield return lWWW;

		if( lWWW.error != null || string.IsNullOrEmpty(lWWW.text) )
		{
			Logger.LogError("Cannot Download DataTable : " + pJob.vTableName);
			pJob.vHasError = true;
			yield break;
		}

		// Cached under the bare file name, still encrypted. LoadCSVText decrypts it on read.
		PlayerPrefs.SetString(lPatchFileName, lWWW.text);
		pJob.vIsVersionUp = true;
	}

	private string GetPatchFileName(int pDataIndex)
	{
		// Pads to three digits: 7 gives "data007", while 1234 stays "data1234".
		return string.Format("data{0:D3}", pDataIndex);
	}

	private IEnumerator _StartLoadDataTable(Action<int, int> pProgressCallback)
	{
		// Must be set before the jobs are built, because the DataTableJob constructor reads it.
		DataTableJob.sClientVersionInfo = mClientVersionInfo;

		List<DataTableJob> lJobList = new List<DataTableJob>();

		// A null name gives no index, so Config is created with no patch step.
		lJobList.Add(new DataTableJob(null,										delegate() { Config.CreateSingleton(); }));

		lJobList.Add(new DataTableJob(GameConfig.cCSVTablePath,				delegate() { GameConfig.CreateSingleton(); }));

		lJobList.Add(new DataTableJob(JumpAccSpecTable.cCSVTablePath,			delegate() { JumpAccSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpAccGachaSpecTable.cCSVTablePath,		delegate() { JumpAccGachaSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpAccGachaPageTable.cCSVTablePath,		delegate() { JumpAccGachaPageTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpBalanceItemSpecTable.cCSVTablePath,	delegate() { JumpBalanceItemSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpBalanceMovingPlatformSpecTable.cCSVTablePath,		delegate() { JumpBalanceMovingPlatformSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpBalancePlatformSpecTable.cCSVTablePath,		delegate() { JumpBalancePlatformSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpBoxRewardSpecTable.cCSVTablePath,		delegate() { JumpBoxRewardSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpBoxRewardPatternSpecTable.cCSVTablePath,		delegate() { JumpBoxRewardPatternSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpCharacterSpecTable.cCSVTablePath,		delegate() { JumpCharacterSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(CountrySpecTable.cCSVTablePath,				delegate() { CountrySpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpShopItemSpecTable.cCSVTablePath,		delegate() { JumpShopItemSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpFreeChargeSpecTable.cCSVTablePath,		delegate() { JumpFreeChargeSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpItemSpecTable.cCSVTablePath,			delegate() { JumpItemSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpMapSpecCharLimitTable.cCSVTablePath,	delegate() { JumpMapSpecCharLimitTable.CreateSingleton(); }));

		// The LocalizingTable singleton is created before the three jobs below call LoadTable on
		// it.
		lJobList.Add(new DataTableJob(LocalizingTable.cCSVTablePath,				delegate() { LocalizingTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(LocalizingTable.cCSVQuestTablePath,			delegate() { LocalizingTable.@get.LoadTable(LocalizingTable.cCSVQuestTablePath); }));
		lJobList.Add(new DataTableJob(LocalizingTable.cCSVAccessoryTablePath,		delegate() { LocalizingTable.@get.LoadTable(LocalizingTable.cCSVAccessoryTablePath); }));
		lJobList.Add(new DataTableJob(LocalizingTable.cCSVShopTablePath,			delegate() { LocalizingTable.@get.LoadTable(LocalizingTable.cCSVShopTablePath); }));
		lJobList.Add(new DataTableJob(LocalPushConfig.cCSVTablePath,				delegate() { LocalPushConfig.CreateSingleton(); }));

		lJobList.Add(new DataTableJob(JumpMapSpecTable.cCSVTablePath,			delegate() { JumpMapSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpMatchingEmoticonTable.cCSVTablePath,	delegate() { JumpMatchingEmoticonTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpQuestSpecTable.cCSVTablePath,			delegate() { JumpQuestSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpRandomBoxSpecTable.cCSVTablePath,		delegate() { JumpRandomBoxSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpSkillSpecTable.cCSVTablePath,			delegate() { JumpSkillSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradePriceCashSpecTable.cCSVTablePath,		delegate() { JumpUpgradePriceCashSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradePriceGoldSpecTable.cCSVTablePath,		delegate() { JumpUpgradePriceGoldSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradeCostumeSpecTable.cCSVTablePath,		delegate() { JumpUpgradeCostumeSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradeSkillValueSpecTable.cCSVTablePath,		delegate() { JumpUpgradeSkillValueSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradeUISpecTable.cCSVTablePath,		delegate() { JumpUpgradeUISpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpUpgradeCharValueSpecTable.cCSVTablePath,		delegate() { JumpUpgradeCharValueSpecTable.CreateSingleton(); }));

		lJobList.Add(new DataTableJob(JumpTutorialSpecTable.cCSVTablePath,		delegate() { JumpTutorialSpecTable.CreateSingleton(); }));
		lJobList.Add(new DataTableJob(JumpTutorialCharacterSpecTable.cCSVTablePath,		delegate() { JumpTutorialCharacterSpecTable.CreateSingleton(); }));

		bool lVersionUp = false;
		int lJobCount = lJobList.Count;
		// Loads one table per frame. After job i the callback gets (i, count), and at the end it
		// gets (count, count).
		for(int i=0 ; i<lJobCount ; ++i)
		{
			DataTableJob lJob = lJobList[i];

			yield return StartCoroutine(LoadDataTable(lJob));
			if( lJob.vHasError )
			{
				NoticeErrorAppQuit();
				yield break;
			}

			if( lJob.vIsVersionUp )
				lVersionUp = true;

			pProgressCallback(i, lJobCount);

			yield return null;
		}
		pProgressCallback(lJobCount, lJobCount);

		// If any table was downloaded, the whole server table is stored and becomes the client
		// table. Later comparisons then start from the server's versions.
		if( lVersionUp )
		{
			// 데이터테이블 버전을 올린다.
			PlayerPrefs.SetString(cVersionPlayerPrefKey, mServerVersionInfo.vEncryptedStr);
			mClientVersionInfo = mServerVersionInfo;
		}
	}








	/// <summary>
	/// Parses a decrypted version CSV. The first six rows map app keys to version strings, and the
	/// remaining rows map table names to versions.
	/// </summary>
	private class VersionInfo
	{
		public class DataTableVersion
		{
			public int		vIndex;
			public string	vTableName;
			public string	vVersion;
		}

		private const int cAppVersionCount = 6;

		public Dictionary<string, string> vAppVersions = new Dictionary<string, string>();
		public Dictionary<string, DataTableVersion> vDataVersions = new Dictionary<string, DataTableVersion>();

		public string vEncryptedStr = null;

		public VersionInfo(string pVersionInfoStr, string pEncryptedStr)
		{
			vEncryptedStr = pEncryptedStr;

			CSVObject lCSVObject = new CSVObject();
			lCSVObject.LoadCSV(pVersionInfoStr, 0);

			// DataSet is indexed [column, row], so dimension 1 counts rows.
			int lRowCount = lCSVObject.DataSet.GetLength(1);
			for( int i=0 ; i<lRowCount ; ++i )
			{
				string lKey = lCSVObject.DataSet[0, i];
				// Rows with an empty key are skipped but still consume an index.
				if( string.IsNullOrEmpty(lKey) )
					continue;

				if( i < cAppVersionCount )
				{
					vAppVersions[lKey] = lCSVObject.DataSet[1, i];
				}
				else
				{
					DataTableVersion lDataTableVersion = new DataTableVersion();
					// The data index is the row number minus six. For example, row 9 gives index
					// 3, which maps to "data003".
					lDataTableVersion.vIndex = i - cAppVersionCount;
					lDataTableVersion.vTableName = lKey;
					lDataTableVersion.vVersion = lCSVObject.DataSet[1, i];
					vDataVersions[lKey] = lDataTableVersion;
				}
			}
		}

		public int GetDataVersion(string pDataTableName)
		{
			if( vDataVersions.ContainsKey(pDataTableName) )
			{
				// The stored version string is parsed to an integer on each call.
				return int.Parse(vDataVersions[pDataTableName].vVersion);
			}

			// An unknown table logs and returns -1.
			Logger.LogError("GamePatchManager.GetDataVersion, Invalid Table : " + pDataTableName);
			return -1;
		}

		public int GetDataIndex(string pDataTableName)
		{
			if( vDataVersions.ContainsKey(pDataTableName) )
				return vDataVersions[pDataTableName].vIndex;

			return -1;
		}
	}

	/// <summary>
	/// One table load step, combining the table name, its data index and the delegate that builds
	/// its runtime table.
	/// </summary>
	private class DataTableJob
	{
		/// <summary>
		/// A static shared by all jobs, set by _StartLoadDataTable before any job is constructed.
		/// </summary>
		public static VersionInfo sClientVersionInfo = null;
		public int vIndex = -1;
		public string vTableName = null;
		/// <summary>
		/// Set by DownloadDataTable when the download fails or returns empty.
		/// </summary>
		public bool vHasError = false;
		/// <summary>
		/// Set after a successful download, which makes the run store the server version table.
		/// </summary>
		public bool vIsVersionUp = false;
		public string vText = null;
		public Action vOnLoadCSVDelegate;

		public DataTableJob(string pTableName, Action pOnLoadCSVDelegate)
		{
			if( pTableName != null )
			{
				vTableName = pTableName;
				// -1 when the client version table does not list the name. LoadDataTable then
				// skips patching.
				vIndex = sClientVersionInfo.GetDataIndex(pTableName);
			}

			vOnLoadCSVDelegate = pOnLoadCSVDelegate;
		}
	}
}
