using FairyGUI;
using UnityEngine;

/// <summary>
/// Quality label shared by the shop windows: levels 1 to 4 index levelMap and colorMap with
/// level minus one.
/// </summary>
public class ShopWindowBase : Window
{
    protected GTextField quanlityText;
    protected string[] levelMap;
    protected Color[] colorMap;

    protected void init()
    {
        levelMap = new string[] { "普通", "绿装", "紫装", "橙装" };
        colorMap = new Color[] { Color.black, Color.green, new Color(128f / 255f, 0f, 128f / 255f), new Color(1f, 165f / 255f, 0f) };
    }
}
