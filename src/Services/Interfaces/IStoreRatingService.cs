/*
 * Opens the store review page of the app with the given id.
 */
namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IStoreRatingService
    {
        void OpenStoreReviewPage(string appId);
    }
}
