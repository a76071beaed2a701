using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Grid list that creates only enough items to fill the viewport plus spare rows, then moves whole
/// rows from one end to the other while scrolling.
/// </summary>
public class ScrollViewRecycleList : MonoBehaviour, IBeginDragHandler {

	[System.Serializable]
	//! \brief 컨텐츠의 패딩
	public struct Padding
	{
		/// <summary>
		/// The left.
		/// </summary>
		public int left;
		/// <summary>
		/// The right.
		/// </summary>
		public int right;
		/// <summary>
		/// The top.
		/// </summary>
		public int top;
		/// <summary>
		/// The bottom.
		/// </summary>
		public int bottom;
	}

	/// <summary>
	/// The v scroll rect.
	/// </summary>
	public ScrollRect vScrollRect;
	/// <summary>
	/// The v view port.
	/// </summary>
	public RectTransform vViewPort;

	/// <summary>
	/// The v content.
	/// </summary>
	public RectTransform vContent;

	/// <summary>
	/// The v padding.
	/// </summary>
	[SerializeField]
	public Padding vPadding;

	/// <summary>
	/// The cell size per row.
	/// </summary>
	public int vCellCountX = 4;

	/// <summary>
	/// The size of the cell.
	/// </summary>
	public Vector2 vCellSize;

	/// <summary>
	/// The v recycle list item prefab.
	/// </summary>
	public GameObject vRecycleListItemPrefab;


	private int mTotalRowCount;
	private int mVisibleRowCount;
	private int mCreatedRowCount;

	private int mLastRowIndex;

	/// <summary>
	/// Half of the spare rows; items are recycled only once this many hidden rows sit on the side
	/// being scrolled away from.
	/// </summary>
	private int mRecycleRowsHalfCount;

	private int mRowCountRecycleBefore; //! 앞에 안보이는 리스스를 재활용한 줄수
	private int mRowCountRecycleAfter; //! 뒤에 안보이는 리스스를 재활용한 줄수

	/// <summary>
	/// -1 marks "no baseline yet"; the first scroll event only records the position.
	/// </summary>
	private float mLastContentPositionY = -1f;

	private List<ScrollViewRecycleListItem> mRecycleListItems = new List<ScrollViewRecycleListItem>();

	/// <summary>
	/// Gets or sets the a on create list item delegate.
	/// </summary>
	/// <value>The a on create list item delegate.</value>
	public System.Func<Transform, ScrollViewRecycleListItem> aOnCreateListItemDelegate { get; set; }

	/// <summary>
	/// Gets or sets the a on destroy list item delegate.
	/// </summary>
	/// <value>The a on destroy list item delegate.</value>
	public System.Action<ScrollViewRecycleListItem> aOnDestroyListItemDelegate { get; set; }

	/// <summary>
	/// Gets or sets the a on item loaded delegate.
	/// </summary>
	/// <value>The a on item loaded delegate.</value>
	public System.Action<ScrollViewRecycleListItem> aOnItemLoadedDelegate { get; set; }

	/// <summary>
	/// Gets or sets the on recycle list changed delegate.
	/// </summary>
	/// <value>The on recycle list changed delegate.</value>
	public System.Action aOnScrollRectValueChanged { get; set; }

