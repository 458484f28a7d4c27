/*
 * Checks DataManager's rules without a scene, on a save built by hand in the constructor, which
 * xUnit runs again for each test. Each run points GAME_DATA_DIR at its own temporary directory and
 * resets the engine. The assembly attribute turns off parallel runs for every test class, since
 * they share that variable, Engine and the singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataManagerTests
{
    DataManager dm;

    public DataManagerTests()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Engine.Reset();
        dm = new GameObject("DataManager").AddComponent<DataManager>();
        dm.save = new SaveData();
        dm.gameData = new GameData();
        dm.save.datas.Add(dm.gameData);
        dm.inventoryInfos = new List<InventoryItem> {
            new InventoryItem { id = 1, type = "weapon", typeId = 1 },
            new InventoryItem { id = 2, type = "weapon", typeId = 2 },
            new InventoryItem { id = 30, type = "equip", typeId = 5 },
        };
        dm.gifts = new List<Gift> {
            new Gift { id = 7, gunType = 1, statName = "bulletLoadIncrese" },
            new Gift { id = 8, gunType = 2, statName = "apCostReduce" },
        };
    }

    [Fact]
    public void MagazineSizeByTypeGrowsWithTheLoadGift()
    {
        // Magazine sizes by weapon type are 6, 4 and 8; two of gift 7, which applies to type 1,
        // raise type 1 to 8 and leave type 2 alone.
        Assert.Equal(new[] { 6, 4, 8 }, new[] { dm.getMaxBullet(1), dm.getMaxBullet(2), dm.getMaxBullet(3) });
        dm.addGiftQuantity(7, 2);
        Assert.Equal(8, dm.getMaxBullet(1));
        Assert.Equal(4, dm.getMaxBullet(2));
    }

    [Fact]
    public void ApCostByTypeFallsWithTheReduceGift()
    {
        // Two of gift 8 take type 2's cost from 6 to 4, and an unknown type throws.
        Assert.Equal(new[] { 4, 6, 2, 2 }, new[] { dm.getWeaponApCost(1), dm.getWeaponApCost(2), dm.getWeaponApCost(3), dm.getWeaponApCost(4) });
        dm.addGiftQuantity(8, 2);
        Assert.Equal(4, dm.getWeaponApCost(2));
        Assert.Throws<KeyNotFoundException>(() => dm.getWeaponApCost(5));
    }

    [Fact]
    public void StackAtZeroIsDropped()
    {
        dm.addInventoryQuantity(12, 3);
        // A stack brought to zero is removed, but a negative change on an absent id leaves -2.
        dm.addInventoryQuantity(12, -3);
        Assert.Equal(0, dm.getInventoryQuantity(12));
        Assert.DoesNotContain(dm.inventoryQuantities, q => q.id == 12);
        dm.addInventoryQuantity(13, -2);
        Assert.Equal(-2, dm.getInventoryQuantity(13));
    }

    [Fact]
    public void NewGameOverASaveKeepsOnlyTheFirstGift()
    {
        dm.addGiftQuantity(1, 3);
        dm.addGiftQuantity(7, 2);
        dm.initData();
        // initData leaves gift 1 at 1, whatever was held, and gift 7 at 0.
        Assert.Equal((1, 0), (dm.giftQuantities.Find(q => q.id == 1).num, dm.giftQuantities.Find(q => q.id == 7).num));
    }

    [Fact]
    public void EquipPutsItemInItsSlotAndReturnsTheOldOne()
    {
        dm.playerInfos.Add(new PlayerInfo());
        dm.addInventoryQuantity(1, 1);
        dm.addInventoryQuantity(2, 1);
        dm.addInventoryQuantity(30, 1);
        dm.equipItem(1);
        dm.equipItem(30);
        Assert.Equal(new[] { 1, 0, 30, 0 }, dm.gameData.equipIds);
        // The weapon goes to slot 0 and item 30 to slot 2. A second weapon replaces the first,
        // returns it to the inventory and sets weaponType to its typeId, and the save is written
        // to disk.
        dm.equipItem(2);
        Assert.Equal(2, dm.gameData.equipIds[0]);
        Assert.Equal(1, dm.getInventoryQuantity(1));
        Assert.Equal(0, dm.getInventoryQuantity(2));
        Assert.Equal(2, dm.playerInfos[0].weaponType);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Save.json")));
    }
}
