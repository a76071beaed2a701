using UnityEngine;

/// <summary>
/// Plays the sound set in the inspector through SoundManager, as background music, effect or UI
/// sound.
/// </summary>
public class SoundRelayInspector : MonoBehaviour
{
	public enum E_SOUND_TYPE
	{
		BGM,
		FX,
		UI,
	}

	public AssetInfo vAssetInfo;
	public E_SOUND_TYPE vSoundType = E_SOUND_TYPE.UI;

	public void OnClickPlaySound()
	{
		if (vSoundType == E_SOUND_TYPE.BGM)
		{
			SoundManager.main.PlayBgm(vAssetInfo, true);
		}
		else if (vSoundType == E_SOUND_TYPE.FX)
		{
			SoundManager.main.PlayFx(vAssetInfo);
		}
		else
		{
			SoundManager.main.PlayUi(vAssetInfo);
		}
	}
}
