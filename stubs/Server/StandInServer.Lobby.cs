// Stands in for the game's lobby and matching server: socket.io (Engine.IO 4, socket.io v5 over a
// WebSocket at /socket.io/) for login, matchmaking with players or bots, rematch and friend events,
// and the match result with the gold, quests and channels it changes; starts the match server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using StandIn;
using J = System.Collections.Generic.Dictionary<string, object>;

public partial class StandInServer
{
	const int cBotWaitMs = 5000;
	MatchServer mMatch;
	int mNextRoom;
	readonly object mLobbyLock = new object();
	readonly Dictionary<string, SioClient> mOnline = new Dictionary<string, SioClient>();
	readonly List<SioClient> mWaiting = new List<SioClient>();
	readonly Dictionary<string, J> mResults = new Dictionary<string, J>();

	class SioClient
	{
		public readonly WebSocket Ws;
		public readonly string Sid = Guid.NewGuid().ToString("N");
		public Account Account;
		public int Char, Channel, WaitSeq;
		public string Target;
		readonly SemaphoreSlim mSend = new SemaphoreSlim(1, 1);

		public SioClient(WebSocket pWs) { Ws = pWs; }

		public void Send(string pText)
		{
			mSend.Wait();
			try { Ws.SendAsync(Encoding.UTF8.GetBytes(pText), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult(); }
			catch (Exception) { }
			finally { mSend.Release(); }
		}

		public void Emit(string pEvent, J pData) { Send("42" + JsonSerializer.Serialize(new object[] { pEvent, pData })); }
	}

	partial void OnStart(WebApplication pApp)
	{
		mMatch = new MatchServer(this, MatchPort, (int)(1000 * double.Parse(Tables.Config("TimeAttackModeTimeLimit", 0, "90"), System.Globalization.CultureInfo.InvariantCulture)));
		MatchPort = mMatch.Port;
		pApp.UseWebSockets();
		pApp.Map("/socket.io", Accept);
	}

	partial void OnStop() { mMatch.Stop(); }

	/// The operator's inline notice (texts keyed by language index, "2" English) to every client online.
	public void InlineNotice(J pTexts)
	{
		lock (mLobbyLock) foreach (SioClient c in mOnline.Values) c.Emit("inlinenotice", pTexts);
	}

	async Task Accept(HttpContext pContext)
	{
		// Engine.IO clients normally open with HTTP long-polling and upgrade to WebSocket, but
		// this stub answers any request that is not a WebSocket upgrade with 400, so only clients
		// that connect straight over WebSocket get through.
		if (!pContext.WebSockets.IsWebSocketRequest) { pContext.Response.StatusCode = 400; return; }
		SioClient c = new SioClient(await pContext.WebSockets.AcceptWebSocketAsync());
		// An Engine.IO server closes a connection when no pong arrives within pingInterval plus
		// pingTimeout; this stub only sends a ping every 25 seconds and never checks for the pong
		// or drops a silent client for missing it.
		c.Send("0" + JsonSerializer.Serialize(new J { ["sid"] = c.Sid, ["upgrades"] = new object[0], ["pingInterval"] = 25000, ["pingTimeout"] = 20000, ["maxPayload"] = 1000000 }));
		using Timer lPing = new Timer(_ => c.Send("2"), null, 25000, 25000);
		byte[] lBuff = new byte[8192];
		MemoryStream lMessage = new MemoryStream();
		try
		{
			while (c.Ws.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r = await c.Ws.ReceiveAsync(lBuff, CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) break;
				lMessage.Write(lBuff, 0, r.Count);
				if (!r.EndOfMessage) continue;
				string t = Encoding.UTF8.GetString(lMessage.ToArray());
				lMessage.SetLength(0);
				// Engine.IO 4 servers send the ping and clients answer with the pong; this stub
				// also answers a client's "2" with "3", as in the older protocol. Packets other
				// than ping, connect and event, such as the socket.io disconnect "41" or binary
				// events, are ignored here, where socket.io would act on them.
				if (t == "2") c.Send("3");
				else if (t.StartsWith("40")) c.Send("40" + JsonSerializer.Serialize(new J { ["sid"] = c.Sid }));
				else if (t.StartsWith("42")) OnEvent(c, t);
			}
		}
		catch (WebSocketException) { }
		lock (mLobbyLock)
		{
			mWaiting.Remove(c);
			if (c.Account != null && mOnline.GetValueOrDefault(c.Account.Id) == c)
			{
				mOnline.Remove(c.Account.Id);
				lock (c.Account) c.Account.SocketOnline = false;
			}
		}
	}

