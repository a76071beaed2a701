// Stands in for the game's match server: the Finger TCP protocol on 127.0.0.1 (12-byte key handshake,
// framed EncDec-encoded packets), rooms of two players or a player and its bot, ready and start,
// sync events echoed to the room, alive requests, emoticons, exit, and the winner from the heights.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FingerNetworkModule;
using CI = FingerPacket.ECLIENTINTER;
using IC = FingerPacket.EINTERCLIENT;

namespace StandIn
{
	public class MatchPlayer
	{
		public string Id, Json;                                 // Json: the EnterRoom profile
		public Dictionary<string, object> Info;                 // userInfo of matchinfo
		public bool IsBot, Ready, Finished, Exited;
		public int Height;
		public MatchConn Conn;
		public List<byte[]> Events = new List<byte[]>();        // u16 type, i32 sync time, payload as read
	}

	public class MatchRoom
	{
		public string Id;
		public int SessionId, Channel;
		public bool Started, Ended;
		public DateTime EndBy = DateTime.MaxValue;
		public List<MatchPlayer> Players = new List<MatchPlayer>();
	}

	public class MatchConn
	{
		readonly NetworkStream mStream;
		uint mSendKey, mRecvKey;
		public MatchRoom Room;
		public int Idx;

		public MatchConn(TcpClient pTcp)
		{
			mStream = pTcp.GetStream();
			mSendKey = (uint)Random.Shared.Next();
			mRecvKey = (uint)Random.Shared.Next();
			byte[] lHello = new byte[12];
			BitConverter.GetBytes(mRecvKey).CopyTo(lHello, 4);
			BitConverter.GetBytes(mSendKey).CopyTo(lHello, 8);
			mStream.Write(lHello);
		}

		public InPacket Receive()
		{
			byte[] lHead = new byte[Preparer.HEADERSIZE];
			mStream.ReadExactly(lHead);
			byte[] lBuff = new byte[Preparer.HEADERSIZE + BitConverter.ToInt32(lHead, 2)];
			lHead.CopyTo(lBuff, 0);
			mStream.ReadExactly(lBuff, Preparer.HEADERSIZE, lBuff.Length - Preparer.HEADERSIZE);
			InPacket lPacket = new InPacket(lBuff);
			lPacket.unPack(mRecvKey);
			EncDec.CrtRand(ref mRecvKey);
			lPacket.Decode4();
			return lPacket;
		}

		public void Send(IC pId, Action<OutPacket> pBody = null)
		{
			OutPacket lPacket = new OutPacket((CI)pId);
			pBody?.Invoke(lPacket);
			List<byte[]> lParts = new List<byte[]>();
			lock (this)
			{
				lPacket.Pack(lParts, 1, mSendKey);
				EncDec.CrtRand(ref mSendKey);
				try { foreach (byte[] b in lParts) mStream.Write(b); }
				catch (IOException) { }
			}
		}

		public void SendRes(ushort pSubType, Action<OutPacket> pBody)
		{
			Send(IC.IC_GameLibraryRes, o => { o.Encode2(pSubType); pBody(o); });
		}
	}

	public class MatchServer
	{
		const ushort cEnterRoom = 1, cReadyToPlay = 2, cExitRoom = 4, cStartGame = 5, cSyncEvent = 6, cEventList = 7;
		const ushort cDead = 3, cRecord = 4, cBotRecord = 8, cBotDead = 9, cBotComplete = 10, cFinish = 11;

		readonly TcpListener mListener;
		readonly StandInServer mLobby;
		readonly int mTimeLimitMs;
		readonly Timer mAlive;
		readonly List<MatchConn> mConns = new List<MatchConn>();
		public readonly ConcurrentDictionary<string, MatchRoom> Rooms = new ConcurrentDictionary<string, MatchRoom>();
		public int Port { get { return ((IPEndPoint)mListener.LocalEndpoint).Port; } }

		public MatchServer(StandInServer pLobby, int pPort, int pTimeLimitMs)
		{
			mLobby = pLobby;
			mTimeLimitMs = pTimeLimitMs;
			mListener = new TcpListener(IPAddress.Loopback, pPort);
			mListener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
			mAlive = new Timer(_ => { lock (mConns) foreach (MatchConn c in mConns.ToList()) c.Send(IC.IC_AliveReq); }, null, 1000, 1000);
		}

		public void Stop()
		{
			mAlive.Dispose();
			mListener.Stop();
		}

