/*
 * Static helper that parses a JSON string into a PlayerInfo.
 */
using UnityEngine;

public static  class JsonTool 
{
    public static PlayerInfo PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<PlayerInfo>(jsonString);
    }

}
