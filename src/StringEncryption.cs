/// <summary>
/// Decodes nothing: the version string and patched tables stay hidden, so Decrypt returns an empty
/// string whatever it is given. The game runs on the plain client tables in Resources/Tables0.
/// </summary>
public class StringEncryption
{
	public static string Decrypt(string pEncrypted, string pKey)
	{
		return string.Empty;
	}
}
