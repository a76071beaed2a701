/*
 * Owns Time.timeScale through one persistent singleton, combining a pause flag, an optional
 * gameplay acceleration and a debug multiplier into one value in UpdateTimeScale. Every setter and
 * the pause and accel methods store their state and then recompute the scale, so the fields are
 * the only source of truth. Update maps held keys onto the debug multiplier: the accel key applies
 * vDebugAccelTimeScale, either slow key applies vDebugSlowTimeScale. The instance is created
 * lazily by the get accessor or found in Awake, and duplicates are destroyed.
 */
using UnityEngine;

public class PlayTime : MonoBehaviour
{
	public static readonly string cPrefabPathCongfigName = "PlayTimePath";

	static PlayTime sInstance;

	public KeyCode vAccelKeyCode = KeyCode.Space;
	public KeyCode vSlowKeyCode = KeyCode.S;
	public KeyCode vSlowAltKeyCode = KeyCode.LeftShift;
	public float vDebugAccelTimeScale = 10.0f;
	public float vDebugSlowTimeScale = 0.1f;

	bool mIsTimePaused;
	bool mIsTimeAcceled;

	bool mIsDebugTimeAcceled = false;
	bool mIsAccelKeyPressed = false;
	bool mIsSlowKeyPressed = false;
	bool mIsSlowAltKeyPressed = false;

	/// <summary>
	/// Replaces mNormalTimeScale as the base while mIsTimeAcceled is set.
	/// </summary>
	float mAccelTimeScale = 1;

	/// <summary>
	/// Multiplies the base scale while mIsDebugTimeAcceled is set.
	/// </summary>
	float mDebugAccelTimeScale = 1;

	float mNormalTimeScale = 1;

	/// <summary>
	/// Creates the singleton on first access, so reading it never returns null unless creation
	/// fails.
	/// </summary>
	public static PlayTime get
	{
		get
		{
			if( sInstance == null )
			{
				CreateSingletonObject();
			}

			return sInstance;
		}
	}

	public static bool valid
	{
		get
		{
			return sInstance != null;
		}
	}

	public bool aIsTimePaused
	{
		get
		{
			return mIsTimePaused;
		}
	}

	public bool aIsTimeAcceled
	{
		get
		{
			return mIsTimeAcceled;
		}
	}

	public float aNormalTimeScale
	{
		get
		{
			return mNormalTimeScale;
		}
		set
		{
			mNormalTimeScale = value;
			UpdateTimeScale();
		}
	}

	public float aAccelTimeScale
	{
		get
		{
			// Includes the debug multiplier when it is active, e.g. 2 with debug 10 returns 20.
			return mAccelTimeScale * (mIsDebugTimeAcceled ? mDebugAccelTimeScale : 1);
		}
		set
		{
			mAccelTimeScale = value;
			UpdateTimeScale();
		}
	}

	public bool aIsAccelKeyPressed
	{
		get{ return mIsAccelKeyPressed; }
	}

	public bool aIsSlowKeyPressed
	{
		get{ return mIsSlowKeyPressed; }
	}

	public bool aIsSlowAltKeyPressed
	{
		get{ return mIsSlowAltKeyPressed; }
	}

	/// <summary>
	/// A second instance destroys its own object and keeps the registered one.
	/// </summary>
	void Awake()
	{
		if( sInstance == null )
		{
			OnCreate();
		}
		else if( sInstance != this )
		{
			DestroyObject( gameObject );

			return;
		}
	}

	void OnCreate()
	{
		sInstance = this;

		if( Application.isPlaying )
		{
			// DontDestroyOnLoad is used only in play mode.
			DontDestroyOnLoad( gameObject );
		}
	}

	void Update()
	{
		if( Input.GetKeyDown( vSlowAltKeyCode ) )
		{
			mIsSlowAltKeyPressed = true;
			get.DebugAccelTime( vDebugSlowTimeScale );
		}
		else if( Input.GetKeyUp( vSlowAltKeyCode ) )
		{
			mIsSlowAltKeyPressed = false;
			// Releasing the slow-alt key falls back to fast debug time if the accel key is still
			// held, otherwise clears the debug multiplier.
			if( mIsAccelKeyPressed )
			{
				get.DebugAccelTime( vDebugAccelTimeScale );
			}
			else
			{
				get.DebugAccelTime( false );
			}
		}

		if( Input.GetKeyDown( vAccelKeyCode ) )
		{
			mIsAccelKeyPressed = true;
			// Holding the slow-alt key takes priority over accel, so pressing accel then keeps the
			// slow scale.
			if( mIsSlowAltKeyPressed )
			{
				get.DebugAccelTime( vDebugSlowTimeScale );
			}
			else
			{
				get.DebugAccelTime( vDebugAccelTimeScale );
			}
		}
		else if( Input.GetKeyUp( vAccelKeyCode ) )
		{
			mIsAccelKeyPressed = false;
			// Releasing accel clears the debug multiplier outright, even if a slow key is still
			// held.
			get.DebugAccelTime( false );
		}

		if( Input.GetKeyDown( vSlowKeyCode ) )
		{
			mIsSlowKeyPressed = true;
			get.DebugAccelTime( vDebugSlowTimeScale );
		}
		else if( Input.GetKeyUp( vSlowKeyCode ) )
		{
			mIsSlowKeyPressed = false;
			get.DebugAccelTime( false );
		}
	}
	
	static public void CreateSingletonObject()
	{
		if( sInstance != null )
		{
			return;
		}

		// The prefab path is read from config under cPrefabPathCongfigName.
		sInstance = ObjectUtil.CreateSingletonComponentObject<PlayTime>( Config.get.GetStringValue( cPrefabPathCongfigName ), false );
		
		// Outside play mode OnCreate is called here directly to register the instance.
		if( ! Application.isPlaying )
		{
			sInstance.OnCreate();
		}
	}

	public void PauseTime( bool pIsTimePaused )
	{
		mIsTimePaused = pIsTimePaused;
		UpdateTimeScale();
	}

	public void AccelTime( float pAccelTimeScale  )
	{
		mIsTimeAcceled = true;
		mAccelTimeScale = pAccelTimeScale;
		UpdateTimeScale();
	}
	public void AccelTime( bool pIsTimeAcceled )
	{
		mIsTimeAcceled = pIsTimeAcceled;
		UpdateTimeScale();
	}

	public void DebugAccelTime( float pDebugAccelTimeScale )
	{
		mIsDebugTimeAcceled = true;
		mDebugAccelTimeScale = pDebugAccelTimeScale;
		UpdateTimeScale();
	}
	public void DebugAccelTime( bool pIsDebugTimeAcceled )
	{
		mIsDebugTimeAcceled = pIsDebugTimeAcceled;
		UpdateTimeScale();
	}

	public void UpdateTimeScale()
	{
		// Pause wins with 0; otherwise the base (accel or normal) times the debug factor, e.g.
		// accel 2 with debug 0.1 gives 0.2.
		Time.timeScale = mIsTimePaused ? 0 : (mIsTimeAcceled ? mAccelTimeScale : mNormalTimeScale) * ( mIsDebugTimeAcceled ? mDebugAccelTimeScale : 1);
	}
}
