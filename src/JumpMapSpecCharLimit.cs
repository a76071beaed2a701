using System.Collections.Generic;

/// <summary>
/// Character spec number to whether it may enter the map.
/// </summary>
public class JumpMapSpecCharLimit
{
	public Dictionary<int, bool> aDictCharacterLimit { get; internal set; }
}
