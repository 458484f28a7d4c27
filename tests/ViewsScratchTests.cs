using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public class ViewsScratchTests
{
    readonly ITestOutputHelper o;
    public ViewsScratchTests(ITestOutputHelper o) { this.o = o; }

    void Dump(TestGame g, string s) { o.WriteLine(s); File.AppendAllText("/tmp/scratch.log", s + "\n"); }

    [Fact]
    public void Achievement()
    {
        var g = new TestGame("main");
        g.data.gameData.skipGiftTutorial = 1;
        g.data.gameData.achieveQt.Add(new AchievementQuantity { id = 1, step = 3 });
        g.data.gameData.achieveQt.Add(new AchievementQuantity { id = 2, step = 1 });
        Dump(g, "ACH " + g.Run("click mainPanel/achievementBtn", "show", "click achievementPanel/list/0/receiveBtn", "show", "click achievementPanel/list/1", "show", "click achievementPanel/closeBtn", "show"));
        Dump(g, "money " + g.data.money);
    }

    [Fact]
    public void Faults()
    {
        var g = new TestGame("main");
        g.data.gameData.skipGiftTutorial = 1;
        g.data.money = 1000;
        Dump(g, "JEW " + g.Run("click mainPanel/jewelryShopBtn", "click shopPanel/shopList/0", "click shopPanel/buyBtn", "click shopPanel/buyBtn", "click shopPanel/closeBtn"));
        Dump(g, "JEWQ money=" + g.data.money + " qt27=" + g.data.getInventoryQuantity(27));
        Dump(g, "ITEMFULL " + g.Run("click mainPanel/itemShopBtn", "click itemShopPanel/shopList/0", "click itemShopPanel/buyBtn", "click itemShopPanel/closeBtn"));
        Dump(g, "ITEMFULLQ money=" + g.data.money + " hp=" + g.data.playerInfos[0].hp);
        Dump(g, "DLG " + g.Run("click mainPanel/inventoryBtn", "click dialogPanel", "click dialogPanel", "click dialogPanel", "click dialogPanel", "show"));
        Dump(g, "DLGQ skip=" + g.data.gameData.skipGiftTutorial);
    }

    [Fact]
    public void EnhanceGiftUnlock()
    {
        var g = new TestGame("main");
        g.data.gameData.skipGiftTutorial = 1;
        g.data.addInventoryQuantity(46, 3);
        g.data.addInventoryQuantity(47, 12);
        g.data.playerInfos[0].giftPoint = 8;
        g.data.gameData.weaponMoney = 2;
        g.data.playerInfos[0].hp = 5;
        Dump(g, "ENH " + g.Run("click mainPanel/enhanceBtn", "click enhancePanel/shopList/0", "click enhancePanel/enhanceBtn", "click enhancePanel/enhanceBtn", "show", "click enhancePanel/closeBtn"));
        Dump(g, "GIFT " + g.Run("click mainPanel/giftBtn", "click giftPanel/n1", "click giftPanel/giftLearnBtn", "click giftPanel/giftLearnBtn", "click giftPanel/n36/1", "click giftPanel/giftBreakBtn", "show", "click giftPanel/closeBtn"));
        Dump(g, "UNL " + g.Run("click mainPanel/unlockBtn", "click unlockPanel/notlist/0", "click unlockPanel/buyBtn", "show", "click unlockPanel/closeBtn"));
        Dump(g, "ITEM " + g.Run("click mainPanel/itemShopBtn", "click itemShopPanel/shopList/0", "click itemShopPanel/buyBtn", "show", "click itemShopPanel/closeBtn"));
        Dump(g, "EQ " + g.Run("click mainPanel/equipShopBtn", "show", "click shopPanel/closeBtn"));
        Dump(g, "LOG " + g.log);
    }
}
