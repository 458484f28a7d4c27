/*
 * Shows a battle-time item grid limited to inventory entries whose id is 49. Entries come from
 * DataManager.inventoryQuantities and are matched against inventoryInfos for name, icon and
 * border. OnInit renders 20 cells, and every filled cell stores its item id in data so the click
 * handler can look it up. A click applies the item's effect where one exists, saves the game, and
 * rebuilds the grid from the refreshed quantities.
 */
using System.Collections.Generic;
using FairyGUI;
using System;
using UnityEngine;

public class BattleInvenWindow : Window
{
    GTextField nameText, quanlityText, descText;

    GButton refreshButton;
    GTextField[] baseTexts;
    List<InventoryQuantity> qts = new List<InventoryQuantity>();
    GList itemList, equipList, inventoryList;

    GComponent tipPanel;
    public GComponent costPanel;
    int selectItemId, selectEquipId, selectEquipIndex;
    GTextField equipDescText;
    string[] levelMap = new string[] { "普通", "绿装", "紫装", "橙装" };
    Color[] colorMap = new Color[] { Color.black, Color.green, new Color(128f / 255f, 0f, 128f / 255f, 1f), new Color(1f, 165f / 255f, 0f, 1f) };

    GTextField currentWeaponText;
    Controller selectIndex;

    GTextField bulletCountText;

    DescDetailWindow detailWindow;

    public BattleInvenWindow() { }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "battleInvenPanel").asCom;
        Center();

        itemList = contentPane.GetChild("list").asList;
        quanlityText = contentPane.GetChild("qualityText").asTextField;
        itemList.itemRenderer = RenderInventoryItem;
        // The filter keeps only quantity entries with id 49. Any other item never appears in this
        // grid.
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => new List<int>() { 49 }.Contains(x.id));
        // Always 20 cells at first; cells past qts.Count stay blank because of the reset at the
        // top of RenderInventoryItem.
        itemList.numItems = 20;
        contentPane.GetChild("closeBtn").onClick.Add(delegate ()
        {
            this.Hide();
        });
    }


    void sellItem()
    {
        InventoryQuantity qt = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x => x.id == selectItemId);
        int sellMoney = 0;

        if (qt != null)
        {
            InventoryItem item = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
            sellMoney = Mathf.CeilToInt(qt.num * item.price * 0.6f);
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(qt.id, -qt.num);
            SingletonMono<DataManager>.GetInstance().money += sellMoney;
            SingletonMono<DataManager>.GetInstance().saveGame();
            SingletonMono<MainUI>.GetInstance().showTip("得到金钱:" + sellMoney.ToString(), 2f);
            itemList.numItems -= 1;
            equipList.numItems = equipList.numItems;
        }
    }

    /// <summary>
    /// Clears the cell's text and sets data to 0 first, so a cell redrawn with no item cannot keep
    /// an earlier item's values. Data 0 also marks an empty slot for selectItem.
    /// </summary>
    void RenderInventoryItem(int index, GObject obj)
    {

        GButton itemObject = obj.asButton;
        itemObject.title = index.ToString();
        itemObject.data = 0;
        itemObject.GetChild("numText").text = "";
        itemObject.GetChild("nameText").text = "";
        if (index < qts.Count)
        {
            InventoryQuantity qt = qts[index];
            // Default border in case no InventoryItem matches the quantity's id.
            itemObject.GetChild("border").asLoader.url = "ui://Package1/border_1";
            InventoryItem info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == qt.id);
            itemObject.GetChild("icon").asLoader.url = "";
            if (info != null)
            {
                // Levels above 4 fall back to border_1. For example, level 6 gives border_1, while
                // level 3 gives border_3.
                int realLevel = info.level > 4 ? 1 : info.level;
                itemObject.GetChild("border").asLoader.url = "ui://Package1/border_" + realLevel.ToString();
                itemObject.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.IconId.ToString();
                itemObject.data = info.id;
                itemObject.GetChild("nameText").text = info.name;
                itemObject.GetChild("numText").text = qt.num.ToString();
                // Only cells with a matching InventoryItem get a click handler, so blank or
                // unmatched cells do nothing when clicked.
                itemObject.onClick.Add(selectItem);
            }
        }
    }

    void selectItem(EventContext context)
    {
        GObject cell = context.sender as GObject;
        // Reads the id stored by RenderInventoryItem. A value of 0 or below means an empty cell,
        // so the method returns before anything is saved.
        selectItemId = (int)cell.data;
        if (selectItemId <= 0) return;
        InventoryItem item = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        if (item == null) return;
        // Only type 7 items with statName "defeatExp" have an effect here, using one up and adding
        // their value to extraExpTurn; others only trigger a save.
        if (item.typeId == 7)
        {
            if (item.statName == "defeatExp")
            {
                SingletonMono<DataManager>.GetInstance().addInventoryQuantity(selectItemId, -1);
                SingletonMono<DataManager>.GetInstance().extraExpTurn += item.value;
            }
        }

        // Saves even when the item had no effect. It then re-queries the id-49 entries so the grid
        // reflects the change from addInventoryQuantity, and sizes the list to that count instead
        // of the 20 cells set in OnInit.
        SingletonMono<DataManager>.GetInstance().saveGame();
        qts = SingletonMono<DataManager>.GetInstance().inventoryQuantities.FindAll(x => new List<int>() { 49 }.Contains(x.id));
        itemList.numItems = qts.Count;
    }

    void refreshText()
    {
        InventoryItem weapon = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectEquipId);
        if (weapon == null) return;
        if (weapon.typeId == 1 ||  weapon.typeId == 2 || weapon.typeId == 3)
        {
            int bulletCount;
            bool hadSlot = SingletonMono<DataManager>.GetInstance().weaponBulletCount.ContainsKey(weapon.id);
            bulletCount = hadSlot ? SingletonMono<DataManager>.GetInstance().weaponBulletCount[weapon.id] : 0;
            bulletCountText.text = bulletCount.ToString() + "/" + SingletonMono<DataManager>.GetInstance().getMaxBullet(weapon.typeId).ToString();
        }

    }

    protected override void OnShown()
    {
        base.OnShown();
    }


}
