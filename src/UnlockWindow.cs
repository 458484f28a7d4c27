/*
 * Shows the weapon-unlock window: one list of weapons already unlocked in the save, one of the
 * rest, and a buy button that spends weapon money. OnInit builds the panel, hooks both list
 * renderers and the buttons, then calls refresh. refresh recomputes the locked ids from allId
 * minus the saved unlock list and sets each list's item count. Clicking an item runs selectItem,
 * which stores the id and toggles the buy button. buyItem uses that stored id to spend money,
 * record the unlock, refresh and save.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
public class UnlockWindow : Window
{
    private GTextField descText;
    private GTextField nameText;
    private GTextField moneyText;
    private GList unlockList;
    private GList notunloackList;
    /// <summary>
    /// These ids also index nameMapping (at id-1) and descList (by id), so a new id needs entries
    /// in both.
    /// </summary>
    private List<int>allId = new List<int>(){1,2,3,4 };
    private int selectItemId;
    private List<int> notunlockIds = new List<int>();
    Dictionary<int, string> descList=new Dictionary<int, string>();
    GButton buyBtn;
    string[] nameMapping= { "突击步枪", "狙击枪", "左轮", "近战武器"};
    protected override void OnInit()
    {
        
        descList.Add(1, "攻击范围0-4格，中等攻击力，天赋：高攻击加成、AP回复");
        descList.Add(2, "攻击范围2-6格，高攻高暴击，天赋：高暴击、即死");
        descList.Add(3, "攻击范围1格，无弹药消耗，天赋：高血量");
        descList.Add(4, "攻击范围1-2格，天赋：单回合多次攻击");
        contentPane = UIPackage.CreateObject("Package1", "unlockPanel").asCom;
		Center();
        // Except yields the ids not yet unlocked in allId's order, without duplicates; with
        // unlocked {1,3} the result is [2,4].
        notunlockIds = allId.Except(DataManager.GetInstance().save.unlockWeaponId).ToList();
        //已解锁列表
        unlockList = contentPane.GetChild("list").asList;
        // The renderer is set before refresh assigns numItems, because FairyGUI renders list items
        // as numItems is set.
        unlockList.itemRenderer = RenderUnlockItem;
        //描述文本
        descText =contentPane.GetChild("descText").asTextField;
        moneyText = contentPane.GetChild("moneyText").asTextField;
        //未解锁列表
        notunloackList = contentPane.GetChild("notlist").asList;
        notunloackList.itemRenderer = RenderNotunlockItem;
        nameText= contentPane.GetChild("nameText").asTextField;

        buyBtn = contentPane.GetChild("buyBtn").asButton;
        contentPane.GetChild("closeBtn").onClick.Add(()=>Hide());
        buyBtn.onClick.Add(() => buyItem());
        // refresh touches moneyText and both lists, so it must run after all of them are fetched
        // above.
        refresh();
    }
    void refresh()
    {
        // This is recomputed on every refresh so a weapon just bought moves from the locked list
        // to the unlocked one.
        notunlockIds = allId.Except(DataManager.GetInstance().save.unlockWeaponId).ToList();
        moneyText.text = DataManager.GetInstance().gameData.weaponMoney.ToString();
        unlockList.numItems = DataManager.GetInstance().save.unlockWeaponId.Count;
        notunloackList.numItems = notunlockIds.Count;
    }
    private void buyItem()
    {
        // selectItemId stays 0 until an item is clicked, so pressing buy before selecting anything
        // does nothing.
        if(selectItemId<=0)
        {
            return;
        }
        // Id 3 is refused with a tip before any money check, so no money is spent on it.
        if (selectItemId == 3)
        {
            MainUI.GetInstance().showTip("该武器还在开发中", 2f);
            return;
        }
        // If the selected id has no inventory info, the method ends without a message or any
        // change.
        InventoryItem item= DataManager.GetInstance().inventoryInfos.Find(x=>(x.id==selectItemId));
        if (item != null)
        {
            // One weapon coupon is needed; at 0 or below, the purchase stops before anything
            // changes.
            if (DataManager.GetInstance().gameData.weaponMoney <= 0)
            {
                MainUI.GetInstance().showTip("武器券不足", 2f);
                return;
            }
            DataManager.GetInstance().gameData.weaponMoney--;
            // The Contains check keeps the saved unlock list free of duplicate ids.
            if (!DataManager.GetInstance().save.unlockWeaponId.Contains(selectItemId))
            {
                DataManager.GetInstance().save.unlockWeaponId.Add(selectItemId);
            }
            // The weapon is unlocked now, so the buy button hides as selectItem hides it.
            buyBtn.visible = false;

            MainUI.GetInstance().showTip("购买成功", 2f);
            refresh();
            // Saving runs after the money and unlock list change in memory, so both persist
            // together.
            DataManager.GetInstance().saveGame();
            moneyText.text = DataManager.GetInstance().gameData.weaponMoney.ToString();
        }
        
    }
    void RenderUnlockItem(int index, GObject obj)
    {
        GButton item = obj.asButton;
        item.title = index + "";
        // data is reset first so an entry with no inventory info holds 0 instead of an id left by
        // an earlier render.
        item.data = 0;
        if (index < DataManager.GetInstance().save.unlockWeaponId.Count)
        {
            int id = DataManager.GetInstance().save.unlockWeaponId[index];
            InventoryItem itm = DataManager.GetInstance().inventoryInfos.Find(x => (x.id == id));
            if (itm != null)
            {
                item.data = itm.id;
                item.GetChild("icon").asLoader.url = "ui://Package1/item_" + itm.id;
                // The click handler reads item.data in selectItem, and it is only attached when a
                // real id was stored.
                item.onClick.Add(selectItem);
            }
        }
    }
    void RenderNotunlockItem(int index, GObject obj)
    {
        GButton item = obj.asButton;
        item.title = index + "";
        item.data = 0;
        // The icon is cleared here so a reused row without inventory info shows no picture.
        item.GetChild("icon").asLoader.url = "";
        if (index < notunlockIds.Count)
        {
            int id = notunlockIds[index];
            InventoryItem itm = DataManager.GetInstance().inventoryInfos.Find(x => (x.id == id));
            if (itm != null)
            {
                item.data = itm.id;
                item.GetChild("icon").asLoader.url = "ui://Package1/item_" + itm.id;
                item.onClick.Add(selectItem);
            }
        }
    }
    private void selectItem(EventContext context)
    {
        GObject obj = context.sender as GObject;
        // The sender's data holds the weapon id stored by the renderers.
        selectItemId =(int)obj.data;
        // The buy button shows only for weapons not yet in the saved unlock list.
        if (DataManager.GetInstance().save.unlockWeaponId.Contains(selectItemId))
        {
            buyBtn.visible = false;
        }
        else
        {
            buyBtn.visible = true;
        }
        InventoryItem item =DataManager.GetInstance().inventoryInfos.Find(x => (x.id == selectItemId));
        // Name and description come from fixed tables; for id 2 that is nameMapping[1] and
        // descList[2].
        nameText.text =nameMapping[item.id-1];
        descText.text = descList[item.id];
    }
   
    /// <summary>
    /// Renders one inventory row from inventoryQuantities[index]: it clears name, count and icon
    /// first, then fills all three when matching inventory info exists.
    /// </summary>
    void RenderEquipItem(int index, GObject obj)
    {
        GButton item = obj.asButton;
        item.title = index + "";
        item.data = index;
        item.GetChild("nameText").text = "";
        item.GetChild("numText").text = "";
        item.GetChild("icon").asLoader.url = "";
        if (index< DataManager.GetInstance().inventoryQuantities.Count)
        {
            int id= DataManager.GetInstance().inventoryQuantities[index].id;
            InventoryItem itm = DataManager.GetInstance().inventoryInfos.Find(x => (x.id == id));
            if(itm!=null)
            {
                item.GetChild("icon").asLoader.url = "ui://Package1/item_" + itm.id;
                item.GetChild("nameText").text = itm.name;
                item.GetChild("numText").text = DataManager.GetInstance().inventoryQuantities[index].num+ "";
            }
        }
    }

    protected override void OnShown()
    {

        base.OnShown();
    }
}
