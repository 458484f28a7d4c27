using System;
using System.Runtime.InteropServices;

/*
 * 本工具类提供了 iOS 原生接口，这些原生的接口需在合适的时机被调用，以保证原生 API 的正常 UI 逻辑
 */

public class IOSDemoUtils
{
    /*
     * 请在相关原生广告实例的 GetIOSNativeView 函数返回后调用此函数
     *
     * 函数参数是广告，如广告 ad 的广告控件
     */
    [DllImport("__Internal", EntryPoint = "GDT_UnionPlatform_Ad_ShowAdView")]
    private static extern void GDT_UnionPlatform_Ad_ShowAdView (IntPtr adView);
    /// <summary>
    /// "__Internal" resolves to native code linked into the iOS build, so this works only on iOS.
    /// </summary>
    public static void ShowView(IntPtr view){
         GDT_UnionPlatform_Ad_ShowAdView(view);
    }
}
