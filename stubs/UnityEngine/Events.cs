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
		/// Instantiate's copy of a prefab's calls (Unity's persistent calls): a call on an object of the copied tree calls its copy.
		internal void CopyTo(UnityEvent pTo, System.Func<Object, Object> pCopyOf)
		{
			foreach (UnityAction a in mCalls)
				pTo.mCalls.Add(a.Target is Object o && pCopyOf(o) != o ? (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), pCopyOf(o), a.Method) : a);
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
