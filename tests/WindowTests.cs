/*
 * Drives each window of the main menu through scripted clicks, presses and waits: stat points,
 * inventory, gifts, three shops, enhancing and unlocking. Each test checks both the model in
 * DataManager and the rendered screen text. Refusals, such as too little money or stones, must
 * show a message and change nothing. Restart reloads the same dataDir to prove that a result was
 * saved.
 */
using System;
using System.Linq;
using Xunit;

public class WindowTests
{
    /// <summary>
    /// xUnit builds a new instance of this class for each test, so every test starts from its own
    /// new game and data folder.
    /// </summary>
    TestGame game = new TestGame();
    DataManager data => game.data;
    PlayerInfo hero => data.playerInfos[0];

    /// <summary>
    /// Returns the last screen line whose trimmed text, with colons turned into spaces, starts with
    /// the kind and the name. For example, "text nameText: X" becomes "text nameText  X", which
    /// matches "text nameText ". The added trailing space lets a bare "button n2" match while
    /// "button n20" does not.
    /// </summary>
    string Line(string kindAndName) => game.Show().Split('\n').Last(l => (l.Trim() + " ").Replace(":", " ").StartsWith(kindAndName + " "));

    TestGame Restart() => new TestGame(dataDir: game.dataDir);

    [Fact]
    public void AddStatSpendsPointsAndHoldRepeats()
    {
        game.Run("click mainPanel/statBtn", "click addStatPanel/addStrBtn");
        Assert.Equal((3, 4), (hero.str, hero.statPoint));
        // Holding the button for 2 seconds keeps adding, until all 4 remaining points are in vit.
        game.Run("press addStatPanel/addVitBtn", "wait 2", "release addStatPanel/addVitBtn");
        Assert.Equal((12, 0), (hero.vit, hero.statPoint));
        // This click comes after statPoint has reached 0.
        game.Run("click addStatPanel/addLukBtn");
        Assert.Equal(2, hero.luk);
        game.Run("press addStatPanel/strDescBtn");
        Assert.Contains("每点增加1攻击", game.Show());
        game.Run("release addStatPanel/strDescBtn");
        Assert.Contains("detailPanel (hidden)", game.Show());
        Assert.Equal(12, Restart().data.playerInfos[0].vit);
    }

    [Fact]
    public void InventoryEquipsReloadsSellsAndUnequips()
    {
        game.Run("click mainPanel/inventoryBtn");
        Assert.Contains("== dialogPanel ==", game.Show());
        // The dialogue is skipped, the window is closed and reopened, and no dialogue appears
        // again. Skipping sets only the inventory flag; the gift flag stays 0.
        game.Run("click dialogPanel/skipBtn", "click inventoryPanel/closeBtn", "click mainPanel/inventoryBtn");
        Assert.DoesNotContain("== dialogPanel ==", game.Show());
        Assert.Equal((1, 0), (data.gameData.skipInventoryTutorial, data.gameData.skipGiftTutorial));

        game.Run("click inventoryPanel/unequipBtn");
        Assert.Equal(1, hero.weaponId);   // no slot chosen yet: nothing is taken off
        game.Run("click inventoryPanel/list/1");
        Assert.Contains("制式突击步枪", Line("text nameText"));
        Assert.Contains("攻击力+8", Line("text descText"));
        game.Run("click inventoryPanel/equipBtn");
        Assert.Equal(1, data.gameData.equipIds[0]);
        // Equipping moves the item from the bag into slot 0, so its bag quantity drops to 0.
        Assert.Equal(0, data.getInventoryQuantity(1));

        game.Run("click inventoryPanel/equipList/0", "click inventoryPanel/reloadBtn");
        Assert.Contains("6/6", Line("text bulletCountText"));
        // The reload fills the weapon to 6/6 and takes its rounds from item 12, leaving 9.
        Assert.Equal(9, data.getInventoryQuantity(12));

        game.Run("click inventoryPanel/list/0", "click inventoryPanel/sellBtn");
        // The starting 100 money plus the 17 the sale pays.
        Assert.Equal(100 + 17, data.money);
        Assert.Contains("得到金钱:17", game.Show());

        data.weaponBulletCount[1] = 0;
        game.Run("click inventoryPanel/reloadBtn");
        Assert.Contains("子弹不足", game.Show());

        data.addInventoryQuantity(2, 1);
        data.equipItem(2);
        // Equipping weapon 2 while weapon 1 is in the slot returns weapon 1 to the bag.
        Assert.Equal((2, 2), (hero.weaponId, hero.weaponType));
        Assert.Equal(1, data.getInventoryQuantity(1));
        // equipList/0 is still selected, so this clears slot 0 and leaves the hero with weapon id
        // 0.
        game.Run("click inventoryPanel/unequipBtn");
        Assert.Equal(0, data.gameData.equipIds[0]);
        Assert.Equal(0, hero.weaponId);
        Assert.Equal(117, Restart().data.money);
    }

