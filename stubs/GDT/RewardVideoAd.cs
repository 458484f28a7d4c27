// Stand-in for the Tencent GDT (优量汇) Unity SDK's start-up and rewarded video: loading always succeeds.
namespace Tencent.GDT
{
    public static class GDTSDKManager
    {
        public static void Init(string appId) { }
    }

    public interface IRewardVideoAdListener
    {
        void OnAdLoaded();
        void OnError(AdError error);
    }

    public class RewardVideoAd
    {
        private IRewardVideoAdListener listener;

        public RewardVideoAd(string posId) { }

        public void SetListener(IRewardVideoAdListener listener)
        {
            this.listener = listener;
        }

        // The loaded callback fires before this returns.
        public void LoadAd()
        {
            listener?.OnAdLoaded();
        }
    }
}
