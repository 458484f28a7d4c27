/*
 * Lets the player spend stat points on four attributes of the first record in
 * DataManager.playerInfos. OnInit binds the panel's text fields and buttons. Each add button runs
 * its handler on a click, and also through a LongPressGesture while it is held. A successful add
 * changes the attribute and statPoint, redraws through showStat (which also calls
 * MainUI.setStatus), and then saves. Holding one of the four description buttons shows detailPanel
 * with that stat's text from mapping, and letting go hides it.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class AddStatWindow : Window
{
    GTextField statPointText;
    public GTextField strText, vitText, dexText, lukText;
    GButton addStrBtn, addVitBtn, addDexBtn, addLukBtn;
    GComponent detailPanel;
    GTextField detialText;
    /// <summary>
    /// Keys "str", "vit", "luk" and "dex" must match the lookups in the show*Desc methods, because
    /// the indexer throws KeyNotFoundException on a missing key.
    /// </summary>
    Dictionary<string, string> mapping = new Dictionary<string, string>();

    public AddStatWindow() { }

    protected override void OnInit()
    {
        // Filled before the description buttons are wired, so the text exists before any touch can
        // reach a show*Desc handler.
        mapping["str"] = "每点增加1攻击";
        mapping["vit"] = "每点增加3最大生命";
        mapping["luk"] = "每点增加1暴击";
        mapping["dex"] = "每2点增加1最大AP(";
        this.contentPane = UIPackage.CreateObject("Package1", "addStatPanel").asCom;
        statPointText = contentPane.GetChild("statPointText").asTextField;
        addStrBtn = contentPane.GetChild("addStrBtn").asButton;
        addVitBtn = contentPane.GetChild("addVitBtn").asButton;
        addDexBtn = contentPane.GetChild("addDexBtn").asButton;
        addLukBtn = contentPane.GetChild("addLukBtn").asButton;

        strText = contentPane.GetChild("strText").asTextField;
        vitText = contentPane.GetChild("vitText").asTextField;
        dexText = contentPane.GetChild("dexText").asTextField;
        lukText = contentPane.GetChild("lukText").asTextField;

        Center();

        contentPane.GetChild("closeBtn").onClick.Add(delegate ()
        {
            this.Hide();
        });


        addStrBtn.onClick.Add(addStr);
        addVitBtn.onClick.Add(addVit);
        addDexBtn.onClick.Add(addDex);
        addLukBtn.onClick.Add(addLuk);

        // With trigger 1f the gesture waits one second of holding, and onAction then repeats at
        // 0.15-second intervals, so a held button keeps adding points until statPoint runs out.
        LongPressGesture strGest = new LongPressGesture(addStrBtn);
        strGest.trigger = 1f;
        strGest.interval = 0.15f;
        strGest.onAction.Add(addStr);

        LongPressGesture vitGest = new LongPressGesture(addVitBtn);
        vitGest.trigger = 1f;
        vitGest.interval = 0.15f;
        vitGest.onAction.Add(addVit);

        LongPressGesture dexGest = new LongPressGesture(addDexBtn);
        dexGest.trigger = 1f;
        dexGest.interval = 0.15f;
        dexGest.onAction.Add(addDex);

        LongPressGesture lukGest = new LongPressGesture(addLukBtn);
        lukGest.trigger = 1f;
        lukGest.interval = 0.15f;
        lukGest.onAction.Add(addLuk);

        detailPanel = contentPane.GetChild("detailPanel").asCom;
        detialText = detailPanel.GetChild("title").asTextField;

        // Each description button shows the panel on touch begin and hides it on touch end, so the
        // text is visible only while the button is held.
        contentPane.GetChild("strDescBtn").onTouchBegin.Add(showStrDesc);
        contentPane.GetChild("vitDescBtn").onTouchBegin.Add(showVitDesc);
        contentPane.GetChild("dexDescBtn").onTouchBegin.Add(showDexDesc);
        contentPane.GetChild("lukDescBtn").onTouchBegin.Add(showLukDesc);

        contentPane.GetChild("strDescBtn").onTouchEnd.Add(hideDetailPanel);
        contentPane.GetChild("vitDescBtn").onTouchEnd.Add(hideDetailPanel);
        contentPane.GetChild("dexDescBtn").onTouchEnd.Add(hideDetailPanel);
        contentPane.GetChild("lukDescBtn").onTouchEnd.Add(hideDetailPanel);

    }

    /// <summary>
    /// Shared touch-end handler for all four description buttons.
    /// </summary>
    void hideDetailPanel()
    {
        this.detailPanel.visible = false;
    }

    void showStrDesc()
    {
        detailPanel.visible = true;
        detialText.text = mapping["str"];

    }

    void showVitDesc()
    {

        detailPanel.visible = true;

        detialText.text = mapping["vit"];


    }

    void showDexDesc()
    {
        detailPanel.visible = true;

        detialText.text = mapping["dex"];

    }

    void showLukDesc()
    {
        detailPanel.visible = true;

        detialText.text = mapping["luk"];
    }

    /// <summary>
    /// With statPoint 0 the guard returns, so nothing changes and nothing is saved. With statPoint
    /// 1 and str 5, str becomes 6 and statPoint 0, and the next press is ignored.
    /// </summary>
    void addStr()
    {
        if (SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint <= 0)
        {
            return;
        }
        SingletonMono<DataManager>.GetInstance().playerInfos[0].str++;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint--;
        // Redraws before saving, so the labels and MainUI's status show the new values at once.
        showStat();
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    /// <summary>
    /// Same pattern as addStr, applied to vit.
    /// </summary>
    void addVit()
    {
        if (SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint <= 0)
        {
            return;
        }
        SingletonMono<DataManager>.GetInstance().playerInfos[0].vit++;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint--;
        showStat();
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    /// <summary>
    /// Same pattern as addStr, applied to dex.
    /// </summary>
    void addDex()
    {
        if (SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint <= 0)
        {
            return;
        }
        SingletonMono<DataManager>.GetInstance().playerInfos[0].dex++;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint--;
        showStat();
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    /// <summary>
    /// Same pattern as addStr, applied to luk.
    /// </summary>
    void addLuk()
    {
        if (SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint <= 0)
        {
            return;
        }
        SingletonMono<DataManager>.GetInstance().playerInfos[0].luk++;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint--;
        showStat();
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    /// <summary>
    /// Refreshes on every show, so changes made elsewhere while the window was hidden appear when
    /// it reopens.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        showStat();
    }

    /// <summary>
    /// Reads playerInfos[0] fresh for each label, then asks MainUI to refresh its own status
    /// display.
    /// </summary>
    void showStat()
    {
        strText.text = SingletonMono<DataManager>.GetInstance().playerInfos[0].str.ToString();
        vitText.text = SingletonMono<DataManager>.GetInstance().playerInfos[0].vit.ToString();
        dexText.text = SingletonMono<DataManager>.GetInstance().playerInfos[0].dex.ToString();
        lukText.text = SingletonMono<DataManager>.GetInstance().playerInfos[0].luk.ToString();
        statPointText.text = SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint.ToString();
        SingletonMono<MainUI>.GetInstance().setStatus();
    }

}
