/*
 * Shows the grade probabilities for a gacha type. Init takes 1 (NORMAL) or 2 (SPECIAL), shows the
 * matching pair of name and message objects, and loads spec 1 or 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaProbabilityPopup : PopUpManagerObject
{
	public enum GACHA_PROB_TYPE
	{
		NORMAL = 1,
		SPECIAL
	}

	public GameObject[] vGachaTypeName;

	public GameObject[] vGachaDetermineMsg;

	public Text[] vArrGradeProbs;

	public void Init(int pIdx)
	{
		GACHA_PROB_TYPE probType = (GACHA_PROB_TYPE)pIdx;
		int typeIndex = pIdx - 1;
		for (int i = 0; i < 2; i++)
		{
			vGachaTypeName[i].SetActive(typeIndex == i);
			vGachaDetermineMsg[i].SetActive(typeIndex == i);
		}
		JumpAccGachaSpec jumpAccGachaSpec = null;
		if (probType == GACHA_PROB_TYPE.NORMAL)
		{
			jumpAccGachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.get.GetSpec(1);
		}
		else
		{
			jumpAccGachaSpec = CSVTableSingleton<JumpAccGachaSpecTable>.get.GetSpec(3);
		}
		if (jumpAccGachaSpec != null)
		{
			for (int j = 0; j < 5; j++)
			{
				// Stored values are tenths of a percent. For example, 125 displays "12.5" and 300
				// displays "30".
				float prob = (float)jumpAccGachaSpec.aGachaProb[j] / 10f;
				vArrGradeProbs[j].text = string.Format("{0:0.#}", prob);
			}
		}
	}

	public void OnClickDetailProbBtn()
	{
		Application.OpenURL(GameConfig.get.aProbabilityDetailURL);
	}
}
