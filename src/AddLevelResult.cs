/*
 * JSON reply for adding a level, with code, id and a list of LocalServerMap entries, each pairing
 * a localId with an id.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddLevelResult
{
    public int code;

    public int id;

    public List<LocalServerMap> idMaps = new List<LocalServerMap>();
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
