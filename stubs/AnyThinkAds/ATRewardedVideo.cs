// Stand-in for the AnyThink (TopOn) Unity SDK's rewarded video: every load succeeds and every play ends with its reward.
namespace AnyThinkAds.Api
{
    /// <summary>
    /// Holds no data in this stub, unlike the SDK's ATCallbackInfo, which carries details of the ad
    /// that was shown.
    /// </summary>
    public class ATCallbackInfo { }

    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string placementId);
        void onRewardedVideoAdLoadFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo);
        void onReward(string placementId, ATCallbackInfo callbackInfo);
    }

    public class ATRewardedVideo
    {
        public static readonly ATRewardedVideo Instance = new ATRewardedVideo();
        private ATRewardedVideoListener listener;

        public void setListener(ATRewardedVideoListener listener)
        {
            this.listener = listener;
        }

        // The callbacks fire before these return.
        public void loadVideoAd(string placementId)
        {
            listener?.onRewardedVideoAdLoaded(placementId);
        }

        public void showAd(string placementId)
        {
            if (listener == null)
            {
                return;
            }
            var info = new ATCallbackInfo();
            listener.onRewardedVideoAdPlayStart(placementId, info);
            listener.onRewardedVideoAdPlayEnd(placementId, info);
            listener.onReward(placementId, info);
            listener.onRewardedVideoAdPlayClosed(placementId, true, info);
        }
    }
}