	// 42<ack id>["event",{data}]: the ack goes back as 43<ack id>[{}].
	void OnEvent(SioClient c, string pText)
	{
		int i = 2;
		while (i < pText.Length && char.IsDigit(pText[i])) i++;
		JsonElement lArray = JsonDocument.Parse(pText.Substring(i)).RootElement;
		JsonElement d = lArray.GetArrayLength() > 1 ? lArray[1] : default;
		if (d.ValueKind == JsonValueKind.String) d = JsonDocument.Parse(d.GetString()).RootElement;
		// In socket.io the ack carries whatever arguments the event handler passes back; this stub
		// always acks with one empty object, and it sends the ack before the event is handled.
		if (i > 2) c.Send("43" + pText.Substring(2, i - 2) + "[{}]");
		lock (mLobbyLock) OnLobbyEvent(c, lArray[0].GetString(), d);
	}

	static string S(JsonElement d, string k)
	{
		if (d.ValueKind != JsonValueKind.Object || !d.TryGetProperty(k, out JsonElement v)) return "";
		return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
	}

	static int N(JsonElement d, string k) { return int.TryParse(S(d, k), out int v) ? v : 0; }

	SioClient Online(string pId) { return pId != null && mOnline.TryGetValue(pId, out SioClient c) ? c : null; }

	List<string> OnlineFriends(Account a)
	{
		lock (a) return a.Friends.Where(f => f.Status == "following" && mOnline.ContainsKey(f.Id)).Select(f => f.Id).ToList();
	}

	void OnLobbyEvent(SioClient c, string pEvent, JsonElement d)
	{
		if (pEvent == "connectpmangid")
		{
			Account a = Accounts.ById(S(d, "pmangid"));
			if (a == null || a.SessionId != S(d, "sessionid"))
			{
				c.Emit("ERRCODE", new J { ["ERRCODE"] = a == null ? 100003 : cSessionExpired });
				return;
			}
			c.Account = a;
			c.Char = N(d, "char_selection");
			mOnline[a.Id] = c;
			lock (a) a.SocketOnline = true;
			c.Emit("registered", new J());
			foreach (string f in OnlineFriends(a))
				mOnline[f].Emit("connectedalarm", new J { ["friendid"] = a.Id });
			return;
		}
		if (c.Account == null) return;
		string me = c.Account.Id;
		SioClient t = Online(S(d, "target"));
		switch (pEvent)
		{
			case "connectedfriend":
				foreach (string f in OnlineFriends(c.Account))
					c.Emit("connectedfriend", new J { ["friendid"] = f });
				break;
			case "matchsession":
				MatchRoom r = mMatch.RoomOf(me);
				bool lDone = r == null || !r.Started;
				c.Emit("matchsession", new J { ["completed"] = lDone, ["ttl"] = lDone ? "0" : ((int)(r.EndBy - DateTime.Now).TotalSeconds).ToString() });
				break;
			case "match":
				c.Char = N(d, "char_selection");
				c.Channel = N(d, "channel");
				c.Target = null;
				mWaiting.Remove(c);
				SioClient lOther = mWaiting.FirstOrDefault(w => w.Channel == c.Channel && w.Account.Id != me);
				if (lOther != null)
				{
					mWaiting.Remove(lOther);
					StartMatch(lOther, c, c.Channel);
					break;
				}
				mWaiting.Add(c);
				int lSeq = ++c.WaitSeq;
				c.Emit("waitmatch", new J { ["delay"] = cBotWaitMs });
				Task.Delay(cBotWaitMs).ContinueWith(_ =>
				{
					lock (mLobbyLock)
						if (c.WaitSeq == lSeq && mWaiting.Remove(c))
							StartMatch(c, null, c.Channel);
				});
				break;
			case "cancelmatch":
				mWaiting.Remove(c);
				c.Target = null;
				c.Emit("cancelmatch", new J());
				break;
			case "matchtarget":
				string lState = N(d, "state").ToString();
				c.Char = N(d, "char_selection");
				c.Channel = N(d, "channel");
				c.Target = lState == "1" ? S(d, "target") : null;
				t?.Emit("matchtarget", new J { ["pmangid"] = me, ["state"] = lState });
				if (t != null && c.Target != null && t.Target == me)
				{
					c.Target = t.Target = null;
					StartMatch(t, c, c.Channel);
				}
				break;
			case "addfriend":
			case "acceptfriend":
				t?.Emit(pEvent, new J { ["pmangid"] = me });
				break;
			case "friendmatch":
				c.Char = N(d, "char_selection");
				if (t == null)
					c.Emit("resultfriendmatch", new J { ["target"] = S(d, "target"), ["result"] = 1, ["other"] = new J() });
				else
					t.Emit("friendmatch", new J { ["target"] = me, ["other"] = OtherJ(Player(c)) });
				break;
			case "resultfriendmatch":
				c.Char = N(d, "char_selection");
				t?.Emit("resultfriendmatch", new J { ["target"] = me, ["result"] = N(d, "result"), ["other"] = OtherJ(Player(c)) });
				break;
			case "matchresultcache":
				if (mResults.TryGetValue(S(d, "roomid"), out J lResult))
					c.Emit("resultinfo", lResult);
				break;
		}
	}

