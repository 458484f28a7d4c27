/*
 * Serializable dialogue line with speaker, image, text, trigger event and position; nextId names
 * the following line.
 */
using System;
using UnityEngine;

[Serializable]
public class Content
{
    public int id;
    public string peopleName;
    public string img;
    public string text;
    public string trigger_event;
    public int nextId;
    public string pos;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
