// Stand-in for NGUI (Tasharen "Next-Gen UI"): widgets, bars and tweens hold their values; nothing is
// drawn or animated.
using UnityEngine;

public class NGUIText
{
	public enum Alignment { Left, Right }
}

public static class NGUITools
{
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (var lCamera in Object.FindObjectsOfType<Camera>())
			if ((lCamera.cullingMask & (1 << layer)) != 0) return lCamera;
		return null;
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color { get; set; } = Color.white;
	public virtual float alpha { get { return color.a; } set { var lColor = color; lColor.a = value; color = lColor; } }
	public virtual Texture mainTexture { get; set; }
	/// <summary>
	/// Does nothing here; NGUI resizes the widget to its texture's pixel size.
	/// </summary>
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text { get; set; } = string.Empty;
	public NGUIText.Alignment alignment { get; set; }
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}

public class UITexture : UIWidget { }

public class UIProgressBar : MonoBehaviour
{
	public float value { get; set; }
}

public class UISlider : UIProgressBar { }

public class UITweener : MonoBehaviour
{
	/// <summary>
	/// Tweens never play here; both calls do nothing.
	/// </summary>
	public void ResetToBeginning() { }
	public void PlayForward() { }
}

public class TweenColor : UITweener { }

public class TweenScale : UITweener { }
