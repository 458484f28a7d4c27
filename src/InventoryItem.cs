/*
 * Serializable item record with weapon stats, price and level, plus two derived getters: IconId
 * picks the icon index and Level clamps the stored level.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItem
{
    public int id;
    public string name;
    public int quantity;
    public string icon;
    public string type;
    public string desc;
    public string statName;
    public int value;
    public int atk;
    public int apCost;
    public float hitRate;
    public int bulletCount;
    public int gunTypeId;
    public int typeId;
    public int range ;
    public int minrange;
    public int price;
    public int level;
    public int IconId
    {
        set {
           IconId = value;
        }
        get
        { 
            // A typeId of 3 or less is used directly; larger values fall back to the item id, so
            // typeId 7 with id 40 gives 40.
            if (typeId <= 3)
            {
                return typeId;
            }
            else
            {
                return id;
            }
        }
    }
    public int Level
    {

        get
        {
            // Stored levels above 4 read as 1, so 5 gives 1 and 3 gives 3.
            if (level > 4)
            {
                return 1;
            }
            else
            {
                return level;
               
            }
        }
    }
    public override string ToString()
    {

        return JsonUtility.ToJson(this);
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