    [Fact]
    public void UnequipFallsBackToTheOtherWeaponSlot()
    {
        data.gameData.skipGiftTutorial = 1;
        data.addInventoryQuantity(4, 1);
        data.equipItem(2);
        data.equipItem(4);
        game.Run("click mainPanel/inventoryBtn", "click inventoryPanel/equipList/0", "click inventoryPanel/unequipBtn");
        // With weapons 2 and 4 in two slots, removing slot 0 makes the other slot's weapon 4 the
        // hero's weapon and weapon type.
        Assert.Equal((4, 4), (hero.weaponId, hero.weaponType));
    }

    [Fact]
    public void GiftsLearnInOrderAndBreakThrough()
    {
        data.gameData.skipGiftTutorial = 1;
        hero.giftPoint = 20;
        game.Run("click mainPanel/giftBtn");
        Assert.Equal(3, GamePlayer.Find("giftPanel/n36").asList.numChildren);
        var first = data.gifts.First(g => g.gunType == 0);
        // The second gift's preId is the first gift's id, so its button stays grayed until the
        // first gift reaches maxLevel.
        var second = data.gifts.First(g => g.preId == first.id);
        Assert.Contains("(grayed)", Line("button n2"));
        // Ten rounds of learning bring the first gift to exactly maxLevel. Extra clicks beyond the
        // cap add nothing.
        for (int i = 0; i < 10; i++) game.Run("click giftPanel/n1", "click giftPanel/giftLearnBtn");
        Assert.Equal(first.maxLevel, data.giftQuantities.Find(q => q.id == first.id).num);
        Assert.DoesNotContain("(grayed)", Line("button n2"));

        // Breaking through is refused first for lack of item 47 and then for too few gift points.
        // With 10 of item 47 and 10 points it succeeds, allows one level above maxLevel, and uses
        // up all 10 of item 47.
        game.Run("click giftPanel/giftBreakBtn");
        Assert.Contains("突破石不足", game.Show());
        data.addInventoryQuantity(47, 10);
        hero.giftPoint = 4;
        game.Run("click giftPanel/giftBreakBtn");
        Assert.Contains("天赋点不足", game.Show());
        hero.giftPoint = 10;
        game.Run("click giftPanel/giftBreakBtn", "click giftPanel/n1", "click giftPanel/giftLearnBtn");
        Assert.Contains("已突破", game.Show());
        Assert.Equal(first.maxLevel + 1, data.giftQuantities.Find(q => q.id == first.id).num);
        Assert.Equal(0, data.getInventoryQuantity(47));

        // Choosing the third tab refills button n1 with a gift of gunType 4 at 0 of 3.
        game.Run("click giftPanel/n36/2");
        Assert.Equal("0/3", GamePlayer.Find("giftPanel/n1/pointText").text);   // 铁骨, the melee tab's first
        Assert.Equal(4, data.gifts.Find(g => g.id == (int)GamePlayer.Find("giftPanel/n1").data).gunType);
    }

    [Fact]
    public void EquipShopSellsUnownedWeaponsForMoney()
    {
        // Weapon 1 is now listed twice in unlockWeaponId, yet typeList/1 below still shows weapon
        // type 4.
        data.save.unlockWeaponId.Insert(0, 1);   // a repeated id in the save makes no tab of its own
        game.Run("click mainPanel/equipShopBtn", "click shopPanel/shopList/0", "click shopPanel/buyBtn");
        Assert.Contains("金钱不足", game.Show());
        var id = (int)GamePlayer.Find("shopPanel/shopList/0").data;
        var item = data.inventoryInfos.Find(i => i.id == id);
        Assert.Equal(1, item.typeId);
        data.money = 5000;
        game.Run("click shopPanel/buyBtn");
        Assert.Equal(5000 - item.price, data.money);
        Assert.Equal(1, data.getInventoryQuantity(id));
        // The bought weapon is owned, so it leaves the list. Row 0 now holds another item, and the
        // second buy spends nothing.
        game.Run("click shopPanel/buyBtn");
        Assert.Equal((5000 - item.price, 1), (data.money, data.getInventoryQuantity(id)));
        Assert.NotEqual(id, (int)GamePlayer.Find("shopPanel/shopList/0").data);
        game.Run("click shopPanel/typeList/1", "click shopPanel/shopList/0");
        Assert.Equal(4, data.inventoryInfos.Find(i => i.id == (int)GamePlayer.Find("shopPanel/shopList/0").data).typeId);
    }

