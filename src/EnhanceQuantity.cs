/*
 * Serializable pair of an enhance id and a count, convertible to JSON.
 */
using UnityEngine;
using System;
[Serializable]
public class EnhanceQuantity
{
    public int id;
    public int num;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
