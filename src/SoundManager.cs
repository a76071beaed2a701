/*
 * Routes sound playback through three AudioSources: music on vBgmAudio, effects on vFxAudio and
 * interface sounds on vUiAudio. Asset-based calls turn an AssetInfo into an AssetKey, fetch the
 * clip through LoadSound, which caches clips by asset path, and then play it. Master and music
 * volumes are kept as floats but stored in PlayerPrefs as integers scaled by 100; master volume
 * drives AudioListener.volume while music volume is only passed to a delegate. One instance
 * registers itself in Awake as main and destroys later duplicates.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	public delegate void OnUpdateMusicVolumeDelegate( float pMusicVolume );

	public bool vIsPreLoadOnAwake = false;
	public AssetInfo[] vPreLoadingSoundAssetInfos;
	public float vDefaultMasterVolume = 1;
	public float vDefaultMusicVolume = 1;

	public AudioSource vBgmAudio = null;
	public AudioSource vFxAudio = null;
	public AudioSource vUiAudio = null;

	public float vFxOverlapDelay = 0.1f;

	/// <summary>
	/// Per-clip record of when an effect was last accepted for playing.
	/// </summary>
	private class FxPlayLog
	{
		public AudioClip mAudioClip;
		public float mLastPlayTime;
	}

	public static SoundManager main
	{
		get
		{
			return sMain;
		}
	}

	static private readonly string cMasterVolumePrefKey = "MasterVolume";
	static private readonly string cMusicVolumePrefKey = "MusicVolume";

	public float aMasterVolume { get; private set; }
	public float aMusicVolume { get; private set; }

	public OnUpdateMusicVolumeDelegate aOnUpdateMusicVolumeDelegate{ get; set; }

	static SoundManager sMain;
	Dictionary<string, AudioClip> mAudioClipDictionary;
	/// <summary>
	/// Keyed by clip, read and written only by _UpdateFxPlayLog.
	/// </summary>
	Dictionary<AudioClip, FxPlayLog> mFxPlayLogDictionary;

	void Awake()
	{
		if( sMain == null )
		{
			sMain = this;
			// DontDestroyOnLoad is applied only to root objects, so a manager nested under a
			// parent stays with that parent.
			if( Application.isPlaying && transform.parent == null )
			{
				DontDestroyOnLoad( gameObject );
			}
		}
		else if( sMain != this )
		{
			DestroyObject( gameObject );

			// Returning here keeps a duplicate from touching PlayerPrefs or caches before it is
			// destroyed.
			return;
		}

		// The cache must exist before preloading, since LoadSound reads and fills it.
		mAudioClipDictionary = new Dictionary<string, AudioClip>();
		if( vIsPreLoadOnAwake )
		{
			LoadPreLoadingSounds();
		}

		// The default float becomes the default stored int, e.g. 1 becomes 100, and reads back as
		// 1.0.
		aMasterVolume = _GetUnityVolume( PlayerPrefs.GetInt( cMasterVolumePrefKey, _GetPrefVolume( vDefaultMasterVolume ) ) );
		aMusicVolume = _GetUnityVolume( PlayerPrefs.GetInt( cMusicVolumePrefKey, _GetPrefVolume( vDefaultMusicVolume ) ) );

		// Reapplying the loaded values writes them back to PlayerPrefs and pushes master volume to
		// the listener.
		SetMasterVolume( aMasterVolume );
		SetMusicVolume( aMusicVolume );

		mFxPlayLogDictionary = new Dictionary<AudioClip, FxPlayLog>();
	}

	void OnDestroy()
	{
		// Only the registered instance clears main, so a destroyed duplicate leaves it in place.
		if( sMain == this )
		{
			sMain = null;
		}
	}

	public void SetMasterVolume( float pMasterVolume )
	{
		aMasterVolume = pMasterVolume;
		PlayerPrefs.SetInt( cMasterVolumePrefKey, _GetPrefVolume( pMasterVolume ) );

		AudioListener.volume = pMasterVolume;
	}

	public void SetMusicVolume( float pMusicVolume )
	{
		aMusicVolume = pMusicVolume;
		PlayerPrefs.SetInt( cMusicVolumePrefKey, _GetPrefVolume( pMusicVolume ) );

		// Music volume reaches audio only through this delegate; no AudioSource volume is set
		// here.
		if( aOnUpdateMusicVolumeDelegate != null )
			aOnUpdateMusicVolumeDelegate( pMusicVolume );
	}

	public AudioClip LoadSound( AssetKey pSoundAssetKey )
	{
		AudioClip audioClip;
		// Clips are cached by asset path; a null load result is cached too, so later calls return
		// it without reloading.
		if( mAudioClipDictionary.TryGetValue( pSoundAssetKey.aAssetPath, out audioClip ) )
		{
			return audioClip;
		}

		audioClip = AssetManager.get.Load<AudioClip>( pSoundAssetKey );
		mAudioClipDictionary.Add( pSoundAssetKey.aAssetPath, audioClip );
		return audioClip;
	}

	public void FreeSound( AssetKey pSoundAssetKey )
	{
		if( mAudioClipDictionary.ContainsKey( pSoundAssetKey.aAssetPath ) )
		{
			// This drops the cache entry only; nothing is passed back to AssetManager.
			mAudioClipDictionary.Remove( pSoundAssetKey.aAssetPath );
		}
	}

	public void LoadPreLoadingSounds()
	{
		for( int i = 0; i < vPreLoadingSoundAssetInfos.Length; ++i )
		{
			// Entries failing CheckValid are skipped without logging.
			if( vPreLoadingSoundAssetInfos[i].CheckValid() )
			{
				AssetKey soundKey = AssetManager.get.CreateAssetKey( vPreLoadingSoundAssetInfos[i] );
				LoadSound( soundKey );
			}
		}
	}

	public void PlayBgm( AudioClip pAudioClip, bool pReset )
	{
		// Returns when there is no music source or no clip to play.
		if( vBgmAudio == null || pAudioClip == null )
		{
			return;
		}
		
		// Without pReset, a clip whose ToString matches the current one leaves music playing
		// instead of restarting it.
		if( !pReset && vBgmAudio.clip != null && vBgmAudio.clip.ToString() == pAudioClip.ToString() )
		{
			return;
		}
		
		vBgmAudio.clip = pAudioClip;
		vBgmAudio.Play();
	}

	public void PlayBgm( AssetInfo pAssetInfo, bool pReset = false )
	{
		AssetKey assetKey = AssetManager.get.CreateAssetKey( pAssetInfo );
		if( assetKey == null )
		{
			Logger.LogError( "SoundManager::PlayBgm key is null!" );
			return;
		}
		AudioClip audioClip = LoadSound( assetKey );
		if( audioClip != null )
		{
			PlayBgm( audioClip , pReset );
		}
	}

	public void PlayBgmResource( string pAudioClipPath )
	{
		AudioClip audioClip = Resources.Load( pAudioClipPath ) as AudioClip;
		if( audioClip == null )
		{
			Logger.LogError( "can't load sound:" + pAudioClipPath );
			return;
		}

		vBgmAudio.clip = audioClip;
		vBgmAudio.Play();
	}

	public void StopBgm()
	{
		vBgmAudio.Stop();
	}

	public bool IsPlayBgm()
	{
		return vBgmAudio.isPlaying;
	}

	public void PlayFx( AudioClip pAudioClip )
	{
		// One-shots overlap on the effects source and leave its clip and loop settings untouched.
		vFxAudio.PlayOneShot( pAudioClip );
	}

	public void PlayFx( AssetInfo pAssetInfo )
	{
		AssetKey assetKey = AssetManager.get.CreateAssetKey( pAssetInfo );
		if( assetKey == null )
		{
			Logger.LogError( "SoundManager::PlayBgm key is null!" );
			return;
		}
		AudioClip audioClip = LoadSound( assetKey );
		if( audioClip != null )
		{
			PlayFx( audioClip );
		}
	}

	public void PlayFxResource( string pAudioClipPath )
	{
		AudioClip audioClip = Resources.Load( pAudioClipPath ) as AudioClip;
		vFxAudio.PlayOneShot( audioClip );
	}

	public void PlayExclusiveFx( AssetInfo pAssetInfo, bool pIsLoop )
	{
		AssetKey assetKey = AssetManager.get.CreateAssetKey( pAssetInfo );
		if( assetKey == null )
		{
			Logger.LogError( "SoundManager::PlayBgm key is null!" );
			return;
		}
		AudioClip audioClip = LoadSound( assetKey );
		if( audioClip != null )
		{
			PlayExclusiveFx( audioClip , pIsLoop );
		}
	}

	public void PlayExclusiveFx( AudioClip pAudioClip, bool pIsLoop )
	{
		// Replaces the effects source's clip, so only one exclusive effect plays at a time.
		vFxAudio.clip = pAudioClip;
		vFxAudio.loop = pIsLoop;
		vFxAudio.Play();
	}

	public void PlayExclusiveFxResource( string pAudioClipPath, bool pIsLoop )
	{
		AudioClip audioClip = Resources.Load( pAudioClipPath ) as AudioClip;
		if( audioClip == null )
		{
			Logger.LogError( "can't load sound:" + pAudioClipPath );
			return;
		}

		vFxAudio.clip = audioClip;
		vFxAudio.loop = pIsLoop;
		vFxAudio.Play();
	}

	public void StopExclusiveFx()
	{
		vFxAudio.loop = false;
		vFxAudio.Stop();
		// Clearing loop and clip leaves the source ready for the next exclusive or one-shot call.
		vFxAudio.clip = null;
	}

	public bool IsPlayExclusiveFx()
	{
		return vFxAudio.isPlaying;
	}

	public void PlayUi( AudioClip pAudioClip )
	{
		vUiAudio.PlayOneShot( pAudioClip );
	}

	public void PlayUi( AssetInfo pAssetInfo )
	{
		AssetKey assetKey = AssetManager.get.CreateAssetKey( pAssetInfo );
		if( assetKey == null )
		{
			Logger.LogError( "SoundManager::PlayUi key is null!" );
			return;
		}
		AudioClip audioClip = LoadSound( assetKey );
		if( audioClip != null )
		{
			PlayUi( audioClip );
		}
	}

	public void PlayUiResource( string pAudioClipPath )
	{
		AudioClip audioClip = Resources.Load( pAudioClipPath ) as AudioClip;
		vUiAudio.PlayOneShot( audioClip );
	}

	int _GetPrefVolume( float pUnityVolume )
	{
		// Rounds to hundredths, e.g. 0.755 is stored as 76 and reads back as 0.76.
		return Mathf.RoundToInt( pUnityVolume * 100 );
	}
	float _GetUnityVolume( int pPrefVolume )
	{
		return pPrefVolume * 0.01f;
	}

	bool _UpdateFxPlayLog( AudioClip pAudioClip )
	{
		FxPlayLog fxPlayLog;
		// A clip seen for the first time is always accepted and its time recorded.
		if( !mFxPlayLogDictionary.TryGetValue( pAudioClip, out fxPlayLog ) )
		{
			fxPlayLog = new FxPlayLog();
			fxPlayLog.mAudioClip = pAudioClip;
			fxPlayLog.mLastPlayTime = Time.timeSinceLevelLoad;

			mFxPlayLogDictionary.Add( pAudioClip, fxPlayLog );

			return true;
		}

		var now = Time.timeSinceLevelLoad;
		var overlap = now - fxPlayLog.mLastPlayTime;
		// With a 0.1 delay and last play at 2.0, a request at 2.05 is refused and the time kept;
		// one at 2.12 is accepted and recorded.
		if( overlap >= vFxOverlapDelay )
		{
			fxPlayLog.mLastPlayTime = Time.timeSinceLevelLoad;
			return true;
		}

		return false;
	}
}
