// Stands in for the game's servers: the accounts the stand-in server keeps in memory.
// Lock the Account object while reading or changing it; the store's lookups are thread-safe.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
	public class Character
	{
		public int Number;
		public int Jump, Spring, SkillA, SkillB, Delay;        // upgrade levels (the client's *_factor)
		public long Necklace, LeftRing, RightRing;              // equipped acc_sn, 0 = none
		public DateTime Created = DateTime.UtcNow;
	}

	public class Accessory
	{
		public long Sn;
		public int Id;
		public DateTime Created = DateTime.UtcNow;
	}

	public class Quest
	{
		public int Id, Group, Category, Type, Count, Complete, CompleteCount, Goal, Reward, OptionalData;
	}

	public class Friend
	{
		public string Id;
		public string Status;                                   // request / following / reject
		public DateTime Since = DateTime.UtcNow;
		public int Win, Lose, Draw;
	}

	public class Gift
	{
		public int Gsn, Type, Var, Count;
		public string Sender = "", Message = "";
	}

	public class BoxLine
	{
		public int LineId, LineIdx, ReceivedIdx, AdWatched;
		public DateTime CoolTime = DateTime.UtcNow;
	}

	public class DailyDay
	{
		public int Day, Reward, RewardType, Received;
		public DateTime RecvDate = DateTime.UtcNow;
	}

	public class FreeCharge
	{
		public int Type, TodayCount;
		public DateTime RecvDate = DateTime.UtcNow;             // the next reward time the client is sent
		public DateTime Last = DateTime.UnixEpoch;              // the last reward, for the daily count
	}

	public class Channel
	{
		public int Number, Win, Open, RecvReward;
	}

	public class ShopBuy
	{
		public int Category, ItemType, ItemIndex, BuyCount, TodayCount;
	}

	public class Account
	{
		public string Id, SessionId, Udid, PlatformId, Nickname, Country = "kr", Platform = "guest";
		public int AccountType = 1, Gsn;
		public int Gold, Diamond, PayDiamond, CraftPoint, FreebieWatchAd;
		public int Win, Lose, Draw, TutorialWinCount, PlayCount;
		public int SelectedChar = 1001, SelectedChannel;
		public int TimeZoneOffset;
		public DateTime LastSeen = DateTime.UtcNow, LastLogin = DateTime.UtcNow, Insurance = DateTime.MinValue;
		public bool SocketOnline;                               // set by the socket.io part
		public List<Character> Characters = new List<Character>();
		public List<Accessory> Accessories = new List<Accessory>();
		public List<Quest> Quests = new List<Quest>();
		public Dictionary<int, int> Tutorials = new Dictionary<int, int>();   // tutorial id -> clear_status
		public List<Friend> Friends = new List<Friend>();
		public List<Gift> Gifts = new List<Gift>();
		public List<BoxLine> Boxes = new List<BoxLine>();
		public int AttendanceIndex;
		public List<DailyDay> Daily = new List<DailyDay>();
		public List<FreeCharge> FreeCharges = new List<FreeCharge>();
		public List<Channel> Channels = new List<Channel>();
		public List<ShopBuy> ShopBuys = new List<ShopBuy>();
		public List<int> JumpRecord = new List<int>();          // heights of the last match, for bots
		public long NextAccSn = 1;

		public Character GetCharacter(int pNumber) { return Characters.FirstOrDefault(c => c.Number == pNumber); }
		public Accessory GetAccessory(long pSn) { return Accessories.FirstOrDefault(a => a.Sn == pSn); }
		public Quest GetQuest(int pId) { return Quests.FirstOrDefault(q => q.Id == pId); }
		public Friend GetFriend(string pId) { return Friends.FirstOrDefault(f => f.Id == pId); }
		public Channel GetChannel(int pNumber) { return Channels.FirstOrDefault(c => c.Number == pNumber); }
	}

	public class Accounts
	{
		readonly object mLock = new object();
		readonly Dictionary<string, Account> mById = new Dictionary<string, Account>();
		int mNextGsn = 1;

		public Account Add(Account pAccount)
		{
			lock (mLock)
			{
				pAccount.Gsn = mNextGsn++;
				if (pAccount.Id == null)
					pAccount.Id = "u" + pAccount.Gsn.ToString("D6");
				if (pAccount.Nickname == null)
					pAccount.Nickname = "Guest" + pAccount.Gsn;
				mById[pAccount.Id] = pAccount;
				return pAccount;
			}
		}

		public Account ById(string pId)
		{
			lock (mLock) return pId != null && mById.TryGetValue(pId, out Account a) ? a : null;
		}

		public Account BySession(string pSessionId)
		{
			lock (mLock) return pSessionId == null ? null : mById.Values.FirstOrDefault(a => a.SessionId == pSessionId);
		}

		public Account ByNickname(string pNickname)
		{
			lock (mLock) return mById.Values.FirstOrDefault(a => string.Equals(a.Nickname, pNickname, StringComparison.OrdinalIgnoreCase));
		}

		public Account ByPlatformId(string pPlatformId)
		{
			lock (mLock) return pPlatformId == null ? null : mById.Values.FirstOrDefault(a => a.PlatformId == pPlatformId);
		}

		public bool Remove(string pId)
		{
			lock (mLock) return mById.Remove(pId);
		}

		public List<Account> All()
		{
			lock (mLock) return mById.Values.ToList();
		}
	}
}
