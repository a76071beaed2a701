/*
 * Launches from fresh starts twice: with no isPlayed preference the game moves to Story, and with
 * isPlayed at 1 it goes straight to Loading, each within two seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void FirstRunGoesToStoryThenLoadingOnceIsPlayedIsSet()
	{
		TestGame.Start();
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Story", 2f));

		TestGame.Start();
		PlayerPrefs.SetInt("isPlayed", 1);
		Engine.LoadFirstScene("Launch");
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Loading", 2f));
	}
}
