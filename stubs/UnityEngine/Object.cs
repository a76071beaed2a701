// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0 }

	public class Object
	{
		[NonSerialized] internal string mName = "";
		[NonSerialized] internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		static bool IsNull(Object o) { return o is null || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object lO ? this == lO : (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }
		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.ActiveComponents()) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach (Component c in Engine.ActiveComponents()) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Clone(original, true, position, rotation);
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, true, position, rotation); }
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> mComponents = new List<Component>();
		[NonSerialized] internal bool mActiveSelf = true;
		[NonSerialized] internal int mScene;
		[NonSerialized] internal bool mIsAsset;
		[NonSerialized] internal string mTag = "Untagged";
		[NonSerialized] internal int mLayer;
		[NonSerialized] internal Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { Engine.InitGameObject(this, name, Engine.sCreatingAsset); }

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (mIsAsset || mDestroyed) return false;
				for (Transform t = mTransform; t != null; t = t.mParent) if (!t.mGameObject.mActiveSelf) return false;
				return true;
			}
		}
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// its tag list.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value; } }
		public bool CompareTag(string tag) { return mTag == tag; }
		/// <summary>
		/// Any integer is stored as the layer here, while Unity accepts only 0 to 31 and reports an
		/// error otherwise.
		/// </summary>
		public int layer { get { return mLayer; } set { mLayer = value; } }

		public void SetActive(bool value) { Engine.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) return t;
			return default(T);
		}
		internal Component ComponentOf(Type pType) { foreach (Component c in mComponents) if (pType.IsInstanceOfType(c) && !c.mDestroyed) return c; return null; }
		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] l = GetComponentsInChildren<T>(includeInactive);
			return l.Length > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, bool pInactive, List<T> l)
		{
			if (!pInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.mComponents) if (c is T t && !c.mDestroyed) l.Add(t);
			foreach (Transform ch in g.mTransform.mChildren.ToArray()) Collect(ch.mGameObject, pInactive, l);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy) continue;
				T c = t.mGameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options); }

		public static GameObject Find(string name)
		{
			string[] lParts = name.TrimStart('/').Split('/');
			foreach (GameObject g in Engine.AllObjects(false))
			{
				if (g.mName != lParts[0]) continue;
				if (name.StartsWith("/") && g.mTransform.mParent != null) continue;
				Transform t = lParts.Length == 1 ? g.mTransform : g.mTransform.Find(string.Join("/", lParts, 1, lParts.Length - 1));
				if (t != null && t.mGameObject.activeInHierarchy) return t.mGameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just finds nothing and gives null here, while Unity throws
			// for it.
			foreach (GameObject g in Engine.AllObjects(false)) if (g.mTag == tag) return g;
			return null;
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshRenderer is added here, while Unity's primitive also gets a MeshFilter
			// holding the mesh and a matching collider.
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<MeshRenderer>();
			return g;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject mGameObject;

		public override string name { get { return mGameObject.mName; } set { mGameObject.mName = value; } }
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.mTransform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { Engine.SetEnabled(this, value); } }
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string lPart in n.Split('/'))
			{
				Transform lFound = null;
				foreach (Transform c in t.mChildren) if (c.mGameObject.mName == lPart) { lFound = c; break; }
				if (lFound == null) return null;
				t = lFound;
			}
			return t;
		}
		public int GetSiblingIndex() { return mParent == null ? Engine.RootIndex(mGameObject) : mParent.mChildren.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root object's index is left as it is here, unlike Unity, which reorders it among
			// the scene's root objects.
			if (mParent == null) return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 lPos = position; Quaternion lRot = rotation;
			Engine.Reparent(this, parent);
			if (worldPositionStays) { position = lPos; rotation = lRot; }
		}

		Vector3 LossyScale { get { Vector3 s = mLocalScale; for (Transform t = mParent; t != null; t = t.mParent) s = Vector3.Scale(s, t.mLocalScale); return s; } }
		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		/// <summary>
		/// Scale is applied per axis before this transform's rotation, using all ancestors' local
		/// scales multiplied together. The point therefore matches Unity's full transform chain
		/// only when scales are uniform, or when nothing below a non-uniformly scaled ancestor is
		/// rotated relative to it.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(LossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (position - this.position);
			Vector3 s = LossyScale;
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
	}

	public class RectTransform : Transform
	{
		internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f), mAnchorMax = new Vector2(0.5f, 0.5f), mPivot = new Vector2(0.5f, 0.5f);
		internal Vector2 mSizeDelta = new Vector2(100, 100);

		/// <summary>
		/// anchoredPosition is just localPosition's x and y here, whatever the anchors and pivot.
		/// In Unity it is measured from the anchor reference point, so the two agree only when that
		/// point lies at the parent's origin.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
		public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
		public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
		public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
			set { Vector2 d = value - offsetMin; mSizeDelta = mSizeDelta - d; anchoredPosition = anchoredPosition + Vector2.Scale(d, Vector2.one - mPivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
			set { Vector2 d = value - offsetMax; mSizeDelta = mSizeDelta + d; anchoredPosition = anchoredPosition + Vector2.Scale(d, mPivot); }
		}
		public Rect rect
		{
			get
			{
				Vector2 lSize = mSizeDelta;
				RectTransform p = mParent as RectTransform;
				if (p != null) lSize = lSize + Vector2.Scale(p.rect.size, mAnchorMax - mAnchorMin);
				else lSize = lSize + Vector2.Scale(new Vector2(Screen.width, Screen.height), mAnchorMax - mAnchorMin);
				return new Rect(-mPivot.x * lSize.x, -mPivot.y * lSize.y, lSize.x, lSize.y);
			}
		}
	}
}
