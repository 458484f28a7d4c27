using Tencent.GDT;
using UnityEngine;

/// <summary>
/// The GDT ad manager that TimerManager starts: it starts the SDK and loads a rewarded video.
/// </summary>
public class UnionExample : SingletonMono<UnionExample>, IRewardVideoAdListener
{
    private RewardVideoAd rewardVideoAd;

    public void InitSDK()
    {
        GDTSDKManager.Init(Constants.appid);
    }

    public void LoadRewardVideoAd()
    {
        rewardVideoAd = new RewardVideoAd(Constants.rewardVideoPosId);
        rewardVideoAd.SetListener(this);
        rewardVideoAd.LoadAd();
    }

    public void OnAdLoaded()
    {
        Debug.Log("GDT reward video loaded");
    }

    public void OnError(AdError error)
    {
        Debug.Log("GDT reward video error:" + error.GetErrorMsg());
    }
}
