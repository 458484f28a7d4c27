/*
 * Serializable gift definition whose serialized maxLevel is raised through the MaxLevel property.
 */
using UnityEngine;


using System;
using DG.Tweening;
[Serializable]
public class Gift
{
    public int id;
    public string name;
    public string desc;
    public string type;
    public string statName;
    public int value;
    public int maxLevel;
    public int costPoint;
    public int preId;
    public int gunType;
    public int MaxLevel
    {
        set { maxLevel = value; }
        // Gifts listed in breakThrounghGiftIds get one extra level, or two for id 23: a maxLevel
        // of 5 gives 7 for id 23 and 6 for the others.
        get {
            if (SingletonMono<DataManager>.GetInstance().gameData.breakThrounghGiftIds.Contains(id))
            {
                if (id == 23)
                {
                    return maxLevel + 2;
                }
                return maxLevel + 1;
            }
            else
            {
                return maxLevel;
            }
        }
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
