/*
 * Offers app link lookups, each of which reports through HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }

            // Deferred app link data is fetched only on mobile, so this button is drawn only
            // there.
            if (Constants.IsMobile)
            {
                if (Button("Fetch Deferred App Link"))
                {
                    FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
                }
            }
        }
    }
}
