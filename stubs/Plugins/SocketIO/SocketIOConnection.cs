// Stand-in for the socket thread of the "SocketIO for Unity" asset: one socket.io connection
// (Engine.IO 4 over websocket) on the SocketIOClient package, with events and acks as JSON text.
// What arrives on the network thread waits in a queue until Dispatch runs it on the caller's thread.
// Events raised besides the server's: "open" and "connect" once connected; "close" and "disconnect"
// when the connection drops; "error", then "close" when connecting fails.
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient.Common;

namespace SocketIO
{
	public class SocketIOConnection
	{
		readonly SocketIOClient.SocketIO mClient;
		readonly Action<string, string> mOnEvent;
		readonly ConcurrentQueue<Action> mQueue = new ConcurrentQueue<Action>();
		volatile bool mClosed;

		// pUrl as the asset takes it: ws://host:port/socket.io/?EIO=4&transport=websocket
		public SocketIOConnection(string pUrl, bool pReconnect, Action<string, string> pOnEvent)
		{
			var lUri = new Uri(pUrl);
			mOnEvent = pOnEvent;
			mClient = new SocketIOClient.SocketIO(new Uri((lUri.Scheme == "wss" ? "https://" : "http://") + lUri.Authority),
				new SocketIOClient.SocketIOOptions {
					EIO = EngineIO.V4, Transport = TransportProtocol.WebSocket, AutoUpgrade = false,
					Reconnection = pReconnect, Path = lUri.AbsolutePath.TrimEnd('/') });
			mClient.OnConnected += (s, e) => { _Post("open", null); _Post("connect", null); };
			mClient.OnDisconnected += (s, pReason) => { _Post("close", null); _Post("disconnect", _Quote(pReason)); };
			mClient.OnError += (s, pError) => _Post("error", _Quote(pError));
			mClient.OnAny((pName, pContext) => { _Post(pName, _First(pContext.GetValue<JsonElement>)); return Task.CompletedTask; });
			Task.Run(async () => {
				try { await mClient.ConnectAsync(); }
				catch (Exception e) { _Post("error", _Quote(e.Message)); _Post("close", null); }
			});
		}

		public void Emit(string pEvent, string pJson, Action<string> pAck)
		{
			var lData = new object[] { JsonDocument.Parse(pJson).RootElement.Clone() };
			Task lTask = pAck == null ? mClient.EmitAsync(pEvent, lData)
				: mClient.EmitAsync(pEvent, lData, pMessage => {
					string lJson = _First(pMessage.GetValue<JsonElement>);
					mQueue.Enqueue(() => pAck(lJson));
					return Task.CompletedTask;
				});
			lTask.ContinueWith(t => _Post("error", _Quote(t.Exception.GetBaseException().Message)), TaskContinuationOptions.OnlyOnFaulted);
		}

		// Ends the connection; nothing more is dispatched from it.
		public void Close()
		{
			mClosed = true;
			Task.Run(async () => {
				try { await mClient.DisconnectAsync(); } catch (Exception) { }
				mClient.Dispose();
			});
		}

		public void Dispatch()
		{
			Action lAction;
			while (!mClosed && mQueue.TryDequeue(out lAction)) lAction();
		}

		void _Post(string pEvent, string pJson)
		{
			mQueue.Enqueue(() => mOnEvent(pEvent, pJson));
		}

		static string _First(Func<int, JsonElement> pGetValue)
		{
			try { return pGetValue(0).GetRawText(); }
			catch (Exception) { return null; }
		}

		static string _Quote(string pText)
		{
			return JsonSerializer.Serialize(pText);
		}
	}
}
