/*
 * Pools two instances for each player and emoticon, and plays them on demand; it also toggles the
 * emoticon picker list. PreCreatePrefabs must run first, because ShowEmoticon only reads the pool.
 * Local picks go through OnClickEmoticon, which sends the pick and plays it for the controlled
 * player. Bot picks come from CheckInvokeEmoticon, which rolls against a table spec and plays the
 * emoticon after a random real-time delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageEmoticonMgr : MonoBehaviour
{
	public StageUi_UGUI vStageUi;

	public Animator vListAnim;

	public GameObject[] vArrEmoticonPrefab;

	/// <summary>
	/// Keyed by player index, then emoticon index; each list holds the instances that ShowEmoticon
	/// plays together.
	/// </summary>
	private Dictionary<int, Dictionary<int, List<StageEmoticonItem>>> aDictEmotionPool = new Dictionary<int, Dictionary<int, List<StageEmoticonItem>>>();
	private bool aIsOpen = false;
	private bool mIsEventSlowOpened = false;

	private void Awake()
	{
		aDictEmotionPool.Clear();
	}

	public void OnClickOpenEmoticonList()
	{
		aIsOpen = !aIsOpen;
		if (aIsOpen)
		{
			vListAnim.SetTrigger("OpenEmoticon");
		}
		else
		{
			vListAnim.SetTrigger("CloseEmoticon");
		}
	}

	public void OnEventSlow(bool pIsOn)
	{
		StartCoroutine(OnEventSlowCoroutine(pIsOn));
	}

	/// <summary>
	/// On true, this opens the list if it is closed and records that the event opened it. On false,
	/// it waits 1.5 seconds of scaled time, then closes the list only if the event opened it and it
	/// is still open, so a list the user already closed stays closed.
	/// </summary>
	private IEnumerator OnEventSlowCoroutine(bool pIsOn)
	{
		if (pIsOn)
		{
			mIsEventSlowOpened = true;
			if (!aIsOpen)
			{
				OnClickOpenEmoticonList();
			}
		}
		else
		{
			yield return new WaitForSeconds(1.5f);

			if (mIsEventSlowOpened)
			{
				mIsEventSlowOpened = false;
				if (aIsOpen)
				{
					OnClickOpenEmoticonList();
				}
			}
		}
		yield break;
	}

	public void OnClickEmoticon(int pIdx)
	{
		vStageUi.vStage.aJumpProtocol.Input_Emoticon(pIdx);
		OnClickOpenEmoticonList();

		ShowEmoticon(vStageUi.vStage.aControlPlayer.aJumpPlayer.aPlayerIdx, pIdx);
	}

	public void ShowEmoticon(int pPlayerIdx, int pEmoticonIdx)
	{
		if (aDictEmotionPool.ContainsKey(pPlayerIdx) && aDictEmotionPool[pPlayerIdx].ContainsKey(pEmoticonIdx))
		{
			List<StageEmoticonItem> lEmoticonList = aDictEmotionPool[pPlayerIdx][pEmoticonIdx];

			for (int i = 0; i < lEmoticonList.Count; i++)
			{
				lEmoticonList[i].gameObject.SetActive(true);
				lEmoticonList[i].PlayEmoticon();
			}
		}
		else
		{
			Logger.LogError("Emoticon Error");
		}

	}

	public void PreCreatePrefabs()
	{
		for (int iPlayerIdx = 0; iPlayerIdx < 2; iPlayerIdx++)
		{
			for (int iEmoticonIdx = 0; iEmoticonIdx < vArrEmoticonPrefab.Length; iEmoticonIdx++)
			{
				// Post-decrement makes the loop run twice: the first pass sees 1 and parents to
				// the HUD root, the second sees 0 and parents to the height-slider root, so each
				// pooled list holds the HUD copy first and the slider copy second.
				int lEmoticonCount = 2;
				while (lEmoticonCount-- > 0)
				{
					GameObject lTemp_Emoticon = Instantiate(vArrEmoticonPrefab[iEmoticonIdx]);
					if (lEmoticonCount == 0)
					{
						lTemp_Emoticon.transform.SetParent(vStageUi.vPlayerHeightSliders[iPlayerIdx].vEmoticonRoot);
					}
					else
					{
						lTemp_Emoticon.transform.SetParent(vStageUi.vPlayerHuds[iPlayerIdx].vEmoticonRoot);
					}
					lTemp_Emoticon.transform.localScale = Vector3.one;
					lTemp_Emoticon.transform.localRotation = Quaternion.identity;
					lTemp_Emoticon.transform.localPosition = Vector3.zero;
					lTemp_Emoticon.SetActive(false);

					StageEmoticonItem lEmoticonItem = lTemp_Emoticon.GetComponent<StageEmoticonItem>();

					if (aDictEmotionPool.ContainsKey(iPlayerIdx))
					{
						if (aDictEmotionPool[iPlayerIdx].ContainsKey(iEmoticonIdx))
						{
							aDictEmotionPool[iPlayerIdx][iEmoticonIdx].Add(lEmoticonItem);
						}
						else
						{
							List<StageEmoticonItem> lTemp_EmoticonList = new List<StageEmoticonItem>();
							lTemp_EmoticonList.Add(lEmoticonItem);
							aDictEmotionPool[iPlayerIdx].Add(iEmoticonIdx, lTemp_EmoticonList);
						}
					}
					else
					{
						List<StageEmoticonItem> lTemp_EmoticonList = new List<StageEmoticonItem>();
						lTemp_EmoticonList.Add(lEmoticonItem);

						Dictionary<int, List<StageEmoticonItem>> lTemp_Dict = new Dictionary<int, List<StageEmoticonItem>>();
						lTemp_Dict.Add(iEmoticonIdx, lTemp_EmoticonList);

						aDictEmotionPool.Add(iPlayerIdx, lTemp_Dict);
					}
				}
			}
		}
	}

	private void SetTransformEmoticon(Transform pTrans, int pPlayerIdx, int pEmoticonIdx)
	{
		if (pEmoticonIdx < 0 || pEmoticonIdx >= vArrEmoticonPrefab.Length)
		{
			Logger.LogError("Emoticon Index Range Wrong!");
			return;
		}

		GameObject lEmoticon = Instantiate(vArrEmoticonPrefab[pEmoticonIdx]);

		if (lEmoticon == null)
		{
			Logger.LogError("Emoticon Instantiate Fail!");
			return;
		}

		lEmoticon.transform.SetParent(pTrans);
	}

	public void CheckInvokeEmoticon(JumpMatchingEmoticonSpec.InvokeType pType, JumpPlayer pJumpPlayer, JumpPlayer pControlPlayer)
	{
		// Bot emoticons fire only for bot players, only while the network is up and only after the
		// tutorial is cleared.
		if (pJumpPlayer == null || !pJumpPlayer.aIsBot || !StageProtocol.main.aIsNetworkOK || !GameManager.main.vUserData.IsClearTutorial())
		{
			return;
		}

		JumpMatchingEmoticonSpec lSpec = CSVTableSingleton<JumpMatchingEmoticonTable>.get.GetSpec(pType);
		if (lSpec == null)
		{
			return;
		}

		// UserGameOver is dropped once the bot itself is out; BotGameOver is dropped once the
		// controlled player is out.
		if (pType == JumpMatchingEmoticonSpec.InvokeType.UserGameOver)
		{
			if (pJumpPlayer.aGameOverState != JumpPlayer.GameOverState.None)
			{
				return;
			}
		}
		else if (pType == JumpMatchingEmoticonSpec.InvokeType.BotGameOver)
		{
			if (pControlPlayer != null && pControlPlayer.aGameOverState != JumpPlayer.GameOverState.None)
			{
				return;
			}
		}

		// Random.Range(0, 100) yields 0 to 99; with aInvokePercent 30, a roll of 45 returns and a
		// roll of 30 or less goes on.
		if (UnityEngine.Random.Range(0, 100) > lSpec.aInvokePercent)
		{
			return;
		}

		// Each index draws a fresh roll against the running sum; with percents {0, 40, 60}, index
		// 0 is skipped, index 1 wins on a roll under 40, and otherwise index 2 reaches a sum of
		// 100 and always wins. If the sum never reaches 100, no emoticon may be chosen.
		int lAccBossPercent = 0;
		for (int i = 0; i < lSpec.aEmoticonPercent.Length; i++)
		{
			int lEmoticonPercent = lSpec.aEmoticonPercent[i];
			if (lEmoticonPercent == 0)
			{
				continue;
			}

			lAccBossPercent += lEmoticonPercent;
			if (UnityEngine.Random.Range(0, 100) < lAccBossPercent)
			{
				StartCoroutine(CoroutineShowEmoticon(pJumpPlayer.aPlayerIdx, i, lSpec.aMinTime, lSpec.aMaxTime));
				break;
			}
		}
	}

	private IEnumerator CoroutineShowEmoticon(int pPlayerIdx, int pEmoticonIdx, int pMinTime, int pMaxTime)
	{
		// The delay comes from the spec in milliseconds; integer Random.Range excludes the max, so
		// 500 and 1500 give 0.5 to 1.499 seconds, measured in real time so time scale does not
		// stretch it.
		yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(pMinTime, pMaxTime) / 1000f);

		ShowEmoticon(pPlayerIdx, pEmoticonIdx);
	}
}
