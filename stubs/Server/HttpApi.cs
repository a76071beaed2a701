// Stands in for the game's servers: the HTTP game API (POST /<name>, form fields in, JSON with
// errcode out), in memory, computed from the request and the game's tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using StandIn;
using J = System.Collections.Generic.Dictionary<string, object>;

public partial class StandInServer
{
	// errcodes of GameNetworkProtocol.ERRCODE
	const int cSessionExpired = 3, cSessionDuplicated = 8, cNoUser = 501, cNotEnoughGold = 506, cNotEnoughDiamond = 507,
		cNoCharacter = 602, cMaxUpgrade = 604, cNoFriend = 702, cBadFreeCharge = 801, cFreeChargeDate = 804, cNoGift = 901,
		cQuest = 1103, cNoAcc = 3001, cCreateAcc = 3002, cBadAcc = 3004, cBadParts = 3005, cBadGacha = 3007,
		cBoxCooltime = 4005, cBoxIdx = 4006, cNoShopItem = 8002, cLimitBuy = 8006, cInApp = 8007, cDailyReset = 9003;
	static readonly int[] sTutorialIds = { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 31, 40, 50, 61, 71, 81, 90, 9996, 9997, 9998, 9999, 10000, 20000, 30000, 30001 };
	static readonly int[] sMatchTutorialIds = { 10, 21, 31, 71, 81 };
	static readonly string[] sMapTables = { "MapTableCSV" };
	static readonly string[] sQuestTables = { "QuestCSV" };
	static readonly string[] sShopTables = { "ShopItemCSV" };
	static readonly string[] sDailyTables = { "DailyRewardCSV", "DailyRewardTableCSV", "AttendanceCSV", "AttendanceTableCSV" };
	static readonly HashSet<string> sBare = new HashSet<string> { "alive", "login", "checkprevlogin", "logout", "maintenance" };
	readonly Random mRandom = new Random();
	Tables mTables;
	public Tables Tables => mTables ??= new Tables(TablesDir);

	void MapHttp(WebApplication pApp)
	{
		pApp.MapPost("/{name}", async (HttpContext pContext, string name) =>
		{
			string lBody = await new StreamReader(pContext.Request.Body).ReadToEndAsync();
			Dictionary<string, string> lForm = QueryHelpers.ParseQuery(lBody).ToDictionary(p => p.Key, p => p.Value.ToString());
			J lResult = Handle(name, lForm, pContext);
			pContext.Response.ContentType = "application/json";
			await pContext.Response.WriteAsync(JsonSerializer.Serialize<object>(lResult));
		});
	}

	J Handle(string pName, Dictionary<string, string> f, HttpContext pContext)
	{
		if (sBare.Contains(pName))
			return Bare(pName, f, pContext);
		Account a = Accounts.ById(F(f, "id"));
		if (a == null) return E(cNoUser);
		lock (a)
		{
			if (a.SessionId == null || a.SessionId != F(f, "sessionid")) return E(cSessionExpired);
			a.LastSeen = DateTime.UtcNow;
			J r = pName switch
			{
				"userinfo" => UserInfo(a),
				"friendlist" => FriendList(a, f),
				"requestfriend" => RequestFriend(a, f),
				"accountMapping" => AccountMapping(a, f),
				"unRegist" => UnRegist(a),
				"changenickname" => ChangeNickname(a, f),
				"lobbynotice" => LobbyNotice(),
				"questlist" => QuestList(a),
				"charlist" => new J { ["list"] = a.Characters.Select(CharJ).ToList<object>() },
				"acclist" => new J { ["list"] = a.Accessories.Select(AccJ).ToList<object>() },
				"tutoriallist" => Tutorials(a),
				"freerewardlist" => FreeCharges(a),
				"giftlist" or "getgiftcount" => Gifts(a),
				"getboxrewardlist" => Boxes(a),
				"shopItemList" => Shop(a),
				"getInsurance" => Insurance(a, f),
				"getChannelOpenReward" => ChannelOpen(a, f),
				"receiveDailyReward" => DailyReward(a, f),
				"getquestreward" => QuestReward(a, f),
				"accGacha" => AccGacha(a, f),
				"charAcc" => CharAcc(a, f),
				"accDismantleMulti" => AccDismantle(a, f),
				"accCraft" => AccCraft(a, I(f, "acc_id"), true),
				"buyShopItem" => BuyShopItem(a, f),
				"buyDRAREBEXInApp" or "retryDRAREBEXInApp" => E(cInApp),
				"getfreechargereward" => FreeCharge(a, f),
				"reqFreebieBoxWatchAd" => FreebieWatchAd(a),
				"tutorialclear" => TutorialClear(a, I(f, "tutorial_clear_id"), I(f, "select_char_id")),
				"tutorialmatchresult" => TutorialMatchResult(a, f),
				"tutorialrefillgold" => RefillGold(a),
				"charupgrade" => CharUpgrade(a, f),
				"getgift" => GetGifts(a, a.Gifts.Where(g => g.Gsn == I(f, "gsn")).ToList()),
				"getallgift" => GetGifts(a, a.Gifts.ToList()),
				"reqstartboxreward" => StartBox(a, f),
				"getboxreward" => GetBox(a, f, false),
				"getimmediatelyboxreward" => GetBox(a, f, true),
				"reqonemoreopenbox" => OneMoreBox(a, f),
				"reqTreasureBoxWatchAd" => BoxWatchAd(a, f),
				_ => null,
			};
			if (r == null) { pContext.Response.StatusCode = 404; return E(cNoUser); }
			if (!r.ContainsKey("errcode")) r["errcode"] = 0;
			return r;
		}
	}

	J Bare(string pName, Dictionary<string, string> f, HttpContext pContext)
	{
		Account a = Accounts.BySession(pContext.Request.Cookies["sid"]);
		switch (pName)
		{
			case "checkprevlogin":
				a = Accounts.ByPlatformId(F(f, "id"));
				if (a != null) lock (a) if (IsLive(a) && a.Udid != F(f, "udid")) return E(cSessionDuplicated);
				return Ok();
			case "login":
				return Login(f, pContext);
			case "logout":
				if (a != null) lock (a) { a.SessionId = null; a.SocketOnline = false; }
				return Ok();
			default:
				return Ok();
		}
	}

	static bool IsLive(Account a) { return a.SessionId != null && (a.SocketOnline || a.LastSeen > DateTime.UtcNow.AddMinutes(-10)); }

