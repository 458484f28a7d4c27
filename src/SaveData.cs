/*
 * Top-level save holding a list of GameData records with a currentIndex, plus unlocked weapon ids,
 * tutorial and sound flags, and used codes. saveToLocal writes the whole object as JSON to
 * Save.json in the persistent data folder. The indexer reads or writes fields by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class SaveData
{
    public List<GameData> datas = new List<GameData>();
    public int currentIndex;
    public List<int> unlockWeaponId = new List<int>();
    public int showTutorial = 1;
    public int enableSound = 1;
    public List<string> useCodes = new List<string>();
    public GameData PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<GameData>(jsonString);

    }

    public bool checkExistFile()
    {


        return File.Exists(JsonPath());
    }

    public object this[string propertyName]
    {
        get { return this.GetType().GetField(propertyName).GetValue(this); }
        set { this.GetType().GetField(propertyName).SetValue(this, value); }
    }

    string JsonPath()
    {
        return Path.Combine(Application.persistentDataPath, "Save.json");
    }

    /// <summary>
    /// Creates the file when it is missing, then overwrites it entirely, so every GameData in datas
    /// is rewritten on each save.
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

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

}
