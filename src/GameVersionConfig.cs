/*
 * Holds the inspector-set encrypted version string and exposes a fixed key used to decrypt it.
 */
using UnityEngine;

public class GameVersionConfig : MonoBehaviour
{
	[Header("-------   for Client & Server   -------")]
	public string vVersionStr = string.Empty;

	public string aEncryptKey
	{
		get { return sEncryptionKey; }
	}

	private static readonly string sEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
}
