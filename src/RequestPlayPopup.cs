/*
 * Runs the waiting popup for a friend match request and reacts to the reply. RequestPlay fills in
 * the friend's portrait, flag and invitation text, picks a random unlocked character and sends the
 * match request. It then registers the popup as an alarm executor and starts a 50 second countdown
 * that Update displays. When the reply arrives as an alarm, ExecuteAlarm closes the popup through
 * OnCancelRequest. It then either shows a rejection message or sets up the match and starts the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;


public class RequestPlayPopup : PopUpManagerObject, IGameAlarmExecutor
{
    /************************************************
    inspector
	************************************************/
    public RawImage vPortrait;
    public Image vFlag;
    public Text vTextRequestPlay;
    public Text vRemainTime;


    /************************************************
    member
	************************************************/
	private int mTimeOutMilliSeconds;
    private bool mStartTimeOut;
    private bool mIsTimeOut;
    private bool mExecuteEnabled;
    private bool mCanExecute;


    /************************************************
    property
	************************************************/
    public GameUserData.GameUserFriend aGameUserFriend { get; private set; }



    public GameAlarm.ALARM_TYPE aAlarmType
    {
        get { return GameAlarm.ALARM_TYPE.Result_Friend_Match; }
    }

    public bool aEnabled
    {
        get { return mExecuteEnabled; }
    }
    public bool aCanExecute
    {
        get { return mCanExecute; }
    }



	/************************************************
	MonoBehavior function
	************************************************/
	void Awake()
	{
		if (vPortrait == null)
			Logger.LogError("vPortrait is empty - " + this);

        if (vFlag == null)
            Logger.LogError("vFlag is empty - " + this);

        if (vTextRequestPlay == null)
            Logger.LogError("vTextRequestPlay is empty - " + this);

        if (vRemainTime == null)
            Logger.LogError("vRemainTime is empty - " + this);



        mTimeOutMilliSeconds = 50 * 1000;
		mStartTimeOut = false;
        mIsTimeOut = false;
        mExecuteEnabled = false;
        mCanExecute = false;
    }

    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
	void Update()
	{
        if (mStartTimeOut == false || mIsTimeOut == true)
			return;

		// The frame time is truncated to whole milliseconds, so a 16.7 ms frame subtracts 16.
		mTimeOutMilliSeconds -= (int)(Time.deltaTime * 1000);
        
        // Once the count goes below zero it is clamped to 0, and mIsTimeOut stops further updates.
        // The label keeps the last value drawn.
        if (mTimeOutMilliSeconds < 0)
        {
            mTimeOutMilliSeconds = 0;
            mIsTimeOut = true;
            return;
        }

        int lRemainSec = mTimeOutMilliSeconds / 1000;

        // Minutes are always written as 00, which covers the 50 second range; 49,999 ms remaining
        // shows as 00:49.
        vRemainTime.text = string.Format("{0:D2}:{1:D2}", 0, lRemainSec);		
    }



	/************************************************
    바인딩 function
    ************************************************/
    public void OnCancelRequest()
	{
		Logger.Log("OnCancelRequest");
        
        GameSocketNetwork.main.Request_CancelFriendMatch();
        mCanExecute = false;
        mExecuteEnabled = false;
        // Destroy takes effect at the end of the frame, so code after this call in the same frame
        // still runs.
        Destroy(gameObject);
	}



    /************************************************
    Network function
	************************************************/
    public void RequestPlay(GameUserData.GameUserFriend pGameUserFriend)
    {
        aGameUserFriend = pGameUserFriend;

        Logger.Log("RequestPlay - " + aGameUserFriend.vNickname);

        DownloadProfileImage lProfileDownloader = vPortrait.gameObject.GetComponent<DownloadProfileImage>();
        lProfileDownloader.SetProfileData(aGameUserFriend.vPlatformID, GamePlatform.ConvertPlatformType(aGameUserFriend.vPlatform), string.Empty);

        vTextRequestPlay.text = string.Format(LocalizingTable.get.GetLocalizingText("Popup_Request_Play_Info"), string.Format("<color=#BC9880FF>{0}</color>", aGameUserFriend.vNickname));
        vFlag.sprite = Spawner.sGetCountryIcon(aGameUserFriend.vLocale);

        // The character is chosen at random from the unlocked ones and sent with the request. It
        // is picked again at random if the match is accepted.
        GameManager.main.vUserData.SetPlayerCharacter(GameManager.main.vUserData.GetUnlockedCharacterRandom());
        GameSocketNetwork.main.Request_FriendMatch(pGameUserFriend.vUserID, GameManager.main.vUserData.aPlayerCharacter);

        RegistAlarm();

        mStartTimeOut = true;
    }

    public void RegistAlarm()
    {
        Logger.Log("RegistAlarm -" + this);

        mCanExecute = true;
        mExecuteEnabled = true;
        GameManager.main.vGameAlarm.RegistExecutor(this);
    }

    public void ExecuteAlarm(IGameAlarmData pGameAlarmData)
    {
        mCanExecute = false;

        ResultFriendMatchAlarm lResultFriendMatch = pGameAlarmData as ResultFriendMatchAlarm;
        // OnCancelRequest sends the cancel request and queues this popup for destruction before
        // the result is read. The popup therefore closes for both accepted and rejected replies.
        OnCancelRequest();

        // Any non-zero result is treated as a rejection; only 0 leads to the match setup below.
        if (lResultFriendMatch.aResult != 0)
        {
            string lMsg = string.Format(LocalizingTable.get.GetLocalizingText("Popup_Request_Play_Reject"), string.Format("<color=#BC9880FF>{0}</color>", aGameUserFriend.vNickname));
            CommonPopup.MessageBox(lMsg, null, UIPopupState.OK, UIPopupImageList.NONE, null, null, null, null);      
            
        }
        else
        {
			GameManager.main.vUserData.SetPlayerCharacter(GameManager.main.vUserData.GetUnlockedCharacterRandom());
			GameManager.main.vUserData.SetPlayerJumpMap(GameManager.main.vUserData.aFriendMatchJumpMapSpec);

			GameManager.main.SetFriendMatch(true, aGameUserFriend.vUserID);
            GameManager.main.StartGame();
        }

        mCanExecute = true;
    }
}
