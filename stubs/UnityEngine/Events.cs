// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		List<UnityAction> mCalls = new List<UnityAction>();
		public void AddListener(UnityAction call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
		public void Invoke() { foreach (UnityAction a in mCalls.ToArray()) a(); }

		/// A listener on a component inside a copied prefab acts as its persistent call: the copy calls the copy's component.
		internal void CopyCalls(UnityEvent pTo, Dictionary<Object, Object> pMap)
		{
			foreach (UnityAction a in mCalls)
				if (a.Target is Object o && pMap.TryGetValue(o, out Object m)) pTo.mCalls.Add((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), m, a.Method));
		}
	}

	public abstract class UnityEvent<T0>
	{
		List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in mCalls.ToArray()) a(arg0); }
	}
}