	// ---- login and user ----
	J Login(Dictionary<string, string> f, HttpContext pContext)
	{
		Account lConflict = F(f, "conflict_id").Length > 0 ? Accounts.ByPlatformId(F(f, "conflict_id")) : null;
		Account a = Accounts.ByPlatformId(F(f, "id"));
		if (a == null && lConflict != null) { a = lConflict; a.PlatformId = F(f, "id"); a.Platform = F(f, "platform", a.Platform); lConflict = null; }
		a ??= Accounts.Add(NewAccount(f));
		lock (a)
		{
			a.Udid = F(f, "udid");
			a.TimeZoneOffset = I(f, "time_zone_offset");
			a.SessionId = Guid.NewGuid().ToString("N");
			a.LastSeen = a.LastLogin = DateTime.UtcNow;
			ResetDaily(a);
			RefreshChannels(a);
			pContext.Response.Cookies.Append("sid", a.SessionId);
			J r = UserJ(a);
			r["id"] = a.Id;
			r["account_type"] = a.AccountType;
			r["country"] = a.Country;
			r["platform"] = a.Platform;
			r["character"] = new J { ["list"] = a.Characters.Select(CharJ).ToList<object>() };
			r["tutorials"] = Tutorials(a);
			r["quests"] = QuestList(a);
			r["updated_quests"] = a.Quests.Where(q => q.Complete > 0 && q.Reward == 0).Select(QuestJ).ToList<object>();
			r["accs"] = new J { ["list"] = a.Accessories.Select(AccJ).ToList<object>() };
			r["shop"] = Shop(a);
			r["dailyReward"] = Daily(a);
			r["freechargeRewards"] = FreeCharges(a);
			r["gifts"] = Gifts(a);
			r["boxRewards"] = Boxes(a);
			if (lConflict != null && lConflict != a)
				r["conflict_info"] = new J { ["id"] = lConflict.Id, ["nickname"] = lConflict.Nickname, ["gold"] = lConflict.Gold, ["diamond"] = lConflict.Diamond, ["pay_diamond"] = lConflict.PayDiamond,
					["characters"] = lConflict.Characters.Select(CharJ).ToList<object>(), ["accessories"] = lConflict.Accessories.Select(AccJ).ToList<object>() };
			r["errcode"] = 0;
			return r;
		}
	}

	// The quest table names its category and type; the client reads them as JumpQuestSpec's enum values.
	static readonly string[] sQuestCategories = { "Daily", "Achievement" };
	static readonly string[] sQuestTypes = { "Win", "WinningStreak", "AccumHeight", "AccumAchieveHeight", "AccumReward", "UpdateCharacter", "Quest_Complete" };
	static int Named(Row q, string pCol, string[] pNames) { int i = Array.IndexOf(pNames, q.S(pCol)); return i >= 0 ? i : q.I(pCol); }

	public Account NewAccount(Dictionary<string, string> f)
	{
		Account a = new Account { PlatformId = F(f, "id"), Platform = F(f, "platform", "guest"), Country = F(f, "country", "kr") };
		if (F(f, "platform_nickname").Length > 0) a.Nickname = F(f, "platform_nickname");
		a.Gold = Tables.ConfigInt("StartGold", 0);
		a.Diamond = Tables.ConfigInt("StartDiamond", 0);
		a.SelectedChar = Tables.ConfigInt("GivenCharacter", 1001);
		a.Characters.Add(new Character { Number = a.SelectedChar });
		foreach (int t in sTutorialIds) a.Tutorials[t] = 0;
		// An AccumHeight quest's goal (complete_goal, which the client shows) is its height condition.
		foreach (Row q in Tables.Rows(sQuestTables))
			a.Quests.Add(new Quest { Id = q.I("ID"), Category = Named(q, "Category", sQuestCategories), Type = Named(q, "Type", sQuestTypes),
				Group = q.I("Group"), Goal = Named(q, "Type", sQuestTypes) == 2 ? int.Parse(q.S("ConditionMin").Split('|')[0]) : q.I("ConditionCount", 1) });
		for (int l = 0; l < 3; l++) a.Boxes.Add(new BoxLine { LineId = l });
		foreach (Row d in Tables.Rows(sDailyTables))
			a.Daily.Add(new DailyDay { Day = d.I(a.Daily.Count + 1, "Day", "DayCount", "day_count"), RewardType = d.I(1, "RewardType", "reward_type"), Reward = d.I(0, "Reward", "RewardValue", "reward") });
		if (a.Daily.Count == 0)
			for (int d = 1; d <= 7; d++) a.Daily.Add(new DailyDay { Day = d, RewardType = 1, Reward = d * 5 });
		return a;
	}

	// Channel c is map spec c + 1 (the first row, spec 1, is the tutorial stage); a map whose
	// OpenConditionChannel is 0 or less is open, another opens when the wins in the channel of that
	// condition map spec reach the condition value. Called again after matches change wins.
	public void RefreshChannels(Account a)
	{
		foreach (Row m in Tables.Rows(sMapTables))
		{
			int lChannel = MapNo(m) - 1, lCondSpec = m.I("OpenConditionChannel");
			Channel c = a.GetChannel(lChannel);
			if (c == null) a.Channels.Add(c = new Channel { Number = lChannel, RecvReward = lCondSpec <= 0 ? 1 : 0 });
			Channel lCond = a.GetChannel(lCondSpec - 1);
			if (lCondSpec <= 0 || lCond != null && lCond.Win >= m.I("OpenConditionValue")) c.Open = 1;
		}
		if (a.Channels.Count == 0) a.Channels.Add(new Channel { Number = 0, Open = 1, RecvReward = 1 });
	}

	static int MapNo(Row m) { return m.I("SpecNo"); }
	Row Map(int pSpecNo) { return Tables.Rows(sMapTables).FirstOrDefault(m => MapNo(m) == pSpecNo); }

	J UserJ(Account a)
	{
		J r = new J
		{
			["nickname"] = a.Nickname, ["gold"] = a.Gold, ["diamond"] = a.Diamond, ["pay_diamond"] = a.PayDiamond, ["craft_point"] = a.CraftPoint,
			["freebiebox_watchad_flag"] = a.FreebieWatchAd, ["tutorial_win_count"] = Math.Min(a.TutorialWinCount, 255), ["win"] = a.Win, ["lose"] = a.Lose, ["draw"] = a.Draw,
			["gsn"] = a.Gsn, ["sessionid"] = a.SessionId, ["channel"] = new J { ["list"] = a.Channels.Select(ChannelJ).ToList<object>() },
		};
		if (a.Insurance > DateTime.MinValue) r["insurance"] = D(a.Insurance);
		return r;
	}

