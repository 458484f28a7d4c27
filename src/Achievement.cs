using System;
using UnityEngine;

/// <summary>
/// Achievement definition: finished at completed_step, paying earn_moeny gold.
/// </summary>
[Serializable]
public class Achievement
{
    public int id;
    public string title;
    public string sub_title;
    public int completed_step;
    public int earn_moeny;

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
