using UnityEngine;
using Xunit;

public class LobbyJobsTests
{
	[Fact]
	public void Navigation()
	{
		TestGame.RunToLobby();
		Engine.RunFor(3f);
		System.Console.WriteLine(Engine.Describe());
	}
}
