/*
 * Sends parameters and triggers to several Animators: the box, the coin, the bravo coin, a
 * character that can be swapped in, and the Animator on this object. The local Animator is cached
 * in OnEnable, so ResetIdle and PlayBravoCharacter need the component enabled first. Only the
 * character Animator is null-checked; the other three must be assigned.
 */
using UnityEngine;

public class FJ3DUI_MatchBoxControl : MonoBehaviour {

	public Animator BoxAnimator;
	public Animator CoinAnimator;
	public Animator CoinBravoAnimator;
	public Animator ChWinAnimator;

	Animator animator;

	void OnEnable()
	{
		animator = GetComponent<Animator> ();
	}

	public void ResetIdle()
	{
		animator.SetTrigger ("RestoreIdle");
	}


	public void BoxOpen()
	{
		BoxAnimator.SetBool ("Open", true);
	}

	public void BoxCoinFall()
	{
		BoxAnimator.SetTrigger ("CoinFall");
	}

	public void BoxWinBravo()
	{
		BoxAnimator.SetTrigger ("WinBravo");
	}

	public void BoxClose()
	{
		BoxAnimator.SetBool ("Open", false);
	}


	/// <summary>
	/// Match 2 selects the coin's matching state and Match 1 its result state, so these two setters
	/// switch the coin between phases.
	/// </summary>
	public void CoinMatchingSet()
	{
		CoinAnimator.SetInteger ("Match", 2);
	}

	public void CoinResultSet()
	{
		CoinAnimator.SetInteger ("Match", 1);
	}

	public void MatchingCoinAction()
	{
		CoinAnimator.SetTrigger ("MatchingAction");
	}

	public void ResultAction()
	{
		CoinAnimator.SetTrigger ("ResultAction");
	}

	public void CoinWinBravo()
	{
		CoinBravoAnimator.SetTrigger ("CoinBravo");
	}


	public void ChWinBravo()
	{
		if (ChWinAnimator != null)
		{
			// The object is activated before Play so a hidden character can start the state.
			ChWinAnimator.gameObject.SetActive(true);

			ChWinAnimator.Play ("ChBravo");
		}
	}

	/// <summary>
	/// Replaces the character driven by ChWinBravo and PlayLoseCharacter; passing null turns both
	/// into no-ops.
	/// </summary>
	public void SetBravoCharacter(Animator pAni)
	{
		ChWinAnimator = pAni;
	}

	public void PlayBravoCharacter()
	{
		animator.SetTrigger ("WinBravo");
	}

	public void PlayLoseCharacter()
	{
		if (ChWinAnimator != null)
		{
			// Both flags are set before jumping straight to the lose state.
			ChWinAnimator.SetBool("isLose", true );
			ChWinAnimator.SetBool("isWin", false );
			ChWinAnimator.Play ("Match_ResultLose");
		}
	}

}
