using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// Resets the stand-in engine with a fresh temporary data folder and registers the start's scene table.
static class TestGame
{
	public static string Start()
	{
		string lData = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Engine.Reset(lData);
		Scenes.Register();
		return lData;
	}
}
