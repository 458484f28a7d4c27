/*
 * Holds the game's runtime state (the player record, item and gift counts, money, unlock level,
 * rounds loaded per weapon) and the item catalog read from the "inventory" JSON, and derives
 * combat numbers from them. Start loads the "Save" JSON or builds a new save, copies the selected
 * slot into the fields, reads the catalog, and then restores loaded rounds, which needs that
 * catalog. Methods that change progress (reloadBullet, equipItem, unequipItem, addExp, initData)
 * edit the fields and then call saveGame, which copies them back into the slot and writes the
 * file. The stat methods add up base stats, equipped items, enhance counts and gift counts,
 * keeping gifts that match the equipped weapon's typeId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using FairyGUI;

public class DataManager : SingletonMono<DataManager>
{
    public int selectGiftTabIndex;
    public int extraExpTurn;
    public List<int> choosedUpgradeIds = new List<int>();
    public List<PlayerInfo> playerInfos = new List<PlayerInfo>();
    public List<InventoryItem> inventoryInfos = new List<InventoryItem>();
    public List<Role> roles = new List<Role>();
    public List<Gift> gifts = new List<Gift>();
    public List<Buff> buffs = new List<Buff>();
    public List<Achievement> acheivements = new List<Achievement>();

    public List<InventoryQuantity> inventoryQuantities = new List<InventoryQuantity>();
    public int money = 100;
    public List<int> itemIds = new List<int>();
    public List<int> bagWeaponIds = new List<int>();
    public int unlockLevel = 1;
    public List<EnemyInfo> enemyInfos = new List<EnemyInfo>();
    public List<GiftQuantity> giftQuantities = new List<GiftQuantity>();

    /// <summary>
    /// Rounds loaded in each weapon, keyed by item id. saveGame flattens this into a list of id/num
    /// records, and cleanBullet reads that list back on start.
    /// </summary>
    public Dictionary<int,int> weaponBulletCount = new Dictionary<int,int>();

    /// <summary>
    /// save holds every slot. gameData is the slot at save.currentIndex, and saveGame writes it
    /// back to that index.
    /// </summary>
    public SaveData save;
    public GameData gameData;
    private void Start()
    {
        save = LoadJson.ReadJson<SaveData>("Save");
        // The first run: FromJson gives null for the empty file that ReadJson creates, so a new
        // save is made with one slot, a 0-count record for every gift, and the starting weapons.
        if (save == null)
        {
            save = new SaveData();
            save.unlockWeaponId.AddRange(new[] { 1, 4 });
            // The new slot shares the playerInfos and inventoryQuantities list objects, so the
            // edits addItem makes to them are already in the slot before saveGame runs.
            this.gameData = new GameData { persons = playerInfos, inventoryQuantities = inventoryQuantities };
            save.datas.Add(this.gameData);
            foreach (var gift in LoadJson.LoadJsonFromFile<Inventory>("inventory").gifts)
            {
                addGiftQuantity(gift.id, 0);
            }
            // initData sets the gift counts added above to 0 and then lets addItem add to them, so
            // gift 1 ends at 1 and the others stay at 0.
            initData();
        }
        gameData = save.datas[save.currentIndex];
        playerInfos = gameData.persons;
        Debug.Log("11");
        Debug.Log(playerInfos[0].ToJson());
        money = gameData.money;
        inventoryQuantities = gameData.inventoryQuantities;
        giftQuantities = gameData.giftQuantities;
        unlockLevel = gameData.unlockLevel;
        this.extraExpTurn = gameData.extraExpTurn;
        // The catalog has to be loaded before cleanBullet, because saved bullet entries whose id
        // is not in inventoryInfos are dropped.
        this.readItems();
        cleanBullet(gameData);
    }

    /// <summary>
    /// Tops up a weapon's loaded rounds from its ammo stock and saves. Items that are not weapons,
    /// or ids missing from the catalog, do nothing.
    /// </summary>
    public void reloadBullet(int selectItemId,bool costAp = false)
    {
        InventoryItem item =SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x=>
            x.id == selectItemId
        );
        if(item != null)
        {
            if (item.type != "weapon")
            {
                return;
            }
            // A weapon that has never been loaded counts as 0, so remainNum is the full capacity.
            int loaded = SingletonMono<DataManager>.GetInstance().weaponBulletCount.ContainsKey(item.id) ? SingletonMono<DataManager>.GetInstance().weaponBulletCount[item.id] : 0;
            int remainNum = getMaxBullet(item.typeId) - loaded;
            // The ammo for a weapon is the first catalog item whose gunTypeId equals the weapon's
            // typeId.
            var bitem = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.gunTypeId == item.typeId);
            var quantity = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x => x.id == bitem.id);
            if(quantity != null){
                int afterLoadNum;
                // The load is min(stock, free space). For example, typeId 1 with no gifts holds 6;
                // with 2 loaded and 15 in stock, 4 are loaded and 11 stay in stock. With only 3 in
                // stock, all 3 are loaded. A full weapon loads 0, costs no AP, but is still saved.
                if(quantity.num >= remainNum){
                    afterLoadNum = remainNum;
                }else{
                    afterLoadNum = quantity.num;
                }
                // When the stock reaches 0 the ammo record is removed, so the next reload finds no
                // quantity and shows the tip.
                addInventoryQuantity(bitem.id, -afterLoadNum);
                if (SingletonMono<DataManager>.GetInstance().weaponBulletCount.ContainsKey(item.id))
                {
                    SingletonMono<DataManager>.GetInstance().weaponBulletCount[item.id] += afterLoadNum;
                }
                else
                {
                    SingletonMono<DataManager>.GetInstance().weaponBulletCount[item.id] = afterLoadNum;
                }
                if (costAp && item.type == "weapon" && afterLoadNum > 0)
                {
                    // Reloading during combat costs 2 AP from the first player piece, charged only
                    // when some rounds were actually loaded.
                    GameManager.instance.playerPiecs[0].apPoint -= 2;
                    GameManager.instance.playerPiecs[0].updateUI();
                }
                saveGame();
                return;
            }else{
                // In battle (costAp) the tip shows on the battle UI, in the main menu on MainUI.
                if (costAp)
                {
                    UIManager.instance.showTip("子弹不足", 2f);
                }
                else
                {
                    SingletonMono<MainUI>.GetInstance().showTip("子弹不足", 2f);
                }
            }
        }
    }

    /// <summary>
    /// Capacity is 6 for typeId 1, 4 for typeId 2 and 8 for any other type, plus the owned count of
    /// the "bulletLoadIncrese" gift for that type. For example, typeId 2 with that gift at 3 holds
    /// 7.
    /// </summary>
    public int getMaxBullet(int typeId)
    {
        int bulletIncrease = 0;
        var gift = gifts.Find(x=>x.gunType==typeId&&x.statName=="bulletLoadIncrese");
        if(gift != null)
        {
            var ownGift = giftQuantities.Find(x=>x.id == gift.id);
            if(ownGift!= null){
                bulletIncrease += ownGift.num;
            }
        }
        if (typeId == 1) return 6 + bulletIncrease;
        if(typeId == 2) return 4 + bulletIncrease;
        return 8 + bulletIncrease;
    }
    /// <summary>
    /// Base AP costs are 4, 6, 2 and 2 for typeIds 1 to 4, less the owned count of the
    /// "apCostReduce" gift. For example, typeId 2 with count 2 costs 4.
    /// </summary>
    public int getWeaponApCost(int typeId)
    {
        int apCostReduce = 0;
        var gift = gifts.Find(x=>x.gunType==typeId && x.statName == "apCostReduce");
        if(gift != null)
        {
            var ownGift = giftQuantities.Find(x=>x.id == gift.id);
            if(ownGift!= null){
                apCostReduce += ownGift.num;
            }
        }
        // Only typeIds 1 to 4 are keys; any other typeId throws KeyNotFoundException.
        return new Dictionary<int, int>() { [1] = 4, [2] = 6, [3] = 2, [4] = 2 }[typeId] - apCostReduce;
    }

    /// <summary>
    /// Together with getWeaponMaxRange this gives each type's band: 0–4 for typeId 1, 2–6 for
    /// typeId 2, 0–2 for typeId 3, and 0–1 for any other type.
    /// </summary>
    public int getWeaponMinRange(int typeId)
    {
        switch(typeId)
        {
            case 1:
                return 0;
            case 2:
                return 2;
            case 3:
                return 0;

            default :
                return 0;
        }
    }
    public int getWeaponMaxRange(int typeId)
    {
        switch(typeId)
        {
            case 1:
                return 4;
            case 2:
                return 6;
            case 3:
                return 2;
            default :
                return 1;
        }
    }

    /// <summary>
    /// Copies the slot's saved loaded rounds into weaponBulletCount, cut down to the current
    /// capacity. For example, 8 saved rounds on a typeId 1 weapon with no gifts become 6.
    /// </summary>
    public void cleanBullet(GameData data)
    {
        foreach (var qt in data.weaponBulletCount)
        {
            var item = inventoryInfos.Find(x => x.id == qt.id);
            if(item!= null)
            {
                weaponBulletCount[qt.id] = qt.num > getMaxBullet(item.typeId)? getMaxBullet(item.typeId):qt.num;
            }
        }
    }

    /// <summary>
    /// Resets the current slot to a fresh start: empty stock, every gift count 0, level 1, 100
    /// money, then the starting player and items, then a save.
    /// </summary>
    public void initData()
    {
        inventoryQuantities.Clear();
        foreach (var qt in giftQuantities)
        {
            qt.num = 0;
        }
        unlockLevel = 1;
        money  = 100;
        addItem();
        saveGame();
    }

    /// <summary>
    /// Rebuilds playerInfos as a single level-1 player with the starting stats, gives the starting
    /// stock and gift counts, and empties the first three equipment slots.
    /// </summary>
    public void addItem()
    {
        playerInfos.Clear();
        PlayerInfo player = new PlayerInfo();
        playerInfos.Add(player);
        player.id = 1;
        player.str = 2;
        player.luk = 2;
        player.dex = 2;
        player.vit = 8;
        player.baseAp = 5;
        player.statPoint = 5;
        player.dex = 2;
        player.level = 1;
        // maxHp is worked out before weaponId is set, so no gift or weapon bonus can apply. With
        // nothing else adding to it, the result is 8 + 8 × 3 = 32.
        player.maxHp = calculateMaxHp(player);
        player.hp = player.maxHp;
        player.maxExp = calculateMaxExp(player.level);
        player.exp = 0;
        player.weaponId = 1;
        player.weaponType = 1;
        player.equipIds.Add(1);

        PlayerInfo player2 = new PlayerInfo();
        player2.id = 2;
        player2.equipIds.Add(1);

        addInventoryQuantity(12, 15);
        addInventoryQuantity(1, 1);
        addInventoryQuantity(2, 1);
        addInventoryQuantity(3, 1);
        addInventoryQuantity(13, 15);
        addInventoryQuantity(14, 15);

        // Only slots 0 to 2 are cleared here; the array's length is set where GameData is defined.
        for (int i = 0; i < 3; i++)
        {
            gameData.equipIds[i] = 0;
        }

        addGiftQuantity(1, 1);
        addGiftQuantity(2, 0);
        addGiftQuantity(3, 0);
        addGiftQuantity(4, 0);
        addGiftQuantity(5, 0);
    }

    /// <summary>
    /// Adds num to a gift's count, or creates the record with num. Records stay even when the count
    /// is 0, unlike inventory records.
    /// </summary>
    public void addGiftQuantity(int id, int num = 1)
    {
        var gq = giftQuantities.Find(x => x.id == id);
        if (gq == null)
        {
            GiftQuantity newQuantity = new GiftQuantity();
            newQuantity.id = id;
            newQuantity.num = num;
            giftQuantities.Add(newQuantity);
        }
        else
        {
            gq.num += num;
        }
    }

    /// <summary>
    /// Adds num to an item's count, or creates the record. An existing record that drops to 0 or
    /// below is removed, so getInventoryQuantity then returns 0.
    /// </summary>
    public void addInventoryQuantity(int id, int num = 1)
    {
        var iq = inventoryQuantities.Find(x => x.id == id);
        if (iq == null)
        {
            InventoryQuantity newQuantity = new InventoryQuantity();
            newQuantity.id = id;
            newQuantity.num = num;
            inventoryQuantities.Add(newQuantity);
        }
        else
        {
            iq.num += num;
            if (iq.num <= 0)
            {
                inventoryQuantities.RemoveAll(x => x.id == id);
            }
        }
    }
    #region Equip

    /// <summary>
    /// Moves one of an item from stock into its equipment slot, returning any item already in that
    /// slot to stock, and saves.
    /// </summary>
    public void equipItem(int equipId)
    {
        var item = SingletonMono<DataManager>.GetInstance().inventoryInfos.Find(x => x.id == equipId);
        int index;
        // Slot mapping: typeIds 1–3 go to slot 0, typeId 4 to slot 1, and typeIds 5 and above to
        // typeId − 3, so 5 goes to 2 and 6 to 3.
        if (item.typeId <= 3)
        {
            index = 0;
        }
        else if (item.typeId <= 4)
        {
            index = 1;
        }
        else
        {
            index = item.typeId - 3;
        }
        Debug.Log(index);
        if (gameData.equipIds[index] != 0)
        {
            addInventoryQuantity(gameData.equipIds[index], 1);
        }
        // Taking the last one of an item removes its stock record.
        addInventoryQuantity(equipId, -1);

        gameData.equipIds[index] = equipId;
        // For a weapon, the first player's weaponId and weaponType are updated too, because the
        // stat methods read the weapon from there.
        if (item.type == "weapon")
        {
            playerInfos[0].weaponId = equipId;
            playerInfos[0].weaponType = item.typeId;
        }
        saveGame();
    }

    /// <summary>
    /// gridIndex is a slot index using the same numbering as equipItem. The item goes back to stock
    /// and the slot becomes 0.
    /// </summary>
    public void unequipItem(int gridIndex)
    {
        if (gameData.equipIds[gridIndex] != 0)
        {
            addInventoryQuantity(gameData.equipIds[gridIndex], 1);
        }
        gameData.equipIds[gridIndex] = 0;
        saveGame();
    }

    #endregion
    /// <summary>
    /// Copies every field into gameData, then writes the whole save.
    /// </summary>
    public void saveGame()
    {
        gameData.giftQuantities = giftQuantities;
        gameData.unlockLevel = unlockLevel;
        gameData.inventoryQuantities = inventoryQuantities;
        gameData.money = money;
        gameData.persons = playerInfos;
        // The dictionary is rebuilt from scratch as id/num records, so weapons removed from
        // weaponBulletCount also leave the save.
        gameData.weaponBulletCount = new List<WeaponBulletCount>();
        gameData.extraExpTurn = extraExpTurn;
        foreach (var wb in weaponBulletCount.Keys)
        {
            var w = new WeaponBulletCount();
            w.id = wb;
            w.num = weaponBulletCount[wb];
            gameData.weaponBulletCount.Add(w);
        }
        save.datas[save.currentIndex] = gameData;
        save.saveToLocal();
    }

    /// <summary>
    /// Only inventoryInfos is cleared first. Each call appends the catalog's enemies, roles, gifts
    /// and buffs again, and achievements are replaced.
    /// </summary>
    public void readItems()
    {
        Inventory inventory = LoadJson.LoadJsonFromFile<Inventory>("inventory");
        inventoryInfos.Clear();

        foreach (var ii in inventory.items)
        {
            inventoryInfos.Add(ii);
        }
        foreach (var ii in inventory.enemies)
        {
            enemyInfos.Add(ii);
        }
        foreach (var ii in inventory.roles)
        {
            roles.Add(ii);
        }
        foreach (var ii in inventory.gifts)
        {
            gifts.Add(ii);
        }
        foreach (var ii in inventory.buffs)
        {
            buffs.Add(ii);
        }
        acheivements = inventory.achievements;

    }

    /// <summary>
    /// For example, dex 2 with no maxAp equipment gives 6 + floor(2 × 0.5) = 7.
    /// </summary>
    public int calculateMaxAp(PlayerInfo info)
    {
        return 6 + calculateStatStat(info, "dex") + calculateEuipStat(info, "maxAp") ;
    }

    /// <summary>
    /// Attack adds gift atk, baseAtk, str × (1 + strIncreseRate), the weapon's value plus its
    /// enhance, atk equipment, and the hp-to-atk gift. The caculateGiftStat call also writes
    /// info.atk as a side effect.
    /// </summary>
    public int calculateAtk(PlayerInfo info)
    {
        return  caculateGiftStat(info, "atk") + info.baseAtk +  calculateStatStat(info, "str") + calculateEuipStat(info, "atk") + caculateTranformAtk(info) ;
    }

    /// <summary>
    /// Sums ceil(value × count) for the gift with this statName matching the first player's weapon
    /// type. For example, vitIncreseExtra with value 1 and count 2 gives 2, which raises the vit
    /// multiplier from 3 to 5. It returns 0 when that weapon is not in the catalog.
    /// </summary>
    public int caculateGiftValue(string statName = "vitIncreseExtra")
    {
        int result = 0;
        var weapon = inventoryInfos.Find(x => x.id == playerInfos[0].weaponId);
        if (weapon == null) return 0;
        var gift = gifts.Find(x => x.statName == statName && x.gunType == weapon.typeId);
        foreach (var qt in giftQuantities)
        {
            if (gift != null)
            {
                if (qt.id == gift.id)
                {
                    result += Mathf.CeilToInt(gift.value * qt.num);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Converts a percentage of info.maxHp into attack: ceil(maxHp × value × count / 100). For
    /// example, maxHp 32 with value 10 and count 1 gives ceil(3.2) = 4. The weapon is read from the
    /// first player, not from info.
    /// </summary>
    public int caculateTranformAtk(PlayerInfo info,string statName = "hpToAtk")
    {
        int result = 0;
        int maxhp = info.maxHp;
        
        var weapon = inventoryInfos.Find(x => x.id == playerInfos[0].weaponId);
        if (weapon == null) return 0;
        var gift = gifts.Find(x => x.statName == statName && x.gunType == weapon.typeId);
        foreach (var qt in giftQuantities)
        {
            if (gift != null)
            {
                if (qt.id == gift.id)
                {
                    result += Mathf.CeilToInt(maxhp * gift.value * qt.num*0.01f);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes each owned gift matching the first player's weapon type, or with gunType 0, into a
    /// field named by its statName. "global" gifts go to gameData and the rest go to info, with
    /// exceptions skipped. Each write sets the field to count × value, so two gifts on one stat
    /// keep only the later one. The return value stays 0.
    /// </summary>
    public int applyGiftStat(PlayerInfo info, string statName = "")
    {
        int result = 0;
        info.vitIncreseExtra = 0;
        info.backDamageRate = 0;
        var weapon = inventoryInfos.Find(x => x.id == info.weaponId);
        if (weapon == null)
        {
            return 0;
        }
        foreach (var qt in giftQuantities)
        {
            var gift = gifts.Find(x => x.id == qt.id);
            if (gift == null)
            {
                continue;
            }
            if (gift.gunType == weapon.typeId || gift.gunType == 0)
            {
                try
                {
                    if (gift.type == "global")
                    {
                        gameData[gift.statName] = 0;
                        gameData[gift.statName] = (int)gameData[gift.statName] + qt.num * gift.value;
                    }
                    else
                    {
                        // atk and maxHp are left out here because calculateAtk and calculateMaxHp
                        // add them through caculateGiftStat.
                        if(gift.statName == "atk"||gift.statName == "maxHp")
                        {
                            continue;
                        }
                        info[gift.statName] = 0;
                        info[gift.statName] = (int)info[gift.statName] + qt.num * gift.value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the sum of value × count over owned gifts that match info's weapon type (or have
    /// gunType 0) and, when statName is given, that stat name. Each match is also written into the
    /// matching field of info. info.atk and backDamageRate are set to 0 first, and 0 is returned
    /// when no weapon is equipped.
    /// </summary>
    public int caculateGiftStat(PlayerInfo info, string statName = "")
    {
        int result = 0;
        info.atk = 0;
        info.backDamageRate = 0;
        if(info.weaponId == 0)
        {
            return 0;
        }
        var weapon = inventoryInfos.Find(x => x.id == info.weaponId);
        foreach (var qt in giftQuantities)
        {
            var gift = gifts.Find(x => x.id == qt.id);
            if (gift == null)
            {
                continue;
            }
            if (gift.gunType == weapon.typeId || gift.gunType == 0)
            {
                if (statName != "")
                {
                    if (gift.statName == statName)
                    {
                        try
                        {
                            info[statName] = 0;
                            info[statName] = (int)info[statName] + qt.num * gift.value;
                            result += gift.value * qt.num;
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e.Message);
                        }
                    }
                }
                else
                {
                    try
                    {
                        info[gift.statName] = 0;
                        info[gift.statName] = (int)info[gift.statName] + qt.num * gift.value;
                        result += gift.value * qt.num;
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a copy of the slot array, so changes to the list do not reach gameData.
    /// </summary>
    public List<int> getEquipIds()
    {
        List<int> equipIds = new List<int>();
        for (int i = 0; i < gameData.equipIds.Length; i++)
        {
            equipIds.Add(gameData.equipIds[i]);
        }

        return equipIds;
    }

    public List<int> getEquipTypeIds()
    {
        List<int> typeIds = new List<int>();
        typeIds.Add(1);
        typeIds.Add(2);
        typeIds.Add(3);
        typeIds.Add(4);
        typeIds.Add(5);
        typeIds.Add(6);
        return typeIds;
    }

    public int caculatePushDistance(PlayerInfo info)
    {

        return calculateEuipStat(info, "pushDistance");
    }

    public int caculateCritical(PlayerInfo info)
    {
        // For example, luk 2 with no gifts or equipment gives 2 × (1 + 0) = 2.
        return calculateStatStat(info, "luk") + calculateEuipStat(info, "criticalRate")+ caculateGiftStat(info,"criticalRate");
    }
    public int caculateCriticalDamage(PlayerInfo info)
    {
        // Critical damage starts at 200 and adds equipment and gift criticalDamageRate.
        return 200 + calculateEuipStat(info, "criticalDamageRate")+caculateGiftStat(info,"criticalDamageRate");
    }

    public int caculateFarDisCritical(PlayerInfo info){
        Debug.Log("crit2");
        Debug.Log(caculateGiftStat(info,"distanCriticalRate"));
        return caculateGiftStat(info,"distanCriticalRate");
    }
    /// <summary>
    /// Turns a base stat into its contribution: str × (1 + strIncreseRate), vit × (3 +
    /// vitIncreseExtra gift), floor(dex × 0.5) and luk × (1 + lukIncreseRate gift). Any other name
    /// gives 0.
    /// </summary>
    private int calculateStatStat(PlayerInfo info, string statName)
    {
        if (statName == "str")
        {
            return info.str*(1 + info.strIncreseRate);
        }
        else if (statName == "vit")
        {
            int vitExtra = caculateGiftValue("vitIncreseExtra");
            return info.vit * (3 + vitExtra);
        }
        else if (statName == "dex")
        {
            return Mathf.FloorToInt(info.dex * 0.5f);
        }
        else if (statName == "luk")
        {
            int lukRate = caculateGiftValue("lukIncreseRate");
            return info.luk * (1+lukRate);

        }
        return 0;
    }
    /// <summary>
    /// HP is 8 plus gift maxHp, vit × 3 or more, maxHp equipment, and the enhance bonus of slots 2
    /// and 3.
    /// </summary>
    public int calculateMaxHp(PlayerInfo info)
    {
        return 8 + caculateGiftStat(info,"maxHp")+ calculateStatStat(info, "vit") + calculateEuipStat(info, "maxHp")  + calcualteEnhanceStat() ;
    }
    /// <summary>
    /// This is 40 × 1.2^(level − 1), truncated: level 1 needs 40, level 2 needs 48 and level 3
    /// needs 57 (from 57.6).
    /// </summary>
    public int calculateMaxExp(int level)
    {
        return (int)(40 * Mathf.Pow(1.2f , level - 1));
    }

    /// <summary>
    /// Only slots 2 and 3 (typeIds 5 and 6 in equipItem) add enhance count × level × 4, so equipIds
    /// needs at least four entries.
    /// </summary>
    public int calcualteEnhanceStat(){
        var eIds = getEquipIds();
        int result = 0;
        if(eIds[2]!=0){
            var equip1 = inventoryInfos.Find(x=>x.id == eIds[2]);
            result+= calculateEnhanceValue(equip1,4);
        }
        if(eIds[3]!=0){
            var equip2 = inventoryInfos.Find(x=>x.id == eIds[3]);
            result+= calculateEnhanceValue(equip2,4);
        }
        return result;
    }
    /// <summary>
    /// For "atk", the equipped weapon adds its value plus enhance count × level × 4. For every
    /// stat, equipped items with typeId above 4 whose statName matches add their value, so slot 0
    /// and 1 items count only through the weapon branch.
    /// </summary>
    private int calculateEuipStat(PlayerInfo info, string statName)
    {
        int result = 0;
        var weapon = inventoryInfos.Find(x => x.id == info.weaponId);
        if (weapon != null && statName=="atk")
        {
            result += weapon.value;
            var enhance = gameData.enhanceQuantities.Find(x => x.id == info.weaponId);
            if (enhance != null)
            {
                result += enhance.num * weapon.level * 4;
            }
        }
        foreach (var eid in gameData.equipIds)
        {
            var it = inventoryInfos.Find(x => x.id ==eid);
            if (it != null)
            {
                if (it.type == "equip" || it.type == "weapon")
                {
                    if (it.statName == statName && it.typeId > 4)
                    {
                        result += it.value;
                    }
                }
            }
        }
        return result;
    }

    public int getInventoryQuantity(int id)
    {
        var iq = inventoryQuantities.Find(x => x.id == id);
        if (iq != null)
        {
            return iq.num;
        }
        return 0;
    }
    /// <summary>
    /// For example, an item of level 3 enhanced twice gives 2 × 3 × 4 = 24. An item with no enhance
    /// record gives 0.
    /// </summary>
    public int calculateEnhanceValue(InventoryItem item, int valPerLevel = 4)
    {
        int result = 0;
        var enhance = gameData.enhanceQuantities.Find(x => x.id == item.id);
        if (enhance != null)
        {
            result += enhance.num * item.level * valPerLevel;
        }
        return result;
    }

    /// <summary>
    /// Raises the progress of achievement id by num, making its record on first use. It is written
    /// by the next saveGame.
    /// </summary>
    public void addAchieveStep(int id, int num = 1)
    {
        var aq = gameData.achieveQt.Find(x => x.id == id);
        if (aq == null)
        {
            aq = new AchievementQuantity();
            aq.id = id;
            gameData.achieveQt.Add(aq);
        }
        aq.step += num;
    }

    /// <summary>
    /// Adds experience to the first player, levelling up as many times as it covers, refreshes the
    /// main-menu status or the battle exp bar, saves, and reports whether any level was gained.
    /// </summary>
    public bool addExp(int value, bool showTip = false)
    {
        var playerInfo = playerInfos[0];
        var sumExp = playerInfo.exp + value;
        playerInfo.maxExp = (int)(40 * Mathf.Pow(1.2f, playerInfo.level - 1));
        var levelUp = false;
        // A level needs more than maxExp. For example, level 1 with 30 exp gaining 20 gives a sum
        // of 50 > 40, so the player reaches level 2 with 10 exp; a sum of exactly 40 stays at
        // level 1. levelUp raises maxExp on the same object, so the loop compares against the new
        // level's cost.
        while (sumExp > playerInfo.maxExp)
        {
            sumExp -= playerInfo.maxExp;
            this.levelUp();
            levelUp = true;
        }

        playerInfos[0].level = playerInfo.level;
        playerInfos[0].exp = sumExp;
        if (!showTip)
        {

            SingletonMono<MainUI>.GetInstance().setStatus();
        }
        else
        {
            UIManager.instance.playerExpBar.TweenValue(sumExp, 0.3f);
        }
        SingletonMono<DataManager>.GetInstance().saveGame();
        return levelUp;
    }

    /// <summary>
    /// Each level gives 2 stat points and 1 gift point.
    /// </summary>
    public void levelUp()
    {
        playerInfos[0].level = playerInfos[0].level + 1;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].statPoint += 2;
        SingletonMono<DataManager>.GetInstance().playerInfos[0].giftPoint += 1;
        //增加升级所需经验
        playerInfos[0].maxExp = (int)(40 * Mathf.Pow(1.2f, playerInfos[0].level - 1));
    }

}
