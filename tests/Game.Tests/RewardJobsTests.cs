using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class RewardJobsTests
{
	[Fact]
	public void Explore()
	{
		Account a = TestGame.RunToLobby();
		Engine.RunFor(4f);
		Console.WriteLine("=====SHOW1\n" + Engine.Describe());
		Engine.Press("FreeChargeButton");
		Engine.RunFor(2f);
		Console.WriteLine("=====SHOW2\n" + Engine.Describe());
	}
}
