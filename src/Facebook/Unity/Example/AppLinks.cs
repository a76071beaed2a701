/*
 * Menu page for fetching the app link and, on mobile only, deferred app link data.
 */
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity.Example
{
    class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Get App Link")) {
                FB.GetAppLink(HandleResult);
            }
            // Constants.IsMobile is checked first, so the button isn't drawn elsewhere.
            if (Constants.IsMobile && Button("Fetch Deferred App Link")) {
                FB.Mobile.FetchDeferredAppLinkData(HandleResult);
            }
        }
    }
}
