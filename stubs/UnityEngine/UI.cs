// Stand-in for UnityEngine.UI (and Canvas, CanvasGroup): components keep their state and raise their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// ForceUpdateCanvases does nothing in this stub; in Unity it brings the layout and geometry of
	/// every canvas up to date at once.
	/// </summary>
	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		internal float mAlpha = 1f;
		internal bool mInteractable = true;
		public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return mInteractable; } set { mInteractable = value; } }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		internal Color mColor = Color.white;
		internal Material mMaterial;
		internal bool mRaycastTarget = true;
		public virtual Color color { get { return mColor; } set { mColor = value; } }
		public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }
		public virtual bool raycastTarget { get { return mRaycastTarget; } set { mRaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}

	public class Text : Graphic
	{
		internal string mText = "";
		internal TextAnchor mAlignment;
		internal Font mFont;
		public virtual string text { get { return mText; } set { mText = value ?? ""; } }
		public TextAnchor alignment { get { return mAlignment; } set { mAlignment = value; } }
		public Font font { get { return mFont; } set { mFont = value; } }
	}

	public class Image : Graphic
	{
		internal Sprite mSprite;
		internal float mFillAmount = 1f;
		public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
		public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic
	{
		internal Texture mTexture;
		public Texture texture { get { return mTexture; } set { mTexture = value; } }
	}

	public class Shadow : MonoBehaviour
	{
		internal Color mEffectColor = new Color(0, 0, 0, 0.5f);
		public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	}
	public class Outline : Shadow { }

	public class Selectable : MonoBehaviour
	{
		[System.NonSerialized] Image mImage;
		/// <summary>
		/// This stub falls back to the Image on the same object when no image was set; in Unity
		/// this property only casts the target graphic to Image.
		/// </summary>
		public Image image { get { return mImage != null ? mImage : GetComponent<Image>(); } set { mImage = value; } }
		public virtual void Select() { }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		internal bool mIsOn;
		public bool isOn { get { return mIsOn; } set { if (mIsOn == value) return; mIsOn = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : Selectable
	{
		internal float mValue;
		public virtual float value { get { return mValue; } set { mValue = value; } }
	}

	public class Scrollbar : Selectable { }

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		internal string mText = "";
		internal Text mTextComponent;
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		/// The Text that shows what is typed.
		public Text textComponent { get { return mTextComponent; } set { mTextComponent = value; } }
		public string text { get { return mText; } set { value = value ?? ""; if (mText == value) return; mText = value; if (mTextComponent != null) mTextComponent.text = value; onValueChanged.Invoke(value); } }
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }
		public class OptionData
		{
			internal string mText;
			public OptionData(string text) { mText = text; }
		}
		internal Text mCaptionText;
		internal RectTransform mTemplate;
		internal int mValue;
		internal List<OptionData> mOptions = new List<OptionData>();
		public Text captionText { get { return mCaptionText; } set { mCaptionText = value; } }
		public RectTransform template { get { return mTemplate; } set { mTemplate = value; } }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public List<OptionData> options { get { return mOptions; } set { mOptions = value; RefreshShownValue(); } }
		public int value
		{
			get { return mValue; }
			set
			{
				int v = Mathf.Max(0, Mathf.Min(value, mOptions.Count - 1));
				if (v == mValue) return;
				mValue = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}
		public void RefreshShownValue() { if (mCaptionText != null) mCaptionText.text = mValue < mOptions.Count ? mOptions[mValue].mText : ""; }
	}

	public class ScrollRect : MonoBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		internal Vector2 mVelocity;
		internal float mVertical = 1f;
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }
		public float verticalNormalizedPosition
		{
			get { return mVertical; }
			// This stub raises onValueChanged at once, with x at 0; in Unity the event comes
			// later, from the ScrollRect's own late update once the content has moved.
			set { mVertical = value; onValueChanged.Invoke(new Vector2(0, value)); }
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		/// <summary>
		/// This stub starts the reference resolution at 1080 by 1920; Unity's default is 800 by
		/// 600.
		/// </summary>
		internal Vector2 mReferenceResolution = new Vector2(1080, 1920);
		public Vector2 referenceResolution { get { return mReferenceResolution; } set { mReferenceResolution = value; } }
	}

	public class HorizontalOrVerticalLayoutGroup : MonoBehaviour
	{
		internal float mSpacing;
		internal bool mChildControlWidth = true;
		public float spacing { get { return mSpacing; } set { mSpacing = value; } }
		public bool childControlWidth { get { return mChildControlWidth; } set { mChildControlWidth = value; } }
	}
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
