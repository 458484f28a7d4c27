using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The editor's local maps and levels, kept as LevelData.json in the data folder.
/// </summary>
[Serializable]
public class LevelData
{
    public List<LevelDetailItem> maps = new List<LevelDetailItem>();
    public List<TotalLevelDetailItem> levels = new List<TotalLevelDetailItem>();

    public static string JsonPath()
    {
        return Path.Combine(Application.persistentDataPath, "LevelData.json");
    }

    /// <summary>The file's maps and levels; none when there is no file yet.</summary>
    public static LevelData Load()
    {
        return File.Exists(JsonPath()) ? JsonUtility.FromJson<LevelData>(File.ReadAllText(JsonPath())) ?? new LevelData() : new LevelData();
    }

    /// <summary>
    /// One past the largest local id of any map or level, so local ids never repeat and a newer
    /// one is always larger (the lists show newest first by localId).
    /// </summary>
    public int createLocalId()
    {
        int max = 0;
        foreach (var map in maps) max = Math.Max(max, map.localId);
        foreach (var level in levels) max = Math.Max(max, level.localId);
        return max + 1;
    }

    public void addLevel(TotalLevelDetailItem level)
    {
        levels.Add(level);
        saveToLocal();
    }

    public void saveToLocal()
    {
        File.WriteAllText(JsonPath(), JsonUtility.ToJson(this));
        Debug.Log("关卡已保存");
    }
}