		public MatchRoom RoomOf(string pId)
		{
			return Rooms.Values.FirstOrDefault(r => !r.Ended && r.Players.Any(p => p.Id == pId));
		}

		void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient lTcp = mListener.AcceptTcpClient();
					new Thread(() => Serve(lTcp)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
		}

		void Serve(TcpClient pTcp)
		{
			MatchConn lConn = null;
			try
			{
				lConn = new MatchConn(pTcp);
				lock (mConns) mConns.Add(lConn);
				while (true)
				{
					InPacket p = lConn.Receive();
					switch ((CI)p.Decode2())
					{
						case CI.CI_EnterRoom: Enter(lConn, p.DecodeStr(), p.DecodeStr()); break;
						case CI.CI_ReadyToPlay: Ready(lConn, p.DecodeBoolean()); break;
						case CI.CI_SyncEvent: Sync(lConn, p); break;
						case CI.CI_EventList: EventList(lConn, p.Decode2(), (int)p.Decode4()); break;
						case CI.CI_Emoticon: Emoticon(lConn, (int)p.Decode4()); break;
						case CI.CI_ExitRoom: Exit(lConn); break;
					}
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is EndOfStreamException) { }
			finally
			{
				lock (mConns) mConns.Remove(lConn);
				pTcp.Close();
				Dropped(lConn);
			}
		}

		void Others(MatchRoom pRoom, int pIdx, Action<MatchConn> pSend)
		{
			for (int i = 0; i < pRoom.Players.Count; i++)
				if (i != pIdx && pRoom.Players[i].Conn != null)
					pSend(pRoom.Players[i].Conn);
		}

		void Enter(MatchConn pConn, string pId, string pRoomId)
		{
			if (!Rooms.TryGetValue(pRoomId, out MatchRoom r) || r.Ended)
			{
				pConn.Send(IC.IC_ErrorCode, o => o.Encode4((int)FingerPacket.StageServerErrorCode.InvalidMatchInfo));
				return;
			}
			lock (r)
			{
				int lIdx = r.Players.FindIndex(x => x.Id == pId && !x.IsBot);
				if (lIdx < 0)
				{
					pConn.Send(IC.IC_ErrorCode, o => o.Encode4((int)FingerPacket.StageServerErrorCode.FailEnterRoom));
					return;
				}
				pConn.Room = r;
				pConn.Idx = lIdx;
				r.Players[lIdx].Conn = pConn;
				pConn.SendRes(cEnterRoom, o =>
				{
					o.Encode4(r.SessionId);
					o.Encode2((ushort)r.Players.Count);
					foreach (MatchPlayer p in r.Players)
					{
						o.EncodeBoolean(p.Ready);
						o.EncodeStr(p.Json);
					}
				});
				if (r.Started)
					Others(r, lIdx, c => c.Send(IC.IC_NetworkStatus, o => { o.Encode2((ushort)lIdx); o.EncodeBoolean(false); }));
			}
		}

		void Ready(MatchConn pConn, bool pReady)
		{
			MatchRoom r = pConn.Room;
			if (r == null) return;
			lock (r)
			{
				r.Players[pConn.Idx].Ready = pReady;
				Others(r, pConn.Idx, c => c.SendRes(cReadyToPlay, o => { o.Encode2((ushort)pConn.Idx); o.EncodeBoolean(pReady); }));
				if (r.Started || !r.Players.All(p => p.Ready)) return;
				r.Started = true;
				r.EndBy = DateTime.Now.AddMilliseconds(3000 + mTimeLimitMs + 20000);
			}
			// The clients count down before play; the start follows the countdown.
			Task.Delay(3000).ContinueWith(_ =>
			{
				lock (r) Others(r, -1, c => c.SendRes(cStartGame, o => o.EncodeDateTime(DateTime.Now)));
				Task.Delay(mTimeLimitMs + 20000).ContinueWith(__ => End(r));
			});
		}

		// Payload bytes a receiving client reads for each event type (JumpSyncEventHelper.Decode).
		static int ReadSize(ushort pType)
		{
			switch (pType)
			{
				case 2: case cDead: return 16;
				case 5: case cFinish: return 4;
				case 6: return 8;
				default: return 0;
			}
		}

		void Sync(MatchConn pConn, InPacket p)
		{
			MatchRoom r = pConn.Room;
			if (r == null) return;
			ushort lType = p.Decode2();
			int lTime = (int)p.Decode4();
			byte[] lRest = new byte[p.BytesAvalable];
			for (int i = 0; i < lRest.Length; i++) lRest[i] = p.Decode1();
			byte[] lEvent = new byte[6 + Math.Min(ReadSize(lType), lRest.Length)];
			BitConverter.GetBytes(lType).CopyTo(lEvent, 0);
			BitConverter.GetBytes(lTime).CopyTo(lEvent, 2);
			Array.Copy(lRest, 0, lEvent, 6, lEvent.Length - 6);
			bool lAllDone;
			lock (r)
			{
				MatchPlayer lPlayer = r.Players[pConn.Idx];
				if (lType == cRecord || lType == cDead || lType == cFinish)
					lPlayer.Height = BitConverter.ToInt32(lRest, 0);
				else if (lType == cBotRecord || lType == cBotDead || lType == cBotComplete)
				{
					int lBot = BitConverter.ToUInt16(lRest, 0);
					if (lBot < r.Players.Count && r.Players[lBot].IsBot)
						r.Players[lBot].Height = BitConverter.ToInt32(lRest, 2);
				}
				if (lType == cFinish)
					lPlayer.Finished = true;
				lPlayer.Events.Add(lEvent);
				Others(r, -1, c => c.SendRes(cSyncEvent, o => { o.Encode2((ushort)pConn.Idx); o.EncodeBuffer(ref lEvent, (uint)lEvent.Length); }));
				lAllDone = r.Players.All(x => x.IsBot || x.Finished || x.Exited);
			}
			if (lAllDone) End(r);
		}

		void EventList(MatchConn pConn, ushort pIdx, int pFromTime)
		{
			MatchRoom r = pConn.Room;
			if (r == null || pIdx >= r.Players.Count) return;
			lock (r)
			{
				List<byte[]> lEvents = r.Players[pIdx].Events.Where(e => BitConverter.ToInt32(e, 2) > pFromTime).ToList();
				pConn.SendRes(cEventList, o =>
				{
					o.Encode2(pIdx);
					o.Encode4((uint)lEvents.Count);
					foreach (byte[] e in lEvents)
					{
						byte[] lEvent = e;
						o.Encode2(pIdx);
						o.EncodeBuffer(ref lEvent, (uint)lEvent.Length);
					}
				});
			}
		}

		void Emoticon(MatchConn pConn, int pEmoticon)
		{
			MatchRoom r = pConn.Room;
			if (r == null) return;
			lock (r) Others(r, pConn.Idx, c => c.Send(IC.IC_Emoticon, o => { o.Encode2((ushort)pConn.Idx); o.Encode4(pEmoticon); }));
		}

		void Exit(MatchConn pConn)
		{
			MatchRoom r = pConn.Room;
			if (r == null) return;
			bool lAllDone;
			lock (r)
			{
				MatchPlayer lPlayer = r.Players[pConn.Idx];
				lPlayer.Exited = true;
				lPlayer.Conn = null;
				pConn.Room = null;
				Others(r, pConn.Idx, c => c.SendRes(cExitRoom, o => { o.Encode2((ushort)pConn.Idx); o.Encode2((ushort)(lPlayer.Finished ? 2 : 1)); }));
				lAllDone = r.Players.All(x => x.IsBot || x.Finished || x.Exited);
			}
			if (lAllDone && r.Started) End(r);
		}

		void Dropped(MatchConn pConn)
		{
			MatchRoom r = pConn?.Room;
			if (r == null) return;
			lock (r)
			{
				if (r.Players[pConn.Idx].Conn != pConn) return;
				r.Players[pConn.Idx].Conn = null;
				if (r.Started && !r.Ended)
					Others(r, pConn.Idx, c => c.Send(IC.IC_NetworkStatus, o => { o.Encode2((ushort)pConn.Idx); o.EncodeBoolean(true); }));
			}
		}

		// The higher height wins; equal heights are a draw. The lobby settles the result and sends resultinfo.
		void End(MatchRoom r)
		{
			lock (r)
			{
				if (r.Ended) return;
				r.Ended = true;
			}
			List<MatchPlayer> lOrder = r.Players.OrderByDescending(x => x.Height).ToList();
			mLobby.MatchEnded(r, lOrder[0], lOrder[1], lOrder[0].Height == lOrder[1].Height);
			lock (r) Others(r, -1, c => c.Send(IC.IC_ErrorCode, o => o.Encode4((int)FingerPacket.StageServerErrorCode.MatchFinished)));
			Rooms.TryRemove(r.Id, out _);
		}
	}
}
