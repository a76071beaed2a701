// Stand-in for Unity's serialisation: Instantiate's deep copy of serialised fields and the placeholder filling
// of scene and prefab references (DESIGN.md, "The stand-in engine").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		const int cMaxFillDepth = 3;
		static Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			if (t.IsValueType && IsEngineType(t)) return true;
			return IsSerializableClass(t);
		}
		static bool IsElement(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t); }
		static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !typeof(Delegate).IsAssignableFrom(t)
				&& !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(object).Assembly;
		}

		/// The fields Unity would serialise: public or [SerializeField] in game types, all but [NonSerialized] in engine types.
		static FieldInfo[] SerializedFields(Type pType)
		{
			FieldInfo[] r;
			if (sFields.TryGetValue(pType, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = pType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute)) || !IsSerializable(f.FieldType)) continue;
					if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))) l.Add(f);
				}
			r = l.ToArray();
			sFields[pType] = r;
			return r;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object pOriginal, bool pPose = false, Vector3 pPosition = default(Vector3), Quaternion pRotation = default(Quaternion))
		{
			if (pOriginal is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject lSource = pOriginal as GameObject ?? (pOriginal as Component)?.mGameObject;
			if (lSource == null)
			{
				Object lAsset = (Object)RuntimeHelpers.GetUninitializedObject(pOriginal.GetType());
				// An asset that is neither a GameObject nor a Component is copied field by field
				// by reference, so arrays, lists and nested objects stay shared with the original.
				// Unity's copy gets its own copy of the serialised data.
				foreach (FieldInfo f in AllFields(pOriginal.GetType())) f.SetValue(lAsset, f.GetValue(pOriginal));
				lAsset.mName = pOriginal.mName + "(Clone)";
				return lAsset;
			}
			Dictionary<Object, Object> lMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool lWasAsset = sCreatingAsset;
			sCreatingAsset = false;
			sLoadDepth++;
			GameObject lCopy;
			try
			{
				lCopy = CloneTree(lSource, null, lMap);
				lCopy.mName = lSource.mName + "(Clone)";
				foreach (KeyValuePair<Object, Object> p in lMap.ToList())
				{
					if (p.Key is Component) CopyFields(p.Key, p.Value, lMap, 0);
					if (p.Key is UI.Button b) b.onClick.CopyCalls(((UI.Button)p.Value).onClick, lMap);
				}
			}
			finally { sLoadDepth--; sCreatingAsset = lWasAsset; }
			if (pPose) { lCopy.mTransform.position = pPosition; lCopy.mTransform.rotation = pRotation; }
			Activate(lCopy);
			return lMap[pOriginal];
		}

		static IEnumerable<FieldInfo> AllFields(Type pType)
		{
			for (Type t = pType; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
		}

		static GameObject CloneTree(GameObject s, Transform pParent, Dictionary<Object, Object> pMap)
		{
			GameObject n = new GameObject(s.mName);
			n.mActiveSelf = s.mActiveSelf; n.mTag = s.mTag; n.mLayer = s.mLayer;
			if (pParent != null) Reparent(n.mTransform, pParent);
			pMap[s] = n;
			pMap[s.mTransform] = n.mTransform;
			foreach (Component c in s.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component nc = AddComponent(n, c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).mEnabled = b.mEnabled;
				pMap[c] = nc;
			}
			foreach (Transform t in s.mTransform.mChildren) CloneTree(t.mGameObject, n.mTransform, pMap);
			return n;
		}

		static void CopyFields(object pFrom, object pTo, Dictionary<Object, Object> pMap, int pDepth)
		{
			foreach (FieldInfo f in SerializedFields(pFrom.GetType())) f.SetValue(pTo, CopyValue(f.GetValue(pFrom), pMap, pDepth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> pMap, int pDepth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return pMap.TryGetValue(o, out m) ? m : o; }
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), pMap, pDepth), i);
				return r;
			}
			if (v is IList l)
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) r.Add(CopyValue(e, pMap, pDepth));
				return r;
			}
			if (pDepth > 7) return null;
			object n = NewInstance(v.GetType());
			CopyFields(v, n, pMap, pDepth + 1);
			return n;
		}

		static object NewInstance(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- placeholders ----
		internal static void FillTree(List<GameObject> pRoots) { FillTree(pRoots, pRoots); }

		static void FillTree(List<GameObject> pRoots, List<GameObject> pScope)
		{
			foreach (GameObject r in pRoots.ToList())
				foreach (GameObject g in Tree(r).ToList())
					foreach (Component c in g.mComponents.ToArray()) FillObject(c, g, pScope, 0, 0);
		}

		static void FillObject(object pTarget, GameObject pHost, List<GameObject> pScope, int pDepth, int pNest)
		{
			foreach (FieldInfo f in SerializedFields(pTarget.GetType()))
			{
				if (pTarget is Transform) break;
				Type t = f.FieldType;
				object v = f.GetValue(pTarget);
				if (typeof(Object).IsAssignableFrom(t))
				{
					if (v != null) continue;
					// An empty reference field gets a placeholder object here, while in Unity an
					// unassigned reference simply stays null.
					Object p = Placeholder(t, IsEngineType(f.DeclaringType) ? f.Name.Substring(1) : f.Name, pHost, pScope, pDepth);
					if (p != null) f.SetValue(pTarget, p);
				}
				else if (t == typeof(string)) { if (v == null) f.SetValue(pTarget, ""); }
				else if (t.IsArray) { if (v == null) f.SetValue(pTarget, Array.CreateInstance(t.GetElementType(), 0)); else FillElements((IList)v, t.GetElementType(), f.Name, pHost, pScope, pDepth); }
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(pTarget, Activator.CreateInstance(t)); else FillElements((IList)v, t.GetGenericArguments()[0], f.Name, pHost, pScope, pDepth); }
				else if (!t.IsValueType && pNest < 7)
				{
					if (v == null) { v = NewInstance(t); f.SetValue(pTarget, v); }
					FillObject(v, pHost, pScope, pDepth, pNest + 1);
				}
			}
		}

		/// The null entries of an array or list the scene table or prefab sized get placeholders named after the field and index.
		static void FillElements(IList pList, Type pElement, string pName, GameObject pHost, List<GameObject> pScope, int pDepth)
		{
			if (IsSerializableClass(pElement) && !pElement.IsValueType)
				for (int i = 0; i < pList.Count; i++) FillObject(pList[i] ??= NewInstance(pElement), pHost, pScope, pDepth, 1);
			if (!typeof(Object).IsAssignableFrom(pElement)) return;
			for (int i = 0; i < pList.Count; i++) if (pList[i] == null) pList[i] = Placeholder(pElement, pName + i, pHost, pScope, pDepth, false);
		}

		/// A popup (a PopUpManagerObject) referenced by a field is a prefab in Unity: its placeholder is an asset.
		static bool IsPopup(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Name == "PopUpManagerObject") return true;
			return false;
		}

		static Object Placeholder(Type t, string pName, GameObject pHost, List<GameObject> pScope, int pDepth, bool pShared = true)
		{
			if (pShared && typeof(Component).IsAssignableFrom(t) && !IsEngineType(t))
				foreach (GameObject r in pScope)
					foreach (GameObject g in Tree(r))
						foreach (Component c in g.mComponents) if (t.IsInstanceOfType(c) && !c.mDestroyed) return c;
			if (t.IsAbstract) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (pDepth >= cMaxFillDepth) return null;
				bool lWasAsset = sCreatingAsset, lPopup = IsPopup(t);
				sCreatingAsset = pHost.mIsAsset || lPopup;
				GameObject g = new GameObject(pName);
				sCreatingAsset = lWasAsset;
				if (!lPopup) Reparent(g.mTransform, pHost.mTransform);
				if (t == typeof(GameObject)) return g;
				Component c = AddComponent(g, t);
				foreach (Component gc in g.mComponents.ToArray()) FillObject(gc, g, lPopup ? new List<GameObject> { g } : pScope, pDepth + 1, 0);
				return c;
			}
			Object lAsset = (Object)NewInstance(t);
			lAsset.mName = pName;
			return lAsset;
		}
	}
}
