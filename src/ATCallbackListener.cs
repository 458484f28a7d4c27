/*
 * Handles rewarded-video callbacks from the AnyThinkAds SDK and links them to the main UI's ad
 * button and the player's money. A successful load enables the button and wires its click to
 * TopOnManager's showAdConfirm. A failed load greys the button and strips its listeners, so the
 * button only acts while an ad is ready. Closing an ad with isReward true grants coins, and the
 * other callbacks only log.
 */
using UnityEngine;
using AnyThinkAds.Api;

internal class ATCallbackListener : ATRewardedVideoListener
{
    #region ATRewardedVideoListener Implementation
    /// <summary>
    /// Enabling and wiring happen together, so a tap reaches showAdConfirm only after a load has
    /// succeeded.
    /// </summary>
    public void onRewardedVideoAdLoaded(string placementId) { 
        SingletonMono<MainUI>.GetInstance().adBtn.grayed = false;
        SingletonMono<MainUI>.GetInstance().adBtn.onClick.Add(SingletonMono<TopOnManager>.GetInstance().showAdConfirm);
        Debug.Log ("Developer onRewardedVideoAdLoaded------");

    }
    public void onRewardedVideoAdLoadFail(string placementId, string code, string message) { 
        SingletonMono<MainUI>.GetInstance().adBtn.grayed = true;
        SingletonMono<MainUI>.GetInstance().adBtn.RemoveEventListeners();
        Debug.Log ("load video fail------:code" + code + "--message:" + message);

    }
    public void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo) { 
        Debug.Log ("Developer onRewardedVideoAdPlayStart------");

    }
    public void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo) { 
        Debug.Log ("ad play success------");
    }

    public void onRewardedVideoAdPlayFail(string placementId, string code, string message) { 
        Debug.Log ("Developer onRewardedVideoAdPlayFail------code:" + code + "---message:" + message);
    }
    /// <summary>
    /// Money goes up by 10000 before saveGame, so the saved data includes the reward; refreshUI
    /// runs last so the display shows the new total.
    /// </summary>
    public void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo) {
        if (isReward) {
            Debug.Log ("reward");
            SingletonMono<DataManager>.GetInstance().money += 10000;
            SingletonMono<DataManager>.GetInstance().saveGame();
            SingletonMono<MainUI>.GetInstance().showTip("获得1万金币",2);
            SingletonMono<MainUI>.GetInstance().refreshUI();
        }

        Debug.Log ("Developer onRewardedVideoAdPlayClosed------isReward:" + isReward.ToString() );

    }
    public void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo) {
        Debug.Log ("Developer onRewardVideoAdPlayClicked------");
    }

    public void onReward(string placementId, ATCallbackInfo callbackInfo) {
        Debug.Log ("Developer onReward------");
    }
    #endregion
}
