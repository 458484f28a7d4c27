/*
 * Serializable pair of a gift id and a count, convertible to JSON.
 */
using UnityEngine;
using System;
[Serializable]
public class GiftQuantity
{
    public int id;
    public int num;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
