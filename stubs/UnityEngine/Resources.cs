// Stand-in for Unity's Resources folder (the output's Resources/: text files as TextAsset, <path>.prefab as GameObject
// listing the root's component type names one a line, each optionally followed by array sizes `field=N` or prefab references `field=Path`;
// a line `@vA.vB Type ...` adds or sizes a component on the placeholder that the fields vA.vB lead to; `/child/path Type ...` adds children),
// TextAsset, AssetBundle and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		internal static void Clear() { sCache.Clear(); }
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return LoadFile(path); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = LoadFile(path);
			if (o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.ComponentOf(systemTypeInstance);
			if (systemTypeInstance.IsInstanceOfType(o)) return o;
			if (systemTypeInstance.IsAbstract) return null;
			string lKey = path + "|" + systemTypeInstance.FullName;
			if (!sCache.TryGetValue(lKey, out o))
			{
				if (systemTypeInstance == typeof(GameObject)) o = Engine.NewAssetObject(Path.GetFileName(path));
				else { o = (Object)Activator.CreateInstance(systemTypeInstance, true); o.mName = Path.GetFileName(path); }
				sCache[lKey] = o;
			}
			return o;
		}
		public static Object[] LoadAll(string path)
		{
			string lDir = Path.Combine(Root, path);
			if (!Directory.Exists(lDir)) return new Object[0];
			return Directory.GetFiles(lDir).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
				.Select(n => LoadFile(path.TrimEnd('/') + "/" + n)).Where(o => o != null).ToArray();
		}

		static Object LoadFile(string pPath)
		{
			Object o;
			if (sCache.TryGetValue(pPath, out o)) return o;
			string lFull = Path.Combine(Root, pPath);
			string lDir = Path.GetDirectoryName(lFull);
			if (File.Exists(lFull + ".prefab")) o = Engine.LoadPrefab(pPath, File.ReadAllLines(lFull + ".prefab"));
			else if (Directory.Exists(lDir))
			{
				string lFile = Directory.GetFiles(lDir, Path.GetFileName(pPath) + ".*").FirstOrDefault();
				if (lFile != null) o = new TextAsset(File.ReadAllBytes(lFile)) { mName = Path.GetFileName(pPath) };
			}
			if (o != null) sCache[pPath] = o;
			return o;
		}
	}

	public class TextAsset : Object
	{
		internal byte[] mBytes = new byte[0];
		internal TextAsset() { }
		internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
		public string text { get { return new System.Text.UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
	}

	/// Bundles are not used here (the game runs in resource mode).
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name, Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool ClearCache() { return true; }
	}

	public static partial class Engine
	{
		static Dictionary<string, Action<GameObject>> sPrefabs = new Dictionary<string, Action<GameObject>>();
		static void ResetResources() { Resources.Clear(); sPrefabs.Clear(); }

		/// The start's part of a prefab that its file cannot list (children, arrays, values): pBuild runs on the root once its
		/// components are added, before the placeholders are filled; objects it makes belong to the prefab.
		public static void RegisterPrefab(string pPath, Action<GameObject> pBuild) { sPrefabs[pPath] = pBuild; }

		internal static GameObject NewAssetObject(string pName)
		{
			bool lWas = sCreatingAsset;
			sCreatingAsset = true;
			try { return new GameObject(pName); } finally { sCreatingAsset = lWas; }
		}

		/// The object a chain of serialised fields (`vA.vB`) of the prefab's components leads to.
		static GameObject ChildOf(GameObject pRoot, string pPath)
		{
			object o = pRoot;
			foreach (string f in pPath.Split('.'))
			{
				GameObject g = o as GameObject ?? (o as Component)?.mGameObject;
				o = g?.mComponents.Select(c => c.GetType().GetField(f)?.GetValue(c)).FirstOrDefault(v => v != null);
			}
			return o as GameObject ?? (o as Component)?.mGameObject;
		}

		internal static GameObject LoadPrefab(string pPath, string[] pLines)
		{
			string pName = Path.GetFileName(pPath);
			GameObject g = NewAssetObject(pName);
			sLoadDepth++;
			try
			{
				foreach (string lLine in pLines.Select(x => x.Trim()).Where(x => x.Length > 0))
				{
					string[] w = lLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (w[0].StartsWith("/")) { PrefabChild(g, w); continue; }
					GameObject h = g;
					if (w[0].StartsWith("@"))
					{
						FillTree(new List<GameObject> { g });
						h = ChildOf(g, w[0].Substring(1));
						w = w.Skip(1).ToArray();
					}
					Type t = FindType(w[0]);
					if (t == null || h == null) { Debug.LogError("Prefab " + pName + ": no component type " + w[0]); continue; }
					Component c = h == g ? g.AddComponent(t) : h.ComponentOf(t) ?? h.AddComponent(t);
					if (h != g) foreach (System.Reflection.FieldInfo f in t.GetFields())
						if (f.GetValue(c) == null && typeof(Component).IsAssignableFrom(f.FieldType) && h.ComponentOf(f.FieldType) != null) f.SetValue(c, h.ComponentOf(f.FieldType));
					foreach (string lSize in w.Skip(1))
					{
						string[] f = lSize.Split('=');
						string[] lPath = f[0].Split('.');
						object o = c;
						System.Reflection.FieldInfo lField = o.GetType().GetField(lPath[0]);
						for (int k = 1; k < lPath.Length; k++)
						{
							object lNext = lField.GetValue(o) ?? Activator.CreateInstance(lField.FieldType);
							lField.SetValue(o, lNext);
							o = lNext;
							lField = o.GetType().GetField(lPath[k]);
						}
						int n;
						if (!int.TryParse(f[1], out n)) { lField.SetValue(o, Resources.Load(f[1], lField.FieldType)); continue; }
						if (lField.FieldType.IsArray) { lField.SetValue(o, Array.CreateInstance(lField.FieldType.GetElementType(), n)); continue; }
						System.Collections.IList l = (System.Collections.IList)Activator.CreateInstance(lField.FieldType);
						Type e = lField.FieldType.GetGenericArguments()[0];
						for (int i = 0; i < n; i++) l.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
						lField.SetValue(o, l);
					}
				}
				foreach (Component c in g.mComponents.ToArray())
					foreach (System.Reflection.FieldInfo f in SerializedFields(c.GetType()))
					{
						Transform lChild = g.mTransform.mChildren.FirstOrDefault(x => x.mGameObject.mName == f.Name);
						if (lChild != null && f.FieldType == typeof(GameObject) && f.GetValue(c) == null) f.SetValue(c, lChild.mGameObject);
					}
				Action<GameObject> lBuild;
				bool lWas = sCreatingAsset;
				if (sPrefabs.TryGetValue(pPath, out lBuild)) { sCreatingAsset = true; try { lBuild(g); } finally { sCreatingAsset = lWas; } }
				FillTree(new List<GameObject> { g });
			}
			finally { sLoadDepth--; }
			return g;
		}

		/// A line `/a/b Type ...` makes the child path a/b under the prefab's root with those components; a root GameObject field named a points at it.
		static void PrefabChild(GameObject pRoot, string[] w)
		{
			Transform lParent = pRoot.mTransform;
			foreach (string lName in w[0].Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform lChild = lParent.mChildren.FirstOrDefault(x => x.mGameObject.mName == lName);
				if (lChild == null) { lChild = NewAssetObject(lName).mTransform; Reparent(lChild, lParent); }
				lParent = lChild;
			}
			foreach (string lType in w.Skip(1)) lParent.mGameObject.AddComponent(FindType(lType));
		}
	}
}
