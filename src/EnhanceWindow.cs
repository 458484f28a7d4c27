/*
 * Enhancement screen where the player spends item-46 stones to raise an owned item's enhance
 * count, up to 4. OnInit builds typeMap from category ids to labels, adding 2 and 3 only when they
 * appear in save.unlockWeaponId. It renders typeMap into typeList and a 6-slot stone grid from the
 * id-46 quantities, then calls switchShowType to fill shopList with owned items of the selected
 * category. Clicking an item stores its id in selectItemId and shows its current count on
 * countBar. doEnhance then spends one stone, creates or increments that item's EnhanceQuantity in
 * gameData, redraws the stones, and saves.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;

public class EnhanceWindow : Window
{
    GTextField descText, priceText, moneyText, typeText;

    string[] levelMap = new string[] { "普通", "绿装", "紫装", "橙装" };
    Color[] colorMap = new Color[] { Color.black, Color.green, new Color(128f / 255f, 0f, 128f / 255f, 1), new Color(1f, 165f / 255f, 0f, 1) };
    List<InventoryItem> showList = new List<InventoryItem>();
    List<InventoryQuantity> qts = new List<InventoryQuantity>();
    List<int> unlockIds = new List<int>();
    int selectItemId;
    GButton enhanceBtn;
    GProgressBar countBar;
    GTextField addStatText;

    GList stoneList, shopList;

    int showType;
    Controller typeController;

    /// <summary>
    /// Category id to label. The position of a key in typeMap.Keys is what
    /// typeController.selectedIndex indexes into.
    /// </summary>
    Dictionary<int, string> typeMap;

    GTextField nameText;

    GList typeList;

    public EnhanceWindow() { }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "enhancePanel").asCom;
        modal = true;
        Center();
        typeMap = new Dictionary<int, string>();
        typeMap[1] = "突击步枪";
        List<int> unlockWeaponId = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId;
        if (unlockWeaponId.Contains(2))
        {
            typeMap[2] = "狙击";
        }
        if (unlockWeaponId.Contains(3))
        {
            typeMap[3] = "左轮";
        }
        typeMap[4] = "近战";
        typeMap[5] = "帽子";
        typeMap[6] = "首饰";

        contentPane.GetChild("closeBtn").onClick.Add(delegate ()
        {
            this.Hide();
        });

        typeList = contentPane.GetChild("typeList").asList;
        foreach (int item in SingletonMono<DataManager>.GetInstance().save.unlockWeaponId)
        {
            if (!unlockIds.Contains(item))
            {
                unlockIds.Add(item);
            }
        }
        typeList.itemRenderer = RenderTypeItem;
        // Between 4 and 6 cells: categories 1, 4, 5 and 6 are always present, plus 2 and 3 when
        // unlocked.
        typeList.numItems = typeMap.Count;
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => x.id == 46);
        typeController = contentPane.GetController("typeController");
        enhanceBtn = contentPane.GetChild("enhanceBtn").asButton;
        countBar = contentPane.GetChild("countBar").asProgress;
        addStatText = contentPane.GetChild("addStatText").asTextField;
        stoneList = contentPane.GetChild("list").asList;
        stoneList.itemRenderer = RenderStoneItem;
        // Fixed at 6 cells; only the first qts.Count of them are filled by RenderStoneItem.
        stoneList.numItems = 6;
        shopList = contentPane.GetChild("shopList").asList;
        shopList.itemRenderer = RenderEquipItem;
        nameText = contentPane.GetChild("nameText").asTextField;
        enhanceBtn.onClick.Add(doEnhance);
        switchShowType();
    }

    void switchShowType()
    {
        // Converts the controller's index to a category id by position in typeMap.Keys. With keys
        // 1, 2, 4, 5, 6 in that order, index 2 selects type 4.
        showType = typeMap.Keys.ToArray()[typeController.selectedIndex];
        List<int> existIds = new List<int>();
        var t = "";
        foreach (InventoryQuantity item in SingletonMono<DataManager>.GetInstance().inventoryQuantities)
        {
            t = t + item.id.ToString() + ",";
            existIds.Add(item.id);
        }
        // Inclusion depends on a quantity entry existing for the id, not on its count.
        showList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == showType && existIds.Contains(x.id));
        shopList.numItems = showList.Count;
    }

    void doEnhance()
    {
        // 0 means nothing has been selected yet.
        if (selectItemId == 0) return;
        InventoryQuantity ironQt = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x => x.id == 46);
        // A missing stone entry or a count of 0 shows a tip and stops before any enhance data
        // changes.
        if (ironQt == null || ironQt.num <= 0)
        {
            SingletonMono<MainUI>.GetInstance().showTip("强化石不足", 2);
            return;
        }
        EnhanceQuantity enhanceQt = SingletonMono<DataManager>.GetInstance().gameData.enhanceQuantities.Find(x => x.id == selectItemId);
        // The first enhance creates a record with num 1; later ones add 1. At num 4 the method
        // returns before a stone is spent, so a count of 3 becomes 4 at the cost of one stone, and
        // the next press costs nothing.
        if (enhanceQt == null)
        {
            EnhanceQuantity new_qt = new EnhanceQuantity();
            new_qt.num = 1;
            new_qt.id = selectItemId;
            SingletonMono<DataManager>.GetInstance().gameData.enhanceQuantities.Add(new_qt);
            countBar.value = new_qt.num;
        }
        else
        {
            if (enhanceQt.num >= 4)
            {
                return;
            }
            enhanceQt.num += 1;
            countBar.value = enhanceQt.num;
        }
        // The stone is deducted only after a level has been added.
        SingletonMono<DataManager>.GetInstance().addInventoryQuantity(ironQt.id, -1);
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => x.id == 46);
        // Setting numItems to its current value makes the list render its cells again, so numText
        // shows the reduced stone count.
        stoneList.numItems = stoneList.numItems;
        countBar.max = 4;
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    void RenderStoneItem(int index, GObject obj)
    {
        GButton itemObject = obj.asButton;
        itemObject.title = index.ToString();
        // Stone cells store their index in data and get no click handler, so they cannot change
        // selectItemId.
        itemObject.data = index;
        itemObject.GetChild("nameText").text = "";
        itemObject.GetChild("numText").text = "";
        (itemObject.GetChild("icon") as GLoader).url = "";
        if (index < qts.Count)
        {
            InventoryQuantity qt = qts[index];
            InventoryItem info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == qt.id);
            if (info != null)
            {
                (itemObject.GetChild("icon") as GLoader).url = "ui://Package1/item_" + info.id.ToString();
                itemObject.GetChild("nameText").text = info.name;
                itemObject.GetChild("numText").text = qt.num.ToString();
            }
        }
    }

    /// <summary>
    /// Resets countBar to 0 and then applies the stored count, so an item never enhanced shows 0 of
    /// 4.
    /// </summary>
    void selectItem(EventContext context)
    {
        GObject cell = context.sender as GObject;
        selectItemId = (int)cell.data;
        InventoryItem item = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        nameText.text = item.name;
        EnhanceQuantity enhanceItem = SingletonMono<DataManager>.GetInstance().gameData.enhanceQuantities.Find(x => x.id == item.id);
        countBar.max = 4;
        countBar.value = 0;
        // Types up to 4 are weapons and add 4 attack per level; others add 4 hp per level, so
        // level 3 gives atk:+12 or hp:+12.
        addStatText.text = item.typeId <= 4 ? ("atk:+" + (item.level * 4).ToString()) : ("hp:+" + (item.level * 4).ToString());
        if (enhanceItem != null)
        {
            countBar.value = enhanceItem.num;
        }
    }

    /// <summary>
    /// Labels each cell from typeMap in key order. Clicking any cell runs switchShowType again,
    /// which reads typeController.selectedIndex.
    /// </summary>
    void RenderTypeItem(int index, GObject obj)
    {
        GButton itemObject = obj.asButton;
        itemObject.title = index.ToString();
        itemObject.data = 0;
        int[] ids = typeMap.Keys.ToArray();
        itemObject.GetChild("nameText").text = typeMap[ids[index]];
        itemObject.onClick.Add(switchShowType);
    }

    /// <summary>
    /// Resets the text, icon and border first, because cells are rendered again whenever numItems
    /// is set.
    /// </summary>
    void RenderEquipItem(int index, GObject obj)
    {
        GButton itemObject = obj.asButton;
        itemObject.title = index.ToString();
        itemObject.data = 0;
        itemObject.GetChild("nameText").text = "";
        itemObject.GetChild("numText").text = "";
        (itemObject.GetChild("icon") as GLoader).url = "";
        itemObject.GetChild("border").asLoader.url = "ui://Package1/border_1";

        if (index < showList.Count)
        {
            int id = showList[index].id;
            itemObject.data = id;
            InventoryItem info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == id);
            if (info != null)
            {
                // Levels above 4 fall back to border_1. For example, level 5 gives border_1 and
                // level 2 gives border_2.
                int realLevel = info.level > 4 ? 1 : info.level;
                itemObject.GetChild("border").asLoader.url = "ui://Package1/border_" + realLevel.ToString();
                itemObject.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.IconId.ToString();
                itemObject.GetChild("nameText").text = info.name;
                InventoryQuantity qt = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x => x.id == id);
                // Left blank when the item has no quantity entry.
                itemObject.GetChild("numText").text = qt != null ? qt.num.ToString() : "";
                itemObject.onClick.Add(selectItem);
            }
        }
    }


}
