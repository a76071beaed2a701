using System;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// Issue 13: jobs 5, 7-9, 11-21 in the lobby, from the start.
public class LobbyJobsTests
{
	static T Shown<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	static bool FlowEnded() { QuestNotice q = Shown<QuestNotice>(); return q != null && q.aEnabled; }

	/// A player past the tutorial (today's attendance taken unless pSetUp changes it) in the lobby once the entry
	/// popups are closed.
	static Account Lobby(Action<Account> pSetUp = null)
	{
		Account a = TestGame.RunToLobby(x =>
		{
			x.TutorialWinCount = 3;
			x.Daily[0].Received = 1;
			x.Daily[0].RecvDate = DateTime.UtcNow;
			pSetUp?.Invoke(x);
		});
		for (int i = 0; i < 30 && !FlowEnded(); i++)
		{
			Engine.RunFor(0.3f);
			Engine.Click("QuestPopup.OnClickDestroy", null);
		}
		Assert.True(FlowEnded());
		return a;
	}

	[Fact]
	public void Job11EntryPopupsComeInOrder()
	{
		TestGame.Server.NoticeText = "News\nA new stage is open";
		try
		{
			TestGame.RunToLobby(x => x.TutorialWinCount = 3);
			Assert.True(Engine.RunUntil(() => Shown<LobbyNoticePopup>() != null, 5f));
			Engine.RunFor(0.1f);
			Assert.Equal("News", Shown<LobbyNoticePopup>().vTitle.text);
			Assert.Null(Shown<AttendancePopupExtend>());
			Engine.Click("LobbyNoticePopup.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 5f));
			Assert.Null(Shown<QuestPopup>());
			Engine.Click("AttendancePopupExtend.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(() => Shown<QuestPopup>() != null, 5f));
			Assert.False(FlowEnded());
			Engine.Click("QuestPopup.OnClickDestroy", null);
			Assert.True(Engine.RunUntil(FlowEnded, 3f));
		}
		finally { TestGame.Server.NoticeText = null; }
	}

	[Fact]
	public void Job12AttendanceRewardAddsItsDiamonds()
	{
		Account a = TestGame.RunToLobby(x => { x.TutorialWinCount = 3; x.Diamond = 50; });
		Assert.True(Engine.RunUntil(() => Shown<AttendancePopupExtend>() != null, 8f));
		Engine.Click("AttendancePopupExtend.OnClickRewardRecvButton", null);
		Engine.RunFor(1.5f);
		Assert.Equal(1, a.Daily[0].Received);
		Assert.Equal(50 + a.Daily[0].Reward, a.Diamond);
		Assert.Equal(a.Diamond, GameManager.main.vUserData.aTotalCash);
	}
}
