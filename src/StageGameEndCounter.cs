/*
 * Runs the end-of-game countdown: the top menu animates after 0.5 seconds, and from 1 second the
 * counter ticks once a second in real time from counterSprits.Count down to zero, ending with the
 * top menu's Clear trigger and a timeout sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageGameEndCounter : MonoBehaviour
{
	public Animator counterAnim;
	public Animator topMenuAnim;
	public List<Image> counterImg;
	public List<Sprite> counterSprits;
	public List<Sprite> counterVfxSprits;

	// Use this for initialization
	void Start()
	{

	}

	public void GameOverCountStart()
	{
		StartCoroutine(ActiveTopMenu());
		StartCoroutine(DoCount());
	}

	private IEnumerator ActiveTopMenu()
	{
		yield return new WaitForSecondsRealtime(0.5f);

		topMenuAnim.SetTrigger("Action");
	}

	private IEnumerator DoCount()
	{
		int count = counterSprits.Count;

		yield return new WaitForSecondsRealtime(1f);

		do
		{
			// With count 10, every image gets sprite index 9 except the last image, which takes
			// the matching VFX sprite, so counterVfxSprits needs at least as many entries as
			// counterSprits.
			for (int i = 0; i < counterImg.Count; i++)
			{
				if (i == counterImg.Count - 1)
				{
					counterImg[i].sprite = counterVfxSprits[count - 1];
				}
				else
				{
					counterImg[i].sprite = counterSprits[count - 1];
				}
			}


			counterAnim.SetTrigger("Action");

			string lSoundFxName = string.Empty;
			if (count > 5)
			{
				lSoundFxName = "10SEC_10_06";
			}
			else
			{
				lSoundFxName = "10SEC_05_00";
			}

			SoundManager.main.PlayFx(new AssetInfo(lSoundFxName, "Sounds0"));

			yield return new WaitForSecondsRealtime(0.667f);

			count--;

			if (count <= 0)
			{
				topMenuAnim.SetTrigger("Clear");
				SoundManager.main.PlayFx(new AssetInfo("TIME_OUT", "Sounds0"));
			}

			yield return new WaitForSecondsRealtime(0.333f);

			if (count <= 0)
			{
				break;
			}
		} while (count > 0);
	}
}
