/*
 * Runs a shop for items of typeId 7, 8 and 9, next to a display of the player's own stacks whose
 * typeId is above 4. Clicking a type tab calls switchShowType, which reads typeController to
 * rebuild showList and the shop list. Clicking a shop cell stores selectItemId, and the buy button
 * takes the quantity from numCtrl through numMap. Type 7 purchases are applied at once as
 * experience, a boost or healing, while other types go into the inventory. After a purchase,
 * refreshQt rebuilds qts and the owned list is resized to match.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ItemShopWindow : Window
{
    private GTextField descText;

    private GTextField priceText;

    private GTextField moneyText;

    private GTextField typeText;

    private GList typeList;

    private GList itemList;

    private GList shopList;

    private GList quantityList;

    private int showType;

    public GComponent costPanel;
    private int selectItemId;

    private Controller typeController;

    private Dictionary<int, string> typeMap;

    private TipWindow tipWindow;

    private Controller numCtrl;

    private GTextField nameText;
    /// <summary>
    /// Shop entries for the current tab, rebuilt by switchShowType and read by RenderShopItem.
    /// </summary>
    private List<InventoryItem> showList = new List<InventoryItem>();
    private List<InventoryItem> showBagList = new List<InventoryItem>();
    /// <summary>
    /// Owned stacks shown in itemList, rebuilt by refreshQt.
    /// </summary>
    private List<InventoryQuantity> qts = new List<InventoryQuantity>();

    /// <summary>
    /// Maps a quantity option index to a purchase count: option 0 buys 1, option 1 buys 10 and
    /// option 2 buys 50. Both the quantity list labels and buyItem read it.
    /// </summary>
    private Dictionary<int, int> numMap = new Dictionary<int, int>();

    public ItemShopWindow()
    {

    }
    protected override void OnInit()
    {
        typeMap = new Dictionary<int, string>();
        tipWindow = new TipWindow();
        // Tab labels are keyed by typeId, so tab index i shows typeMap[i + 7] and selectItem can
        // label an item by its own typeId.
        typeMap[7] = "药品";
        typeMap[8] = "子弹";
        typeMap[9] = "宝石";
        numMap[0] = 1;
        numMap[1] = 10;
        numMap[2] = 50;
        contentPane = UIPackage.CreateObject("Package1", "itemShopPanel").asCom;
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
        // refreshQt must run before itemList is sized, because the size is qts.Count.
        refreshQt();
        itemList = contentPane.GetChild("list").asList;
        itemList.itemRenderer = RenderItem;
        shopList = contentPane.GetChild("shopList").asList;
        shopList.itemRenderer = RenderShopItem;
        shopList.numItems = qts.Count;
        // As a virtual list, itemList creates only the visible cells and reuses them, rendering
        // each index through RenderItem.
        itemList.SetVirtual();
        itemList.numItems = qts.Count;
        contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            Hide();
        });
        contentPane.GetChild("buyBtn").onClick.Add(() =>
        {
            buyItem();
        });
        quantityList = contentPane.GetChild("quantityList").asList;
        quantityList.itemRenderer = RenderNumItem;
        quantityList.numItems = 3;
        numCtrl = contentPane.GetController("numCtrl");
        nameText = contentPane.GetChild("nameText").asTextField;
    }

    /// <summary>
    /// Rebuilds qts as the player's stacks with a positive count whose item has typeId above 4. A
    /// stack of 3 of a typeId 7 item is kept, while a typeId 2 item or a stack at num 0 is dropped.
    /// showBagList only serves to collect the allowed ids.
    /// </summary>
    void refreshQt()
    {
        showBagList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId > 4);
        List<int> showIds = new List<int>();
        foreach (var item in showBagList)
        {
            showIds.Add(item.id);
        }
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => showIds.Contains(x.id) && x.num > 0);
    }
    /// <summary>
    /// Tab index i lists items of typeId i + 7. Tab 1 (typeId 8) is also limited to items whose
    /// gunTypeId is in save.unlockWeaponId. The selection is cleared through initDesc before the
    /// shop list is resized.
    /// </summary>
    void switchShowType()
    {
        showType = typeController.selectedIndex;
        if (showType == 1)//子弹和枪
        {
            showList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == showType + 7 && SingletonMono<DataManager>.GetInstance().save.unlockWeaponId.Contains(x.gunTypeId));

        }
        else
        {
            showList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == showType + 7);

        }
        initDesc();
        shopList.numItems = showList.Count;
    }

    /// <summary>
    /// The cost is unit price times the numMap amount: price 30 with the 10 option costs 300. The
    /// purchase is refused without a message when money is lower. Money is taken before the item is
    /// applied.
    /// </summary>
    private void buyItem()
    {
        if (selectItemId <= 0)
        {
            return;
        }
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        if (info == null)
        {
            return;
        }
        int amount = numMap[numCtrl.selectedIndex];
        if (SingletonMono<DataManager>.GetInstance().money < info.price * amount)
        {
            return;
        }
        SingletonMono<DataManager>.GetInstance().money -= info.price * amount;
        // typeId 7 items are never stored; they take effect at once according to statName.
        if (info.typeId == 7)
        {
            if (info.statName == "defeatExp")
            {
                SingletonMono<DataManager>.GetInstance().extraExpTurn += info.value * amount;
                SingletonMono<MainUI>.GetInstance().showTip(3 * amount + "场战斗内经验+100%", 2);
            }
            else if (info.statName == "exp")
            {
                SingletonMono<DataManager>.GetInstance().addExp(info.value * amount, false);
                SingletonMono<MainUI>.GetInstance().showTip("获得经验值:" + info.value * amount, 2);
            }
            else
            {
                // At full health nothing is bought, so the money is given back.
                if (SingletonMono<DataManager>.GetInstance().playerInfos[0].hp >= SingletonMono<DataManager>.GetInstance().playerInfos[0].maxHp)
                {
                    SingletonMono<DataManager>.GetInstance().money += info.price * amount;
                    SingletonMono<MainUI>.GetInstance().showTip("血量已满", 2);
                    return;
                }
                SingletonMono<MainUI>.GetInstance().showTip("回复血量" + info.value * amount, 2);
                // Healing is capped at maxHp: hp 80 of 100 plus 50 ends at 100.
                SingletonMono<DataManager>.GetInstance().playerInfos[0].hp += info.value * amount;
                if (SingletonMono<DataManager>.GetInstance().playerInfos[0].hp > SingletonMono<DataManager>.GetInstance().playerInfos[0].maxHp)
                {
                    SingletonMono<DataManager>.GetInstance().playerInfos[0].hp = SingletonMono<DataManager>.GetInstance().playerInfos[0].maxHp;
                }
            }
        }
        else
        {
            moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(selectItemId, amount);
        }
        moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
        SingletonMono<DataManager>.GetInstance().saveGame();
        // Recounts owned stacks so the owned list shows the new amounts; shopList is redrawn at
        // its current size.
        refreshQt();
        itemList.numItems = qts.Count;
        shopList.numItems = shopList.numItems;
        SingletonMono<MainUI>.GetInstance().setStatus();
    }
    /// <summary>
    /// Tab index i shows typeMap[i + 7]. Every tab calls switchShowType, which reads typeController
    /// rather than the clicked tab.
    /// </summary>
    private void RenderTypeItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("nameText").text = typeMap[index + 7];
        btn.onClick.Add(switchShowType);
    }

    /// <summary>
    /// Cells past showList.Count stay blank with data 0. Filled cells store the item id in data for
    /// selectItem and use that id as the icon name. The count label is a fixed string, not the
    /// stock.
    /// </summary>
    private void RenderShopItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("numText").text = "";
        btn.GetChild("nameText").text = "";
        btn.GetChild("icon").asLoader.url = "";
        if (index < showList.Count)
        {
            var info = showList[index];
            if (info != null)
            {
                btn.data = info.id;

                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.id;
                btn.GetChild("nameText").text = info.name;
                btn.GetChild("numText").text = "99";
                btn.onClick.Add(selectItem);
            }
        }
    }
    /// <summary>
    /// Clears the selection so buyItem returns early until another shop cell is clicked.
    /// </summary>
    void initDesc()
    {
        selectItemId = 0;
        descText.text = "";
        priceText.text = "";
        typeText.text = "";
        nameText.text = "";
    }
    /// <summary>
    /// typeMap only holds 7 to 9, so the type label lookup needs the clicked item's typeId to be
    /// one of those; shop cells come from showList, which switchShowType filters to exactly those
    /// types.
    /// </summary>
    private void selectItem(EventContext context)
    {
        var btn = context.sender as GObject;
        selectItemId = (int)btn.data;
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        descText.text = info.desc.Replace("{0}", info.value.ToString());
        priceText.text = info.price.ToString();
        typeText.text = typeMap[info.typeId];
        nameText.text = info.name;
    }
    /// <summary>
    /// Draws an owned stack from qts. Here data holds the index and no click handler is added, so
    /// the owned list only displays.
    /// </summary>
    private void RenderItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = index;
        btn.GetChild("nameText").text = "";
        btn.GetChild("numText").text = "";
        if (index < qts.Count)
        {
            var qt = qts[index];
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == qt.id);
            if (info != null)
            {
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.id;
                btn.GetChild("nameText").text = info.name;
                btn.GetChild("numText").text = qt.num.ToString();
            }
        }
    }
    /// <summary>
    /// Each opening rebuilds the current tab from typeController and reloads qts, so counts changed
    /// elsewhere show up. The -1 given to showType is overwritten at once inside switchShowType.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        showType = -1;
        switchShowType();
        refreshQt();
        itemList.numItems = qts.Count;
    }


    /// <summary>
    /// Option labels come from numMap, so index must stay within 0 to 2, matching the three items
    /// set in OnInit.
    /// </summary>
    private void RenderNumItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = index;
        btn.GetChild("title").text = numMap[index].ToString();
    }
}