	J UserInfo(Account a)
	{
		bool lPastDay = a.LastLogin.AddMinutes(a.TimeZoneOffset).Date < DateTime.UtcNow.AddMinutes(a.TimeZoneOffset).Date;
		RefreshChannels(a);
		J r = UserJ(a);
		r["past_day"] = lPastDay;
		r["freechargeRewards"] = FreeCharges(a);
		r["gifts"] = Gifts(a);
		r["boxRewards"] = Boxes(a);
		return r;
	}

	// The account chosen of two (this login's and the conflicting one) keeps this login's platform id; the
	// other is left with none, so no later login finds it as a conflict.
	J AccountMapping(Account a, Dictionary<string, string> f)
	{
		Account lChoice = Accounts.ById(F(f, "choice_id")), lOther = Accounts.ById(F(f, "conflict_id"));
		if (lChoice == null || lOther == null) return E(cNoUser);
		Account lLeft = lChoice == a ? lOther : a;
		lChoice.PlatformId = a.PlatformId;
		lChoice.Platform = a.Platform;
		lLeft.PlatformId = null;
		return Ok();
	}

	J UnRegist(Account a) { Accounts.Remove(a.Id); a.SessionId = null; return Ok(); }

	J ChangeNickname(Account a, Dictionary<string, string> f)
	{
		string n = F(f, "nickname").Trim();
		Account o = Accounts.ByNickname(n);
		if (n.Length == 0 || o != null && o != a) return E(505);
		a.Nickname = n;
		return new J { ["nickname"] = n };
	}

	/// The operator's lobby notice (first line the title); empty shows none.
	public string NoticeText { get; set; }
	J LobbyNotice() { return new J { ["message"] = NoticeText ?? Tables.Config("LobbyNotice") }; }

	J Tutorials(Account a) { return new J { ["tutorial_list"] = a.Tutorials.Select(t => (object)new J { ["tutorial_clear_id"] = t.Key, ["clear_status"] = t.Value }).ToList() }; }

	// ---- friends ----
	J FriendList(Account a, Dictionary<string, string> f)
	{
		List<string> lPlatformFriends = JsonList(F(f, "platform_friends"));
		List<object> l = new List<object>();
		foreach (Friend fr in a.Friends)
		{
			Account o = Accounts.ById(fr.Id);
			if (o == null) continue;
			l.Add(new J
			{
				["follower_id"] = o.Id, ["nickname"] = o.Nickname, ["country"] = o.Country, ["platform"] = o.Platform, ["platform_id"] = o.PlatformId ?? "",
				["platform_friend"] = lPlatformFriends.Contains(o.PlatformId), ["win"] = fr.Win, ["lose"] = fr.Lose, ["draw"] = fr.Draw,
				["relation_status"] = fr.Status, ["profile_image_url"] = "", ["following_date"] = D(fr.Since), ["login_date"] = D(o.LastLogin),
			});
		}
		return new J { ["list"] = l, ["updateQuests"] = new List<object>() };
	}

	J RequestFriend(Account a, Dictionary<string, string> f)
	{
		Account o = Accounts.ById(F(f, "other_id"));
		if (o == null || o == a) return E(cNoFriend);
		string s = F(f, "relation_status");
		lock (o)
		{
			Friend lMine = a.GetFriend(o.Id), lTheirs = o.GetFriend(a.Id);
			if (s == "request")
			{
				if (lMine != null && lMine.Status == "request") s = "following";
				else if (lTheirs == null) o.Friends.Add(new Friend { Id = a.Id, Status = "request" });
			}
			if (s == "following")
			{
				if (lMine == null) a.Friends.Add(lMine = new Friend { Id = o.Id });
				if (lTheirs == null) o.Friends.Add(lTheirs = new Friend { Id = a.Id });
				lMine.Status = lTheirs.Status = "following";
				lMine.Since = lTheirs.Since = DateTime.UtcNow;
			}
			else if (s == "reject")
			{
				a.Friends.Remove(lMine);
				o.Friends.Remove(lTheirs);
			}
		}
		return Ok();
	}

	// ---- quests ----
	J QuestList(Account a)
	{
		return new J { ["reset"] = false, ["servertime"] = D(DateTime.UtcNow), ["time_zone_offset"] = a.TimeZoneOffset, ["list"] = a.Quests.Select(QuestJ).ToList<object>() };
	}

	J QuestReward(Account a, Dictionary<string, string> f)
	{
		List<Quest> lQuests = JsonList(F(f, "quests")).Select(s => a.GetQuest(int.TryParse(s, out int i) ? i : -1)).ToList();
		if (lQuests.Count == 0 || lQuests.Any(q => q == null || q.Complete < 1 || q.Reward > 0)) return E(cQuest);
		int lGold = 0, lDiamond = 0;
		foreach (Quest q in lQuests)
		{
			Row r = Tables.Rows(sQuestTables).FirstOrDefault(x => x.I("ID") == q.Id);
			int v = r == null ? 0 : r.I("RewardValue");
			if (r != null && (r.I("RewardType") == 1 || r.S("RewardType") == "DIAMOND")) lDiamond += v; else lGold += v;
			q.Reward = 1;
		}
		a.Gold += lGold;
		a.Diamond += lDiamond;
		int lDone = lQuests.Count;
		Advance(a, 0, lQuests, q => { if (q.Type != 6) return false; q.Count += lDone; return true; });   // Quest_Complete
		return new J { ["rewardgold"] = lGold, ["rewarddiamond"] = lDiamond, ["list"] = lQuests.Select(QuestJ).ToList<object>() };
	}

	// ---- rewards ----
	J Insurance(Account a, Dictionary<string, string> f)
	{
		int lGold = I(f, "insurance");
		if (!Tables.Rows(sMapTables).Any(m => m.I("InsuranceReward", -1) == lGold)) return E(502);
		if (a.Insurance.AddHours(Tables.ConfigInt("InsuranceInterval", 24)) > DateTime.UtcNow) return E(502);
		a.Insurance = DateTime.UtcNow;
		a.Gold += lGold;
		return new J { ["addgold"] = lGold, ["gold"] = a.Gold, ["reset_date"] = D(a.Insurance) };
	}

