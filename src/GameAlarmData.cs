/*
 * Defines the alarm payloads that GameAlarm queues, each fixing its ALARM_TYPE and whether it is
 * immediate, meaning GameAlarm discards it instead of holding it when its executors cannot all
 * run. Every concrete alarm hides its constructor behind a static NewInstance factory. The lobby
 * flow and button alarms are pooled in static dictionaries, so equal arguments return the same
 * shared instance, while the other factories allocate a new object per call.
 */
using UnityEngine;
using System.Collections.Generic;
public class GameAlarmData : IGameAlarmData {


	//! public property, function.
	private GameAlarm.ALARM_TYPE mAlarmType;
	private bool mImmediate;

	/// <summary>
	/// Keeps derived classes from skipping the type and immediate flag; they must chain to the
	/// protected constructor.
	/// </summary>
	private GameAlarmData () {
		
	}

	protected GameAlarmData (GameAlarm.ALARM_TYPE pAlarmType, bool pImmediate) {
		mAlarmType = pAlarmType;
		mImmediate = pImmediate;
	}

	public GameAlarm.ALARM_TYPE aAlarmType {
		get { return mAlarmType; }
	}

	public bool aImmediate{
		get { return mImmediate; }
	}

}

public class SystemNoticeAlarm : GameAlarmData {

	/// <summary>
	/// Not immediate, so a notice waits in the queue until every executor of its type can run.
	/// </summary>
	private SystemNoticeAlarm (string pNotice) : base(GameAlarm.ALARM_TYPE.System_Message, false) {
		aNotice = pNotice;
	}

	public string aNotice { get; private set;}

	public static IGameAlarmData NewInstance(string pNotice) {
		IGameAlarmData lTns = new SystemNoticeAlarm(pNotice);
		return lTns;
	}
	
}

public class RequestFriendMatchAlarm : GameAlarmData {
	
	/// <summary>
	/// Immediate, so a request that cannot be delivered at once is dropped rather than held.
	/// </summary>
	private RequestFriendMatchAlarm (string pTargetBribevelId) : base(GameAlarm.ALARM_TYPE.Request_Friend_Match,true) {
		aTargetBribevelId = pTargetBribevelId;
	}
	
	public string aTargetBribevelId { get; private set;}
	
	public static IGameAlarmData NewInstance(string pTargetBribevelId) {
		IGameAlarmData lTns = new RequestFriendMatchAlarm(pTargetBribevelId);
		return lTns;
	}
	
}

public class ResultFriendMatchAlarm : GameAlarmData {
	
	private ResultFriendMatchAlarm (string pTargetBribevelId, int pResult) : base(GameAlarm.ALARM_TYPE.Result_Friend_Match,true) {
		aTargetBribevelId = pTargetBribevelId;
		aResult = pResult;
	}
	
	public string aTargetBribevelId { get; private set;}
	public int aResult { get; private set;}
	
	public static IGameAlarmData NewInstance(string pTargetBribevelId, int pResult) {
		IGameAlarmData lTns = new ResultFriendMatchAlarm(pTargetBribevelId, pResult);
		return lTns;
	}
	
}


public class QuestNoticeAlarm : GameAlarmData {

	/// <summary>
	/// The list reference is stored as given, so later changes the caller makes to that list are
	/// seen by executors.
	/// </summary>
	private QuestNoticeAlarm ( List<JumpQuestSpec> pGameUserQuests):base(GameAlarm.ALARM_TYPE.Quest_Achievement, false){
		aGameUserQuests = pGameUserQuests;
	}

	public List<JumpQuestSpec> aGameUserQuests {get; private set; }

	public static IGameAlarmData NewInstance(  List<JumpQuestSpec> pGameUserQuests) {
		IGameAlarmData lAlarmData = new QuestNoticeAlarm(pGameUserQuests);
		return lAlarmData;
	}
}

public class LobbyPopupFlowAlarm : GameAlarmData {

	public enum E_FLOW_TYPE
	{
		E_TUTORIAL_CHECK = 0,
		E_ACCOUNT_CHOICE,			// 두번째 
		E_LOBBY_NOTICE,
		E_WAIT_PVP_RESULT,
		E_ATTENDANCE_CHECK,
		E_SLEEP_USER,
		E_INSURANCE,
		E_SPECIAL_OFFER,
		E_FREE_CHARGE,
		E_DAILY_CHALLENGE,
		E_STAGE_OPEN,
		E_CHECK_FIRST_LOGIN_FACEBOOK,
		E_END,
		E_ESCAPE,                // 탈출전에서 씬 전환할떄 필요해서 추가
	}

	private LobbyPopupFlowAlarm (E_FLOW_TYPE pFlowType):base(GameAlarm.ALARM_TYPE.Lobby_Popup_Flow, true){
		aFlowType = pFlowType;
	}

	public  E_FLOW_TYPE aFlowType { get; private set;}
	
	/// <summary>
	/// Holds one instance per flow type, created on first request and kept for the rest of the
	/// program; two calls with E_LOBBY_NOTICE return the same object.
	/// </summary>
	private static Dictionary<E_FLOW_TYPE, IGameAlarmData> mPool = new Dictionary<E_FLOW_TYPE, IGameAlarmData>();
	public static IGameAlarmData NewInstance(E_FLOW_TYPE pFlowType) {
		if (mPool.ContainsKey(pFlowType) ) {
			return mPool[pFlowType];
		}
		mPool.Add(pFlowType, new LobbyPopupFlowAlarm(pFlowType));
		return mPool[pFlowType];
	}
}

public class ButtonEnableAlarm : GameAlarmData {

	public enum E_ENABLE_TYPE
	{
		E_POPUP_FLOW = 0,  
		E_END,			    // 버튼이 추가될때마다 여기에 추가해야함.
	}
	
	private ButtonEnableAlarm (E_ENABLE_TYPE pEnableType, bool pEnabled ):base(GameAlarm.ALARM_TYPE.Button_Enable, true){
		aEnableType = pEnableType;
		aEnabled = pEnabled;
	}
	
	public E_ENABLE_TYPE aEnableType { get; private set;}
	public bool aEnabled { get; private set; }
	
	private static Dictionary<string, IGameAlarmData> mPool = new Dictionary<string, IGameAlarmData>();
	public static IGameAlarmData NewInstance(E_ENABLE_TYPE pEnableType, bool pEnabled) {
		
		// The key joins the enum name and the bool text, so E_POPUP_FLOW with true gives
		// E_POPUP_FLOW_True, and each enable type has at most two pooled instances.
		string lKey = pEnableType + "_" + pEnabled;
		if (mPool.ContainsKey(lKey) ) {
			return mPool[lKey];
		}
		mPool.Add(lKey, new ButtonEnableAlarm(pEnableType, pEnabled));
		return mPool[lKey];
	}
}
