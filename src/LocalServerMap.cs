/*
 * Pairs a localId with an id; [Serializable] lets JsonUtility write it as an element of
 * AddLevelResult.idMaps.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalServerMap
{
    public int localId;
    public int id;

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