	J ChannelOpen(Account a, Dictionary<string, string> f)
	{
		Channel c = a.GetChannel(I(f, "channel"));
		Row m = c == null ? null : Map(c.Number + 1);
		if (m == null || c.Open < 1 || c.RecvReward > 0) return E(cQuest);
		int lGold = m.I("OpenRewardValue");
		a.Gold += lGold;
		c.RecvReward = 1;
		return new J { ["addgold"] = lGold, ["gold"] = a.Gold, ["channel"] = ChannelJ(c) };
	}

	J Daily(Account a)
	{
		List<object> l = a.Daily.Select(d => (object)new J { ["day_count"] = d.Day, ["reward"] = d.Reward, ["reward_type"] = d.RewardType, ["received"] = d.Received, ["recv_date"] = D(d.RecvDate) }).ToList();
		return new J { ["attendanceIndex"] = a.AttendanceIndex, ["time_zone_offset"] = a.TimeZoneOffset, ["list"] = l };
	}

	void ResetDaily(Account a)
	{
		if (a.Daily.Count > 0 && a.Daily.All(d => d.Received > 0) && Today(a, a.Daily.Max(d => d.RecvDate)) == false)
		{
			a.AttendanceIndex++;
			foreach (DailyDay d in a.Daily) d.Received = 0;
		}
	}

	bool Today(Account a, DateTime pUtc) { return pUtc.AddMinutes(a.TimeZoneOffset).Date == DateTime.UtcNow.AddMinutes(a.TimeZoneOffset).Date; }

	J DailyReward(Account a, Dictionary<string, string> f)
	{
		DailyDay d = a.Daily.Where(x => x.Received == 0).OrderBy(x => x.Day).FirstOrDefault();
		if (d == null || d.Day != I(f, "day_count") || I(f, "type") != a.AttendanceIndex || a.Daily.Any(x => x.Received > 0 && Today(a, x.RecvDate))) return E(cDailyReset);
		d.Received = 1;
		d.RecvDate = DateTime.UtcNow;
		if (d.RewardType == 0) a.Gold += d.Reward; else a.Diamond += d.Reward;
		return new J
		{
			["user"] = new J { ["diamond"] = a.Diamond, ["gold"] = a.Gold },
			["dailyReward"] = new J { ["time_zone_offset"] = a.TimeZoneOffset, ["day_count"] = d.Day, ["received"] = 1, ["recv_date"] = D(d.RecvDate) },
		};
	}

	J FreeCharges(Account a)
	{
		return new J { ["time_zone_offset"] = a.TimeZoneOffset, ["list"] = a.FreeCharges.Select(c => (object)new J { ["free_reward_type"] = c.Type, ["today_count"] = Today(a, c.Last) ? c.TodayCount : 0, ["recv_date"] = D(c.RecvDate) }).ToList() };
	}

	J FreeCharge(Account a, Dictionary<string, string> f)
	{
		int lType = I(f, "free_reward_type");
		Row s = Tables.Find("FreeChargeConfigTableCSV", "type", lType);
		if (s == null) return E(cBadFreeCharge);
		FreeCharge c = a.FreeCharges.FirstOrDefault(x => x.Type == lType);
		if (c == null) a.FreeCharges.Add(c = new FreeCharge { Type = lType, RecvDate = DateTime.UnixEpoch });
		if (!Today(a, c.Last)) c.TodayCount = 0;
		int lLimit = s.I("today_limit_count");
		if (c.RecvDate > DateTime.UtcNow || lLimit > 0 && c.TodayCount >= lLimit) return E(cFreeChargeDate);
		c.TodayCount++;
		c.Last = DateTime.UtcNow;
		// The answer's free_reward_type is the reward's currency (0 gold, else diamonds), as the client reads it.
		J r = new J { ["free_reward_type"] = s.I("reward_type"), ["resultValue"] = 1 };
		if (lType == 0)
		{
			Row lBox = Tables.Find("BoxRewardCSV", "Box_Id", s.I("reward_value"));
			c.RecvDate = DateTime.UtcNow.AddSeconds(lBox == null ? 0 : lBox.I("Cooltime"));
			J lReward = OpenBox(a, lBox);
			foreach (KeyValuePair<string, object> p in lReward) r[p.Key] = p.Value;
			r["addValue"] = lReward["reward_gold"];
			a.FreebieWatchAd = 0;
			r["freebiebox_watchad_flag"] = 0;
		}
		else
		{
			c.RecvDate = DateTime.UtcNow;
			int lAdd = lType == 2 ? I(f, "delta_value") : s.I("reward_value");
			if (s.I("reward_type") == 0) a.Gold += lAdd; else a.Diamond += lAdd;
			r["addValue"] = lAdd;
		}
		// The client waits for recv_date; once the day's count is used up that is the next day.
		DateTime lNextDay = DateTime.UtcNow.AddMinutes(a.TimeZoneOffset).Date.AddDays(1).AddMinutes(-a.TimeZoneOffset);
		if (lLimit > 0 && c.TodayCount >= lLimit && c.RecvDate < lNextDay) c.RecvDate = lNextDay;
		r["recv_date"] = D(c.RecvDate);
		r["today_count"] = c.TodayCount;
		return r;
	}

	J FreebieWatchAd(Account a)
	{
		FreeCharge c = a.FreeCharges.FirstOrDefault(x => x.Type == 0);
		Row lBox = Tables.Find("BoxRewardCSV", "Box_Id", Tables.Find("FreeChargeConfigTableCSV", "type", 0)?.I("reward_value") ?? 0);
		if (c == null || a.FreebieWatchAd > 0 || c.RecvDate <= DateTime.UtcNow) return E(cFreeChargeDate);
		c.RecvDate = c.RecvDate.AddSeconds(-(lBox == null ? 0 : lBox.I("ReduceTime")));
		a.FreebieWatchAd = 1;
		return new J { ["recv_date"] = D(c.RecvDate), ["freebiebox_watchad_flag"] = 1 };
	}

	// Rolls each Reward_n item of a box (ItemCSV: Type 0 gold, 1 diamond, 3 accessory through its
	// AccGacha_ID) and pays it out.
	J OpenBox(Account a, Row pBox)
	{
		int lGold = 0, lDiamond = 0;
		List<object> lAccs = new List<object>();
		for (int i = 0; pBox != null && i < 10; i++)
		{
			Row it = Tables.Find("ItemCSV", "ID", pBox.I("Reward_" + i));
			if (it == null) continue;
			int v = mRandom.Next(it.I("Value_Min"), Math.Max(it.I("Value_Min"), it.I("Value_Max")) + 1);
			switch (it.I("Type"))
			{
				case 0: lGold += v; break;
				case 1: lDiamond += v; break;
				default:
					Row g = Tables.Find("AccessoryGachaCSV", "Index", it.I("AccGacha_ID"));
					if (g != null) lAccs.AddRange(Gacha(a, g, 0).Select(AccJ));
					break;
			}
		}
		a.Gold += lGold;
		a.Diamond += lDiamond;
		return new J { ["reward_gold"] = lGold, ["reward_diamond"] = lDiamond, ["spendValue"] = 0, ["list"] = lAccs };
	}

