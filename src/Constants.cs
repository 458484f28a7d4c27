using UnityEngine;

/// <summary>
/// Ad slot ids for each ad type, plus the app id. The fields are static and not readonly, so they
/// can be set at startup before any ad is created.
/// </summary>
public class Constants
{
    /// <summary>
    /// 优量汇联盟账号的 appid
    /// 广点通联盟账号的 appid
    /// </summary>
    public static string appid = "YOUR_APP_ID";
    /// <summary>
    /// 拉取 Banner 广告条
    /// </summary>
    public static string bannerPosId = "YOUR_BANNER_POS_ID";
    /// <summary>
    /// 拉取 无视频 插屏大图类型广告
    /// </summary>
    public static string intersititialNoVideoPosId = "YOUR_INTERSTITIAL_NO_VIDEO_POS_ID";
    /// <summary>
    /// 拉取 视频 插屏大图类型广告
    /// </summary>
    public static string intersititialVideoPosId = "YOUR_INTERSTITIAL_VIDEO_POS_ID";
    /// <summary>
    /// 拉取 全屏视频 类型广告
    /// </summary>
    public static string intersititialFullScreenVideoPosId = "YOUR_INTERSTITIAL_FULL_SCREEN_VIDEO_POS_ID";
    /// <summary>
    /// 拉取 激励视频 广告
    /// </summary>
    public static string rewardVideoPosId = "YOUR_REWARD_VIDEO_POS_ID";
    /// <summary>
    /// 拉取 无视频 原生信息流 广告
    /// </summary>
    public static string nativeExpressPosId = "YOUR_NATIVE_EXPRESS_POS_ID";
    /// <summary>
    /// 拉取 视频 原生信息流 广告
    /// </summary>
    public static string nativeExpressVideoPosId = "YOUR_NATIVE_EXPRESS_VIDEO_POS_ID";
    /// <summary>
    /// 拉取 无视频 开屏 广告
    /// </summary>
    public static string splashPosId = "YOUR_SPLASH_POS_ID";
    /// <summary>
    /// 拉取 视频 开屏 广告
    /// </summary>
    public static string splashVideoPosId = "YOUR_SPLASH_POS_ID";
    /// <summary>
    /// 日志 TAG
    /// </summary>
    public static string tagForLog = "GDT_UNITY_LOG";
}
