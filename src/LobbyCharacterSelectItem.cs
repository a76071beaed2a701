/*
 * Drives one slot in a scrolling character selector. Init fills in the portrait, the spacer
 * objects at either end of the row and the lock overlay. Move reparents the slot and animates it
 * into the new parent's origin. The spacers depend only on the index, so in a one-item list
 * (pCount 1) index 0 shows both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LobbyCharacterSelectItem : MonoBehaviour
{	
	public Image		vCharIcon;
	public Image		vSelectEffect;
	public GameObject	vLock;
	public GameObject	vCharacter;
	public GameObject	vEmpty_Left;
	public GameObject	vEmpty_Right;

	public int aIdx;
	public bool aLock;
	public bool aCharLock;

	public void Init(int pIdx, int pCount, Sprite pCharSprite, bool pCharLock, bool pStageLock)
	{
		aIdx = pIdx;
		// aLock is false only when the character is unlocked and pStageLock is true; every other
		// combination, such as pCharLock true or pStageLock false, gives true and shows the lock.
		aLock = !pCharLock && pStageLock ? false : true;
		aCharLock = pCharLock;

		vSelectEffect.gameObject.SetActive(false);

		if( pCharSprite != null )
		{
			vCharacter.SetActive(true);
			
			vCharIcon.sprite = pCharSprite;
		}
		else
		{
			vCharacter.SetActive(false);
		}
		
		vEmpty_Left.SetActive(pIdx == 0);
		vEmpty_Right.SetActive(pIdx == pCount - 1);
		
		vLock.SetActive( aLock );
	}

	/// <summary>
	/// Unlike the other overload, this leaves aLock and aCharLock at their previous values and
	/// always hides the lock overlay.
	/// </summary>
	public void Init(int pIdx, int pCount, Sprite pCharSprite)
	{
		aIdx = pIdx;

		vSelectEffect.gameObject.SetActive(false);

		if( pCharSprite != null )
		{
			vCharacter.SetActive(true);
			
			vCharIcon.sprite = pCharSprite;
		}
		else
		{
			vCharacter.SetActive(false);
		}
		
		vEmpty_Left.SetActive(pIdx == 0);
		vEmpty_Right.SetActive(pIdx == pCount - 1);
		
		vLock.SetActive(false);
	}

	public void Move(GameObject pTargetObj, bool pEffect = true, bool pActive = true)
	{
		// Skipped while the object itself is inactive, because Unity will not start a coroutine on
		// an inactive object.
		if (gameObject.activeSelf == true)
		{
			StartCoroutine(_MoveObject(pTargetObj, pActive, pEffect));
		}
	}

	IEnumerator _MoveObject(GameObject pTargetObj, bool pActive, bool pEffect)
	{
		gameObject.transform.SetParent(pTargetObj.transform);
		gameObject.SetActive(true);

		// The start pose is captured after reparenting, so it is in the new parent's local space
		// and the slot slides from where it was to that parent's origin.
		Vector3 myPos		= gameObject.transform.localPosition;
		Vector3 myscale		= gameObject.transform.localScale;
		Quaternion myRotate = gameObject.transform.localRotation;

		gameObject.transform.localScale = myscale;

		float lerp = 0;

		gameObject.transform.localScale = Vector3.one;

		do
		{
			// At 4 units per second the move takes about 0.25 s; Lerp clamps t, so overshooting 1
			// on the last frame lands exactly on the target.
			lerp += Time.deltaTime * 4;

			gameObject.transform.localPosition	= Vector3.Lerp(myPos,	 Vector3.zero, lerp);
			gameObject.transform.localScale		= Vector3.Lerp(myscale,	 Vector3.one, lerp);
			gameObject.transform.localRotation	= Quaternion.Lerp(myRotate,	Quaternion.identity, lerp);
			
			yield return null;

			if (lerp >= 1)
			{
				break;
			}

		} while (lerp < 1);
		
		
		gameObject.transform.localPosition	= Vector3.zero;
		gameObject.transform.localScale		= Vector3.one;

		// pActive lets a caller hide the slot once it arrives.
		gameObject.SetActive(pActive);
	}
}
