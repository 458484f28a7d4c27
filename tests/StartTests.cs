/*
 * Runs fresh games to check the save created on first run: its level, money, level list, weapons,
 * gift quantities, tutorial flag and achievements. It also checks the rewarded-ad flow, that
 * picking a level stores it, and how the tutorial dialogues set their skip flags. Several tests
 * build a second TestGame on the same dataDir to prove that changes were written to the save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunMakesTheNewSave()
    {
        var game = new TestGame();
        var screen = game.Show();
        Assert.Contains("等级：1", screen);
        Assert.Contains("金钱：100", screen);
        Assert.Contains("0 [第1关]", screen);
        Assert.Contains("1 [宝物之塔]", screen);
        var data = game.data;
        Assert.Single(data.save.datas);
        Assert.Equal(new[] { 1, 4 }, data.save.unlockWeaponId);
        // Every distinct gift id gets exactly one quantity entry, in the same order as the gift
        // list.
        Assert.Equal(data.gifts.Select(g => g.id).Distinct(), data.giftQuantities.Select(q => q.id));
        Assert.Equal(1, data.giftQuantities.Find(q => q.id == 1).num);
        Assert.Equal(1, data.save.showTutorial);
        Assert.Equal(6, data.acheivements.Count);
    }

    [Fact]
    public void AdAsksFirstThenPaysAndTheSaveKeepsIt()
    {
        var game = new TestGame();
        Assert.DoesNotContain("(grayed)", game.Show().Split('\n').First(l => l.Contains("adBtn")));
        game.Run("click mainPanel/adBtn", "click adConfirmPanel/noBtn");
        Assert.Contains("金钱：100", game.Show());
        Assert.DoesNotContain("adConfirmPanel", game.Show());
        game.Run("click mainPanel/adBtn", "click adConfirmPanel/yesBtn");
        Assert.Contains("金钱：10100", game.Show());
        Assert.Contains("获得1万金币", game.Show());
        // The reward tip must hide itself within 2.5 seconds.
        game.Run("wait 2.5");
        Assert.Contains("tipText (hidden)", game.Show());
        // The listener type is found by name in MainUI's assembly and built by reflection. A close
        // reported as unfinished must leave the money at 10100.
        var listener = (AnyThinkAds.Api.ATRewardedVideoListener)System.Activator.CreateInstance(typeof(MainUI).Assembly.GetType("ATCallbackListener"));
        listener.onRewardedVideoAdPlayClosed("", false, null);   // closed before the end: no reward
        Assert.Equal(10100, game.data.money);

        // A second game on the same dataDir reloads the save. The missing "已新建" log line shows it
        // did not create a new save.
        var again = new TestGame(dataDir: game.dataDir);
        Assert.Contains("金钱：10100", again.Show());
        Assert.DoesNotContain("已新建", again.log.ToString());
    }

    [Fact]
    public void PickingALevelStoresItAndLoadsTheBattle()
    {
        var game = new TestGame();
        game.Run("click mainPanel/levelList/1");
        Assert.Equal(-10, PlayerPrefs.GetInt("level"));
        Assert.DoesNotContain("== mainPanel ==", game.Show());
        Assert.NotNull(GameObject.Find("GameManager"));
    }

    [Fact]
    public void DialogueClicksThroughAndTheEndOrSkipSetsTheFlag()
    {
        var game = new TestGame();
        var dialog = new DialogWindow { type = "gift" };
        dialog.Show();
        // Starting at text index 14, one step shows the line that holds "天赋界面", and one click
        // moves past it.
        dialog.setTextIndex(14);
        dialog.showNextText();
        Assert.Contains("天赋界面", game.Show());
        game.Run("click dialogPanel");
        Assert.DoesNotContain("天赋界面", game.Show());
        // The flag is still 0 in the middle of the dialogue; it is set only when the dialogue
        // ends.
        Assert.Equal(0, game.data.gameData.skipGiftTutorial);
        while (dialog.isShowing) game.Run("click dialogPanel");
        Assert.Equal(1, game.data.gameData.skipGiftTutorial);

        var battle = new DialogWindow { type = "battle" };
        battle.Show();
        battle.setTextIndex(2);
        battle.showNextText();
        // Skip closes the battle dialogue at once. The reload below proves the flag was saved.
        game.Run("click dialogPanel/skipBtn");
        Assert.False(battle.isShowing);
        Assert.Equal(1, new TestGame(dataDir: game.dataDir).data.gameData.skipBattleTutorial);
    }
}
