/*
 * Holds a list of dialogue Content lines, parsed from and written to JSON with JsonUtility and
 * stored in PlayerPrefs under the key "PlayerInfo".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Conversation
{
    public  List<Content> content;
   
  

    public static Conversation PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<Conversation>(jsonString);
    }
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
    public void saveToLocal()
    {
        PlayerPrefs.SetString("PlayerInfo", ToJson());
        Debug.Log("~~~~~~~~~~ saveToLocal " + ToJson());
    }

    public string GetJsonStringFromLocal()
    {
        // When the key is absent, this object's JSON is stored first and then returned; otherwise
        // the previously saved string comes back unchanged.
        if (!PlayerPrefs.HasKey("PlayerInfo"))
        {
            PlayerPrefs.SetString("PlayerInfo", ToJson());
            Debug.Log("~~~~~~~~~~ GetJsonStringFromLocal " + ToJson());
        }
        return PlayerPrefs.GetString("PlayerInfo");
    }

}
