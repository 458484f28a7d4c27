using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level made in the editor: a named list of map ids. index is the row it was shown in.
/// </summary>
[Serializable]
public class TotalLevelDetailItem
{
    public int id;
    public int localId;
    public string name;
    public string author;
    public int like_count;
    public List<int> mapIds = new List<int>();
    public int index;

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
