using UnityEngine;

/// <summary>
/// Marks the lobby canvas whose scaler follows the screen's aspect; the lobby only holds it.
/// </summary>
public class SetCanvasMatchMod : MonoBehaviour
{
}
