/*
 * Loads a unified banner ad and puts its Android native view on screen, reporting each lifecycle
 * callback with a toast and a tagged Unity log line. LoadAndShowBanner first closes any banner
 * already held in the ad field, then creates a new one, attaches the nested listener, starts the
 * load and hands the native view to the Android helper. CloseBannerAdView does nothing until a
 * banner has been created.
 */
using UnityEngine;
using Tencent.GDT;
using ToastPlugin;

/// <summary>
/// 1、申请 Banner 广告位
/// 2、创建 Banner widget
/// 3、加载 Banner 广告
/// 4、用 Banner 广告提供的 widget 来调整 Banner 位置
/// 5、关闭 Banner 广告
/// </summary>
public class BannerExample : MonoBehaviour {
    public UnifiedBannerAd ad;
    public void LoadAndShowBanner()
    {
        // Closes the previous banner before the field is overwritten; on the first call the null
        // check makes this do nothing.
        CloseBannerAdView();
        // Banner 广告条为了显示效果好，广告条接入时应采用固定宽高比（横幅场景是600：90）设定大小。
        ad = new UnifiedBannerAd(Constants.bannerPosId, new AdSize(375, 60));
        ad.SetListener(new ExampleBannerListener());
        ad.LoadAndShowAd();

        AndroidDemoUtils.ShowView(ad.GetAndroidNativeView(), true);
    }

    /// <summary>
    /// 关闭 Banner 广告
    /// </summary>
    public void CloseBannerAdView() 
    {
        if (ad == null)
        {
            return;
        }
        // The field keeps its reference after closing, so a later call reaches the same closed
        // instance again.
        ad.CloseAd();
    }

    /// <summary>
    /// Banner Demo 示范如何显示 Banner 运行信息。
    /// </summary>
    private class ExampleBannerListener : IUnifiedBannerAdListener
    {
        public void OnAdLoaded() 
        {
            string message = "OnAdLoaded";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnError(AdError error) 
        {
            // The SDK's message follows the word directly, with no separator.
            string message = "OnError" + error.GetErrorMsg();
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnAdExposured() 
        {
            string message = "OnAdExposured";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnAdClicked() 
        {
            string message = "OnAdClicked";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnAdLeaveApp() 
        {
            string message = "OnAdLeaveApp";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnAdClosed() 
        {
            string message = "OnAdClosed";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnDetailPageShown()
        {
            string message = "OnDetailPageShown";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
        public void OnDetailPageClosed()
        {
            string message = "OnDetailPageClosed";
            ToastHelper.ShowToast(message, false);
            Debug.unityLogger.Log(Constants.tagForLog, message);
        }
    }
}
