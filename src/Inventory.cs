/*
 * Lists of item, role, gift, buff, enemy and achievement records plus dig ids, held in one
 * JsonUtility-serializable object. PaseJson parses it, and saveToLocal writes it to inventory.json
 * in the persistent data folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


[Serializable]
public class Inventory
{
    public List<InventoryItem> items;
    public List<int> digdeepIds;
    public List<Role> roles;        
    public List<Gift> gifts;
    public List<Buff> buffs;
    public List<EnemyInfo> enemies;
    public List<Achievement> achievements;
    public static Inventory PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<Inventory>(jsonString);
    }
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
    public void saveToLocal()
    {
     

        if (!File.Exists(JsonPath()))
        {
            
            File.Create(JsonPath()).Dispose();
        }
        File.WriteAllText(JsonPath(), ToJson());
        Debug.Log("保存成功");
    }
    string JsonPath()
    {
        // Logs the path on every call, and saveToLocal calls this up to three times per save.
        Debug.Log(Path.Combine(Application.persistentDataPath, "inventory" + ".json"));
        return Path.Combine(Application.persistentDataPath, "inventory" + ".json");
    }
}
