/*
 * JSON shape with a code and a single LevelDetailItem, read and written through JsonUtility.
 */
using UnityEngine;

public class MapResult
{
    public int code;
    public LevelDetailItem data;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
