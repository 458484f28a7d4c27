/*
 * Ground map data: GroundItem cells with grid position, image and type, wrapped in Ground for
 * JsonUtility parsing, JSON output and PlayerPrefs storage. GroundType holds named constants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class GroundItem
{
    public int posX;
    public int posY;
    public string img;
    public int type;
    public override string ToString()
    {
        return "";

    }
}

[Serializable]
public class Ground
{
    public  List<GroundItem> content;



    public static Ground PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<Ground>(jsonString);
    }
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
    public void saveToLocal()
    {
        // Uses the PlayerPrefs key "PlayerInfo", the same key GetJsonStringFromLocal reads. That
        // method writes this object's JSON there only when the key is absent.
        PlayerPrefs.SetString("PlayerInfo", ToJson());
        Debug.Log("~~~~~~~~~~ saveToLocal " + ToJson());
    }

    public string GetJsonStringFromLocal()
    {
        if (!PlayerPrefs.HasKey("PlayerInfo"))
        {
            PlayerPrefs.SetString("PlayerInfo", ToJson());
            Debug.Log("~~~~~~~~~~ GetJsonStringFromLocal " + ToJson());
        }
        return PlayerPrefs.GetString("PlayerInfo");
    }

}
public class GroundType
{
    public const int PLAIN = 0;
    public const string MOUNTAIN= "moutain";
}