	/// <summary>
	/// Gets or sets the a vertical normalized position.
	/// </summary>
	/// <value>The a vertical normalized position.</value>
	public float aVerticalNormalizedPosition
	{
		get { return vScrollRect.verticalNormalizedPosition; }
		set { ForceScroll(value); }
	}

	
	/// <summary>
	/// Inits the recycle list items.
	/// </summary>
	/// <param name="pTotalItemCount">Total item count.</param>
	public void InitRecycleListItems(int pTotalItemCount)
	{
		// Guards against a zero column count, which would divide by zero below.
		vCellCountX = Mathf.Max(vCellCountX, 1);
		int lContentSizeX = (int)vCellSize.x * vCellCountX + vPadding.left + vPadding.right;
		// Height fits every row even though only a few items exist, e.g. 10 items in 4 columns
		// gives 3 rows.
		int lContentSizeY = Mathf.CeilToInt((float)pTotalItemCount / vCellCountX) * (int)vCellSize.y + vPadding.top + vPadding.bottom;
		vContent.sizeDelta = new Vector2(lContentSizeX, lContentSizeY);
		
		mVisibleRowCount = Mathf.CeilToInt(vViewPort.rect.height / vCellSize.y);
		
		int lCreateItemCount = mVisibleRowCount * vCellCountX;
		// A short list gets one item per entry; otherwise 4 extra rows are created so rows can be
		// swapped out of sight.
		if(pTotalItemCount < mVisibleRowCount * vCellCountX)
		{
			lCreateItemCount = pTotalItemCount;
		}
		else
		{
			lCreateItemCount = (mVisibleRowCount + 4) * vCellCountX;
		}

		for(int i = 0; i < lCreateItemCount; ++i)
		{
			ScrollViewRecycleListItem lRecycleListItem = null;
			if( aOnCreateListItemDelegate != null )
				lRecycleListItem = aOnCreateListItemDelegate(vContent);
			else
			{
				lRecycleListItem = Instantiate(vRecycleListItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<ScrollViewRecycleListItem>();
				lRecycleListItem.transform.SetParent(vContent);
			}

			float lPositionX = vPadding.left + (i % vCellCountX) * vCellSize.x + vCellSize.x / 2;
			// Integer division gives the row; Y is negated because the anchor is top-left and rows
			// grow downward.
			float lPositionY = vPadding.top +  Mathf.Floor (i / vCellCountX) * vCellSize.y + vCellSize.y / 2;
			
			RectTransform i_rectTran = lRecycleListItem.GetComponent<RectTransform>();
			i_rectTran.anchorMin=new Vector2(0,1);
			i_rectTran.anchorMax=new Vector2(0,1);
			i_rectTran.anchoredPosition = new Vector2(lPositionX, -lPositionY);
			

			lRecycleListItem.aRecycleListIndex = i;
			
			mRecycleListItems.Add(lRecycleListItem);

			if (i >= pTotalItemCount)
			{
				lRecycleListItem.gameObject.SetActive(false);
			}
			else
			{
				if (aOnItemLoadedDelegate != null)
				{
					lRecycleListItem.gameObject.SetActive(true);
					aOnItemLoadedDelegate(lRecycleListItem);
				}
			}
		}

		mTotalRowCount = Mathf.CeilToInt(pTotalItemCount / (float)vCellCountX);
		mCreatedRowCount = Mathf.CeilToInt(lCreateItemCount / (float)vCellCountX);
		
		mLastRowIndex = mCreatedRowCount - 1;
		
		// With the usual 4 spare rows this is 2, leaving 2 hidden rows above and below the view.
		mRecycleRowsHalfCount = (mCreatedRowCount - mVisibleRowCount) / 2;

		mRowCountRecycleBefore = 0;
		// At the start all spare rows are below the view.
		mRowCountRecycleAfter = mCreatedRowCount - mVisibleRowCount;
		
		// Adding the listener again without ClearRecycleList would handle each scroll twice.
		vScrollRect.onValueChanged.AddListener(UpdateRecycleList);
	}

	/// <summary>
	/// Clears the recycle list.
	/// </summary>
	public void ClearRecycleList()
	{
		mLastContentPositionY = -1f;

		vScrollRect.onValueChanged.RemoveListener(UpdateRecycleList);
		
		// Reset to the top so the next init starts with the same row layout its counters assume.
		vScrollRect.verticalNormalizedPosition = 1f;
		
		for(int i = 0; i < mRecycleListItems.Count; ++i)
		{
			ScrollViewRecycleListItem lRecycleListItem = mRecycleListItems[i];
			if( aOnDestroyListItemDelegate != null )
				aOnDestroyListItemDelegate(lRecycleListItem);
			else
			{
				Destroy(lRecycleListItem.gameObject);
			}
		}
		
		mRecycleListItems.Clear();
	}

	/// <summary>
	/// Finds the recycle list item.
	/// </summary>
	/// <returns>The recycle list item.</returns>
	/// <param name="pRecycleListIndex">Recycle list index.</param>
	public ScrollViewRecycleListItem FindRecycleListItem(int pRecycleListIndex)
	{
		for(int i = 0; i < mRecycleListItems.Count; ++i)
		{
			ScrollViewRecycleListItem lRecycleListItem = mRecycleListItems[i];
			if(lRecycleListItem.aRecycleListIndex == pRecycleListIndex)
			{
				return lRecycleListItem;
			}
		}

		return null;
	}

	[ContextMenu("OnTestSelectAcc")]
	public void TestFocusListItem()
	{
		FocusListItem(0);
	}

	/// <summary>
	/// Focuses the list item.
	/// </summary>
	/// <param name="pIndex">index.</param>
	public void FocusListItem(int pIndex)
	{
		int rowIndex = Mathf.FloorToInt(pIndex / vCellCountX);
		float Y = rowIndex * vCellSize.y;
		
		// Converts the row's top offset into a normalised position, where 1 is the top.
		ForceScroll( 1 - Y / vContent.sizeDelta.y);
	}


	/// <summary>
	/// Forces the scroll.
	/// </summary>
	/// <param name="pValue">Value.</param>
	void ForceScroll(float pValue)
	{

		// Jumping to the top first keeps the first event from counting a huge delta from a stale
		// baseline.
		vScrollRect.verticalNormalizedPosition = 1f;

		// Baseline 0 equals the content position at the top, so the jump below recycles row by row
		// to the target.
		if(pValue != 1f)
					mLastContentPositionY = 0f;

		vScrollRect.verticalNormalizedPosition = pValue;
		
		UpdateRecycleList(Vector2.zero);
	}

	/// <summary>
	/// Updates the recycle list.
	/// </summary>
	/// <param name="pPos">Position.</param>
	void UpdateRecycleList(Vector2 pPos)
	{
		if(aOnScrollRectValueChanged != null)
			aOnScrollRectValueChanged();

		float lContentPositionY = vContent.anchoredPosition.y;
		
		if(mLastContentPositionY == -1f)
		{
			mLastContentPositionY = lContentPositionY;
			return;
		}
		
		// Only whole cells of movement count; the rest carries over because the baseline moves one
		// cell per step.
		int lchangeCount = Mathf.FloorToInt(Mathf.Abs(lContentPositionY - mLastContentPositionY) / vCellSize.y);
		if(lchangeCount == 0)
			return;

		// A growing content Y means scrolling down toward later rows.
		bool lIsNext = (mLastContentPositionY <= lContentPositionY);
		
		for (int i = 0; i < lchangeCount; ++i )
		{
			if (lIsNext)
			{
				NextRowItems();
				mLastContentPositionY += vCellSize.y;
			}
			else
			{
				PreviousRowItems();
				mLastContentPositionY -= vCellSize.y;
			}
		}
	}
	
	/// <summary>
	/// Nexts the row items.
	/// </summary>
	void NextRowItems()
	{
		// Recycles only once enough hidden rows are above and data rows remain below; otherwise it
		// just tracks the shift.
		if ((mRowCountRecycleBefore >= mRecycleRowsHalfCount) && (mLastRowIndex < mTotalRowCount - 1))
		{
			++mLastRowIndex;
			RecycleRowItems(true);
		}
		else
		{
			mRowCountRecycleBefore += 1;
			mRowCountRecycleAfter -= 1;
		}
	}
	
	/// <summary>
	/// Previouses the row items.
	/// </summary>
	void PreviousRowItems()
	{
		// Recycles back only while rows past the first created block are shown.
		if ((mRowCountRecycleAfter >= mRecycleRowsHalfCount) && (mLastRowIndex > mCreatedRowCount - 1)) 
		{
			RecycleRowItems(false);
			--mLastRowIndex;
		}
		else
		{
			mRowCountRecycleBefore -= 1;
			mRowCountRecycleAfter += 1;
		}
	}

	/// <summary>
	/// Recycles the row items.
	/// </summary>
	/// <param name="pNextRow">If set to <c>true</c> p next row.</param>
	void RecycleRowItems(bool pNextRow)
	{
		if (pNextRow)
		{
			// The top row goes just under the current last item, one cell lower.
			float lY = mRecycleListItems[mRecycleListItems.Count - 1].aAnchoredPosition.y - vCellSize.y;

			for(int i = 0; i < vCellCountX; ++i)
			{
				ScrollViewRecycleListItem lRecycleItem = mRecycleListItems[0];
				lRecycleItem.aAnchoredPosition = new Vector2(lRecycleItem.aAnchoredPosition.x, lY);
				// A full pool jump keeps each item's data index in step with its row.
				lRecycleItem.aRecycleListIndex += mRecycleListItems.Count;
				lRecycleItem.transform.SetAsLastSibling();
				
				mRecycleListItems.RemoveAt(0);
				mRecycleListItems.Add(lRecycleItem);

				// Called with no null check, so the loaded callback must be set once rows are
				// recycled.
				aOnItemLoadedDelegate(lRecycleItem);
			}
		}
		else
		{
			float lY = mRecycleListItems[0].aAnchoredPosition.y + vCellSize.y;
			for(int i = 0; i < vCellCountX; ++i)
			{
				ScrollViewRecycleListItem lRecycleItem = mRecycleListItems[mRecycleListItems.Count - 1];
				lRecycleItem.aAnchoredPosition = new Vector2(lRecycleItem.aAnchoredPosition.x, lY);
				lRecycleItem.aRecycleListIndex -= mRecycleListItems.Count;
				lRecycleItem.transform.SetAsFirstSibling();
				
				mRecycleListItems.RemoveAt(mRecycleListItems.Count - 1);
				mRecycleListItems.Insert(0, lRecycleItem);

				aOnItemLoadedDelegate(lRecycleItem);
			}
		}
		// Forces layout now so positions read in the next step are current.
		Canvas.ForceUpdateCanvases();
	}

	public virtual void OnCloseAccItemSelect() { }

	public void OnBeginDrag(PointerEventData eventData)
	{
		OnCloseAccItemSelect();
	}
}
