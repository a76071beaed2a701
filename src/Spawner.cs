/*
 * Static helpers shared by the lobby and popup UI. sSpawnObject instantiates an asset under a
 * parent and resets its local transform. The sGetLobbyCharacters methods walk the character spec
 * table and keep one character per category. Most sGet...Icon methods get a sprite name, sometimes
 * through GameConfig or CountrySpecTable, and fetch it from UIAtlasLoader. Two static dictionaries
 * are process-wide caches: profile textures keyed by URL, and font colors built on the first
 * sGetFontColor call; nothing here removes entries from either.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Spawner
{
	public enum ESideType
	{
		HEAD = 0,
		TAIL,
	}

	/// <summary>
	/// Pairs a character instance with whether the user still has it locked;
	/// sGetLobbyCharactersBase leaves vLock at its default false.
	/// </summary>
	public class JumpCharacterInfo
	{
		public JumpCharacter		vJumpCharacter;
		public bool					vLock;
	}

	public enum E_FONT_COLOR
	{
		E_CHALLENGE_YELLOW,
		E_CHALLENGE_BROWN,
		E_COIN_YELLOW,
		E_COIN_RED,
		E_COIN_BLUE,
		E_WHITE,
		E_BLACK,
		E_FONT_COLOR_03_BROWN,
		E_FONT_COLOR_08,
		E_OUTLINE_GRAY,
		E_OUTLINE_BLUE,

        E_BTN_OUTLINE_BLUE,

    }

	#region Variable

	/// <summary>
	/// Keyed by URL and shared by every caller; the first texture stored for a URL stays, and later
	/// ones for the same URL are ignored.
	/// </summary>
	private static Dictionary<string, Texture> mProfileTexture			= new Dictionary<string, Texture>();
	/// <summary>
	/// Starts empty; sGetFontColor treats an empty dictionary as "not built yet" and fills it on
	/// first use.
	/// </summary>
	private static Dictionary<E_FONT_COLOR, Color32> mFontColor			= new Dictionary<E_FONT_COLOR, Color32>();

	#endregion

	#region Static Method

	/// <summary>
	/// The TAIL bound includes Count itself: with Count 5, pCurrent 5 counts as a side and 4 does
	/// not, while HEAD is reached at 0 or any negative index.
	/// </summary>
	public static bool sIsSide(ESideType pSideType, int pCurrent, int Count)
	{
		if ( pSideType == ESideType.HEAD)
		{
			return (pCurrent <= 0);
		}

		return (pCurrent >= Count);
	}

	public static GameObject sSpawnObject(AssetKey pAssetkey, Transform pParentTransform)
	{
		// The object is created by AssetManager from its key; after parenting, its transform is
		// reset so it sits at the parent's origin with no rotation and unit scale, whatever the
		// prefab held.
		GameObject lSpawnedObject = AssetManager.@get.InstantiateObject<GameObject>(pAssetkey);
		lSpawnedObject.transform.SetParent(pParentTransform);
		// SetParent keeps the world pose by default, so these local assignments are what actually
		// place the object on the parent.
		lSpawnedObject.transform.localPosition = Vector3.zero;
		lSpawnedObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		lSpawnedObject.transform.localScale = Vector3.one;

		return lSpawnedObject;
	}

	/// <summary>
	/// Walks the spec table in index order and returns one entry per category. The category is the
	/// character number divided by 1000 with integer division, so 1001 and 1002 both give category
	/// 1 and only the one met first is kept. Each entry holds the user's unlocked character when
	/// there is one, otherwise a fresh instance built from the spec and marked locked.
	/// </summary>
	public static List<JumpCharacterInfo>			sGetLobbyCharacters()
	{
		int lSpecCount										= JumpCharacterSpecTable.@get.aSpecCount;

		List<JumpCharacterInfo> lJumpCharacterInfos			= new List<JumpCharacterInfo>();
		Dictionary<int, int> lCategoryNumbers				= new Dictionary<int, int>();

		for( int i = 0; i < lSpecCount; ++i )
		{
			int lCharacterNumber							= JumpCharacterSpecTable.@get.GetSpecByIdx( i ).aSpecNo;

			bool lLock										= false;
			JumpCharacter lJumpCharacter					= null;
			_sGetLobbyCharacter( lCharacterNumber, out lJumpCharacter, out lLock );

			// The category comes from the returned character's own number and truncates, so 2000
			// and 2999 both fall in category 2.
			int lCategoryNumber								= lJumpCharacter.aCharNumber / 1000;

			if( lCategoryNumbers.ContainsKey( lCategoryNumber ) )
			{
				continue;
			}

			lCategoryNumbers.Add( lCategoryNumber, lCharacterNumber );

			JumpCharacterInfo lJumpCharacterInfo			= new JumpCharacterInfo();

			{
				lJumpCharacterInfo.vJumpCharacter			= lJumpCharacter;
				lJumpCharacterInfo.vLock					= lLock;
			}

			lJumpCharacterInfos.Add( lJumpCharacterInfo );
		}

		return lJumpCharacterInfos;
	}


	/// <summary>
	/// Same one-per-category walk as sGetLobbyCharacters, but every entry is a fresh instance built
	/// from the spec, ignoring what the user has unlocked, and vLock stays false.
	/// </summary>
	public static List<JumpCharacterInfo>			sGetLobbyCharactersBase()
	{
		int lSpecCount										= JumpCharacterSpecTable.@get.aSpecCount;
		List<JumpCharacterInfo> lJumpCharacterInfos			= new List<JumpCharacterInfo>();
		Dictionary<int, int> lCategoryNumbers				= new Dictionary<int, int>();

		for( int i = 0; i < lSpecCount; ++i )
		{
			int lCharacterNumber							= JumpCharacterSpecTable.@get.GetSpecByIdx( i ).aSpecNo;

			JumpCharacter lJumpCharacter					= _sGetLobbyCharacter( lCharacterNumber );

			int lCategoryNumber								= lJumpCharacter.aCharNumber / 1000;

			if( lCategoryNumbers.ContainsKey( lCategoryNumber ) )
			{
				continue;
			}

			lCategoryNumbers.Add( lCategoryNumber, lCharacterNumber );

			JumpCharacterInfo lJumpCharacterInfo			= new JumpCharacterInfo();

			{
				lJumpCharacterInfo.vJumpCharacter			= lJumpCharacter;
			}

			lJumpCharacterInfos.Add( lJumpCharacterInfo );
		}

		return lJumpCharacterInfos;
	}

	public static Sprite			sGetCharacterIcon( string pIconName )
	{
		Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite( pIconName );

		return lSprite;
	}

	public static Sprite			sGetCharacterRankIcon( JumpUpgradeUISpec.StatRank pStatRank )
	{
		string lIconName											= GameConfig.@get.GetCharacterRankIconName( pStatRank.ToString() );
		Sprite lSprite												= UIAtlasLoader.Instance.GetAtlasSprite( lIconName );

		return lSprite;
	}

	/// <summary>
	/// A null or empty code gives null. A code missing from CountrySpecTable falls back to the
	/// sprite named "0". A found spec uses its aIngameCode, printed as text, as the sprite name.
	/// </summary>
	public static Sprite			sGetCountryIcon( string pCountryCode )
	{
		if( string.IsNullOrEmpty( pCountryCode ) == true )
		{
			return null;
		}

		string lIconName									= "0";

		CountrySpec lSpec									= CountrySpecTable.@get.FindSpec( pCountryCode );

		if( lSpec != null )
		{
			lIconName										= lSpec.aIngameCode.ToString();
		}

		Sprite lSprite										= UIAtlasLoader.Instance.GetAtlasSprite( lIconName );

		return lSprite;
	}

	public static Sprite			sGetSkillIcon( string pIconName )
	{
		Sprite lSprite										= UIAtlasLoader.Instance.GetAtlasSprite( pIconName );

		return lSprite;
	}

	public static Sprite            sGetCharUpgradeCutScene( int pCharNumber, int pCutSceneNumber )
    {
        string lSpriteName   = GameConfig.@get.GetCharacterUpgradeSpriteName(pCharNumber, pCutSceneNumber);
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(lSpriteName);

        return lSprite;
    }

    public static Sprite sGetShopCharCutScene( int pCharNumber, int pCutSceneNumber )
    {
        string lSpriteName      = GameConfig.@get.GetShopCharacterSpriteName(pCharNumber, pCutSceneNumber);
        Sprite lSprite          = UIAtlasLoader.Instance.GetAtlasSprite(lSpriteName);

        return lSprite;
    }

	/// <summary>
	/// Returns null for a null or empty URL and for any URL never passed to sAddProfileImage.
	/// </summary>
	public static Texture			sGetProfileImage( string pURL )
	{
		if( string.IsNullOrEmpty( pURL ) == true || mProfileTexture.ContainsKey( pURL ) == false )
		{
			return null;
		}

		return mProfileTexture[ pURL ];
	}

	/// <summary>
	/// A repeated URL returns without replacing the stored texture. The URL must not be null,
	/// because Dictionary throws on null keys.
	/// </summary>
	public static void				sAddProfileImage( string pURL, Texture pProfileImage )
	{
		if( mProfileTexture.ContainsKey( pURL ) == true )
		{
			return;
		}

		mProfileTexture.Add( pURL, pProfileImage );
	}

	/// <summary>
	/// Looks the character up among the user's unlocked ones. When it is absent, pLock becomes true
	/// and a new instance is built from the spec. The return value is the same object written to
	/// pJumpCharacter.
	/// </summary>
	private static JumpCharacter	_sGetLobbyCharacter( int pCharNumber, out JumpCharacter pJumpCharacter, out bool pLock )
	{
		pLock = false;

		pJumpCharacter = GameManager.main.vUserData.GetUnlockedCharacter( pCharNumber );

		if( pJumpCharacter == null )
		{
			pLock										= true;
			pJumpCharacter								= JumpCharacter.NewIntance( JumpCharacterSpecTable.@get.FindSpec( pCharNumber ) );
		}

		return pJumpCharacter;
	}

	public static Sprite            sGetTreasureBoxSprite( int pIndex)
    {
        //Box index is -1
        int lIndex = pIndex + 1;
        // The shifted index is what GameConfig receives, so pIndex 0 asks for sprite name 1 and
        // pIndex -1 for name 0.
        string lSpriteName = GameConfig.@get.GetTreasureBoxSpriteName(lIndex);
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(lSpriteName);

        return lSprite;
    }

    public static Sprite sGetTreasureBoxSpriteFront(int pIndex)
    {
        //Box index is -1
        int lIndex = pIndex + 1;
        string lSpriteName = GameConfig.@get.GetTreasureBoxFrontSpriteName(lIndex);
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(lSpriteName);

        return lSprite;
    }

    public static Sprite sGetShopIcon(string pName)
    {
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(pName);

        return lSprite;
    }

    public static Sprite sGetBannerIcon(string pName)
    {
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(pName);

        return lSprite;
    }

    public static Sprite sGetMatchingBG(string pName)
    {
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(pName);

        return lSprite;
    }

    public static Sprite sGetAccIcon(string pName)
    {
        Sprite lSprite = UIAtlasLoader.Instance.GetAtlasSprite(pName);

        return lSprite;
    }

    /// <summary>
    /// Builds the color table lazily, then returns the color for the key. A key without an entry
    /// logs a warning and returns the E_WHITE color instead of throwing.
    /// </summary>
    public static Color32 sGetFontColor(E_FONT_COLOR pFontColor)
	{
		if( mFontColor.Count <= 0 )
		{
			// Every one of the twelve named E_FONT_COLOR values gets an entry here. The white
			// fallback is reached only for an enum member not added to this list, or an integer
			// cast outside the named values.
			mFontColor.Add( E_FONT_COLOR.E_CHALLENGE_YELLOW, new Color32(255, 206, 113, 255) );
			mFontColor.Add( E_FONT_COLOR.E_CHALLENGE_BROWN, new Color32(59, 41, 29, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_COIN_YELLOW, new Color32(255, 198, 0, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_COIN_RED, new Color32(255, 81, 81, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_COIN_BLUE, new Color32(79, 224, 255, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_BLACK, new Color32( 54, 45, 45, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_WHITE, new Color32(255, 248, 241, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_FONT_COLOR_03_BROWN, new Color32(157, 120, 104, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_FONT_COLOR_08, new Color32(209, 159, 137, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_OUTLINE_GRAY, new Color32(54, 54, 54, 255 ) );
			mFontColor.Add( E_FONT_COLOR.E_OUTLINE_BLUE, new Color32(17, 54, 115, 255 ) );
            mFontColor.Add( E_FONT_COLOR.E_BTN_OUTLINE_BLUE, new Color32(31, 80, 118, 255 ) );
        }


		if( mFontColor.ContainsKey( pFontColor ) == false )
		{
			Logger.LogWarning( "sGetFontColor - not found font color - " + pFontColor );

			return mFontColor[ E_FONT_COLOR.E_WHITE ];
		}

		return mFontColor[ pFontColor ];
	}

	/// <summary>
	/// Unlike the out overload, this ignores user data and always builds a new instance from the
	/// spec.
	/// </summary>
	private static JumpCharacter _sGetLobbyCharacter( int pCharNumber )
	{
		JumpCharacter lJumpCharacter = JumpCharacter.NewIntance( JumpCharacterSpecTable.@get.FindSpec( pCharNumber ) );

		return lJumpCharacter;
	}

	#endregion
}
