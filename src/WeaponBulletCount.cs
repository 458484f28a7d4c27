/*
 * Serializable pair of a weapon id and its bullet count, convertible to JSON.
 */
using UnityEngine;
using System;

[Serializable]
public class WeaponBulletCount
{
    public int id;
    public int num;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
