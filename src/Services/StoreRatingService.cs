/*
 * Opens the app store review page for the given app id through the Plugin.StoreReview
 * cross-platform plugin.
 */
using com.draravo.mobile.gastracker.Services.Interfaces;
using Plugin.StoreReview;

namespace com.draravo.mobile.gastracker.Services
{
    public class StoreRatingService : IStoreRatingService
    {
        public void OpenStoreReviewPage(string appId)
        {
            CrossStoreReview.Current.OpenStoreReviewPage(appId);
        }
    }
}
