/*
 * Shows a fixed number of achievement rows and lets each finished row be claimed once for coins.
 * Each row is filled from the achievement definitions in DataManager and the player's progress
 * record in gameData.achieveQt, matched by id. Assigning itemList.numItems, in OnInit, OnShown and
 * after a claim, makes FairyGUI run RenderAchievementItem again for every row. A claim changes
 * DataManager state, refreshes MainUI and saves before the rows are redrawn.
 */
using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Storage;
using UnityEngine.UI;

public class AchievementWindow : Window
{
    private GTextField nameText;
    private GTextField quanlityText;
    private GTextField descText;
    private GButton refreshButton;
    private GTextField[] baseTexts;
    private GList itemList;
    private DescDetailWindow detailWindow;
    /// <summary>
    /// Rows 0 to showCount-1 are read directly by index from the acheivements list.
    /// </summary>
    private int showCount = 6;

    public AchievementWindow()
    {
    }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "achievementPanel").asCom;
        itemList = this.contentPane.GetChild("list").asList;
        itemList.itemRenderer = RenderAchievementItem;
        contentPane.GetChild("closeBtn").onClick.Add(() => { Hide(); });
        itemList.numItems = showCount;
        Debug.Log("shotCount:" + showCount);
        Debug.Log("c:" + SingletonMono<DataManager>.GetInstance().acheivements.Count);
        Center();
    }

    /// <summary>
    /// FairyGUI reuses row components, so the texts, the grayed button and the isFinish controller
    /// are first reset to the unfinished state before this row's data is applied.
    /// </summary>
    void RenderAchievementItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;
        item.GetChild("contentText").text = "";
        item.GetChild("receiveBtn").grayed = true;
        // Removes any claim handler left from an earlier render of this reused row, so one click
        // never runs a stale or second claim.
        item.RemoveEventListeners();
        item.GetController("isFinish").selectedIndex = 0;
        item.GetChild("stepText").text = "0-1";
        item.GetChild("notfinishText").text = "未完成";
        if (index < showCount)
        {
            var data = SingletonMono<DataManager>.GetInstance().acheivements[index];
            if (data != null)
            {
                Debug.Log(data.ToJson());
                item.GetChild("contentText").text = data.sub_title;
                item.GetChild("titleText").text = data.title;
                item.GetChild("earnText").text = data.earn_moeny.ToString();
                // With no progress record for this id, the row keeps its reset defaults.
                var aq = SingletonMono<DataManager>.GetInstance().gameData.achieveQt.Find((x => x.id == data.id));
                if (aq != null)
                {
                    // Example: step 3 with completed_step 3 selects the finished state and shows
                    // "3/3"; step 2 shows "2/3" and stays unfinished.
                    if (aq.step >= data.completed_step)
                    {
                        item.GetController("isFinish").selectedIndex = 1;
                    }
                    item.GetChild("stepText").text = aq.step + "/" + data.completed_step;
                    // A finished row with a getReward of 0 is unclaimed. The handler sets it to 1
                    // and saves, so later renders add no handler.
                    if (aq.getReward == 0 && aq.step >= data.completed_step)
                    {
                        item.GetChild("receiveBtn").grayed = false;
                        item.GetChild("notfinishText").text = "阶段完成";
                        item.onClick.Add(() =>
                        {
                            SingletonMono<MainUI>.GetInstance().showTip("获得金币:"+data.earn_moeny, 2);
                            aq.getReward = 1;
                            SingletonMono<DataManager>.GetInstance().money += data.earn_moeny;
                            SingletonMono<MainUI>.GetInstance().setStatus();
                            SingletonMono<DataManager>.GetInstance().saveGame();
                            // Redraws every row, so this one renders again with getReward 1 and
                            // gets no handler.
                            itemList.numItems = showCount;
                        });
                    }
                }
            }
            else
            {
                Debug.Log("emptyINdex"+index);
            }
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        // Redrawn on each show so that progress changed while the window was hidden appears.
        itemList.numItems = showCount;
    }
}
