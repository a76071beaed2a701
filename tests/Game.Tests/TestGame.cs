using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// The start as a test runs it: the stand-in server on free loopback ports (one for the whole run, the game pointed
/// at it through Scenes.sServerUrl), the engine reset with a fresh data folder (a new device) and the scene table.
static class TestGame
{
	static StandInServer sServer;
	static readonly string sTables = Path.Combine(AppContext.BaseDirectory, "Resources", "Tables0");

	public static StandInServer Server
	{
		get
		{
			if (sServer == null)
			{
				sServer = StandInServer.Start(0, 0, sTables);
				Scenes.sServerUrl = "http://127.0.0.1:" + sServer.HttpPort + "/";
			}
			return sServer;
		}
	}

	/// The network goes down: the server stops (RestartServer brings it back on the same port with its accounts).
	public static void StopServer() { sServer.Stop(); }
	public static void RestartServer() { sServer = StandInServer.Start(sServer.HttpPort, 0, sTables, sServer.Accounts); }

	/// A new device: engine reset with a fresh data folder, the game's static state cleared, the scene table registered.
	public static string Start()
	{
		return Start(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
	}

	/// The same device again (pData keeps its PlayerPrefs), as a restart of the app.
	public static string Start(string pData)
	{
		Server.ToString();
		Engine.Reset(pData);
		((System.Collections.IDictionary)typeof(GamePlatform).GetField("mPlatformList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Scenes.Register();
		return pData;
	}

	/// Runs frames until the active scene is pName (false after pSeconds).
	public static bool RunToScene(string pName, float pSeconds = 15f)
	{
		return Engine.RunUntil(() => SceneManager.GetActiveScene().name == pName, pSeconds);
	}

	/// The server account a guest login from this device (the current data folder) signs in to, made now as a player
	/// who has played (tutorial match won, tutorials cleared) unless it exists; pSetUp changes it further.
	public static Account PlayedAccount(Action<Account> pSetUp = null)
	{
		string lMember = null;
		BribevelPlus.Unity.PPPlugController.Instance.Login("GUEST", SystemInfo.deviceUniqueIdentifier, (pOk, pId) => lMember = pId);
		Account a = Server.Accounts.ByPlatformId(lMember);
		if (a == null)
		{
			a = Server.NewAccount(new Dictionary<string, string> { { "id", lMember } });
			a.TutorialWinCount = 2;
			foreach (int t in new List<int>(a.Tutorials.Keys)) a.Tutorials[t] = 1;
			Server.Accounts.Add(a);
		}
		pSetUp?.Invoke(a);
		return a;
	}

	/// A new device whose player has played: Launch → Loading → login popup → guest login → BattleLobby.
	/// Returns the server account; false from RunToScene fails the caller's Assert.
	public static Account RunToLobby(Action<Account> pSetUp = null)
	{
		Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Account a = PlayedAccount(pSetUp);
		Engine.LoadFirstScene("Launch");
		if (!Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 15f)) throw new Exception("no login popup");
		Engine.Press("GuestButton");
		if (!RunToScene("BattleLobby")) throw new Exception("no lobby");
		return a;
	}
}
