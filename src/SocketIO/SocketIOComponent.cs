// Stand-in for the "SocketIO for Unity" asset's component as the game customised it: its events
// carry CombatJson.JSONObject and it reports SocketThreadState, both the game's own types, so it
// lives in the game assembly; the connection itself is SocketIO.SocketIOConnection (stubs/Plugins).
// Events are handed to the handlers in Update, on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using CombatJson;

namespace SocketIO
{
	public class SocketIOComponent : MonoBehaviour
	{
		public string url;
		public bool aAutoReconnect;
		public Action aEventBindingDelegate;

		private SocketIOConnection mConnection;
		private SocketThreadState mState = SocketThreadState.None;
		private Dictionary<string, List<Action<SocketIOEvent>>> mHandlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

		public bool aIsConnected { get { return mState == SocketThreadState.Connected; } }
		public bool aIsUsing { get { return mState != SocketThreadState.None; } }

		private void Start()
		{
			if (aEventBindingDelegate != null) aEventBindingDelegate();
		}

		private void Update()
		{
			if (mConnection != null) mConnection.Dispatch();
		}

		private void OnDestroy()
		{
			Close();
		}

		public bool CheckSocketThreadState(SocketThreadState pState)
		{
			return mState == pState;
		}

		public void Connect()
		{
			mState = SocketThreadState.WaitConnect;
			mConnection = new SocketIOConnection(url, aAutoReconnect, _OnEvent);
		}

		public void Close()
		{
			if (mConnection != null) mConnection.Close();
			mConnection = null;
			mState = SocketThreadState.None;
		}

		// Drops the connection as a network failure would.
		public void TestClose()
		{
			if (mConnection == null) return;
			Close();
			_OnEvent("close", null);
			_OnEvent("disconnect", null);
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> lHandlers;
			if (!mHandlers.TryGetValue(ev, out lHandlers)) mHandlers[ev] = lHandlers = new List<Action<SocketIOEvent>>();
			lHandlers.Add(callback);
		}

		public void Emit(string ev, JSONObject data, Action<JSONObject> action)
		{
			if (mConnection == null) return;
			mConnection.Emit(ev, data.ToString(), action == null ? null : (Action<string>)(pJson => action(_Parse(pJson))));
		}

		private void _OnEvent(string pName, string pJson)
		{
			if (pName == "connect") mState = SocketThreadState.Connected;
			else if (pName == "close" || pName == "disconnect") mState = SocketThreadState.Disconnected;
			List<Action<SocketIOEvent>> lHandlers;
			if (!mHandlers.TryGetValue(pName, out lHandlers)) return;
			var lEvent = new SocketIOEvent(pName, _Parse(pJson));
			foreach (var lHandler in lHandlers.ToArray()) lHandler(lEvent);
		}

		private static JSONObject _Parse(string pJson)
		{
			return pJson == null ? null : new JSONObject(pJson);
		}
	}
}