	// The profile of a player: userInfo numbers for matchinfo, all strings in the EnterRoom JSON.
	J UserInfo(SioClient c)
	{
		Account a = c.Account;
		lock (a)
		{
			Character ch = a.GetCharacter(c.Char) ?? a.Characters.First();
			return new J
			{
				["nickname"] = a.Nickname, ["country"] = a.Country, ["platform"] = a.Platform, ["platform_id"] = a.PlatformId ?? "", ["profile_image_url"] = "",
				["gold"] = a.Gold, ["play_count"] = a.PlayCount, ["char_selection"] = ch.Number, ["jump_factor"] = ch.Jump, ["spring_factor"] = ch.Spring,
				["skillA_factor"] = ch.SkillA, ["skillB_factor"] = ch.SkillB, ["delay_factor"] = ch.Delay,
				["acc_necklace"] = ch.Necklace, ["acc_left_ring"] = ch.LeftRing, ["acc_right_ring"] = ch.RightRing,
			};
		}
	}

	static MatchPlayer NewPlayer(string pId, J pInfo, bool pBot)
	{
		J lFlat = new J { ["pmangid"] = pId };
		foreach (KeyValuePair<string, object> p in pInfo) lFlat[p.Key] = p.Value.ToString();
		return new MatchPlayer { Id = pId, IsBot = pBot, Ready = pBot, Json = JsonSerializer.Serialize(lFlat), Info = pInfo };
	}

	MatchPlayer Player(SioClient c) { return NewPlayer(c.Account.Id, UserInfo(c), false); }

	static J OtherJ(MatchPlayer p) { return new J { ["pmangid"] = p.Id, ["userInfo"] = p.Info }; }

	// A bot with the player's upgrades, a random character of the default balance, and jumps spaced
	// by that character's air time (jump speed and gravity) over the match time limit.
	MatchPlayer Bot(SioClient pFor)
	{
		J lInfo = UserInfo(pFor);
		List<Row> lChars = Tables.Rows("CharacterTableCSV").Where(r => r.I("밸런스") == Tables.ConfigInt("DefaultBalanceNo", 0)).ToList();
		Row lChar = lChars.Count > 0 ? lChars[mRandom.Next(lChars.Count)] : null;
		double lAirMs = 2000.0 * (lChar?.I("기본 점프 속도") ?? 0) / Math.Max(1, Math.Abs(Tables.ConfigInt("Gravity", 1)));
		int lLimit = (int)(1000 * double.Parse(Tables.Config("TimeAttackModeTimeLimit", 0, "90"), System.Globalization.CultureInfo.InvariantCulture));
		StringBuilder lRecord = new StringBuilder();
		for (int ms = 300 + mRandom.Next(500); ms < lLimit; ms += (int)Math.Max(300, lAirMs * (1 + mRandom.NextDouble())))
			lRecord.Append(ms).Append(',');
		string lId = "bot_" + mRandom.Next(1000).ToString("D3");
		lInfo["nickname"] = "Bot" + lId.Substring(4);
		lInfo["platform"] = "BOT";
		lInfo["platform_id"] = "";
		lInfo["play_count"] = mRandom.Next(1000);
		if (lChar != null) lInfo["char_selection"] = lChar.I("캐릭터 No");
		lInfo["jump_record"] = lRecord.ToString();
		return NewPlayer(lId, lInfo, true);
	}

	void StartMatch(SioClient a, SioClient b, int pChannel)
	{
		MatchRoom r = new MatchRoom { Id = "room" + ++mNextRoom, SessionId = mRandom.Next(), Channel = pChannel };
		r.Players.Add(Player(a));
		r.Players.Add(b != null ? Player(b) : Bot(a));
		mMatch.Rooms[r.Id] = r;
		string lServer = "127.0.0.1:" + mMatch.Port;
		a.Emit("matchinfo", new J { ["stageserver"] = lServer, ["roomid"] = r.Id, ["other"] = OtherJ(r.Players[1]) });
		b?.Emit("matchinfo", new J { ["stageserver"] = lServer, ["roomid"] = r.Id, ["other"] = OtherJ(r.Players[0]) });
	}

