/*
 * JSON shape with a code and a list of LevelDetailItem, read and written through JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapListResult
{
    public int code;
    public List<LevelDetailItem> data;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
