// The scene table: what Unity's scenes hold, as far as the game's code needs (shared/notes/FLOW.md §1).
// Each scene's build makes its root objects and components and sets the scene values; the engine then fills the
// remaining serialised references with placeholders and runs Awake/OnEnable.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Launch", Launch);
		Engine.RegisterScene("Story", Story);
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("BattleLobby", BattleLobby);
		Engine.RegisterScene("Matching", Matching);
		Engine.RegisterScene("BattleStage", BattleStage);
	}

	static void Launch()
	{
		Root<LaunchControl>("LaunchControl");
	}

	/// StoryMgr with three boards under storyRoot (each with its Animator; the animation event at a board's end is
	/// StoryBoard.PlayNext) and the skip button wired to StoryMgr.SkipStory.
	static void Story()
	{
		StoryMgr lMgr = Root<StoryMgr>("StoryMgr");
		lMgr.storyRoot = new GameObject("storyRoot");
		lMgr.storyRoot.transform.SetParent(lMgr.transform);
		for (int i = 0; i < 3; i++)
		{
			GameObject lBoard = new GameObject("StoryBoard" + i);
			lBoard.transform.SetParent(lMgr.storyRoot.transform);
			lBoard.AddComponent<Animator>();
			lBoard.AddComponent<StoryBoard>().isLast = i == 2;
		}
		lMgr.skipInput = new GameObject("skipInput");
		lMgr.skipInput.transform.SetParent(lMgr.transform);
		lMgr.skipInput.AddComponent<Button>().onClick.AddListener(lMgr.SkipStory);
	}

	/// A root object named pName carrying component T (more with AddComponent); returns the component to set values on.
	static T Root<T>(string pName) where T : Component
	{
		return new GameObject(pName).AddComponent<T>();
	}

	static GameObject Part(GameObject pParent, string pName)
	{
		GameObject g = new GameObject(pName);
		g.transform.SetParent(pParent.transform);
		return g;
	}

	static T Part<T>(GameObject pParent, string pName) where T : Component
	{
		return Part(pParent, pName).AddComponent<T>();
	}

	static GameObject Button(GameObject pParent, string pName, UnityEngine.Events.UnityAction pOnClick)
	{
		Button b = Part<Button>(pParent, pName);
		b.onClick.AddListener(pOnClick);
		return b.gameObject;
	}
}
