/*
 * Routes typed alarm objects from any caller to registered executors, one alarm type at a time.
 * Callers push data through RecvAlarm into a per-type queue, and executors add themselves through
 * RegistExecutor. Each frame Update runs DeposeAlarm, which, unless paused, hands the head of each
 * non-empty queue to the executors of that type once all of them report they can execute. Queue
 * access is guarded by one lock and executor lists by another, and both dictionaries exist only
 * after Awake has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
public class GameAlarm : MonoBehaviour {

	public enum ALARM_TYPE
	{
		System_Message = 0,
		Request_Friend_Match = 1,
		Result_Friend_Match = 2,
		Quest_Achievement = 3,
		Lobby_Popup_Flow = 4,
		Button_Enable = 5,

		None,
	}

	// public data
	// private data 
	private Dictionary<int, Queue<IGameAlarmData>> mAlarmDatas;
	private Dictionary<int, List<IGameAlarmExecutor>> mAlarmExecuters;
	/// <summary>
	/// While true, DeposeAlarm dispatches nothing, but RecvAlarm still enqueues, so alarms pile up
	/// until the pause is lifted.
	/// </summary>
	private bool mPause;

	private readonly object mAlarmQueueLock = new object();
	private readonly object mExecutorLock = new object();
	//! public property, function.
	
	//! private property, function

	void Awake () {
		mAlarmDatas = new Dictionary<int, Queue<IGameAlarmData>>();
		mAlarmExecuters = new Dictionary<int, List<IGameAlarmExecutor>>();
		mPause = false;
		// Creates entries for keys 0 through 5; None only marks the count and gets no queue or
		// list, so indexing either dictionary with it throws KeyNotFoundException.
		for (int i = 0; i < (int)ALARM_TYPE.None; i++) {
			mAlarmDatas.Add(i, new Queue<IGameAlarmData>()); 
			mAlarmExecuters.Add (i, new List<IGameAlarmExecutor>());
		}
	}

	void Start () {
	}

	void Update () {
		// A new coroutine starts every frame, and its dispatch runs synchronously up to its single
		// yield, so each frame delivers at most one alarm per type.
		StartCoroutine(DeposeAlarm());
	}
	
	//! public Function
	public void RecvAlarm(IGameAlarmData pGameAlarmData) {
		Queue<IGameAlarmData> lQueue = mAlarmDatas[(int)pGameAlarmData.aAlarmType];
		_Enqueue(lQueue, pGameAlarmData);
	}

	public void FlushAllAlarm(){
		Logger.Log ("FlushAllAlarm - " + this);
		for (int i = 0; i < (int)ALARM_TYPE.None; i++) {
			FlushAlarm(( ALARM_TYPE)i);
		}
	}

	public void FlushAlarm(ALARM_TYPE pAlarmType) {
		Queue<IGameAlarmData> lQueue = mAlarmDatas[(int)pAlarmType];
		lock ( mAlarmQueueLock) {
			lQueue.Clear();
		}
	}

	public void RegistExecutor(IGameAlarmExecutor pGameAlarmExecutor) {
		List<IGameAlarmExecutor> lAlarmExecutors = mAlarmExecuters[(int)pGameAlarmExecutor.aAlarmType];
		// Registering the same executor twice only logs a warning, so an executor appears once in
		// its list and receives each delivered alarm once.
		if ( lAlarmExecutors.Contains(pGameAlarmExecutor)) {
			Logger.LogWarning("RegistExecutor  Duplicate - " + pGameAlarmExecutor.ToString() + " : " + this);
			return;
		}
		
		Logger.Log ("RegistExecutor Succ - "+ pGameAlarmExecutor.ToString() + " : " + this);
		lock ( mExecutorLock ) {
			lAlarmExecutors.Add (pGameAlarmExecutor);
		}

	}

	public void UnRegistExecutor(IGameAlarmExecutor pGameAlarmExecutor) {
		List<IGameAlarmExecutor> lAlarmExecutors = mAlarmExecuters[(int)pGameAlarmExecutor.aAlarmType];
		if ( lAlarmExecutors.Contains(pGameAlarmExecutor) == false ) {
			Logger.LogWarning("UnRegistExecutor  Not found - " + pGameAlarmExecutor.ToString() + " : " + this);
			return;
		}

		lock (mExecutorLock) {
			lAlarmExecutors.Remove(pGameAlarmExecutor);
		}
	}

	public void ExecutePause(bool pPause) {
		mPause = pPause;
	}


	//! private Function
	// Queue 에 Enqueue 하기 전에 항상 Check Thread.
	private void _Enqueue (Queue<IGameAlarmData> pQueue, IGameAlarmData pGameAlarmData) {
		lock (mAlarmQueueLock ) {
			pQueue.Enqueue(pGameAlarmData);
		}
	}
	
	private IGameAlarmData _Dequeue (Queue<IGameAlarmData> pQueue) {
		IGameAlarmData lAlarmData = null;
		lock ( mAlarmQueueLock) {
			lAlarmData = pQueue.Dequeue();
		}

		return lAlarmData;

	}

	private IGameAlarmData _PeekQueue ( Queue<IGameAlarmData> pQueue) {
		IGameAlarmData lAlarmData = null;
		lock ( mAlarmQueueLock ) {
			lAlarmData = pQueue.Peek ();
		}
		return lAlarmData;
	}

	private IEnumerator DeposeAlarm() {
		// 1. To all alarm
		// 2. executor가 executable 인지 확인.
		// 3. buffed to Queue, 해당 Executable 에게만 Excute
		// 4. Should pause when popups are showing up

		if (mPause == false) {
			for (int j = 0; j < (int)ALARM_TYPE.None ; j ++) {

				List<IGameAlarmExecutor> executors = mAlarmExecuters [j];
				Queue<IGameAlarmData> datas = mAlarmDatas [j];
				// Returning early on an empty queue means the _PeekQueue and _Dequeue calls below
				// are never made on an empty queue.
				if (datas.Count <= 0) {
					continue;
				}

				
				List<IGameAlarmExecutor> delObjs;
				// Executors whose aEnabled is false are removed before counting, so they neither
				// block delivery nor receive alarms.
				lock (mExecutorLock ) {
					delObjs = new List<IGameAlarmExecutor>();
					for (int p = 0; p < executors.Count; p ++) {
						if ( executors[p].aEnabled == false ) {
							delObjs.Add(executors[p]);
						}
					}
					for (int i = 0; i < delObjs.Count; i ++ ){
						executors.Remove(delObjs[i]);
					}
				}

				int lCanCount = 0;
				for (int i = 0; i < executors.Count; i++) {
					if (executors [i].aCanExecute) { 
						lCanCount ++;
					}
				}

				// Delivery is all-or-nothing: with 3 executors of which 2 report aCanExecute, the
				// head alarm is not delivered, and if it is immediate it is discarded, otherwise
				// it stays queued and is retried next frame. With no executors at all, immediate
				// alarms are likewise dropped.
				if ( (executors.Count <= 0) 
				     || (executors.Count != lCanCount)  ) {
					IGameAlarmData lPeekAlarmData = _PeekQueue( datas );
					if ( lPeekAlarmData.aImmediate ) {
						_Dequeue (datas);
					}
				} else {
					IGameAlarmData lAlarmData = _Dequeue(datas);
					for (int i = 0; i < executors.Count; i ++) {
						IGameAlarmExecutor lGameAlarmExecutor = executors[i];
						if ( lGameAlarmExecutor.aEnabled &&
						    lGameAlarmExecutor.aCanExecute) {
							lGameAlarmExecutor.ExecuteAlarm(lAlarmData);
						}
					}
				}


			}
		}

		// The wait comes after all the work, so it does not delay dispatch; the coroutine simply
		// ends once it elapses.
		yield return new WaitForSeconds(0.01f);

	}

}
