using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds UI sprites by name in its atlases; made on first use when the scene holds none, and kept
/// across scenes.
/// </summary>
public class UIAtlasLoader : MonoBehaviour
{
	public List<SpAtlas> vAtlases = new List<SpAtlas>();

	private static UIAtlasLoader sInstance = null;
	private Dictionary<string, Sprite> mSpriteDict = null;

	public static UIAtlasLoader Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = FindObjectOfType<UIAtlasLoader>();
				if (sInstance == null)
				{
					sInstance = new GameObject("UIAtlasLoader").AddComponent<UIAtlasLoader>();
				}
				DontDestroyOnLoad(sInstance.gameObject);
			}
			return sInstance;
		}
	}

	public Sprite GetAtlasSprite(string pName)
	{
		if (mSpriteDict == null)
		{
			mSpriteDict = new Dictionary<string, Sprite>();
			foreach (SpAtlas lAtlas in vAtlases)
			{
				foreach (Sprite lSprite in lAtlas.Sprites)
				{
					mSpriteDict[lSprite.name] = lSprite;
				}
			}
		}

		Sprite lResult;
		if (!mSpriteDict.TryGetValue(pName, out lResult))
		{
			Logger.LogWarning("GetAtlasSprite not found - " + pName + " - " + this);
		}
		return lResult;
	}
}
