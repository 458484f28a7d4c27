/*
 * Builds and drives the main menu panel. Awake creates the FairyGUI panel, adds it to the root,
 * wires each menu button to open a window and sets the level list's renderer. Start fills the
 * status texts and the row count from DataManager, and OnDestroy removes the panel from the root.
 * Both of those values are read only in refreshUI, so it must run again after the save changes.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main menu: the hero's status, the buttons that open the main-menu windows, the level list
/// and the ad button.
/// </summary>
public class MainUI : SingletonMono<MainUI>
{
    public GButton adBtn;
    public GTextField timerText;
    private GComponent mainPanel;
    private GTextField tipText;
    private GList levelList;

    protected override void Awake()
    {
        base.Awake();
        mainPanel = UIPackage.CreateObject("Package1", "mainPanel").asCom;
        GRoot.inst.AddChild(mainPanel);
        adBtn = mainPanel.GetChild("adBtn").asButton;
        adBtn.grayed = true;
        timerText = mainPanel.GetChild("timerText").asTextField;
        tipText = mainPanel.GetChild("tipText").asTextField;
        tipText.visible = false;
        // Each click opens a fresh window instance.
        mainPanel.GetChild("statBtn").onClick.Add(() => { new AddStatWindow().Show(); });
        mainPanel.GetChild("inventoryBtn").onClick.Add(() => { new InventoryWindow().Show(); });
        mainPanel.GetChild("giftBtn").onClick.Add(() => { new GiftWindow().Show(); });
        mainPanel.GetChild("equipShopBtn").onClick.Add(() => { new EquipShopWindow().Show(); });
        mainPanel.GetChild("itemShopBtn").onClick.Add(() => { new ItemShopWindow().Show(); });
        mainPanel.GetChild("jewelryShopBtn").onClick.Add(() => { new JewelryShopWindow().Show(); });
        mainPanel.GetChild("enhanceBtn").onClick.Add(() => { new EnhanceWindow().Show(); });
        mainPanel.GetChild("unlockBtn").onClick.Add(() => { new UnlockWindow().Show(); });
        mainPanel.GetChild("achievementBtn").onClick.Add(() => { new AchievementWindow().Show(); });
        levelList = mainPanel.GetChild("levelList").asList;
        levelList.itemRenderer = RenderLevelItem;
    }

    void Start()
    {
        refreshUI();
    }

    void OnDestroy()
    {
        mainPanel.RemoveFromParent();
    }

    /// <summary>
    /// Rows 0 to unlockLevel - 1 are the levels 1 to unlockLevel; the last row is the tower (-10).
    /// </summary>
    void RenderLevelItem(int index, GObject obj)
    {
        // With unlockLevel 3 the list has 4 rows: rows 0 to 2 are levels 1 to 3, and row 3 is the
        // tower, -10.
        int level = index < SingletonMono<DataManager>.GetInstance().unlockLevel ? index + 1 : -10;
        obj.asButton.title = level == -10 ? "宝物之塔" : "第" + level + "关";
        // Rows are reused, so earlier click handlers are cleared before the new level is bound;
        // otherwise a reused row would also run its old handlers.
        obj.RemoveEventListeners();
        obj.onClick.Add(() =>
        {
            // The chosen level reaches the grid scene through PlayerPrefs under the key "level".
            PlayerPrefs.SetInt("level", level);
            SceneManager.LoadScene("grid");
        });
    }

    public void showTip(string text, float time)
    {
        tipText.text = text;
        tipText.visible = true;
        // Cancelling the pending hideTip first lets a new tip last its full time, instead of being
        // cut short by an earlier timer.
        CancelInvoke("hideTip");
        Invoke("hideTip", time);
    }

    void hideTip()
    {
        tipText.visible = false;
    }

    public void setStatus()
    {
        DataManager dataManager = SingletonMono<DataManager>.GetInstance();
        // Only the first player's info is shown, and an empty playerInfos throws here.
        PlayerInfo info = dataManager.playerInfos[0];
        mainPanel.GetChild("levelText").text = "等级：" + info.level;
        mainPanel.GetChild("expText").text = "经验：" + info.exp + "/" + info.maxExp;
        mainPanel.GetChild("hpText").text = "血量：" + info.hp + "/" + info.maxHp;
        mainPanel.GetChild("statText").text = "力量：" + info.str + " 体力：" + info.vit + " 敏捷：" + info.dex + " 幸运：" + info.luk;
        mainPanel.GetChild("pointText").text = "属性点：" + info.statPoint + " 天赋点：" + info.giftPoint;
        mainPanel.GetChild("moneyText").text = "金钱：" + dataManager.money;
    }

    public void refreshUI()
    {
        setStatus();
        // One row more than unlockLevel, the last row being the tower; setting numItems makes the
        // list call RenderLevelItem for each row.
        levelList.numItems = SingletonMono<DataManager>.GetInstance().unlockLevel + 1;
    }
}
