/*
 * JSON shape with a code and an id, read and written through JsonUtility.
 */
using UnityEngine;

public class AddMapResult
{
    public int code;

    public int id;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
