/*
 * Collects the IGamePlatformProtocol components on this object and its children into a static map
 * keyed by platform type. Callers then look protocols up by type, or map a string to a type by
 * comparing it with each protocol's ToString().
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePlatform : MonoBehaviour 
{
	//-----------------------------------------------------------------------------------------------------
	// dynamic platform holder
	static Dictionary<GamePlatformProtocol.PLATFORM_TYPE, IGamePlatformProtocol> mPlatformList = new Dictionary<GamePlatformProtocol.PLATFORM_TYPE, IGamePlatformProtocol>();

	//-----------------------------------------------------------------------------------------------------
	public GameManager vManager;

	//-----------------------------------------------------------------------------------------------------
	private void Awake () 
	{
		if (vManager == null)
		{
			Logger.LogError("vManager is empty - " + this);
		}
	
		// search all platform protocols
		foreach(IGamePlatformProtocol protocol in gameObject.GetComponentsInChildren<IGamePlatformProtocol>())
		{
			// For a type already present, the first protocol registered keeps the slot and later
			// ones are ignored.
			if (mPlatformList.ContainsKey(protocol.aPlatformType))
				continue;

			mPlatformList.Add(protocol.aPlatformType, protocol);
		}
	}

	//-----------------------------------------------------------------------------------------------------
	private void Start () 
	{
	}

	//-----------------------------------------------------------------------------------------------------
	private void Update () 
	{

	}

	//-----------------------------------------------------------------------------------------------------
	public IGamePlatformProtocol GetPlatformProtocol(GamePlatformProtocol.PLATFORM_TYPE pPlatformType)
	{
		// An unknown type is logged and returns null, so callers must check the result.
		if (!mPlatformList.ContainsKey(pPlatformType))
		{
			Logger.LogError("GetPlatformProtocol Not found Protocol - " + pPlatformType + " - " + this);
			return null;
		}

		return mPlatformList[pPlatformType];
	}

	// ---------------------------
	public static GamePlatformProtocol.PLATFORM_TYPE ConvertPlatformType(string pPlatformType)
	{
		// This is a linear, exact, case-sensitive comparison against each protocol's ToString().
		// No match, or an empty map, yields GUEST.
		foreach(GamePlatformProtocol.PLATFORM_TYPE lKey in mPlatformList.Keys)
		{
			IGamePlatformProtocol lProtocol = mPlatformList[lKey];
			if (lProtocol.ToString().Equals(pPlatformType))
			{
				return lKey;
			}
		}
		return GamePlatformProtocol.PLATFORM_TYPE.GUEST;
	}

}
