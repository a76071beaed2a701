// Stand-in for Unity UI Extensions' HorizontalScrollSnap as the game uses it: the pages are the
// children of its own object (it is its own scroll content), taken again when enabled or laid out;
// going to a page only makes it current (nothing is drawn).
using System;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public int StartingScreen;
		public bool isInputDrag;
		public GameObject[] ChildObjects = new GameObject[0];
		int mCurrentPage;

		void OnEnable()
		{
			UpdateLayout();
		}

		public void UpdateLayout()
		{
			ChildObjects = new GameObject[transform.childCount];
			for (int i = 0; i < ChildObjects.Length; i++) ChildObjects[i] = transform.GetChild(i).gameObject;
			mCurrentPage = StartingScreen < ChildObjects.Length ? Math.Max(0, StartingScreen) : 0;
		}

		public void GoToScreenClick(int idx)
		{
			if (idx >= 0 && idx < ChildObjects.Length) mCurrentPage = idx;
		}

		public Transform CurrentPageObject()
		{
			return mCurrentPage < transform.childCount ? transform.GetChild(mCurrentPage) : null;
		}

		public void RemoveAllChildren(out GameObject[] children)
		{
			children = ChildObjects;
			foreach (var lChild in children) lChild.transform.SetParent(null);
			ChildObjects = new GameObject[0];
			mCurrentPage = 0;
		}
	}
}
