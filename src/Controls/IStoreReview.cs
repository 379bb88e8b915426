namespace ElvaRa.Controls
{
    /// <summary>
    /// Opens this app's review page in the phone's app store.
    /// </summary>
    public interface IStoreReview
    {
        void OpenStoreReviewPage();
    }
}
