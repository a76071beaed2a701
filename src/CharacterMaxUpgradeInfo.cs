/*
 * Panel for a character at maximum upgrade: the reward part shows only while the user has no
 * max-level character yet, and each animation trigger also sets the reward background.
 */
using UnityEngine;

public class CharacterMaxUpgradeInfo : MonoBehaviour 
{
	public Animator vAnim;

	public GameObject vRewardBG;

	public GameObject vUpgradeReward;

	public void Init()
	{
		vUpgradeReward.SetActive(!GameManager.main.vUserData.HasMaxLvCharacter());
	}

	public void SetAnimTrigger(string pAnimTrigger, bool pIsMax)
	{
		vAnim.SetTrigger(pAnimTrigger);
		// The reward background is hidden when pIsMax is true and shown otherwise.
		SetMaxInfoActive (!pIsMax);
	}

	public void SetMaxInfoActive(bool pValue)
	{
		vRewardBG.SetActive(pValue);
	}
}
