// Stand-in for UnityEngine.EventSystems, and the start's input (Engine.Click/Press/Type/Key/Tap/Describe) that plays
// what Unity's Input and EventSystem deliver.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		internal int mPixelDragThreshold = 10;
		public int pixelDragThreshold { get { return mPixelDragThreshold; } set { mPixelDragThreshold = value; } }
	}

	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine
{
	public static partial class Engine
	{
		static void Guard(Action pAction)
		{
			try { pAction(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// A button wired in the scene to public method Type.Method is pressed: the method runs on the first active
		/// component of that type, pArg converted to its parameter. False when there is no such component or method.
		public static bool Click(string pTypeDotMethod, string pArg)
		{
			int i = pTypeDotMethod.LastIndexOf('.');
			if (i < 0) return false;
			Type t = FindType(pTypeDotMethod.Substring(0, i));
			string lMethod = pTypeDotMethod.Substring(i + 1);
			Component c = t == null ? null : ActiveComponents().FirstOrDefault(x => t.IsInstanceOfType(x));
			if (c == null) return false;
			MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => x.Name == lMethod && x.GetParameters().Length <= 1)
				.OrderBy(x => (x.GetParameters().Length == 1) == (pArg != null) ? 0 : 1).FirstOrDefault();
			if (m == null) return false;
			ParameterInfo[] p = m.GetParameters();
			object[] lArgs = p.Length == 0 ? new object[0] : new[] { Convert(pArg, p[0].ParameterType) };
			Guard(() => m.Invoke(c, lArgs));
			return true;
		}

		static object Convert(string pArg, Type t)
		{
			if (pArg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsEnum) return Enum.Parse(t, pArg, true);
			if (t == typeof(GameObject)) return GameObject.Find(pArg);
			return System.Convert.ChangeType(pArg, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		static PointerEventData Pointer()
		{
			Vector2 p = new Vector2(Screen.width / 2f, Screen.height / 2f);
			return new PointerEventData { position = p, pressPosition = p };
		}

		static void Send<T>(GameObject g, Action<T> pCall)
		{
			for (Transform t = g.mTransform; t != null; t = t.mParent)
			{
				T[] l = t.mGameObject.mComponents.OfType<T>().Where(c => c is Behaviour b && b.isActiveAndEnabled).ToArray();
				if (l.Length == 0) continue;
				foreach (T h in l) Guard(() => pCall(h));
				return;
			}
		}

		/// The active object pName is clicked (`NAME#N`: the Nth from 0 of the active objects so named, as the rows a list
		/// makes from one prefab): pointer down, up, click handlers, then its Button.onClick or Toggle flip.
		public static bool Press(string pName)
		{
			int k = pName.LastIndexOf('#'), n;
			GameObject g = k > 0 && int.TryParse(pName.Substring(k + 1), out n)
				? AllObjects(false).Where(x => x.mName == pName.Substring(0, k)).ElementAtOrDefault(n) : GameObject.Find(pName);
			if (g == null) return false;
			PointerEventData e = Pointer();
			Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
			Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
			Send<IPointerClickHandler>(g, h => h.OnPointerClick(e));
			Button b = g.GetComponent<Button>();
			if (b != null && b.isActiveAndEnabled) Guard(() => b.onClick.Invoke());
			Toggle lToggle = g.GetComponent<Toggle>();
			if (lToggle != null && lToggle.isActiveAndEnabled) Guard(() => lToggle.isOn = !lToggle.isOn);
			return true;
		}

		/// Text is entered into the InputField on the active object pName (onValueChanged, then onEndEdit).
		public static bool Type(string pName, string pText)
		{
			GameObject g = GameObject.Find(pName);
			InputField f = g == null ? null : g.GetComponent<InputField>();
			Dropdown d = g == null ? null : g.GetComponent<Dropdown>();
			int lOption = d == null ? -1 : d.options.FindIndex(o => o.mText == pText);
			if (lOption >= 0) Guard(() => d.value = lOption);
			if (f == null) return lOption >= 0;
			Guard(() => { f.text = pText; f.onEndEdit.Invoke(f.text); });
			return true;
		}

		/// The key goes down in the next frame and up in the one after.
		public static void Key(KeyCode pKey) { Input.Press(pKey); }

		/// The screen is touched and released: pointer down, up and click on the topmost active object with a pointer handler.
		public static bool Tap()
		{
			GameObject lTop = AllObjects(false).LastOrDefault(g => g.mComponents.Any(c => c is IPointerDownHandler || c is IPointerClickHandler));
			if (lTop == null) return false;
			PointerEventData e = Pointer();
			Send<IPointerDownHandler>(lTop, h => h.OnPointerDown(e));
			Send<IPointerUpHandler>(lTop, h => h.OnPointerUp(e));
			Send<IPointerClickHandler>(lTop, h => h.OnPointerClick(e));
			return true;
		}

		/// The active objects, indented by depth, with their game components and what their UI shows.
		public static string Describe()
		{
			StringBuilder s = new StringBuilder();
			foreach (GameObject r in sRoots.ToArray()) Describe(r, 0, s);
			return s.ToString();
		}

		static void Describe(GameObject g, int pDepth, StringBuilder s)
		{
			if (!g.activeInHierarchy) return;
			s.Append(' ', pDepth * 2).Append(g.mName);
			string[] lGame = g.mComponents.Where(c => !IsEngineType(c.GetType())).Select(c => c.GetType().Name).ToArray();
			if (lGame.Length > 0) s.Append(" <").Append(string.Join(",", lGame)).Append('>');
			foreach (Component c in g.mComponents)
			{
				if (c is Text t && t.text.Length > 0) s.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
				else if (c is InputField f) s.Append(" [input \"").Append(f.text).Append("\"]");
				else if (c is Toggle o) s.Append(o.isOn ? " [on]" : " [off]");
				else if (c is Slider l) s.Append(" [slider ").Append(l.value).Append(']');
				else if (c is Dropdown d) s.Append(" [dropdown ").Append(d.value).Append(']');
				else if (c is Button) s.Append(" [button]");
			}
			s.Append('\n');
			foreach (Transform ch in g.mTransform.mChildren.ToArray()) Describe(ch.mGameObject, pDepth + 1, s);
		}
	}
}
