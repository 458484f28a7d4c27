/*
 * Serializable pair of an inventory item id and a count, convertible to JSON.
 */
using UnityEngine;
using System;

[Serializable]
public class InventoryQuantity
{
    public int id;
    public int num;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
