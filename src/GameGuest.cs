/*
 * Implements the platform protocol for guest play, where no external account exists. Identity
 * getters return fixed values: GUEST type and provider, null id and tokens, an empty nickname, the
 * "kr" locale and an empty friend list. Login, invite and logout each store the callback and call
 * it at once with a success response. Because no network work is done, callers get the result
 * synchronously inside the call.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameGuest : MonoBehaviour, IGamePlatformProtocol
{
	public GameManager vManager;

    //.. GamePlatformProtocol.OnResponseDelegate
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformLoginDelegate;
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformInviteDelegate;
    public GamePlatformProtocol.OnResponseDelegate OnResponsePlatformLogOutDelegate;

    //.. IGamePlatformProtocol
    public GamePlatformProtocol.PLATFORM_TYPE aPlatformType
    {
        get
        {
            return GamePlatformProtocol.PLATFORM_TYPE.GUEST;
        }
    }

    public string aProvider
    {
        get
        {
            return "GUEST";
        }
    }

    public string aLoginId
    {
        get
        {
            // Returns null, while aNickname returns an empty string, so the two need different
            // checks.
            return null;
        }
    }

    public string aNickname
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Nothing in this class fills the list, and the getter hands out the same instance, so a
    /// caller's changes persist.
    /// </summary>
    private List<string> mFriends = new List<string>();
    public List<string> aFriends
    {
        get
        {
            return this.mFriends;
        }
    }

    public string aLocale
    {
        get
        {
            return "kr";
        }
    }

    public string GetProfileImageURL(string pUserId, string pProfileUrl)
    {
        return string.Empty;
    }

    public string aAccessToken
    {
        get
        {
            return null;
        }
    }

    public string aAccessTokenSecret
    {
        get
        {
            return null;
        }
    }

    public void OnLogin( GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate )
    {
        // The delegate is called before this method returns; a null delegate throws here.
        this.OnResponsePlatformLoginDelegate = pOnResponsePlatformDelegate;
        this.OnResponsePlatformLoginDelegate(new GamePlatformProtocol.ResponseData(true, null));
    }

    public void OnInvite( GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate )
    {
        this.OnResponsePlatformInviteDelegate = pOnResponsePlatformDelegate;
        this.OnResponsePlatformInviteDelegate(new GamePlatformProtocol.ResponseData(true, null));
    }

    public void OnLogout( GamePlatformProtocol.OnResponseDelegate pOnResponsePlatformDelegate )
    {
        this.OnResponsePlatformLogOutDelegate = pOnResponsePlatformDelegate;
        this.OnResponsePlatformLogOutDelegate(new GamePlatformProtocol.ResponseData(true, null));
    }

    void Awake()
	{
		if( vManager == null )
		{
			Logger.LogError( "vmanager is empty - " + this );
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

    /// <summary>
    /// Gives the fixed name that appears in logs such as the Awake error message.
    /// </summary>
    public override string ToString()
    {
        return "guest";
    }

}
