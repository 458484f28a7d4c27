/*
 * Runs a shop for items of typeId 5 and 6 in which each item can be bought only once.
 * switchShowType lists items of the current tab's type below level 4 that are not yet in
 * inventoryQuantities. refreshIds rebuilds qts, the owned stacks of those two types shown in the
 * side list. Buying costs one unit's price and adds one to the inventory. It then rebuilds both
 * lists, so the bought item disappears from the shop.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class JewelryShopWindow : ShopWindowBase
{
    private GTextField descText;
    private GTextField priceText;

    private GTextField moneyText;

    private GTextField typeText;
    private GList typeList;

    private GList itemList;

    private GList shopList;
    private GComponent tipPanel;

    private int showType;

    public GComponent costPanel;
    private int selectItemId;

    private Controller typeController;

    private Dictionary<int, string> typeMap;

    private List<InventoryItem> showList = new List<InventoryItem>();
    private List<InventoryItem> showBagList = new List<InventoryItem>();
    private List<InventoryQuantity> qts = new List<InventoryQuantity>();

    private GTextField showTypeText;

    private GTextField nameText;
    public JewelryShopWindow()
    {

    }
    protected override void OnInit()
    {
        init();

        typeMap = new Dictionary<int, string>();
        // Tab labels are keyed by typeId, so tab index i shows typeMap[i + 5].
        typeMap[5] = "头部";
        typeMap[6] = "首饰";
        contentPane = UIPackage.CreateObject("Package1", "shopPanel").asCom;

        Center();
        typeController = contentPane.GetController("typeController");
        typeList = contentPane.GetChild("typeList").asList;
        typeList.itemRenderer = RenderTypeItem;
        typeList.numItems = typeMap.Count;
        priceText = contentPane.GetChild("priceText").asTextField;
        descText = contentPane.GetChild("descText").asTextField;
        moneyText = contentPane.GetChild("moneyText").asTextField;
        typeText = contentPane.GetChild("typeText").asTextField;
        moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
        nameText = contentPane.GetChild("nameText").asTextField;

        itemList = contentPane.GetChild("list").asList;
        itemList.itemRenderer = RenderJewerryItem;
        shopList = contentPane.GetChild("shopList").asList;
        shopList.itemRenderer = RenderShopItem;
        // This size is overwritten when OnShown calls switchShowType, which resizes the list to
        // showList.Count.
        shopList.numItems = SingletonMono<DataManager>.GetInstance().inventoryInfos.Count;
        itemList.SetVirtual();
        quanlityText = contentPane.GetChild("quanlityText").asTextField;
        contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            Hide();
        });
        contentPane.GetChild("buyBtn").onClick.Add(() =>
        {
            buyItem();
        });
        refreshIds();
    }

    /// <summary>
    /// Keeps stacks with a positive count whose item has typeId 5 or 6. The owned list always has
    /// 20 cells, and RenderJewerryItem leaves the cells past qts.Count blank.
    /// </summary>
    void refreshIds()
    {
        showBagList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == 5 || x.typeId == 6);
        List<int> showIds = new List<int>();
        foreach (var item in showBagList)
        {
            Debug.Log(item.id);
            showIds.Add(item.id);
        }
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => showIds.Contains(x.id) && x.num > 0);
        itemList.numItems = 20;
    }
    /// <summary>
    /// Tab i lists items of typeId i + 5 whose level is below 4 and whose id has no entry in
    /// inventoryQuantities. On tab 1, a typeId 6 item of level 2 is listed until it is bought once.
    /// Any quantity entry, even one with count 0, hides the item.
    /// </summary>
    void switchShowType()
    {
        showType = typeController.selectedIndex;
        List<int> existIds = new List<int>();
        foreach (var item in SingletonMono<DataManager>.GetInstance().inventoryQuantities)
        {
            existIds.Add(item.id);
        }
        showList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == showType + 5 && !existIds.Contains(x.id) && x.level < 4);
        shopList.numItems = showList.Count;
    }

    /// <summary>
    /// Buys a single unit; when money is short, a tip is shown and nothing else changes. After the
    /// item is added, the selection is cleared and switchShowType rebuilds the shop list without
    /// the bought item.
    /// </summary>
    private void buyItem()
    {
        if (selectItemId <= 0)
        {
            return;
        }
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        if (info != null)
        {
            if (SingletonMono<DataManager>.GetInstance().money < info.price)
            {
                SingletonMono<MainUI>.GetInstance().showTip("金钱不足", 2);
                return;
            }
            SingletonMono<DataManager>.GetInstance().money -= info.price;
            SingletonMono<MainUI>.GetInstance().showTip("购买成功", 2);
            moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(selectItemId, 1);
            selectItemId = 0;

            refreshIds();
            itemList.numItems = 20;
            switchShowType();
            Debug.Log(info.ToString());
            SingletonMono<DataManager>.GetInstance().saveGame();
            SingletonMono<MainUI>.GetInstance().setStatus();

            moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
        }
    }
    /// <summary>
    /// Every tab calls switchShowType, which reads typeController rather than the clicked tab.
    /// </summary>
    private void RenderTypeItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("nameText").text = typeMap[index + 5];
        btn.onClick.Add(switchShowType);
    }

    /// <summary>
    /// Cells past showList.Count stay blank with data 0. Levels above 4 use border_1, while level 2
    /// uses border_2.
    /// </summary>
    private void RenderShopItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("numText").text = "";
        btn.GetChild("nameText").text = "";
        btn.GetChild("border").asLoader.url = "";
        if (index < showList.Count)
        {
            var info = showList[index];
            if (info != null)
            {
                btn.data = info.id;
                int borderId = info.level > 4 ? 1 : info.level;
                btn.GetChild("border").asLoader.url = "ui://Package1/border_" + borderId;
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.id;
                btn.GetChild("nameText").text = info.name;
                btn.GetChild("numText").text = "99";
                btn.onClick.Add(selectItem);
            }
        }
    }
    /// <summary>
    /// The quality label is filled only for levels 1 to 4, taking levelMap at level minus one;
    /// otherwise it stays blank and black.
    /// </summary>
    private void selectItem(EventContext context)
    {
        var btn = context.sender as GObject;
        selectItemId = (int)btn.data;
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        descText.text = info.desc.Replace("{0}", info.value.ToString());
        nameText.name = info.name;
        quanlityText.text = "";
        quanlityText.color = Color.black;
        if (info.level <= 4 && info.level >= 1)
        {
            quanlityText.text = levelMap[info.level - 1];
            quanlityText.color = colorMap[info.level - 1];
        }
        Debug.Log(quanlityText.text);
        priceText.text = info.price.ToString();
        typeText.text = typeMap[info.typeId];
        nameText.text = info.name;
    }
    /// <summary>
    /// Draws owned stacks from qts with the same border rule as the shop cells; no click handler is
    /// added, so these cells only display.
    /// </summary>
    private void RenderJewerryItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = index;
        btn.GetChild("nameText").text = "";
        btn.GetChild("numText").text = "";
        btn.GetChild("border").asLoader.url = "";
        btn.GetChild("icon").asLoader.url = "";
        if (index < qts.Count)
        {
            var qt = qts[index];
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == qt.id);
            if (info != null)
            {
                int borderId = info.level > 4 ? 1 : info.level;
                btn.GetChild("border").asLoader.url = "ui://Package1/border_" + borderId;
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.id;
                btn.GetChild("numText").text = qt.num.ToString();
            }
        }
    }
    /// <summary>
    /// Rebuilds the shop list from the current tab each time the window opens; the -1 is replaced
    /// at once by switchShowType.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        showType = -1;
        Debug.Log("t:" + showType);
        switchShowType();
    }
}
