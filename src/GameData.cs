/*
 * Progress record covering characters, money, gifts, inventory, tutorial flags, ammo, map
 * positions and achievements, serialized whole by JsonUtility. SaveData keeps a list of these.
 * Entries are added through the add methods, and the indexer reads or writes fields by name.
 * saveToLocal writes the record to GameData.json in the persistent data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
[Serializable]
public class GameData
{
    #region Game Data
     public int isActive;
    public List<PlayerInfo> persons;
    public int money;
    public  List<GiftQuantity> giftQuantities = new List<GiftQuantity>();
    public List<InventoryQuantity> inventoryQuantities = new List<InventoryQuantity>();
    public int unlockLevel = 1;
    public int selectGiftTabIndex;
    public int extraExpTurn;
    /// <summary>
    /// Four slots, each 0 until set.
    /// </summary>
    public int[] equipIds = new int[4];
    public int skipMainTutorial;
    public int skipGiftTutorial;
    public int skipBattleTutorial;
    public int skipReloadTutorial;
    public int skipInventoryTutorial;
    public List<WeaponBulletCount> weaponBulletCount = new List<WeaponBulletCount>();
    public int waterCount = 2;
    public int foodCount = 2;
    public List<Pos> enemyPoses = new List<Pos>();
    public Pos beforePlayerpos = new Pos();
    public Pos nowPlayerpos = new Pos();
    public int dropEquipRate;
    public int weaponMoney;
    public int hasFinishGame;
    public List<EnhanceQuantity> enhanceQuantities = new List<EnhanceQuantity>();
    public List<int> breakThrounghGiftIds = new List<int>();
    public List<AchievementQuantity> achieveQt = new List<AchievementQuantity>();
    public List<int> finishCreateIds = new List<int>();
    #endregion
    /// <summary>
    /// Returns a new instance parsed from the string and leaves this instance as it is.
    /// </summary>
    public GameData PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<GameData>(jsonString);

    }
    /// <summary>
    /// Looks up a public field by its exact name through reflection. An unknown name makes GetField
    /// return null and the access throw, and a value of the wrong type makes SetValue throw.
    /// </summary>
    public object this[string propertyName]
    {
        get { return this.GetType().GetField(propertyName).GetValue(this); }
        set { this.GetType().GetField(propertyName).SetValue(this, value); }
    }

    /// <summary>
    /// Always appends a new entry, even when one with the same id already exists; addGiftQt and
    /// addInvenQt behave the same way.
    /// </summary>
    public void addBuQ(int id, int num)
    {
        WeaponBulletCount buQty = new WeaponBulletCount();
        buQty.id = id;
        buQty.num = num;
        Debug.Log(buQty.ToJson());

        weaponBulletCount.Add(buQty);
    }
    public void addGiftQt(int id, int num)
    {
        GiftQuantity giftQty = new GiftQuantity();
        giftQty.id = id;
        giftQty.num = num;
        giftQuantities.Add(giftQty);
    }

    public void addInvenQt(int id, int num)
    {
        InventoryQuantity invenQty = new InventoryQuantity();
        invenQty.id = id;
        invenQty.num = num;
        inventoryQuantities.Add(invenQty);
    }
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    public bool checkExistFile()
    {


        return File.Exists(JsonPath());
    }
    public void setExistField()
    {
        LoadJson.ReadJson<GameData>("gameData");
    }



    string JsonPath()
    {
         
        return Path.Combine(Application.persistentDataPath, "GameData.json");
    }

    /// <summary>
    /// Creates an empty file if it is missing, disposing the handle so WriteAllText can open it,
    /// then replaces the whole file with the current JSON.
    /// </summary>
    public void saveToLocal()
    {
        
        if (!File.Exists(JsonPath()))
        {
            Debug.Log("读取不到文件");

            File.Create(JsonPath()).Dispose();
        }
        File.WriteAllText(JsonPath(), ToJson());
        Debug.Log("保存成功");
    }

}
