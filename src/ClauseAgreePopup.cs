using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Korean terms panel of the loading scene: the terms of use and the privacy policy, each with its
/// own agree toggle.
/// </summary>
public class ClauseAgreePopup : MonoBehaviour
{
	public Text vEulaText;
	public Text vPrivacyPolicyText;
	public Toggle vEulaToggle;
	public Toggle vPrivacyPolicyToggle;

	public void Init()
	{
		LoadingControl lLoadingControl = FindObjectOfType<LoadingControl>();
		vEulaText.text = string.Join("\n", lLoadingControl.LoadEulaStrings());
		vPrivacyPolicyText.text = string.Join("\n", lLoadingControl.LoadPrivacyPolicyStrings());

		vEulaToggle.isOn = false;
		vPrivacyPolicyToggle.isOn = false;

		gameObject.SetActive(true);
	}

	public void OnClickAllAgree()
	{
		vEulaToggle.isOn = true;
		vPrivacyPolicyToggle.isOn = true;
	}

	public bool IsAllAgree()
	{
		return vEulaToggle.isOn && vPrivacyPolicyToggle.isOn;
	}
}
