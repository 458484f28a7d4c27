/*
 * Shows the player's inventory as a grid and the equipment slots as a second list, and lets the
 * player sell, equip, unequip and reload. Both lists are drawn by render callbacks that read
 * DataManager's inventoryQuantities, inventoryInfos and gameData.equipIds. Each action therefore
 * changes DataManager first and then reassigns numItems so the lists redraw. Clicking a grid cell
 * stores its item id in selectItemId for selling and equipping. Clicking an equipment cell stores
 * the slot and id in selectEquipIndex and selectEquipId for unequip and reload, and also makes
 * that item the player's weapon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class InventoryWindow : Window
{
    private GTextField nameText;
    private GTextField quanlityText;
    private GTextField descText;
    private GButton refreshButton;
    private GTextField[] baseTexts;
    private GList itemList;

    private GList equipList;

    private GList inventoryList;

    private GComponent tipPanel;

    /// <summary>
    /// Quality labels indexed by level minus one, so levels 1 to 4 use entries 0 to 3; selectItem
    /// checks the range before indexing.
    /// </summary>
    string[] levelMap = new string[]
    {
        "普通",
        "绿装",
        "紫装",
        "橙装",
    };
    /// <summary>
    /// Label colours keyed by level 1 to 4, not zero based like levelMap; levels 3 and 4 build
    /// their RGB components by dividing by 255.
    /// </summary>
    private Dictionary<int, Color> colorMap = new Dictionary<int, Color>()
    {
        {1, Color.black},
        {2, Color.green},
        {3, new Color(128f / 255f, 0f, 128f / 255f, 1f)},
        {4, new Color(1f, 165f / 255f, 0f, 1f)},
    };
    public GComponent costPanel;

    public InventoryWindow()
    {

    }
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject("Package1", "inventoryPanel").asCom;

        // The equipment click handler reads this controller's selectedIndex as the picked slot,
        // and the loop further down presets it.
        selectIndex = contentPane.GetController("selectIndex");

        itemList = contentPane.GetChild("list").asList;
        quanlityText = contentPane.GetChild("qualityText").asTextField;
        itemList.itemRenderer = RenderInventoryItem;

        // The grid starts with 20 cells; OnShown resizes it to the real quantity count each time
        // the window opens.
        itemList.numItems = 20;
        nameText = contentPane.GetChild("nameText").asTextField;


        equipList = contentPane.GetChild("equipList").asList;
        equipList.itemRenderer = RenderEquipItem;

        // Four equipment slots; RenderEquipItem reads gameData.equipIds[index] for each one, so
        // equipIds must hold at least four entries.
        equipList.numItems = 4;
        Center();

        detailWindow = new DescDetailWindow();
        contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            Hide();
        });

        contentPane.GetChild("sellBtn").onClick.Add(sellItem);
        contentPane.GetChild("unequipBtn").onClick.Add(unEquipItem);
        contentPane.GetChild("equipBtn").onClick.Add(equipItem);
        descText = contentPane.GetChild("descText").asTextField;
        equipDescText = contentPane.GetChild("equipDescText").asTextField;
        currentWeaponText = contentPane.GetChild("currentWeaponText").asTextField;

        bulletCountText = contentPane.GetChild("bulletCountText").asTextField;




        contentPane.GetChild("reloadBtn").onClick.Add(reloadBullet);

        // Points selectIndex at the slot that holds playerInfos[0].weaponId; if several slots
        // match, the last one wins, and if none match the controller keeps its default.
        var ids = SingletonMono<DataManager>.GetInstance().getEquipIds();
        for (int i = 0; i < ids.Count; i++)
        {
            if (ids[i] == SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId)
            {
                selectIndex.selectedIndex = i;
            }
        }

        // The help popup stays up only while the button is held: touch begin shows it and touch
        // end hides it.
        contentPane.GetChild("detailBtn").onTouchBegin.Add(() =>
        {
            detailWindow.Show();
            detailWindow.setConent("点击武器，把武器设置为战斗时的默认武器");
        });
        contentPane.GetChild("detailBtn").onTouchEnd.Add(() =>
        {
            detailWindow.Hide();
        });

        nameText.text = "";
        quanlityText.text = "";


    }

    /// <summary>
    /// Sells the whole stack of the selected item for 60% of its total price, rounded up: 3 units
    /// at price 25 give ceil(45.0) = 45 money. The stack is emptied by passing its negated count to
    /// addInventoryQuantity. When the selected id has no quantity entry, nothing happens.
    /// </summary>
    private void sellItem()
    {
        var qt = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x => x.id == selectItemId);
        int money = 0;
        if (qt != null)
        {
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
            money = Mathf.CeilToInt(qt.num * info.price * 0.6f);
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(selectItemId, -qt.num);
            SingletonMono<DataManager>.GetInstance().money += money;
            SingletonMono<DataManager>.GetInstance().saveGame();
            SingletonMono<MainUI>.GetInstance().setStatus();
            SingletonMono<MainUI>.GetInstance().showTip("得到金钱:" + money, 2);
            itemList.numItems -= 1;
            // Reassigning numItems to its own value runs the item renderer again for every
            // equipment slot.
            equipList.numItems = equipList.numItems;
        }


    }
    /// <summary>
    /// Reloads the weapon last picked in the equipment list (selectEquipId, which is 0 before any
    /// pick) through DataManager. It then redraws the grid from DataManager's current counts and
    /// refreshes the bullet label before saving.
    /// </summary>
    private void reloadBullet()
    {
        SingletonMono<DataManager>.GetInstance().reloadBullet(selectEquipId, false);

        itemList.numItems = itemList.numItems;
        refreshText();
        SingletonMono<DataManager>.GetInstance().saveGame();
    }

    /// <summary>
    /// Removes the item in the picked slot, then derives the player's weapon from the first two
    /// slots, treating 0 as empty. If both are empty, weaponId and weaponType are cleared. If
    /// exactly one is filled, it becomes the weapon; with equipIds {0, 12, ...} weaponId becomes 12
    /// and weaponType becomes item 12's typeId. If both are filled, the weapon is left as it was.
    /// The method returns early while no slot has been picked, since selectEquipIndex starts at -1.
    /// </summary>
    private void unEquipItem()
    {
        if (selectEquipIndex < 0)
        {
            return;
        }
        Debug.Log("卸下");
        SingletonMono<DataManager>.GetInstance().unequipItem(selectEquipIndex);

        var equipIds = SingletonMono<DataManager>.GetInstance().getEquipIds();
        if (equipIds[0] == 0 && equipIds[1] == 0)
        {
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId = 0;
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponType = 0;
        }
        if (equipIds[0] != 0 && equipIds[1] == 0)
        {
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId = equipIds[0];
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == equipIds[0]);
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponType = info.typeId;
        }
        if (equipIds[0] == 0 && equipIds[1] != 0)
        {
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId = equipIds[1];
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == equipIds[1]);
            SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponType = info.typeId;
        }
        // Resizes the grid to the current quantity count instead of keeping its old size.
        itemList.numItems = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Count;
        equipList.numItems = equipList.numItems;
        SingletonMono<MainUI>.GetInstance().setStatus();
        SingletonMono<DataManager>.GetInstance().saveGame();

    }
    /// <summary>
    /// Equips the selected grid item only when its inventoryInfos type is "weapon" or "equip";
    /// other types, an unknown id, or no selection (id 0) are ignored.
    /// </summary>
    private void equipItem()
    {
        if (selectItemId <= 0)
        {
            return;
        }
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        if (info != null)
        {
            if (info.type != "weapon" && info.type != "equip")
            {
                return;
            }
            SingletonMono<DataManager>.GetInstance().equipItem(selectItemId);
            itemList.numItems = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Count;
            equipList.numItems = equipList.numItems;
            SingletonMono<MainUI>.GetInstance().setStatus();
        }
    }

    /// <summary>
    /// Draws one grid cell. Each cell is reset first (data 0, empty texts) so that cells past the
    /// quantity count show as empty slots. Filled cells carry the item id in data for selectItem.
    /// Levels above 4 fall back to border_1, so level 6 uses border_1 and level 3 uses border_3.
    /// </summary>
    private void RenderInventoryItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = 0;
        btn.GetChild("numText").text = "";
        btn.GetChild("nameText").text = "";
        if (index < SingletonMono<DataManager>.GetInstance().inventoryQuantities.Count)
        {
            var qt = SingletonMono<DataManager>.GetInstance().inventoryQuantities[index];
            btn.GetChild("border").asLoader.url = "ui://Package1/border_1";
            var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == qt.id);
            btn.GetChild("icon").asLoader.url = "";
            if (info != null)
            {
                int borderId = info.level > 4 ? 1 : info.level;
                btn.GetChild("border").asLoader.url = "ui://Package1/border_" + borderId;
                btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + info.IconId;
                btn.data = info.id;
                btn.GetChild("nameText").text = info.name;
                btn.GetChild("numText").text = qt.num.ToString();
                btn.onClick.Add(selectItem);
            }
        }
    }

    /// <summary>
    /// Id of the last clicked grid item; 0 means nothing is selected, which equipItem checks.
    /// </summary>
    int selectItemId = 0;
    /// <summary>
    /// Takes the item id stored in the clicked cell's data and fills in the name and description,
    /// replacing the {0} placeholder with the item's value. The quality label is filled only for
    /// levels 1 to 4 with typeId up to 4; otherwise it is blank and black.
    /// </summary>
    private void selectItem(EventContext context)
    {
        var btn = context.sender as GObject;
        selectItemId = (int)btn.data;
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectItemId);
        nameText.text = info.name;
        descText.text = info.desc.Replace("{0}", info.value.ToString());
        quanlityText.text = "";
        quanlityText.color = Color.black;
        if (info.level <= 4 && info.level >= 1 && info.typeId <= 4)
        {
            quanlityText.text = levelMap[info.level - 1];
            quanlityText.color = colorMap[info.level];
        }
    }

    /// <summary>
    /// Shows current and maximum bullets for the picked equipment when its typeId is 1, 2 or 3: 7
    /// stored bullets and a maximum of 30 give "7/30". A weapon with no weaponBulletCount entry
    /// counts as 0. For other types, or an id not found, the label keeps whatever the caller set.
    /// </summary>
    void refreshText()
    {
        var equipInfo = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectEquipId);
        if (equipInfo == null)
        {
            return;
        }
        if (equipInfo.typeId == 1 || equipInfo.typeId == 2 || equipInfo.typeId == 3)
        {
            var bulletCount = SingletonMono<DataManager>.GetInstance().weaponBulletCount.ContainsKey(equipInfo.id) ? SingletonMono<DataManager>.GetInstance().weaponBulletCount[equipInfo.id] : 0;
            bulletCountText.text = bulletCount.ToString() + "/" + SingletonMono<DataManager>.GetInstance().getMaxBullet(equipInfo.typeId);
        }
    }
    Controller selectIndex;
    /// <summary>
    /// Id and slot index of the last clicked equipment slot; an index of -1 means none, which
    /// unEquipItem checks.
    /// </summary>
    int selectEquipId = 0;
    int selectEquipIndex = -1;
    GTextField equipDescText;

    GTextField currentWeaponText;
    /// <summary>
    /// Draws equipment slot index from gameData.equipIds; a slot whose id has no inventoryInfos
    /// entry gets no icon and no click handler.
    /// </summary>
    private void RenderEquipItem(int index, GObject obj)
    {
        var btn = obj.asButton;
        btn.title = index.ToString();
        btn.data = index;
        btn.GetChild("nameText").text = "";

        int id = SingletonMono<DataManager>.GetInstance().gameData.equipIds[index];
        btn.GetChild("icon").asLoader.url = "";
        var item = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == id);
        if (item != null)
        {
            btn.GetChild("icon").asLoader.url = "ui://Package1/item_" + item.IconId;
            // The slot is read from selectIndex.selectedIndex rather than the rendered index, so
            // the controller must already point at the clicked slot when this runs. Items with
            // typeId up to 4 become the player's weapon and the game is saved right away. The
            // bullet label gets a placeholder, which refreshText overwrites only for types 1 to 3.
            btn.onClick.Add(() =>
            {
                selectEquipIndex = selectIndex.selectedIndex;
                selectEquipId = SingletonMono<DataManager>.GetInstance().gameData.equipIds[selectEquipIndex];

                var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == selectEquipId);
                if (info != null)
                {
                    if (info.typeId <= 4)
                    {
                        SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId = selectEquipId;
                        SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponType = info.typeId;
                        SingletonMono<MainUI>.GetInstance().setStatus();
                        SingletonMono<DataManager>.GetInstance().saveGame();
                    }
                    bulletCountText.text = "无";
                    refreshText();
                    // The description shows the base value plus DataManager's enhancement for this
                    // item with 4 as the second argument: value 10 and an enhancement of 3 end
                    // with "(+3)".
                    var enhanceValue = SingletonMono<DataManager>.GetInstance().calculateEnhanceValue(info, 4);
                    equipDescText.text = info.desc.Replace("{0}", info.value.ToString()) + "(+" + enhanceValue + ")";

                }
            });
        }


    }
    private GTextField bulletCountText;
    DescDetailWindow detailWindow;
    /// <summary>
    /// Each time the window opens, the grid is resized to the real quantity count and the current
    /// weapon name is refreshed before the tutorial check.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        itemList.numItems = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Count;
        updateEquipName();
        // The inventory tutorial dialog opens only while it is unskipped and tutorials are enabled in
        // the save.
        if (SingletonMono<DataManager>.GetInstance().gameData.skipInventoryTutorial == 0 && SingletonMono<DataManager>.GetInstance().save.showTutorial == 1)
        {
            var window = new DialogWindow();
            window.type = "inven";
            window.Show();
            window.setTextIndex(31);
            window.showNextText();
        }
    }
    /// <summary>
    /// Shows the name of playerInfos[0].weaponId, or blank when that id is not found in
    /// inventoryInfos (for example 0 after unequipping everything).
    /// </summary>
    void updateEquipName()
    {
        var weaponId = SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponId;
        var info = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == weaponId);
        currentWeaponText.text = "";
        if (info != null)
        {
            currentWeaponText.text = info.name;
        }
    }
}
