// The start: does what Unity does when the built game starts. Loads Launch, runs frames at about 60 a second and
// plays the console's commands (one a line, from stdin or a piped file) as the player's input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	static ConcurrentQueue<string> sLines = new ConcurrentQueue<string>();
	static volatile bool sEndOfInput;
	static StandInServer sServer;
	static readonly string sTables = Path.Combine(AppContext.BaseDirectory, "Resources", "Tables0");

	public static int Main(string[] pArgs)
	{
		string lData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-player");
		string lServer = null;
		for (int i = 0; i + 1 < pArgs.Length; i++)
		{
			if (pArgs[i] == "--data") lData = pArgs[i + 1];
			if (pArgs[i] == "--server") lServer = pArgs[i + 1];
		}

		Engine.Reset(lData);
		// The stand-in server (stubs/Server) on 127.0.0.1:38400 (HTTP, socket.io) and 38401 (match server); a second
		// client finds the ports taken and plays against the first one's server, or is pointed at one by --server URL.
		if (lServer != null) Scenes.sServerUrl = lServer;
		else try
		{
			sServer = StandInServer.Start(38400, 38401, sTables);
			Console.WriteLine("[server] stand-in server on 127.0.0.1:38400, match server on 127.0.0.1:38401");
		}
		catch (Exception e) when (e is IOException || e is System.Net.Sockets.SocketException) { Console.WriteLine("[server] 127.0.0.1:38400 is taken: using the server already running there"); }
		Scenes.Register();
		SceneManager.sceneLoaded += (pScene, pMode) => Console.WriteLine("[scene] " + pScene.name);
		SceneManager.LoadScene("Launch");

		Thread lReader = new Thread(() =>
		{
			string l;
			while ((l = Console.In.ReadLine()) != null) sLines.Enqueue(l);
			sEndOfInput = true;
		}) { IsBackground = true };
		lReader.Start();

		Stopwatch lClock = Stopwatch.StartNew();
		double lWaitUntil = 0;
		while (!Engine.IsQuitting)
		{
			Engine.RunFor(1f / 60);
			if (lClock.Elapsed.TotalSeconds < lWaitUntil) continue;
			string lLine;
			if (sLines.TryDequeue(out lLine))
			{
				float lWait = Run(lLine.Trim());
				if (lWait > 0) lWaitUntil = lClock.Elapsed.TotalSeconds + lWait;
			}
			else if (sEndOfInput) Application.Quit();
		}
		return 0;
	}

	/// Plays one command; returns the seconds to wait for `wait`.
	static float Run(string pLine)
	{
		if (pLine.Length == 0 || pLine.StartsWith("#")) return 0;
		Console.WriteLine("> " + pLine);
		string[] p = pLine.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string lRest = p.Length > 1 ? p[1].Trim() : null;
		bool lOk = true;
		switch (p[0])
		{
			case "click":
				string[] c = (lRest ?? "").Split(' ', 2);
				lOk = Engine.Click(c[0], c.Length > 1 ? c[1] : null);
				break;
			case "press": lOk = lRest != null && Engine.Press(lRest); break;
			case "type":
				string[] t = (lRest ?? "").Split(' ', 2);
				lOk = Engine.Type(t[0], t.Length > 1 ? t[1] : "");
				break;
			case "key":
				KeyCode k;
				lOk = Enum.TryParse(lRest, true, out k);
				if (lOk) Engine.Key(k);
				break;
			case "tap": lOk = Engine.Tap(); break;
			case "wait":
				float s;
				if (float.TryParse(lRest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s)) return s;
				lOk = false;
				break;
			case "show": Console.Write(Engine.Describe()); break;
			case "quit": Application.Quit(); break;
			// The app goes to the background (home button) and comes back.
			case "pause": Engine.Pause(true); break;
			case "resume": Engine.Pause(false); break;
			// The network goes down and comes back: this process's stand-in server stops, or starts again with its accounts.
			case "server":
				lOk = sServer != null && (lRest == "stop" || lRest == "start");
				if (lOk && lRest == "stop") sServer.Stop();
				else if (lOk) sServer = StandInServer.Start(38400, 38401, sTables, sServer.Accounts);
				else lOk = sServer != null && lRest != null && (lRest.StartsWith("played") && Played(lRest.Split(' ')) || lRest.StartsWith("gift ") && Gift(lRest.Split(' ', 4))
					|| Notice(lRest.Split(' ', 2)));
				break;
			default: lOk = false; break;
		}
		if (!lOk) Console.WriteLine("[input] not done: " + pLine);
		return 0;
	}

	/// `server played [GOLD DIAMONDS] [gold=N] [diamonds=N] [craft=N] [level=N] [open=TUTORIALID] [quest=ID] [wins=N] [id=ACCOUNT]`: this device's guest account (or
	/// the account ACCOUNT, e.g. a second client's) on this
	/// server, made now as a player who has played (tutorial matches won, tutorials cleared) unless it exists, as the
	/// tests' fixture sets it up; then its money, craft points, each character's level of each upgrade factor, a
	/// tutorial step left to do, a quest done (its reward not taken), its tutorial match wins.
	static bool Played(string[] pArgs)
	{
		string lMember = null;
		BribevelPlus.Unity.PPPlugController.Instance.Login("GUEST", SystemInfo.deviceUniqueIdentifier, (pOk, pId) => lMember = pId);
		string lId = pArgs.Skip(1).FirstOrDefault(p => p.StartsWith("id="));
		StandIn.Account a = lId != null ? sServer.Accounts.ById(lId.Substring(3)) : sServer.Accounts.ByPlatformId(lMember);
		if (a == null && lId != null) return false;
		if (a == null || lId != null)
		{
			if (a == null) sServer.Accounts.Add(a = sServer.NewAccount(new System.Collections.Generic.Dictionary<string, string> { { "id", lMember } }));
			a.TutorialWinCount = sServer.Tables.ConfigInt("TutorialWinCount", 1);
			foreach (int t in new System.Collections.Generic.List<int>(a.Tutorials.Keys)) a.Tutorials[t] = 1;
		}
		string[] lBare = { "gold", "diamonds" };
		int lBareCount = 0;
		lock (a)
			foreach (string p in pArgs.Skip(1).Where(x => x != lId))
			{
				string[] kv = p.Contains('=') ? p.Split('=') : new[] { lBare[Math.Min(lBareCount++, 1)], p };
				int v = int.Parse(kv[1]);
				if (kv[0] == "gold") a.Gold = v;
				else if (kv[0] == "diamonds") a.Diamond = v;
				else if (kv[0] == "craft") a.CraftPoint = v;
				else if (kv[0] == "level") foreach (StandIn.Character c in a.Characters) c.Jump = c.Spring = c.SkillA = c.SkillB = c.Delay = v;
				else if (kv[0] == "open") a.Tutorials[v] = 0;
				else if (kv[0] == "quest") { StandIn.Quest q = a.GetQuest(v); q.Count = q.Goal; q.Complete = 1; }
				else if (kv[0] == "wins") a.TutorialWinCount = v;
			}
		Console.WriteLine("[server] account " + a.Id + ": played, gold " + a.Gold + ", diamonds " + a.Diamond + ", craft points " + a.CraftPoint);
		return true;
	}

	/// `server gift TYPE COUNT [MESSAGE]`: the operator sends this device's account a gift (type 0 gold, 1 diamonds) to its mailbox.
	static bool Gift(string[] pArgs)
	{
		string lMember = null;
		BribevelPlus.Unity.PPPlugController.Instance.Login("GUEST", SystemInfo.deviceUniqueIdentifier, (pOk, pId) => lMember = pId);
		StandIn.Account a = sServer.Accounts.ByPlatformId(lMember);
		if (a == null || pArgs.Length < 3) return false;
		StandIn.Gift g = new StandIn.Gift { Gsn = ++sGiftSn, Type = int.Parse(pArgs[1]), Count = int.Parse(pArgs[2]), Sender = "GM", Message = pArgs.Length > 3 ? pArgs[3] : "" };
		lock (a) a.Gifts.Add(g);
		Console.WriteLine("[server] account " + a.Id + ": gift " + g.Gsn + " in the mailbox");
		return true;
	}
	static int sGiftSn;

	/// `server notice TEXT`: the lobby notice that lobbynotice answers from then on (its first line the title; `\n` in TEXT
	/// starts a new line). `server inline TEXT`: an inline notice (English) sent now on socket.io to the clients connected.
	static bool Notice(string[] pArgs)
	{
		if (pArgs.Length < 2 || pArgs[0] != "notice" && pArgs[0] != "inline") return false;
		if (pArgs[0] == "notice") sServer.NoticeText = pArgs[1].Replace("\\n", "\n");
		else sServer.InlineNotice(new System.Collections.Generic.Dictionary<string, object> { { "2", pArgs[1] } });
		Console.WriteLine("[server] " + (pArgs[0] == "notice" ? "lobby notice set" : "inline notice sent"));
		return true;
	}
}
