// Stand-in for Unity's player loop and object bookkeeping; Engine is the internal API the start and tests drive it with.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal const int cDontDestroyScene = -1;
		internal static List<GameObject> sRoots = new List<GameObject>();
		internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static int sLoadDepth;
		internal static bool sCreatingAsset;
		internal static string sDataPath = ".";
		static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static List<Object> sPendingDestroy = new List<Object>();
		static string sPendingScene;
		static bool sQuitRequested;
		static int sSceneCounter;
		static Stopwatch sClock = Stopwatch.StartNew();
		static double sLastFrame;
		internal static Scene sActiveScene;
		internal static int sFrame;
		internal static float sTime, sDeltaTime, sUnscaledDeltaTime, sSmoothDeltaTime, sTimeScale = 1f, sSceneStartTime;

		public static bool IsQuitting { get; private set; }

		/// Drops every object, scene, pending input, coroutine and sceneLoaded handler (nothing is told), then
		/// starts Time at 0 and keeps PlayerPrefs in pPersistentDataPath. Scenes must be registered again.
		public static void Reset(string pPersistentDataPath)
		{
			foreach (GameObject g in AllObjects(true).ToList()) { g.mDestroyed = true; foreach (Component c in g.mComponents) c.mDestroyed = true; }
			sRoots.Clear(); sBehaviours.Clear(); sPendingDestroy.Clear(); sCoroutines.Clear(); sInvokes.Clear(); sScenes.Clear();
			ResetResources();
			sPendingScene = null; sQuitRequested = false; IsQuitting = false; sLoadDepth = 0; sCreatingAsset = false;
			sActiveScene = new Scene("", 0); sSceneCounter = 0;
			sFrame = 0; sTime = sDeltaTime = sUnscaledDeltaTime = sSceneStartTime = 0; sSmoothDeltaTime = 1f / 60; sTimeScale = 1f;
			sClock.Restart(); sLastFrame = 0;
			SceneManager.ClearHandlers();
			Input.ResetKeys();
			sDataPath = pPersistentDataPath;
			System.IO.Directory.CreateDirectory(sDataPath);
			PlayerPrefs.Open();
		}

		/// pBuild makes the scene's root objects and components and sets scene values; the engine then fills
		/// the placeholders and runs Awake/OnEnable. Fill(root) may be called inside pBuild to set values on placeholders.
		public static void RegisterScene(string pName, Action pBuild) { sScenes[pName] = pBuild; }

		public static void LoadFirstScene(string pName) { SceneManager.LoadScene(pName); Step(); }

		internal static void RequestScene(string pName) { sPendingScene = pName; }
		internal static void RequestQuit() { sQuitRequested = true; }
		internal static float Realtime { get { return (float)sClock.Elapsed.TotalSeconds; } }

		/// One frame: input, Start, Update, coroutines and Invokes, LateUpdate, end-of-frame destroys, scene switch, quit.
		public static void Step()
		{
			double lNow = sClock.Elapsed.TotalSeconds;
			sUnscaledDeltaTime = sFrame == 0 ? 1f / 60 : (float)Math.Min(lNow - sLastFrame, 0.3333);
			sLastFrame = lNow;
			sDeltaTime = sUnscaledDeltaTime * sTimeScale;
			sSmoothDeltaTime += (sDeltaTime - sSmoothDeltaTime) * 0.2f;
			sTime += sDeltaTime;
			sFrame++;
			Input.NewFrame();
			if (sPendingScene == null)
			{
				RunStarts();
				foreach (MonoBehaviour b in sBehaviours.ToArray()) if (b.mStarted && !b.mDestroyed && b.isActiveAndEnabled) Call(b, "Update");
				RunCoroutines();
				RunInvokes();
				foreach (MonoBehaviour b in sBehaviours.ToArray()) if (b.mStarted && !b.mDestroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");
			}
			FlushDestroys();
			if (sPendingScene != null) { string lName = sPendingScene; sPendingScene = null; DoLoadScene(lName); }
			if (sQuitRequested && !IsQuitting)
			{
				foreach (MonoBehaviour b in sBehaviours.ToArray()) if (!b.mDestroyed) Call(b, "OnApplicationQuit");
				IsQuitting = true;
			}
		}

		static void Pace(double pFrameStart)
		{
			double lWait = pFrameStart + 1.0 / 60 - sClock.Elapsed.TotalSeconds;
			if (lWait > 0) Thread.Sleep(TimeSpan.FromSeconds(lWait));
		}

		/// Runs frames at about 60 a second for pSeconds of real time, or until the game quits.
		public static void RunFor(float pSeconds)
		{
			double lEnd = sClock.Elapsed.TotalSeconds + pSeconds;
			while (!IsQuitting && sClock.Elapsed.TotalSeconds < lEnd) { double s = sClock.Elapsed.TotalSeconds; Step(); Pace(s); }
		}

		/// Runs frames until pCondition holds (true) or pTimeoutSeconds of real time pass or the game quits (false).
		public static bool RunUntil(Func<bool> pCondition, float pTimeoutSeconds)
		{
			double lEnd = sClock.Elapsed.TotalSeconds + pTimeoutSeconds;
			while (true)
			{
				if (pCondition()) return true;
				if (IsQuitting || sClock.Elapsed.TotalSeconds >= lEnd) return false;
				double s = sClock.Elapsed.TotalSeconds; Step(); Pace(s);
			}
		}

		/// Sends OnApplicationPause(pPaused) and OnApplicationFocus(!pPaused) to every behaviour, as a mobile pause/resume does.
		public static void Pause(bool pPaused)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray()) if (!b.mDestroyed) { Call(b, "OnApplicationPause", pPaused); Call(b, "OnApplicationFocus", !pPaused); }
		}

		static void DoLoadScene(string pName)
		{
			Action lBuild;
			if (!sScenes.TryGetValue(pName, out lBuild)) { Debug.LogError("Scene '" + pName + "' couldn't be loaded because it has not been added to the scene table"); return; }
			foreach (GameObject g in sRoots.ToArray()) if (g.mScene != cDontDestroyScene) DestroyNow(g);
			sActiveScene = new Scene(pName, ++sSceneCounter);
			sSceneStartTime = sTime;
			sLoadDepth++;
			try { lBuild(); FillTree(SceneRoots()); }
			catch (Exception e) { Debug.LogException(e); }
			finally { sLoadDepth--; }
			foreach (GameObject g in SceneRoots()) if (!g.mDestroyed) Activate(g);
			SceneManager.RaiseLoaded(sActiveScene);
		}

		internal static List<GameObject> SceneRoots() { return sRoots.Where(g => g.mScene == sActiveScene.mHandle).ToList(); }

		/// Fills the placeholders of pRoot's tree now (see DESIGN.md), so a scene build can set values on them.
		public static void Fill(GameObject pRoot) { FillTree(new List<GameObject> { pRoot }, pRoot.mIsAsset ? new List<GameObject> { pRoot } : SceneRoots()); }

		/// pAnimator's controller as the scene's would run it: entering a state of pShows shows its objects and hides the
		/// other states' ones; it enters pEntry whenever its object becomes active.
		public static void SetAnimatorStates(Animator pAnimator, string pEntry, Dictionary<string, GameObject[]> pShows)
		{
			pAnimator.mEntry = pEntry;
			pAnimator.mShows = pShows;
		}

		// ---- objects ----
		internal static void InitGameObject(GameObject g, string pName, bool pAsset)
		{
			g.mName = pName;
			g.mIsAsset = pAsset;
			// Every object gets a RectTransform here, including objects that are not UI, while a
			// new GameObject in Unity gets a plain Transform.
			g.mTransform = new RectTransform();
			g.mTransform.mGameObject = g;
			g.mComponents.Add(g.mTransform);
			if (!pAsset) { g.mScene = sActiveScene.mHandle; sRoots.Add(g); }
		}

		internal static Component AddComponent(GameObject g, Type pType)
		{
			if (typeof(Transform).IsAssignableFrom(pType)) return g.mTransform;
			Component c = (Component)Activator.CreateInstance(pType, true);
			c.mGameObject = g;
			g.mComponents.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (!g.mIsAsset) sBehaviours.Add(b);
				if (sLoadDepth == 0 && g.activeInHierarchy) Wake(b);
			}
			return c;
		}

		internal static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.mTransform.mChildren.ToArray()) foreach (GameObject d in Tree(c.mGameObject)) yield return d;
		}

		internal static IEnumerable<GameObject> AllObjects(bool pInactive)
		{
			foreach (GameObject r in sRoots.ToArray())
				foreach (GameObject g in Tree(r))
					if (pInactive || g.activeInHierarchy) yield return g;
		}

		internal static IEnumerable<Component> ActiveComponents()
		{
			foreach (GameObject g in AllObjects(false)) foreach (Component c in g.mComponents.ToArray()) if (!c.mDestroyed) yield return c;
		}

		internal static int RootIndex(GameObject g) { return sRoots.Where(r => r.mScene == g.mScene).ToList().IndexOf(g); }

		internal static void Reparent(Transform t, Transform pParent)
		{
			GameObject g = t.mGameObject;
			bool lBefore = g.activeInHierarchy;
			if (t.mParent != null) t.mParent.mChildren.Remove(t); else sRoots.Remove(g);
			t.mParent = pParent;
			if (pParent != null) pParent.mChildren.Add(t);
			else if (!g.mIsAsset) { g.mScene = sActiveScene.mHandle; sRoots.Add(g); }
			bool lAfter = g.activeInHierarchy;
			if (!lBefore && lAfter) Activate(g);
			else if (lBefore && !lAfter) Deactivate(g);
		}

		internal static void DontDestroyOnLoad(Object pTarget)
		{
			GameObject g = pTarget as GameObject ?? (pTarget as Component)?.mGameObject;
			if (g == null) return;
			if (g.mTransform.mParent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			g.mScene = cDontDestroyScene;
		}

		internal static void SetActive(GameObject g, bool pValue)
		{
			if (g.mActiveSelf == pValue) return;
			bool lBefore = g.activeInHierarchy;
			g.mActiveSelf = pValue;
			bool lAfter = g.activeInHierarchy;
			if (!lBefore && lAfter) Activate(g);
			else if (lBefore && !lAfter) Deactivate(g);
		}

		internal static void SetEnabled(Behaviour pB, bool pValue)
		{
			if (pB.mEnabled == pValue) return;
			pB.mEnabled = pValue;
			MonoBehaviour b = pB as MonoBehaviour;
			if (b == null || sLoadDepth > 0 || !b.mGameObject.activeInHierarchy) return;
			if (pValue) Wake(b);
			else if (b.mEnableCalled) { b.mEnableCalled = false; Call(b, "OnDisable"); }
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.mDestroyed) return;
			if (!b.mAwoken) { b.mAwoken = true; Call(b, "Awake"); }
			if (b.mEnabled && !b.mEnableCalled && !b.mDestroyed && b.mGameObject.activeInHierarchy) { b.mEnableCalled = true; Call(b, "OnEnable"); }
		}

		internal static void Activate(GameObject g)
		{
			if (sLoadDepth > 0 || !g.activeInHierarchy) return;
			foreach (Component c in g.mComponents.ToArray()) if (c is Animator a && a.mEntry != null && a.mEnabled) a.Enter(a.mEntry);
			foreach (Component c in g.mComponents.ToArray()) if (c is MonoBehaviour b) { Wake(b); if (!g.activeInHierarchy) return; }
			foreach (Transform t in g.mTransform.mChildren.ToArray()) Activate(t.mGameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.mComponents.ToArray())
				if (c is MonoBehaviour b)
				{
					StopCoroutines(b, null);
					if (b.mEnableCalled) { b.mEnableCalled = false; Call(b, "OnDisable"); }
				}
			foreach (Transform t in g.mTransform.mChildren.ToArray()) if (t.mGameObject.mActiveSelf) Deactivate(t.mGameObject);
		}

		internal static void Destroy(Object o, bool pNow)
		{
			if (!o) return;
			if (pNow) DestroyNow(o);
			else if (!sPendingDestroy.Contains(o)) sPendingDestroy.Add(o);
		}

		static void FlushDestroys()
		{
			while (sPendingDestroy.Count > 0)
			{
				Object[] l = sPendingDestroy.ToArray();
				sPendingDestroy.Clear();
				foreach (Object o in l) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) Deactivate(g);
				foreach (GameObject d in Tree(g).ToList()) foreach (Component c in d.mComponents.ToArray()) DestroyComponent(c);
				foreach (GameObject d in Tree(g).ToList()) d.mDestroyed = true;
				if (g.mTransform.mParent != null) g.mTransform.mParent.mChildren.Remove(g.mTransform); else sRoots.Remove(g);
			}
			else if (o is Component c)
			{
				// Destroying a Transform is ignored without a message here, while Unity refuses it
				// and logs an error.
				if (c is Transform) return;
				if (c is MonoBehaviour b && b.mEnableCalled) { b.mEnableCalled = false; Call(b, "OnDisable"); }
				DestroyComponent(c);
				c.mGameObject.mComponents.Remove(c);
			}
			else o.mDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour b)
			{
				StopCoroutines(b, null);
				sInvokes.RemoveAll(i => i.mOwner == b);
				if (b.mAwoken) Call(b, "OnDestroy");
				sBehaviours.Remove(b);
			}
			c.mDestroyed = true;
		}

		// ---- types by name ----
		static Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		internal static Type FindType(string pName)
		{
			Type t;
			if (sTypes.TryGetValue(pName, out t)) return t;
			try { Assembly.Load("Game"); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(pName, false);
				if (t != null) break;
				Type[] lTypes;
				try { lTypes = a.GetTypes(); } catch (ReflectionTypeLoadException e) { lTypes = e.Types.Where(x => x != null).ToArray(); }
				t = lTypes.FirstOrDefault(x => x.Name == pName && typeof(Object).IsAssignableFrom(x));
				if (t != null) break;
			}
			sTypes[pName] = t;
			return t;
		}
	}
}
