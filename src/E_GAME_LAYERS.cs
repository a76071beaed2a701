/// <summary>
/// Layer numbers of the project's layers.
/// </summary>
public enum E_GAME_LAYERS
{
	Name15_UI_Object = 15,
	Name16_3DCharacter = 16,
	Name17_LobbyChar = 17,
}