	// ---- gifts ----
	J Gifts(Account a)
	{
		List<object> l = a.Gifts.Select(g => (object)new J { ["gsn"] = g.Gsn, ["sender_nickname"] = g.Sender, ["gift_msg"] = g.Message, ["gift_type"] = g.Type, ["gift_var"] = g.Var, ["gift_count"] = g.Count }).ToList();
		return new J { ["list"] = l, ["count"] = l.Count };
	}

	J GetGifts(Account a, List<Gift> pGifts)
	{
		if (pGifts.Count == 0) return E(cNoGift);
		List<object> lAccs = new List<object>();
		foreach (Gift g in pGifts)
		{
			if (g.Type == 0) a.Gold += g.Count;
			else if (g.Type == 1) a.Diamond += g.Count;
			else if (g.Type == 3) for (int i = 0; i < Math.Max(1, g.Count); i++) lAccs.Add(AccJ(NewAcc(a, g.Var)));
			a.Gifts.Remove(g);
		}
		return new J { ["gold"] = a.Gold, ["diamond"] = a.Diamond, ["pay_diamond"] = a.PayDiamond, ["list"] = lAccs, ["gsn_list"] = pGifts.Select(g => (object)g.Gsn).ToList() };
	}

	// ---- treasure box lines (BoxRewardPatternCSV BoxLine_n, BoxRewardCSV) ----
	J Boxes(Account a) { return new J { ["box_reward_list"] = a.Boxes.Select(BoxJ).ToList<object>() }; }

	List<int> BoxLineIds(int pLine) { return Tables.Rows("BoxRewardPatternCSV").Select(r => r.I("BoxLine_" + pLine)).Where(x => x > 0).ToList(); }

	Row CurrentBox(BoxLine b)
	{
		List<int> l = BoxLineIds(b.LineId);
		return l.Count == 0 ? null : Tables.Find("BoxRewardCSV", "Box_Id", l[b.LineIdx % l.Count]);
	}

	J StartBox(Account a, Dictionary<string, string> f)
	{
		BoxLine b = a.Boxes.FirstOrDefault(x => x.LineId == I(f, "line_id"));
		Row lBox = b == null ? null : CurrentBox(b);
		if (lBox == null) return E(4002);
		if (b.ReceivedIdx != b.LineIdx || a.Boxes.Any(x => x.ReceivedIdx != x.LineIdx && x.CoolTime > DateTime.UtcNow)) return E(4004);
		b.ReceivedIdx = b.LineIdx - 1;
		b.CoolTime = DateTime.UtcNow.AddSeconds(lBox.I("Cooltime"));
		b.AdWatched = 0;
		return new J { ["start_box_reward"] = new J { ["line_ID"] = b.LineId, ["received_idx"] = b.ReceivedIdx, ["box_cooltime"] = D(b.CoolTime) } };
	}

	J GetBox(Account a, Dictionary<string, string> f, bool pNow)
	{
		BoxLine b = a.Boxes.FirstOrDefault(x => x.LineId == I(f, "line_id"));
		Row lBox = b == null ? null : CurrentBox(b);
		if (lBox == null || b.ReceivedIdx == b.LineIdx) return E(cBoxIdx);
		int lSpend = 0;
		if (b.CoolTime > DateTime.UtcNow)
		{
			if (!pNow) return E(cBoxCooltime);
			lSpend = (int)Math.Ceiling((b.CoolTime - DateTime.UtcNow).TotalMinutes) * Tables.ConfigInt("TreasureBoxSkipCostPerMin", 1);
			if (!Pay(a, 1, lSpend)) return E(cNotEnoughDiamond);
		}
		J r = OpenBox(a, lBox);
		r["spendValue"] = lSpend;
		b.LineIdx = (b.LineIdx + 1) % Math.Max(1, BoxLineIds(b.LineId).Count);
		b.ReceivedIdx = b.LineIdx;
		b.CoolTime = DateTime.UtcNow;
		b.AdWatched = 0;
		r["updateresult"] = BoxJ(b);
		return r;
	}

	J OneMoreBox(Account a, Dictionary<string, string> f)
	{
		BoxLine b = a.Boxes.FirstOrDefault(x => x.LineId == I(f, "line_id"));
		List<int> l = b == null ? new List<int>() : BoxLineIds(b.LineId);
		if (l.Count == 0) return E(4002);
		int lCost = Tables.ConfigInt("TreasureBoxOneMoreCost", 0);
		if (!Pay(a, 1, lCost)) return E(cNotEnoughDiamond);
		J r = OpenBox(a, Tables.Find("BoxRewardCSV", "Box_Id", l[(b.LineIdx + l.Count - 1) % l.Count]));
		r["spendValue"] = lCost;
		r["updateresult"] = BoxJ(b);
		return r;
	}

	J BoxWatchAd(Account a, Dictionary<string, string> f)
	{
		BoxLine b = a.Boxes.FirstOrDefault(x => x.LineId == I(f, "line_id"));
		Row lBox = b == null ? null : CurrentBox(b);
		if (lBox == null || b.AdWatched > 0 || b.CoolTime <= DateTime.UtcNow) return E(cBoxCooltime);
		b.CoolTime = b.CoolTime.AddSeconds(-lBox.I("ReduceTime"));
		b.AdWatched = 1;
		return new J { ["updateresult"] = BoxJ(b) };
	}

