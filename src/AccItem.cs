/*
 * A list slot for one accessory, showing its grade frame and line, icon, equipped badge, mask, new
 * badge and grade effect. SetAccSpec resets the whole slot to a plain spec view and clears aAccSN.
 * For that reason SetUserAcc calls it first, then sets the serial, the new badge and, when the
 * spec asks for it, the grade effect. Clicks are forwarded by SendMessage to aClickReceiver.
 * PlayDismantalEffect is a coroutine that fades the icon out and then masks the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AccItem : ScrollViewRecycleListItem
{
    /// <summary>
    /// Equipped text colors: the first is for the selected character, the second for another
    /// character.
    /// </summary>
    private static Color32 sEquippedSelectedColor = new Color32(0xFF, 0xC6, 0x00, 0xFF);
    private static Color32 sEquippedOtherColor = new Color32(0x6B, 0x6B, 0x6B, 0xFF);

    public long aAccSN { get; private set; }
    public JumpAccSpec aAccSpec { get; private set; }
    public GameObject aClickReceiver { get; set; }
	public bool aIsEquiped { get; private set; }

    public Button vButton;
	public Image vSlotBg;
	public Image vSlotLine;
    public Image vAccIcon;
    public GameObject vEquippedObj;
    public Text vEquippedText;
	public GameObject vMask;
	public GameObject vNewImg;

	public Sprite[] vSprGradeBg;
	public Sprite[] vSprGradeLine;

	public GameObject vGradeEffect;
	public List<GameObject> vGradeEffectList;

	public void SetUserAcc(GameUserData.GameUserAcc pUserAcc)
	{
		SetAccSpec(pUserAcc.aAccId);

		aAccSN = pUserAcc.aAccSN;
		ShowMask(false);
		ShowNewImg(GameManager.main.vUserData.IsNewUserAcc(aAccSN));

		if (aAccSpec.aAlwaysGradeEffect)
			ShowGradeEffect();
	}

    public void SetAccSpec(JumpAccSpec pAccSpec)
    {
        // Cleared so that a slot showing only a spec carries no serial.
        aAccSN = 0L;

        aAccSpec = pAccSpec;

        // A null spec hides the slot instead of drawing it.
        if (aAccSpec == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        
		// 테두리 색상
		SetGradeBG ((int)aAccSpec.aGrade);

        // 악세 이미지
        vAccIcon.sprite = Spawner.sGetAccIcon(pAccSpec.aIconImage);
        // Clears any material left on the icon by PlayDismantalEffect.
        vAccIcon.material = null;
        vAccIcon.color = Color.white;

        // 선택 정보 숨기기.
        ShowEquipped(false);
        ShowMask(false);
        
		// New 이미지 숨기기.
		ShowNewImg(false);

		// 등급 이펙트
		HideGradeEffect();
	}

	public void SetAccSpec(int pAccId)
	{
		SetAccSpec(CSVTableSingleton<JumpAccSpecTable>.@get.GetSpec(pAccId));
	}

	public void ShowMask(bool pShow)
	{
		if (vMask != null)
			vMask.SetActive(pShow);
	}

	public void ShowEquipped(bool pShow, bool pSelectedChar = true)
	{
		// aIsEquiped follows pShow even when no badge object is assigned.
		aIsEquiped = pShow;

        if (vEquippedObj != null)
            vEquippedObj.SetActive(pShow);

        if (vEquippedText != null)
            vEquippedText.color = pSelectedChar ? sEquippedSelectedColor : sEquippedOtherColor;
	}

	public void ShowNewImg(bool pShow)
	{
		if (vNewImg != null)
			vNewImg.SetActive(pShow);
	}

    public void OnClickAccItem()
    {
        if (aClickReceiver != null)
            aClickReceiver.SendMessage("OnClickAccItem", this, SendMessageOptions.DontRequireReceiver);
    }

	public void SetNotClickable()
	{
		// Turns off both raycasting and the button, so the slot ignores clicks.
		vButton.image.raycastTarget = false;
		vButton.enabled = false;
	}

    public IEnumerator PlayDismantalEffect(Material pMaterial)
	{
		vAccIcon.material = pMaterial;

		// Each step lowers alpha by 1/60 and then waits 1/60 s. Starting from alpha 1, the fade
		// takes about 60 steps.
		float lDelta = 1f / 60f;
		Color lColor = vAccIcon.color;

		while (true)
		{
			lColor.a = Mathf.Max(0f, lColor.a - lDelta);

			vAccIcon.color = lColor;
			// Mathf.Max clamps alpha to exactly 0, so this equality test ends the loop.
			if (vAccIcon.color.a == 0f)
				break;

			yield return new WaitForSeconds(lDelta);
		}
		// Restores full color for reuse, while the slot stays masked.
		vAccIcon.color = Color.white;

        ShowMask(true);
	}
		
	public void SetGradeBG(int pGrade)
	{
		// The grade is used as an index into both arrays, so it must fit within each of them.
		vSlotBg.sprite = vSprGradeBg[pGrade];
		vSlotLine.sprite = vSprGradeLine[pGrade];
	}

	public virtual void ShowGradeEffect(int pGrade, bool pForce = false)
	{
		// Grade 0 shows no effect unless pForce is set.
		if (!pForce && pGrade == (int)JumpAccSpec.Grade.Grade_0)
			return;
		
		vGradeEffect.SetActive(true);
		for (int i = 0; i < vGradeEffectList.Count; i++)
		{
			// Only the child whose index equals the grade stays active. For grade 3, only element
			// 3 is shown.
			vGradeEffectList[i].SetActive(i == pGrade);
		}
	}

	public void ShowGradeEffect()
	{
		ShowGradeEffect((int)aAccSpec.aGrade, false);
	}

	public void HideGradeEffect()
	{
		vGradeEffect.SetActive(false);
	}
} // end class AccItem
