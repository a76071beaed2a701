/*
 * Shows quest achievement notices one after another when the game alarm system hands it a quest
 * alarm. RegistAlarm marks the executor enabled and ready and registers it with the alarm manager.
 * ExecuteAlarm then starts a coroutine that reuses a single notice object for each quest in the
 * alarm. aCanExecute is false while that coroutine runs, which tells the alarm side that a
 * sequence is still on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestNotice : MonoBehaviour, IGameAlarmExecutor
{
    public GameObject vNotice;
    public AudioClip vAudioComplete;

    private bool mExecuteEnabled;
    private bool mCanExecute;



    public GameAlarm.ALARM_TYPE aAlarmType
    {
        get { return GameAlarm.ALARM_TYPE.Quest_Achievement; }
    }

    public bool aEnabled
    {
        get { return mExecuteEnabled; }
    }
    public bool aCanExecute
    {
        get { return mCanExecute; }
    }



    public void ExecuteAlarm(IGameAlarmData pGameAlarmData)
    {
        Logger.Log("ExecuteAlarm - " + this);

        QuestNoticeAlarm lQuestNoticeAlarm = pGameAlarmData as QuestNoticeAlarm;

        StartCoroutine(_ShowNotice(lQuestNoticeAlarm));
    }



	/************************************************
    class public function	
    ************************************************/
    public void RegistAlarm()
    {
        Logger.Log("RegistAlarm -" + this);

        mExecuteEnabled = true;
        mCanExecute = true;

        GameManager.main.vGameAlarm.RegistExecutor(this);
    }



	/************************************************
    MonoBehavior function	
    ************************************************/
    void Awake()
	{

		if (vNotice == null)
			Logger.LogError("vNoticeAnimator is empty - " + this);

        if (vAudioComplete == null)
            Logger.Log("vAudioComplete is empty - " + this);



        // Starts hidden and unregistered, so nothing shows until RegistAlarm and a later
        // ExecuteAlarm.
        vNotice.SetActive(false);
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

	}

    
    void OnDestroy()
    {
        mExecuteEnabled = false;
        mCanExecute = false;
    }


	/************************************************
    Unity GameObject function	
    ************************************************/
    IEnumerator _ShowNotice(QuestNoticeAlarm pQuestNoticeAlarm)
    {
        mCanExecute = false;

        List<JumpQuestSpec> lQuestList = pQuestNoticeAlarm.aGameUserQuests;

        // Each quest takes about 3.7 seconds: 0.2 s before the notice appears, 1.5 s until the
        // completion sound, then 2.0 s before it hides again. With an empty quest list the loop is
        // skipped and execution is allowed again at once.
        for (int i = 0; i < pQuestNoticeAlarm.aGameUserQuests.Count; ++i)
        {
			yield return new WaitForSeconds(0.2f);

            QuestNoticeAchievement lQuestNotice = vNotice.GetComponentInChildren<QuestNoticeAchievement>(true);
            lQuestNotice.Init(pQuestNoticeAlarm.aGameUserQuests[i]);
            vNotice.SetActive(true);

            yield return new WaitForSeconds(1.5f);

            SoundManager.main.PlayFx(vAudioComplete);

            yield return new WaitForSeconds(2.0f);

            vNotice.SetActive(false);
        }

        mCanExecute = true;
    }
}
