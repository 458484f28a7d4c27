/*
 * Runs a shop window that sells equipment by weapon type and lists the player's owned equipment
 * beside it. OnInit builds the type tabs from the deduplicated unlocked weapon ids, the owned list
 * from refreshQt and the shop list. OnShown rebuilds both, so each opening reflects current
 * DataManager state. A tab click runs switchShowType, which fills showList with unowned items of
 * that type. A shop entry click runs selectItem, which stores selectItemId and fills the detail
 * texts. The buy button runs buyItem, which charges money, adds one of the item, saves and
 * refreshes both lists.
 */
using FairyGUI;
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipShopWindow : Window
{
    GTextField descText;
    GTextField priceText;
    GTextField moneyText;
    GTextField typeText;
    GList typeList;
    GList itemList;
    GList shopList;
    GTextField showTypeText;
    GComponent tipPanel;
    /// <summary>
    /// Weapon type id currently listed in the shop; OnShown sets it to -1 and switchShowType
    /// replaces it straight away with the selected tab's id.
    /// </summary>
    private int showType = 0;
    public GComponent costPanel;

    /// <summary>
    /// Items rendered in shopList; RenderShopItem indexes it by slot and leaves slots past its end
    /// blank.
    /// </summary>
    private List<InventoryItem> showList = new List<InventoryItem>();
    /// <summary>
    /// Unlocked weapon ids with duplicates removed; tab index i maps to unlockIds[i] in both
    /// RenderTypeItem and switchShowType.
    /// </summary>
    private List<int> unlockIds = new List<int>();
    /// <summary>
    /// Id of the shop item picked in selectItem, 0 when none; buyItem returns early while it is 0
    /// or below.
    /// </summary>
    private int selectItemId = 0;
    private Controller typeController;
    /// <summary>
    /// Labels keyed by weapon type id; keys 2 and 3 are added only when that weapon is unlocked in
    /// the save.
    /// </summary>
    private Dictionary<int, string> typeMap;
    GTextField nameText;
    GTextField quanlityText;
    private List<InventoryItem> showBagList = new List<InventoryItem>();
    /// <summary>
    /// Owned quantities shown in the virtual itemList, rebuilt by refreshQt.
    /// </summary>
    private List<InventoryQuantity> qts = new List<InventoryQuantity>(); 
    /// <summary>
    /// Quality labels and text colors, both indexed by item level minus one for levels 1 to 4, so
    /// level 3 picks the third entry of each.
    /// </summary>
    string[] levelMap = { "普通", "绿装", "紫装", "橙装" };
    Color[] colorMap = { Color.black, Color.green, new Color(128f / 255f, 0f, 128f / 255f), new Color(1f, 165f / 255f, 0f) };
    protected override void OnInit()
    {
        typeMap = new Dictionary<int, string>();
        typeMap[1] = "突击步枪";
        List<int> unlockWeaponIds = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId;
        if (unlockWeaponIds.Contains(2))
        {
            typeMap[2] = "狙击";
        }
        if (unlockWeaponIds.Contains(3))
        {
            typeMap[3] = "左轮";
        }
        typeMap[4] = "近战";
        contentPane = UIPackage.CreateObject("Package1", "shopPanel").asCom;
        this.Center();
        typeController = contentPane.GetController("typeController");
        typeList = contentPane.GetChild("typeList").asList;
        // Copies the saved unlock list without repeats so each weapon type gets a single tab.
        foreach (int id in SingletonMono<DataManager>.GetInstance().save.unlockWeaponId)
        {
            if (!unlockIds.Contains(id))
            {
                unlockIds.Add(id);
            }
        }
        
        typeList.itemRenderer = new ListItemRenderer(RenderTypeItem);
        typeList.numItems = unlockIds.Count;
        // refreshQt must run before itemList.numItems is set below, since that count comes from
        // qts.
        refreshQt();
        priceText = contentPane.GetChild("priceText").asTextField;
        descText = contentPane.GetChild("descText").asTextField;
        moneyText = contentPane.GetChild("moneyText").asTextField;
        typeText = contentPane.GetChild("typeText").asTextField;
        moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
        nameText = contentPane.GetChild("nameText").asTextField;
        quanlityText = contentPane.GetChild("quanlityText").asTextField;
        itemList = contentPane.GetChild("list").asList;
        itemList.itemRenderer = new ListItemRenderer(RenderEquipItem);
        shopList = contentPane.GetChild("shopList").asList;
        shopList.itemRenderer = new ListItemRenderer(RenderShopItem);
        // showList is still empty here, so every slot renders blank until switchShowType runs from
        // OnShown or a tab click.
        shopList.numItems = SingletonMono<DataManager>.GetInstance().inventoryInfos.Count;
        // A virtual list calls RenderEquipItem only for rows that are visible as it scrolls.
        itemList.SetVirtual();
        itemList.numItems = qts.Count;
        contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            this.Hide();
        });
        contentPane.GetChild("buyBtn").onClick.Add(() =>
        {
            buyItem();
        });

    }

    private void switchShowType()
    {
        initDesc();
        // showType is taken from unlockIds (deduplicated) at the tab index, the list that drives
        // the tabs.
        showType = unlockIds[typeController.selectedIndex];
        List<int> existIds = new List<int>();
        foreach (InventoryQuantity inventoryQuantity in SingletonMono<DataManager>.GetInstance().inventoryQuantities)
        {
            existIds.Add(inventoryQuantity.id);
        }
        // Keeps items of the selected type that the player owns none of and whose level is below
        // 4, so a bought item drops out on the next call.
        showList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId == showType && !existIds.Contains(x.id) && x.level < 4);
        shopList.numItems = showList.Count;
    }

    private void buyItem()
    {
        if (selectItemId <= 0)
        {
            return;
        }
        InventoryItem selected = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        if (selected != null)
        {
            // A price equal to the current money is allowed; only a smaller balance is refused.
            if (SingletonMono<DataManager>.GetInstance().money < selected.price)
            {
                SingletonMono<MainUI>.GetInstance().showTip("金钱不足", 2);
                return;
            }
            SingletonMono<DataManager>.GetInstance().money -= selected.price;
            SingletonMono<MainUI>.GetInstance().showTip("购买成功", 2);
            moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(selectItemId, 1);
            // switchShowType also calls initDesc, so after a purchase the selection and detail
            // texts are cleared and the bought item leaves showList.
            this.switchShowType();
            SingletonMono<DataManager>.GetInstance().saveGame();
            SingletonMono<MainUI>.GetInstance().setStatus();
            this.moneyText.text = SingletonMono<DataManager>.GetInstance().money.ToString();
        }
        // Runs even when no matching item was found, keeping the owned list in step with
        // quantities.
        refreshQt();
        itemList.numItems = qts.Count;
    }


    private void RenderTypeItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        
        btn.title = index.ToString();
        btn.data = 0;
        int id = unlockIds[index];
        btn.GetChild("nameText").text = typeMap[id];
        btn.onClick.Add(this.switchShowType);
    }

    private void RenderShopItem(int index,GObject obj)
    {
        GButton btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("numText").text = "";
        btn.GetChild("nameText").text = "";
        btn.GetChild("icon").asLoader.url = "";
        btn.GetChild("border").asLoader.url = "";
        if (index < showList.Count)
        {
            InventoryItem inventoryItem = showList[index];
            if (inventoryItem != null)
            {   
                // data carries the item id that selectItem reads; blank slots keep 0.
                btn.data = inventoryItem.id;
                // Levels above 4 fall back to border_1; level 2 loads border_2, level 6 loads
                // border_1.
                int level = inventoryItem.level > 4 ? 1 : inventoryItem.level;
                btn.GetChild("border").asLoader.url = "ui://Package1/border_"+level.ToString();
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + (inventoryItem.id).ToString();
                btn.GetChild("nameText").text = inventoryItem.name;
                btn.GetChild("numText").text = "";
                btn.onClick.Add(this.selectItem);
            }
        }
    }

    void selectItem(EventContext context)
    {
        GObject item =context.sender as GObject;
        // Reads the item id stored in data by RenderShopItem.
        selectItemId = (int)item.data;
        InventoryItem selected = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        nameText.text = selected.name;
        quanlityText.text = "";
        quanlityText.color = Color.black;
        // Levels outside 1 to 4 leave the quality label empty and black.
        if (selected.level <= 4 && selected.level >= 1)
        {
            quanlityText.text = levelMap[selected.level-1];
            quanlityText.color = colorMap[selected.level-1];
        }

        // Replaces the {0} placeholder in the description with the item's value, e.g. value 15
        // turns "+{0}" into "+15".
        descText.text = selected.desc.Replace("{0}",selected.value.ToString());
        priceText.text = selected.price.ToString();
        typeText.text = typeMap.ContainsKey(selected.typeId) ? typeMap[selected.typeId] : "";
    }

    private void RenderEquipItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        btn.title = index.ToString();
        // Unlike shop slots, data here holds the row index, not an item id.
        btn.data = index;
        btn.GetChild("nameText").text = "";
        btn.GetChild("numText").text = "";
        btn.GetChild("icon").asLoader.url = "";
        if (index < qts.Count)
        {
            int id = qts[index].id;
            InventoryItem selected = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == id);
            if (selected != null)
            {
                // Border and icon come from the Level and IconId members, not from level and id as
                // in the shop list.
                btn.GetChild("border").asLoader.url = "ui://Package1/border_" + selected.Level.ToString();
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + (selected.IconId).ToString();
                btn.GetChild("nameText").text = selected.name;
                btn.GetChild("numText").text = qts[index].num.ToString();
            }
        }
    }

    void initDesc()
    {
        selectItemId = 0;
        this.descText.text = "";
        this.priceText.text = "";
        this.typeText.text = "";
        nameText.text = "";
    }

    protected override void OnShown()
    {
        base.OnShown();
        showType = -1;

        refreshQt();
        switchShowType();
        itemList.numItems = qts.Count;
    }

    private void refreshQt()
    {
        // Only items with typeId up to 4 count as equipment; qts then keeps the owned quantities
        // of those items with a positive count.
        showBagList = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.typeId <= 4);
        List<int> showIds = new List<int>();
        foreach (InventoryItem inventoryItem in showBagList)
        {
            showIds.Add(inventoryItem.id);
        }
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => showIds.Contains(x.id) && x.num > 0);
    }
}
