using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sprite atlas: the sprites cut from one texture.
/// </summary>
public class SpAtlas : MonoBehaviour
{
	public List<Sprite> Sprites = new List<Sprite>();
}
