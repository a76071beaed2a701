/*
 * Menu page whose button asks the Facebook SDK to refresh the current access token.
 */
using UnityEngine;
using Facebook.Unity;

namespace Facebook.Unity.Example
{
    class AccessTokenMenu : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Refresh Access Token")) {
                FB.Mobile.RefreshCurrentAccessToken(HandleResult);
            }
        }
    }
}
