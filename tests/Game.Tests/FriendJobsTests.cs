using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using StandIn;
using UnityEngine;
using Xunit;

/// Issue 15: jobs 31, 32 and 35 between two players: this test's game and a second start (Player.dll) in its own
/// process on its own data folder, pointed at the test's server and driven through its console.
public class FriendJobsTests
{
	sealed class SecondPlayer : IDisposable
	{
		readonly Process mProcess;
		readonly StringBuilder mOut = new StringBuilder();

		public SecondPlayer(string pData)
		{
			ProcessStartInfo p = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", pData, "--server", Scenes.sServerUrl }) p.ArgumentList.Add(a);
			mProcess = Process.Start(p);
			mProcess.OutputDataReceived += (s, e) => { lock (mOut) mOut.AppendLine(e.Data); };
			mProcess.BeginOutputReadLine();
		}

		public string Output { get { lock (mOut) return mOut.ToString(); } }

		public void Send(string pLine) { mProcess.StandardInput.WriteLine(pLine); mProcess.StandardInput.Flush(); }

		/// Runs this test's game meanwhile until the second player's console shows pText.
		public bool WaitFor(string pText, float pSeconds) { return Engine.RunUntil(() => Output.Contains(pText), pSeconds); }

		public void Dispose() { if (!mProcess.HasExited) mProcess.Kill(); File.WriteAllText("/tmp/bb/second.log", Output); }
	}

	[Fact]
	public void Scratch()
	{
		string lDataB = TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Account b = TestGame.PlayedAccount(x => x.Nickname = "Bee");
		Account a = TestGame.RunToLobby(x => x.Nickname = "Ay");
		using SecondPlayer lB = new SecondPlayer(lDataB);
		for (int i = 0; i < 15 && !lB.WaitFor("[scene] BattleLobby", 2f); i++) lB.Send("press GuestButton");
		Assert.Contains("[scene] BattleLobby", lB.Output);
		Engine.RunFor(3f);
		Assert.True(Engine.Click("TopUserInfo.OnClickFriend", null));
		Engine.RunFor(1f);
		Assert.True(Engine.Click("FriendListPopup.OnClickFindFriend", null));
		Engine.RunFor(1f);
		Assert.True(Engine.Type("vInputAccountGUID", b.Id));
		Assert.True(Engine.Click("FindFriendPopup.OnRequestFriend", null));
		Engine.RunFor(2f);
		lB.Send("click TopUserInfo.OnClickFriend");
		lB.Send("wait 2");
		lB.Send("show");
		lB.Send("click FriendListItem.OnRequestAccept");
		lB.Send("wait 2");
		lB.Send("show");
		Assert.True(lB.WaitFor("AcceptFriendPopup", 10f));
		Engine.RunFor(2f);
		Assert.True(Engine.Click("FriendListPopup.OnClickDestroy", null));
		Engine.RunFor(0.5f);
		Assert.True(Engine.Click("TopUserInfo.OnClickFriend", null));
		Engine.RunFor(2f);
		System.Console.Write(Engine.Describe());
	}
}