	// Called by the match server. A win pays the prize less tax beyond the bet, a loss costs the bet;
	// a draw moves no gold. A friend match is settled on its map like any other. Quests and channel
	// wins change with the result.
	public void MatchEnded(MatchRoom r, MatchPlayer pWin, MatchPlayer pLose, bool pDraw)
	{
		Row lMap = Map(r.Channel + 1);
		int lBet = pDraw || lMap == null ? 0 : lMap.I("BettingPrice");
		int lPrize = lMap == null ? 0 : lMap.I("MatchPrize");
		int lReward = pDraw ? 0 : lPrize - (int)(lPrize * (lMap.I("MatchTex") / 100f));
		J lResult = new J
		{
			["endtype"] = pDraw ? 1 : 0,
			["win"] = new J { ["pmangid"] = pWin.Id, ["height"] = pWin.Height },
			["lose"] = new J { ["pmangid"] = pLose.Id, ["height"] = pLose.Height },
			["betgold"] = lBet, ["rewardgold"] = lReward,
		};
		J lQuests = new J(), lStats = new J();
		foreach ((string lSide, MatchPlayer p) in new[] { ("win", pWin), ("lose", pLose) })
		{
			Account a = p.IsBot ? null : Accounts.ById(p.Id);
			List<Quest> lChanged = new List<Quest>();
			List<object> lChannels = new List<object>();
			if (a != null)
				lock (a)
				{
					Settle(a, r, p == pWin && !pDraw, pDraw, p == pWin ? lReward - lBet : -lBet, p.Height, lChanged);
					lChannels = a.Channels.Select(ChannelJ).ToList<object>();
				}
			lQuests[lSide] = new J { ["quests"] = lChanged.Select(QuestJ).ToList() };
			lStats[lSide] = new J { ["channel"] = lChannels };
		}
		lResult["quests"] = lQuests;
		lResult["stats"] = lStats;
		lock (mLobbyLock)
		{
			mResults[r.Id] = lResult;
			foreach (MatchPlayer p in r.Players)
				Online(p.Id)?.Emit("resultinfo", lResult);
		}
	}

	void Settle(Account a, MatchRoom r, bool pWin, bool pDraw, int pGold, int pHeight, List<Quest> pChanged)
	{
		a.PlayCount++;
		if (pDraw) a.Draw++; else if (pWin) a.Win++; else a.Lose++;
		string lOther = r.Players.First(x => x.Id != a.Id).Id;
		Friend f = a.GetFriend(lOther);
		if (f != null) { if (pDraw) f.Draw++; else if (pWin) f.Win++; else f.Lose++; }
		a.Gold = Math.Max(0, a.Gold + pGold);
		if (pWin)
		{
			Channel c = a.GetChannel(r.Channel);
			if (c != null) c.Win++;
			RefreshChannels(a);
		}
		Advance(a, r.Channel + 1, pChanged, q =>
		{
			switch (q.Type)                                     // JumpQuestSpec.QuestType
			{
				case 0: if (pWin) q.Count++; else return false; break;             // Win
				case 1: q.Count = pWin ? q.Count + 1 : 0; break;                   // WinningStreak
				case 2: case 3: q.OptionalData += pHeight; break;                  // AccumHeight, AccumAchieveHeight
				case 4: if (pGold > 0) q.OptionalData += pGold; else return false; break; // AccumReward
				default: return false;
			}
			return true;
		});
	}

	// Steps the open quests of map pMapNo (those of map 0 count on every map) by pStep (false: not a quest
	// this event counts) and completes those that reach their goal: the optional-data types (AccumHeight to
	// UpdateCharacter) their first ConditionMin, the others their count.
	void Advance(Account a, int pMapNo, List<Quest> pChanged, Func<Quest, bool> pStep)
	{
		foreach (Quest q in a.Quests.Where(q => q.Complete < 1))
		{
			Row lSpec = Tables.Rows(sQuestTables).FirstOrDefault(x => x.I("ID") == q.Id);
			int lMapNo = lSpec?.I("Map") ?? 0;
			if (lSpec == null || lMapNo != 0 && lMapNo != pMapNo || !pStep(q)) continue;
			int lMin = int.TryParse(lSpec.S("ConditionMin").Split('|')[0], out int m) ? m : 0;
			if (q.Type >= 2 && q.Type <= 5 ? q.OptionalData >= lMin : q.Count >= q.Goal)
			{
				q.Complete = 1;
				q.CompleteCount++;
			}
			pChanged.Add(q);
		}
	}
}
