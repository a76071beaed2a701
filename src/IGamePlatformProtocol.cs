/*
 * Contract for a login platform: login, invite and logout report through callbacks, and properties
 * expose provider, login id, nickname, locale, friends and access tokens.
 */
using System.Collections.Generic;

public interface IGamePlatformProtocol
{
    void OnLogin (GamePlatformProtocol.OnResponseDelegate pResult);
    void OnInvite (GamePlatformProtocol.OnResponseDelegate pResult);
    void OnLogout (GamePlatformProtocol.OnResponseDelegate pResult);
    GamePlatformProtocol.PLATFORM_TYPE aPlatformType { get; }
    /// <summary>
    /// Builds the profile image URL string from a user id and a profile URL.
    /// </summary>
    string GetProfileImageURL (string aUserId, string pProfileUrl);
    
    string aProvider { get; }
    string aLoginId { get; }
    string aNickname { get; }
    string aLocale { get; }
    List<string>  aFriends { get; }

    string aAccessToken { get; }
    string aAccessTokenSecret { get; }
}
