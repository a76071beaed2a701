using UnityEngine;

public class ScrollViewRecycleListItem : MonoBehaviour {

	/// <summary>
	/// Gets or sets the index of the recycle list.
	/// </summary>
	/// <value>The index of the recycle list.</value>
	public int aRecycleListIndex { get; set; }
	
	private RectTransform mRectTran;

	/// <summary>
	/// Gets or sets the a anchored position.
	/// </summary>
	/// <value>The a anchored position.</value>
	public Vector2 aAnchoredPosition
	{
		// RectTransform is looked up lazily so the property works before Awake or on inactive
		// objects.
		get 
		{
			CheckInitialized();
			return mRectTran.anchoredPosition; 
		}
		set 
		{ 
			CheckInitialized();
			mRectTran.anchoredPosition = value; 
		}
	}

	private void CheckInitialized()
	{
		if(mRectTran == null)
		{
			mRectTran = GetComponent<RectTransform>();
		}
	}
}