	// ---- accessories ----
	// One gacha roll per GachaCount: a grade by the Grade_n weights (at least Min_Grade, within
	// Target_Grade, among the grades that have a candidate), then an accessory of that grade and part,
	// for every character or for a target character the account has, by its Probability.
	List<Accessory> Gacha(Account a, Row g, int pCharNumber)
	{
		List<Accessory> l = new List<Accessory>();
		List<int> lChars = g.S("Target_Character").Split(',').Select(x => int.TryParse(x, out int v) ? v : 0).Where(x => x > 0).ToList();
		List<int> lGrades = g.S("Target_Grade").Split(',').Select(x => int.TryParse(x, out int v) ? v : -1).Where(x => x >= 0).ToList();
		List<Row> lCands = Tables.Rows("AccessoryCSV").Where(r =>
		{
			int lNum = r.I("ID") / 1000, lChar = lNum % 100 == 0 ? 0 : lNum % 100 * 1000 + 1;
			return (g.I("Target_Parts") == 0 || g.I("Target_Parts") == lNum / 1000) && (lChar == 0 || (lChars.Count == 0 || lChars.Contains(lNum % 100) || lChars.Contains(lChar))
				&& a.GetCharacter(lChar) != null && (pCharNumber == 0 || lChar == pCharNumber));
		}).ToList();
		Func<Row, int> lGradeOf = r => r.I("ID") / 1000 / 100 % 10;
		List<int> lWeights = Enumerable.Range(0, 5).Select(x => x >= g.I("Min_Grade") && (lGrades.Count == 0 || lGrades.Contains(x))
			&& lCands.Any(r => lGradeOf(r) == x) ? g.I("Grade_" + x) : 0).ToList();
		for (int n = 0; n < Math.Max(1, g.I("GachaCount")) && lWeights.Sum() > 0; n++)
		{
			int lGrade = Pick(lWeights, w => w);
			List<Row> lOfGrade = lCands.Where(r => lGradeOf(r) == lGrade).ToList();
			l.Add(NewAcc(a, lOfGrade[Pick(lOfGrade, r => Math.Max(1, r.I("Probability")))].I("ID")));
		}
		return l;
	}

	int Pick<T>(List<T> pItems, Func<T, int> pWeight)
	{
		int lTotal = pItems.Sum(pWeight);
		if (lTotal <= 0) return Math.Max(0, pItems.Count - 1);
		int r = mRandom.Next(lTotal);
		for (int i = 0; i < pItems.Count; i++) if ((r -= pWeight(pItems[i])) < 0) return i;
		return pItems.Count - 1;
	}

	Accessory NewAcc(Account a, int pId)
	{
		Accessory lAcc = new Accessory { Sn = a.NextAccSn++, Id = pId };
		a.Accessories.Add(lAcc);
		return lAcc;
	}

	// Cost type 0 gold, 1 diamond (free diamonds first, then paid ones).
	static bool Pay(Account a, int pType, int pCost)
	{
		if (pType == 0) { if (a.Gold < pCost) return false; a.Gold -= pCost; return true; }
		if (a.Diamond + a.PayDiamond < pCost) return false;
		int lFree = Math.Min(a.Diamond, pCost);
		a.Diamond -= lFree;
		a.PayDiamond -= pCost - lFree;
		return true;
	}

	J AccGacha(Account a, Dictionary<string, string> f)
	{
		Row g = Tables.Find("AccessoryGachaCSV", "Index", I(f, "gacha_index"));
		if (g == null) return E(cBadGacha);
		if (!Pay(a, g.I("CostType"), g.I("CostValue"))) return E(g.I("CostType") == 0 ? cNotEnoughGold : cNotEnoughDiamond);
		return new J { ["list"] = Gacha(a, g, 0).Select(AccJ).ToList<object>(), ["gold"] = a.Gold, ["diamond"] = a.Diamond, ["pay_diamond"] = a.PayDiamond, ["updateQuests"] = new List<object>() };
	}

	J AccCraft(Account a, int pAccId, bool pPay)
	{
		Row s = Tables.Find("AccessoryCSV", "ID", pAccId);
		if (s == null) return E(cBadAcc);
		if (pPay && a.CraftPoint < s.I("Make_Point")) return E(cCreateAcc);
		if (pPay) a.CraftPoint -= s.I("Make_Point");
		J lAcc = AccJ(NewAcc(a, pAccId));
		lAcc["craft_point"] = a.CraftPoint;
		return new J { ["acc"] = lAcc, ["updateQuests"] = new List<object>() };
	}

	J AccDismantle(Account a, Dictionary<string, string> f)
	{
		List<Accessory> lAccs = JsonList(F(f, "acc_sn_list")).Select(s => a.GetAccessory(long.TryParse(s, out long v) ? v : -1)).ToList();
		if (lAccs.Count == 0 || lAccs.Any(x => x == null)) return E(cNoAcc);
		List<object> l = new List<object>();
		foreach (Accessory lAcc in lAccs)
		{
			int lChar = 0, lParts = 0;
			foreach (Character c in a.Characters)
				for (int p = 1; p <= 3; p++) if (Slot(c, p) == lAcc.Sn) { SetSlot(c, p, 0); lChar = c.Number; lParts = p; }
			a.Accessories.Remove(lAcc);
			a.CraftPoint += Tables.Find("AccessoryCSV", "ID", lAcc.Id)?.I("Dismantle_Point") ?? 0;
			l.Add(new J { ["acc_sn"] = lAcc.Sn, ["craft_point"] = a.CraftPoint, ["char_number"] = lChar, ["parts"] = lParts });
		}
		return new J { ["acc_list"] = l, ["updateQuests"] = new List<object>() };
	}

	static long Slot(Character c, int pParts) { return pParts == 1 ? c.Necklace : pParts == 2 ? c.LeftRing : c.RightRing; }
	static void SetSlot(Character c, int pParts, long pSn) { if (pParts == 1) c.Necklace = pSn; else if (pParts == 2) c.LeftRing = pSn; else c.RightRing = pSn; }

	// parts 1 necklace, 2 left ring, 3 right ring; acc_sn 0 takes the slot off.
	J CharAcc(Account a, Dictionary<string, string> f)
	{
		Character c = a.GetCharacter(I(f, "char_number"));
		int lParts = I(f, "parts");
		long lSn = long.TryParse(F(f, "acc_sn"), out long v) ? v : -1;
		if (c == null) return E(cNoCharacter);
		if (lParts < 1 || lParts > 3) return E(cBadParts);
		J r = new J { ["char_number"] = c.Number, ["parts"] = lParts, ["acc_sn"] = lSn };
		if (lSn != 0)
		{
			Accessory lAcc = a.GetAccessory(lSn);
			if (lAcc == null) return E(cNoAcc);
			int lNum = lAcc.Id / 1000, lPart = lNum / 1000, lChar = lNum % 100 == 0 ? 0 : lNum % 100 * 1000 + 1;
			if (lPart != (lParts == 1 ? 1 : 2) || lChar != 0 && lChar != c.Number) return E(cBadParts);
			foreach (Character o in a.Characters)
				for (int p = 1; p <= 3; p++) if (Slot(o, p) == lSn) { SetSlot(o, p, 0); r["prev_char_number"] = o.Number; r["prev_parts"] = p; }
		}
		SetSlot(c, lParts, lSn);
		return r;
	}

