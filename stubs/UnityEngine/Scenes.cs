// Stand-in for UnityEngine.SceneManagement: scenes are built from the scene table the start registers (Engine.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string mName;
		internal int mHandle;
		internal Scene(string pName, int pHandle) { mName = pName; mHandle = pHandle; }
		public string name { get { return mName; } }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() { return Engine.sActiveScene; }
		/// As in Unity, the scene is loaded at the end of the current frame.
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

		internal static void RaiseLoaded(Scene pScene) { sceneLoaded?.Invoke(pScene, LoadSceneMode.Single); }
		internal static void ClearHandlers() { sceneLoaded = null; }
	}
}
