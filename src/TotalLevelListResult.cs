/*
 * Reply of the levellist request in LevelListWindow: data fills one page and total_page sets the
 * page count. Field names must match the JSON keys for JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;

public class TotalLevelListResult
{
    public int code;
    public List<TotalLevelDetailItem> data;
    public int count;
    public int total_page;

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
