// Stand-in for Plugin.StoreReview: no app store here, so the review page it would open is shown on the console.
using System;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreStandIn();

        private class StoreStandIn : IStoreReview
        {
            public void OpenStoreReviewPage(string appId)
            {
                Console.WriteLine($"[store] review page of {appId}");
            }
        }
    }
}
