/*
 * Small centered window built from statDetailPanel that shows caller-supplied text in its title
 * field; detailText is assigned only in OnInit, so that must run before setConent is called.
 */
using FairyGUI;
using UnityEngine;

public class DescDetailWindow : Window
{
    public int exp, expToGet;
    int targetExp, maxExp;
    public int origiLevel;
    int copyfinalExp;
    GProgressBar expbar;
    public GTextField detailText;
    public DescDetailWindow() { }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "statDetailPanel").asCom;
        Center();
        detailText = contentPane.GetChild("title").asTextField;
    }

    public void setConent(string content)
    {
        this.detailText.text = content;
    }

}
