// Stand-in for Unity's attributes and leaf types: animation, audio, rendering, particles, physics bodies, legacy text.
// They keep their values and do nothing else: no picture, no sound (an Animator the scene gives states shows their objects).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

	public class Shader : Object { }
	public class Texture : Object { }
	public class RenderTexture : Texture { }
	public class Texture2D : Texture
	{
		internal byte[] mData = new byte[0];
		internal Texture2D() { }
		public Texture2D(int width, int height) { }
		/// <summary>
		/// The bytes are kept as given and not decoded, so any non-empty array gives true, while
		/// Unity decodes PNG or JPG data and gives false for anything else; EncodeToPNG returns
		/// these same bytes unchanged.
		/// </summary>
		public bool LoadImage(byte[] data) { mData = data; return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return mData; }
	}
	public class Sprite : Object { }
	public class Font : Object { }
	public class AudioClip : Object { internal float mLength; }

	public class Material : Object
	{
		internal Shader mShader;
		internal Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		internal Material() { }
		public Material(Material source) { mName = source.mName; mShader = source.mShader; mOffsets = new Dictionary<string, Vector2>(source.mOffsets); }
		public Shader shader { get { return mShader; } set { mShader = value; } }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return mOffsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string name, Vector2 value) { mOffsets[name] = value; }
		/// <summary>
		/// These three setters and Lerp store nothing here, so the material keeps no colours,
		/// floats or textures, unlike Unity's.
		/// </summary>
		public void SetColor(string name, Color value) { }
		public void SetFloat(string name, float value) { }
		public void SetTexture(string name, Texture value) { }
		public void Lerp(Material start, Material end, float t) { }
	}

	public class Renderer : Component
	{
		internal bool mEnabled = true;
		internal Material mSharedMaterial;
		internal Material[] mMaterials = new Material[0];
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public Material sharedMaterial { get { return mSharedMaterial; } set { mSharedMaterial = value; } }
		/// <summary>
		/// material gives the shared material itself, not the per-renderer copy Unity makes on
		/// first access, so changing it here changes every renderer that shares it.
		/// </summary>
		public Material material { get { return mSharedMaterial; } set { mSharedMaterial = value; } }
		public Material[] materials { get { return mMaterials; } set { mMaterials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		internal Sprite mSprite;
		internal Color mColor = Color.white;
		public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
		public Color color { get { return mColor; } set { mColor = value; } }
	}

	public class Camera : Behaviour
	{
		internal int mCullingMask = -1;
		internal float mFieldOfView = 60f, mOrthographicSize = 5f;
		internal bool mOrthographic;
		internal Rect mRect = new Rect(0, 0, 1, 1);
		internal RenderTexture mTargetTexture;
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.ActiveComponents()) if (c is Camera lC && lC.enabled && c.CompareTag("MainCamera")) return lC;
				return null;
			}
		}
		public int cullingMask { get { return mCullingMask; } set { mCullingMask = value; } }
		public float fieldOfView { get { return mFieldOfView; } set { mFieldOfView = value; } }
		public bool orthographic { get { return mOrthographic; } set { mOrthographic = value; } }
		public float orthographicSize { get { return mOrthographicSize; } set { mOrthographicSize = value; } }
		public Rect rect { get { return mRect; } set { mRect = value; } }
		public Rect pixelRect
		{
			get { return new Rect(mRect.xMin * Screen.width, mRect.yMin * Screen.height, mRect.width * Screen.width, mRect.height * Screen.height); }
			set { mRect = new Rect(value.xMin / Screen.width, value.yMin / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public RenderTexture targetTexture { get { return mTargetTexture; } set { mTargetTexture = value; } }
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect p = pixelRect;
			float nx = (position.x - p.xMin) / p.width * 2 - 1, ny = (position.y - p.yMin) / p.height * 2 - 1;
			float lHalfH = mOrthographic ? mOrthographicSize : (float)Math.Tan(mFieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 lOffset = new Vector3(nx * lHalfH * p.width / p.height, ny * lHalfH, 0);
			Quaternion r = transform.rotation;
			if (mOrthographic) return new Ray(transform.position + r * lOffset, r * new Vector3(0, 0, 1));
			return new Ray(transform.position, r * (lOffset + new Vector3(0, 0, 1)));
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
		public static Rendering.AmbientMode ambientMode { get; set; }
	}

	public class AnimationClip : Object
	{
		internal float mLength;
		public float length { get { return mLength; } }
	}
	public class RuntimeAnimatorController : Object
	{
		/// <summary>
		/// This is always an empty array here, whatever the controller; Unity lists the
		/// controller's clips.
		/// </summary>
		public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
	}
	public class AnimatorControllerParameter
	{
		public string name { get; set; }
	}
	public struct AnimatorClipInfo { }
	public struct AnimatorStateInfo
	{
		internal string mName;
		public bool IsName(string name) { return mName == name; }
	}

	/// No controller runs: the current state is the last one played or triggered. A scene may give it the objects its
	/// states show and the state it starts in (Engine.SetAnimatorStates).
	public class Animator : Behaviour
	{
		internal RuntimeAnimatorController mController;
		internal float mSpeed = 1f;
		[NonSerialized] string mState = "";
		[NonSerialized] Dictionary<string, object> mValues = new Dictionary<string, object>();
		[NonSerialized] internal Dictionary<string, GameObject[]> mShows;
		[NonSerialized] internal string mEntry;
		public bool isInitialized { get { return gameObject.activeInHierarchy; } }
		public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }
		public RuntimeAnimatorController runtimeAnimatorController { get { return mController; } set { mController = value; } }
		public float speed { get { return mSpeed; } set { mSpeed = value; } }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { mName = mState }; }
		public void Play(string stateName) { Enter(stateName); }
		/// <summary>
		/// A trigger here enters the state of the same name at once, unlike Unity, where it only
		/// sets a parameter that the controller's transitions read.
		/// </summary>
		public void SetTrigger(string name) { Enter(name); }
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool value) { mValues[name] = value; }
		public void SetInteger(string name, int value) { mValues[name] = value; }
		/// <summary>
		/// This does nothing here; Unity advances the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
		internal void Enter(string pState)
		{
			mState = pState;
			GameObject[] lShown;
			if (mShows == null || !mShows.TryGetValue(pState, out lShown)) return;
			foreach (GameObject[] l in mShows.Values) foreach (GameObject g in l) g.SetActive(Array.IndexOf(lShown, g) >= 0);
		}
	}

	public class Animation : Behaviour
	{
		internal AnimationClip mClip;
		public AnimationClip clip { get { return mClip; } set { mClip = value; } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		internal AudioClip mClip;
		internal bool mLoop, mMute;
		[NonSerialized] bool mPlaying;
		[NonSerialized] float mStarted;
		public AudioClip clip { get { return mClip; } set { mClip = value; } }
		public bool loop { get { return mLoop; } set { mLoop = value; } }
		public bool mute { get { return mMute; } set { mMute = value; } }
		public bool isPlaying { get { return mPlaying && mClip != null && (mLoop || Engine.Realtime < mStarted + mClip.mLength); } }
		public void Play() { mPlaying = true; mStarted = Engine.Realtime; }
		public void Stop() { mPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			internal float mConstant;
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { mConstant = constant }; }
		}
		public struct MainModule
		{
			public float simulationSpeed { get; set; }
			public MinMaxCurve startLifetime { get; set; }
			public MinMaxCurve startRotationY { get; set; }
		}
		public struct EmissionModule
		{
			public MinMaxCurve rateOverDistance { get; set; }
		}
		public struct TextureSheetAnimationModule
		{
			public int numTilesX { get; set; }
			public int numTilesY { get; set; }
			public MinMaxCurve startFrame { get; set; }
		}
		/// <summary>
		/// Each module is a fresh default value, so properties set on it are lost and
		/// simulationSpeed reads 0, while Unity's modules write through to the particle system.
		/// </summary>
		public MainModule main { get { return new MainModule(); } }
		public EmissionModule emission { get { return new EmissionModule(); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(); } }
	}

	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14 }
	public class Rigidbody : Component
	{
		internal bool mUseGravity = true;
		internal RigidbodyConstraints mConstraints;
		public bool useGravity { get { return mUseGravity; } set { mUseGravity = value; } }
		public RigidbodyConstraints constraints { get { return mConstraints; } set { mConstraints = value; } }
		public void AddForce(Vector3 force) { }
	}
	public class ConstantForce : Behaviour
	{
		internal Vector3 mTorque;
		public Vector3 torque { get { return mTorque; } set { mTorque = value; } }
	}

	public enum TextAlignment { Left = 0 }
	public enum TextAnchor { UpperLeft = 0, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerRight = 8 }
	public class GUIText : Behaviour
	{
		internal string mText = "";
		internal TextAlignment mAlignment;
		internal TextAnchor mAnchor;
		public string text { get { return mText; } set { mText = value; } }
		public TextAlignment alignment { get { return mAlignment; } set { mAlignment = value; } }
		public TextAnchor anchor { get { return mAnchor; } set { mAnchor = value; } }
	}
	public class TextMesh : Component
	{
		internal string mText = "";
		public string text { get { return mText; } set { mText = value; } }
	}
}

namespace UnityEngine.Rendering
{
	public enum AmbientMode { Flat = 3 }
}

namespace UnityEngine.Audio
{
	// The game imports this namespace but uses nothing from it.
	internal static class NamespaceMarker { }
}
