using UnityEngine;

/// <summary>
/// Picks the necklace or ring icon and shows the legend effect only for Grade_4.
/// </summary>
public class AccEffectFx : MonoBehaviour
{
	public GameObject vLegendFx;
	public SpriteRenderer vIcon;
	public Sprite vSpriteNecklace;	// 목걸이 스프라이트
	public Sprite vSpriteRing; // 반지 스프라이트

	/// <summary>
	/// Updates the fx.
	/// </summary>
	/// <param name="pAccSpec">Accessory 데이터.</param>
	public void UpdateFx(JumpAccSpec pAccSpec)
	{
		if (pAccSpec.aPart == JumpAccSpec.Parts.Necklace)
		{
			vIcon.sprite = vSpriteNecklace;
		}
		else
		{
			vIcon.sprite = vSpriteRing;
		}

		vLegendFx.SetActive(pAccSpec.aGrade == JumpAccSpec.Grade.Grade_4);
	}
}
