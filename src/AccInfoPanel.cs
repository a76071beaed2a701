/*
 * Shows an accessory spec's grade, name, character, effect and condition text, plus a
 * non-clickable AccItem preview borrowed from AccItemPool under innerTran. CreateObject loads the
 * panel prefab and attaches it under the given parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccInfoPanel : MonoBehaviour
{
    public Text vGrade;
	public LocalizingText vName;
    public LocalizingText vCharacter;
    public Text vEffect, vCondition;
	public Transform innerTran;

	public AccItem aAccItem { get; private set; }

    public static AccInfoPanel CreateObject(Transform pParent)
    {
        GameObject prefab = AssetManager.@get.Load<GameObject>(AssetManager.@get.CreateAssetKey("Prefabs0", "Accessory/AccInfo"));
        return ObjectUtil.AddChildMaintainLocalTran(pParent, prefab).GetComponent<AccInfoPanel>();
    }

    public void SetAccSpec(JumpAccSpec pAccSpec)
    {
        // Each text field is optional, and any unassigned reference is skipped.
        if (vGrade) vGrade.text = pAccSpec.GetGradeBraceString();
        if (vName) {
            vName.aKey = pAccSpec.GetAccNameLocalizingKey();
            vName.UpdateText();
        }
        if (vCharacter) {
            vCharacter.aKey = pAccSpec.GetCharacterLocalizingKey();
            vCharacter.UpdateText();
        }
        if (vEffect) vEffect.text = pAccSpec.GetEffectString();
        if (vCondition) vCondition.text = pAccSpec.GetConditionString();
        
        if (innerTran)
        {
			// The preview item is allocated once and reused on later calls.
			if (aAccItem == null)
			{
				aAccItem = AccItemPool.Allocate(innerTran);
				// If the pool returns nothing, the preview is left unset.
				if (aAccItem == null)
					return;
			}
			aAccItem.SetAccSpec(pAccSpec);
			aAccItem.SetNotClickable();
			aAccItem.ShowMask(false);
			// pForce is false, so grade 0 specs show no grade effect.
			aAccItem.ShowGradeEffect((int)pAccSpec.aGrade, false);
		}
    }
}