	// ---- characters and tutorials ----
	J CharUpgrade(Account a, Dictionary<string, string> f)
	{
		Character c = a.GetCharacter(I(f, "char_number"));
		if (c == null) return E(cNoCharacter);
		int lLevel = c.Jump + c.Spring + c.SkillA + c.SkillB + c.Delay;
		bool lCash = I(f, "upgrade_type") == 1;
		Row p = Tables.Find(lCash ? "UpgradePriceCashCSV" : "UpgradePriceGoldCSV", "CharNo", c.Number);
		int lPrice = p == null ? -1 : p.I(-1, "Price_" + lLevel, "Level_" + lLevel, "Price" + lLevel);
		string[] lPrices = p == null ? new string[0] : p.S("Price").Split('|');
		if (lPrice < 0 && lPrices[0].Length > 0 && lLevel < 10) lPrice = int.Parse(lPrices[Math.Min(lLevel, lPrices.Length - 1)]);
		if (lPrice < 0) return E(cMaxUpgrade);
		if (!Pay(a, lCash ? 1 : 0, lPrice)) return E(lCash ? cNotEnoughDiamond : cNotEnoughGold);
		switch (lLevel % 5) { case 0: c.Jump++; break; case 1: c.Spring++; break; case 2: c.SkillA++; break; case 3: c.SkillB++; break; default: c.Delay++; break; }
		List<Quest> lQuests = new List<Quest>();
		Advance(a, 0, lQuests, q => { if (q.Type != 5) return false; q.OptionalData++; return true; });   // UpdateCharacter
		return new J { ["character"] = CharJ(c), ["gold"] = a.Gold, ["diamond"] = a.Diamond, ["pay_diamond"] = a.PayDiamond, ["updateQuests"] = lQuests.Select(QuestJ).ToList<object>() };
	}

	J TutorialClear(Account a, int pId, int pSelect)
	{
		if (!a.Tutorials.ContainsKey(pId)) return E(cQuest);
		if (a.Tutorials[pId] != 0) return new J { ["tutorial_clear_id"] = pId, ["clear_status"] = a.Tutorials[pId] };
		J r = new J();
		if (sMatchTutorialIds.Contains(pId))
		{
			int lGold = Map(1)?.I("MatchPrize") ?? 0;
			a.Gold += lGold;
			a.TutorialWinCount++;
			r["tutorial_match_reward"] = new J { ["gold"] = lGold, ["tutorial_win_count"] = a.TutorialWinCount };
		}
		else if (pId == 40 || pId == 50)
		{
			List<int> l = BoxLineIds(0);
			r["tutorial_box_reward"] = OpenBox(a, l.Count == 0 ? null : Tables.Find("BoxRewardCSV", "Box_Id", l[0]));
		}
		else if (pId == 90)
		{
			if (Tables.Find("TutorialFreeCharacterCSV", "CharacterID", pSelect) == null) return E(cNoCharacter);
			Character c = a.GetCharacter(pSelect);
			if (c == null) a.Characters.Add(c = new Character { Number = pSelect });
			r["tutorial_freechar_reward"] = CharJ(c);
		}
		else if (pId == 10000)
		{
			Row g = Tables.Rows("AccessoryGachaCSV").FirstOrDefault(x => x.I("GachaCount") == 1);
			r["tutorial_gacha_reward"] = new J { ["list"] = g == null ? new List<object>() : Gacha(a, g, pSelect).Select(AccJ).ToList<object>() };
		}
		else if (pId == 20000)
		{
			J lCraft = AccCraft(a, pSelect, false);
			if (lCraft.ContainsKey("errcode")) return lCraft;
			r["tutorial_craft_reward"] = lCraft["acc"];
		}
		a.Tutorials[pId] = 1;
		r["tutorial_clear_id"] = pId;
		r["clear_status"] = 1;
		return r;
	}

	J TutorialMatchResult(Account a, Dictionary<string, string> f)
	{
		J r = new J();
		if (F(f, "isWin").ToLower() == "true" || F(f, "isWin") == "1")
		{
			r = TutorialClear(a, I(f, "tutorial_clear_id"), 0);
			if (r.ContainsKey("errcode")) return r;
		}
		int lId = I(f, "tutorial_clear_id");
		r["tutorial"] = new J { ["tutorial_clear_id"] = lId, ["clear_status"] = a.Tutorials.GetValueOrDefault(lId) };
		return r;
	}

	// Tops the gold up to the tutorial stage's (the first map row's) minimum entrance.
	J RefillGold(Account a)
	{
		int lAdd = Math.Max(0, (Map(1)?.I("MinBettingEntrance") ?? 0) - a.Gold);
		a.Gold += lAdd;
		return new J { ["gold"] = lAdd };
	}

	// ---- shop (rows: shop_category, item_type, item_index, price, PayType 0 gold / 1 diamond / 2 cash) ----
	List<Row> ShopRows() { return Tables.Rows(sShopTables); }
	static int ShopType(Row r) { return r.I("ItemType"); }
	static int ShopIdx(Row r) { return r.I("ItemIndex"); }
	static int PayType(Row r) { return Array.IndexOf(new[] { "GOLD", "DIAMOND", "Cash" }, r.S("PayType")); }

	J ShopItemJ(Account a, Row r)
	{
		ShopBuy b = a.ShopBuys.FirstOrDefault(x => x.ItemType == ShopType(r) && x.ItemIndex == ShopIdx(r));
		return new J
		{
			["shop_category"] = r.I(0, "shop_category", "ShopCategory", "Category"), ["item_type"] = ShopType(r), ["item_index"] = ShopIdx(r),
			["sort_order"] = r.I(1, "sort_order", "SortOrder"), ["buy_count"] = r.I(0, "buy_count", "BuyCount"), ["day_limit_count"] = r.I(0, "day_limit_count", "DayLimitCount"),
			["current_buy_count"] = b == null ? 0 : b.BuyCount, ["time_limit"] = r.I(0, "time_limit", "TimeLimit"), ["expire_date"] = D(DateTime.UtcNow.AddYears(1)),
			["item_name_text_code"] = r.S("NameKey"), ["item_text_short_code"] = r.S("ShortKey"),
			["item_text_long_code"] = r.S("LongKey"), ["item_kind1_count"] = r.I("Item1Count"),
			["price"] = r.I(0, "price", "Price"), ["display_discount"] = r.S("display_discount"), ["item_code_AOS"] = r.S("ItemDesc"), ["item_code_IOS"] = r.S("ItemDesc"),
		};
	}