    [Fact]
    public void ItemShopPotionsActAtOnceAndTheRestGoToTheBag()
    {
        data.money = 1000;
        game.Run("click mainPanel/itemShopBtn");
        // Finds which of the first 20 rows holds the given item id, because rows are addressed by
        // index.
        int Row(int id) => Enumerable.Range(0, 20).First(i => (int)GamePlayer.Find("itemShopPanel/shopList/" + i).data == id);
        // At full hp, item 5 is refused and no money is spent.
        game.Run("click itemShopPanel/shopList/" + Row(5), "click itemShopPanel/buyBtn");
        Assert.Contains("血量已满", game.Show());
        Assert.Equal(1000, data.money);
        hero.hp = 10;
        game.Run("click itemShopPanel/quantityList/1", "click itemShopPanel/buyBtn");
        // From hp 10, quantity option 1 raises hp to 32 and costs 150 of the 1000.
        Assert.Equal((32, 850), (hero.hp, data.money));
        game.Run("click itemShopPanel/shopList/" + Row(7), "click itemShopPanel/quantityList/0", "click itemShopPanel/buyBtn", "click itemShopPanel/buyBtn");
        Assert.Equal((1, 40), (hero.level, hero.exp));
        game.Run("click itemShopPanel/buyBtn");
        // Two buys leave 40 exp at level 1. Each buy adds the same amount, so the third brings exp
        // to 60, and 20 carries into level 2. Thus 40 was used for the level-up, and reaching
        // exactly 40 did not trigger it.
        Assert.Equal((2, 20, 48, 7), (hero.level, hero.exp, hero.maxExp, hero.statPoint));
        Assert.Contains("等级：2", game.Show());
        game.Run("click itemShopPanel/shopList/" + Row(49), "click itemShopPanel/quantityList/0", "click itemShopPanel/buyBtn");
        Assert.Equal(3, data.extraExpTurn);
        data.money = 1000;
        game.Run("click itemShopPanel/quantityList/1", "click itemShopPanel/buyBtn");
        // Quantity option 0 of item 49 gave 3 turns and option 1 adds 30 more, 3 + 30 = 33.
        Assert.Equal(33, data.extraExpTurn);
        game.Run("click itemShopPanel/typeList/1", "click itemShopPanel/buyBtn");
        // After switching tabs no row is selected yet, so the buy changes nothing.
        Assert.Equal(33, data.extraExpTurn);
        game.Run("click itemShopPanel/shopList/0", "click itemShopPanel/buyBtn");
        Assert.Equal(25, data.getInventoryQuantity(12));
        data.money = 0;
        // With money at 0 the buy is refused and the count stays at 25.
        game.Run("click itemShopPanel/buyBtn");
        Assert.Equal(25, data.getInventoryQuantity(12));
    }

    [Fact]
    public void JewelryShopSellsHatsAndJewellery()
    {
        data.money = 5000;
        game.Run("click mainPanel/jewelryShopBtn", "click shopPanel/shopList/0", "click shopPanel/buyBtn");
        // A new item is appended at the end of inventoryQuantities, so its last entry is the one
        // just bought.
        var id = data.inventoryQuantities.Last().id;
        Assert.Equal(5, data.inventoryInfos.Find(i => i.id == id).typeId);
        Assert.Contains("购买成功", game.Show());
        game.Run("click shopPanel/buyBtn");
        Assert.Equal(1, data.getInventoryQuantity(id));
        game.Run("click shopPanel/typeList/1", "click shopPanel/shopList/0", "click shopPanel/buyBtn");
        Assert.Equal(6, data.inventoryInfos.Find(i => i.id == data.inventoryQuantities.Last().id).typeId);
    }

    [Fact]
    public void EnhanceSpendsAStoneALevelUpToFour()
    {
        game.Run("click mainPanel/enhanceBtn", "click enhancePanel/shopList/0", "click enhancePanel/enhanceBtn");
        Assert.Contains("强化石不足", game.Show());
        data.addInventoryQuantity(46, 6);
        // Five clicks with six of item 46: the level stops at 4. Only four of item 46 are used, so
        // the fifth click spends nothing.
        for (int i = 0; i < 5; i++) game.Run("click enhancePanel/enhanceBtn");
        var id = (int)GamePlayer.Find("enhancePanel/shopList/0").data;
        Assert.Equal(4, data.gameData.enhanceQuantities.Find(q => q.id == id).num);
        Assert.Equal(2, data.getInventoryQuantity(46));
        Assert.Contains("4/4", Line("progress countBar"));
    }

    [Fact]
    public void UnlockSpendsAVoucherAndAddsTheTabs()
    {
        game.Run("click mainPanel/unlockBtn", "click unlockPanel/notlist/0", "click unlockPanel/buyBtn");
        Assert.Contains("武器券不足", game.Show());
        data.gameData.weaponMoney = 1;
        game.Run("click unlockPanel/buyBtn");
        // The unlocked weapon 2 is appended after the ids 1 and 4 from the new save.
        Assert.Equal(new[] { 1, 4, 2 }, data.save.unlockWeaponId);
        Assert.Equal(0, data.gameData.weaponMoney);
        data.gameData.weaponMoney = 1;
        // The unlocked entry has left the list and nothing is selected, so the voucher is kept.
        game.Run("click unlockPanel/buyBtn");
        Assert.Equal(1, data.gameData.weaponMoney);
        game.Run("click unlockPanel/notlist/0", "click unlockPanel/buyBtn");
        Assert.Contains("该武器还在开发中", game.Show());
        game.Run("click unlockPanel/closeBtn", "click mainPanel/equipShopBtn");
        // The new weapon type now appears as a tab in the equipment shop.
        Assert.Contains("nameText: 狙击", game.Show());
    }
}
