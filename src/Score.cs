/*
 * Serializable score entry with name, weapon id, level label and score.
 */
using System;
using UnityEngine;

[Serializable]
public class Score
{
    public int id;
    public string name;
    public int weapon_id;
    public string level;
    public int score;
}