	static string NextReset() { return D(DateTime.UtcNow.Date.AddDays(1)); }

	J Shop(Account a) { return new J { ["reset"] = NextReset(), ["items"] = ShopRows().Select(r => (object)ShopItemJ(a, r)).ToList() }; }

	J BuyShopItem(Account a, Dictionary<string, string> f)
	{
		Row r = ShopRows().FirstOrDefault(x => ShopType(x) == I(f, "item_type") && ShopIdx(x) == I(f, "item_index"));
		if (r == null) return E(cNoShopItem);
		J lItem = ShopItemJ(a, r);
		int lPayType = PayType(r), lPrice = (int)lItem["price"], lCount = (int)lItem["item_kind1_count"], lType = ShopType(r);
		if (lPayType >= 2) return E(cInApp);
		ShopBuy b = a.ShopBuys.FirstOrDefault(x => x.ItemType == lType && x.ItemIndex == ShopIdx(r));
		if (b == null) a.ShopBuys.Add(b = new ShopBuy { ItemType = lType, ItemIndex = ShopIdx(r) });
		int lMax = (int)lItem["buy_count"], lDay = (int)lItem["day_limit_count"];
		int lCharNo = lCount;
		if (lMax > 0 && b.BuyCount >= lMax || lDay > 0 && b.TodayCount >= lDay || lType == 0 && a.GetCharacter(lCharNo) != null) return E(cLimitBuy);
		if (!Pay(a, lPayType, lPrice)) return E(lPayType == 0 ? cNotEnoughGold : cNotEnoughDiamond);
		b.BuyCount++;
		b.TodayCount++;
		int lAddGold = 0, lAddDiamond = 0;
		J lChar = new J(), lPackage = new J();
		if (lType == 0) { Character c = new Character { Number = lCharNo }; a.Characters.Add(c); lChar = CharJ(c); }
		else if (lType == 1) lAddGold = lCount;
		else if (lType == 2) lAddDiamond = lCount;
		else if (lType == 3)
		{
			// The client takes a package's diamond price off as the box's spendValue.
			lPackage = OpenBox(a, Tables.Find("BoxRewardCSV", "Box_Id", ShopIdx(r)));
			lPackage["spendValue"] = lPayType == 1 ? lPrice : 0;
		}
		else
		{
			// RandomBoxCSV: the row with the highest BuyCount not above the earlier purchases.
			Row x = Tables.Rows("RandomBoxCSV").Where(y => y.I("ShopItemIndex") == ShopIdx(r) && y.I("BuyCount") <= b.BuyCount - 1).OrderBy(y => y.I("BuyCount")).LastOrDefault();
			if (x != null) { lAddGold = mRandom.Next(x.I("GoldMin"), Math.Max(x.I("GoldMin"), x.I("GoldMax")) + 1); lAddDiamond = mRandom.Next(x.I("DiamondMin"), Math.Max(x.I("DiamondMin"), x.I("DiamondMax")) + 1); }
		}
		a.Gold += lAddGold;
		a.Diamond += lAddDiamond;
		return new J
		{
			["reset"] = NextReset(),
			["updated"] = new J
			{
				["add_gold"] = lAddGold + (int)lPackage.GetValueOrDefault("reward_gold", 0), ["add_diamond"] = lAddDiamond + (int)lPackage.GetValueOrDefault("reward_diamond", 0),
				["char_info"] = lChar, ["package_reward"] = lPackage, ["gold"] = a.Gold, ["diamond"] = a.Diamond, ["pay_diamond"] = a.PayDiamond, ["shop_item"] = ShopItemJ(a, r),
			},
		};
	}

	// ---- JSON shapes ----
	static J CharJ(Character c)
	{
		return new J
		{
			["char_number"] = c.Number, ["jump_factor"] = c.Jump, ["spring_factor"] = c.Spring, ["skillA_factor"] = c.SkillA, ["skillB_factor"] = c.SkillB,
			["delay_factor"] = c.Delay, ["acc_necklace"] = c.Necklace, ["acc_left_ring"] = c.LeftRing, ["acc_right_ring"] = c.RightRing,
			["create_date"] = D(c.Created), ["create_date_local"] = D(c.Created),
		};
	}

	static J AccJ(Accessory a) { return new J { ["acc_sn"] = a.Sn, ["acc_id"] = a.Id, ["create_date"] = D(a.Created) }; }

	static J QuestJ(Quest q)
	{
		return new J
		{
			["quest_id"] = q.Id, ["current_count"] = q.Count, ["complete"] = q.Complete, ["complete_count"] = q.CompleteCount, ["complete_goal"] = q.Goal,
			["optional_data"] = q.OptionalData, ["quest_category"] = q.Category, ["quest_type"] = q.Type, ["reward"] = q.Reward, ["quest_group"] = q.Group,
		};
	}

	static J ChannelJ(Channel c) { return new J { ["channel"] = c.Number, ["win"] = c.Win, ["open"] = c.Open, ["recv_reward"] = c.RecvReward }; }

	static J BoxJ(BoxLine b)
	{
		return new J { ["line_ID"] = b.LineId, ["line_idx"] = b.LineIdx, ["received_idx"] = b.ReceivedIdx, ["box_cooltime"] = D(b.CoolTime), ["ad_watch_flag"] = b.AdWatched };
	}

	// ---- helpers ----
	public static string D(DateTime pUtc) { return pUtc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture); }
	static J Ok() { return new J { ["errcode"] = 0 }; }
	static J E(int pCode) { return new J { ["errcode"] = pCode }; }
	static string F(Dictionary<string, string> f, string k, string pDefault = "") { return f.TryGetValue(k, out string v) && v.Length > 0 ? v : pDefault; }
	static int I(Dictionary<string, string> f, string k) { return int.TryParse(F(f, k), out int v) ? v : 0; }

	static List<string> JsonList(string pJson)
	{
		try { return JsonSerializer.Deserialize<List<JsonElement>>(pJson).Select(e => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText()).ToList(); }
		catch (Exception) { return new List<string>(); }
	}
}
