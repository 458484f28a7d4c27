/*
 * Serializable grid coordinate with an attached piece GameObject, convertible to JSON.
 */
using UnityEngine;

[System.Serializable]
public class Pos
{
    public int x; 
    public int y; 
    public GameObject piece;
    public string toJson ( )
    {
        return JsonUtility.ToJson(this);

    }
}
