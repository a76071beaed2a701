// Stand-in for Unity's MonoBehaviour: messages called by name, coroutines and their yield instructions, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool mAwoken, mEnableCalled, mStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Engine.sCoroutines) if (c.mOwner == this && c.mRoot == routine) c.mDone = true; }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in Engine.sCoroutines) if (c.mOwner == this && c.mMethod == methodName) c.mDone = true; }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
		/// <summary>
		/// A method name that the owner does not declare is skipped silently when it comes due.
		/// Unity logs that the invoked method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time) { Engine.sInvokes.Add(new Engine.PendingInvoke { mOwner = this, mMethod = methodName, mAt = Engine.sTime + time }); }
	}

	public class StateMachineBehaviour : Object { }

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal string mMethod;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal int mFrame;
		internal float mResumeAt;
		internal bool mDone;
	}
	public class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float mUntil;
		public WaitForSecondsRealtime(float time) { mUntil = Engine.Realtime + time; }
		public override bool keepWaiting { get { return Engine.Realtime < mUntil; } }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		Func<bool> mPredicate;
		public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
		public override bool keepWaiting { get { return !mPredicate(); } }
	}

	public static partial class Engine
	{
		internal class PendingInvoke { internal MonoBehaviour mOwner; internal string mMethod; internal float mAt; }
		internal static List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static List<PendingInvoke> sInvokes = new List<PendingInvoke>();
		static Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type pType, string pName, int pArgs)
		{
			var lKey = (pType, pName, pArgs);
			MethodInfo m;
			if (sMethods.TryGetValue(lKey, out m)) return m;
			for (Type t = pType; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == pName && x.GetParameters().Length == pArgs && !x.IsGenericMethod);
			sMethods[lKey] = m;
			return m;
		}

		/// Calls message pName on b if b declares it (with one argument if pArg is given); exceptions are logged.
		internal static bool Call(MonoBehaviour b, string pName, params object[] pArg)
		{
			MethodInfo m = FindMethod(b.GetType(), pName, pArg.Length);
			if (m == null && pArg.Length == 1) { m = FindMethod(b.GetType(), pName, 0); pArg = new object[0]; }
			if (m == null) return false;
			Invoke(b, m, pArg);
			return true;
		}

		internal static void Invoke(MonoBehaviour b, MethodInfo m, object[] pArgs)
		{
			try
			{
				object r = m.Invoke(b, pArgs);
				if (r is IEnumerator e) StartCoroutine(b, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
		}

		internal static void SendMessage(GameObject g, string pName, object pValue, bool pHasValue, SendMessageOptions pOptions)
		{
			bool lFound = false;
			foreach (Component c in g.mComponents.ToArray())
				if (c is MonoBehaviour b && !b.mDestroyed) lFound |= pHasValue ? Call(b, pName, pValue) : Call(b, pName);
			if (!lFound && pOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + pName + " has no receiver!");
		}

		static void RunStarts()
		{
			bool lAny = true;
			while (lAny)
			{
				lAny = false;
				foreach (MonoBehaviour b in sBehaviours.ToArray())
					if (!b.mStarted && b.mAwoken && !b.mDestroyed && b.isActiveAndEnabled) { b.mStarted = true; lAny = true; Call(b, "Start"); }
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator pRoutine, string pMethod)
		{
			if (pRoutine == null) return null;
			if (!b.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { mOwner = b, mRoot = pRoutine, mMethod = pMethod };
			c.mStack.Push(pRoutine);
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b, string pMethod)
		{
			foreach (Coroutine c in sCoroutines) if (c.mOwner == b && (pMethod == null || c.mMethod == pMethod)) c.mDone = true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.mDone)
			{
				IEnumerator lTop = c.mStack.Peek();
				bool lMore;
				try { lMore = lTop.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.mDone = true; return; }
				if (c.mDone) return;
				if (!lMore)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0) c.mDone = true;
					continue;
				}
				object y = lTop.Current;
				if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { c.mStack.Push(e2); continue; }
				c.mWait = y;
				c.mFrame = sFrame;
				if (y is WaitForSeconds w) c.mResumeAt = sTime + w.mSeconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.mWait;
			if (w is WaitForSeconds) return sTime >= c.mResumeAt;
			if (w is Coroutine o) return o.mDone;
			if (w is CustomYieldInstruction y)
			{
				try { return !y.keepWaiting; }
				catch (Exception e) { Debug.LogException(e); c.mDone = true; return false; }
			}
			return c.mFrame < sFrame;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || c.mOwner.mDestroyed || !c.mOwner.mGameObject.activeInHierarchy) { c.mDone = true; continue; }
				if (Ready(c)) Advance(c);
			}
			sCoroutines.RemoveAll(c => c.mDone);
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in sInvokes.ToArray())
			{
				if (i.mAt > sTime) continue;
				sInvokes.Remove(i);
				if (!i.mOwner.mDestroyed) Call(i.mOwner, i.mMethod);
			}
		}
	}
}
