// The scene table: what Unity's scenes hold, as far as the game's code needs (shared/notes/FLOW.md §1).
// Each scene's build makes its root objects and components and sets the scene values; the engine then fills the
// remaining serialised references with placeholders and runs Awake/OnEnable.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Launch", Launch);
		Engine.RegisterScene("Story", Story);
		Engine.RegisterScene("Loading", Loading);
	}

	static void Launch()
	{
		Root<LaunchControl>("LaunchControl");
	}

	static void Story()
	{
	}

	static void Loading()
	{
	}

	/// A root object named pName carrying component T (more with AddComponent); returns the component to set values on.
	static T Root<T>(string pName) where T : Component
	{
		return new GameObject(pName).AddComponent<T>();
	}
}
