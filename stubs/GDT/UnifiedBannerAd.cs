// Stand-in for the Tencent GDT (优量汇) Unity SDK's banner ad: loading always succeeds, nothing is shown.
namespace Tencent.GDT
{
    public class AdSize
    {
        public AdSize(int width, int height) { }
    }

    public class AdError
    {
        private readonly string msg;

        public AdError(string msg)
        {
            this.msg = msg;
        }

        public string GetErrorMsg()
        {
            return msg;
        }
    }

    public interface IUnifiedBannerAdListener
    {
        void OnAdLoaded();
        void OnError(AdError error);
        void OnAdExposured();
        void OnAdClicked();
        void OnAdLeaveApp();
        void OnAdClosed();
        void OnDetailPageShown();
        void OnDetailPageClosed();
    }

    public class UnifiedBannerAd
    {
        private IUnifiedBannerAdListener listener;

        public UnifiedBannerAd(string posId, AdSize adSize) { }

        public void SetListener(IUnifiedBannerAdListener listener)
        {
            this.listener = listener;
        }

        // Loads and shows at once: the loaded and exposure callbacks fire before this returns.
        public void LoadAndShowAd()
        {
            listener?.OnAdLoaded();
            listener?.OnAdExposured();
        }

        // There is no native view here.
        public object GetAndroidNativeView()
        {
            return null;
        }

        public void CloseAd()
        {
            listener?.OnAdClosed();
        }
    }
}
