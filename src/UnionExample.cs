using Tencent.GDT;
using UnityEngine;

/// <summary>
/// The GDT ad manager that TimerManager starts: it starts the SDK and loads a rewarded video.
/// </summary>
public class UnionExample : SingletonMono<UnionExample>, IRewardVideoAdListener
{
    public string appId;
    public string rewardPosId;
    private RewardVideoAd rewardVideoAd;

    public void InitSDK()
    {
        GDTSDKManager.Init(appId);
    }

    public void LoadRewardVideoAd()
    {
        rewardVideoAd = new RewardVideoAd(rewardPosId);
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
