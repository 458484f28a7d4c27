/*
 * Serializable enemy stats: ranges, strength and vitality increase values, hp, attack and AP.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyInfo
{
    public int id;
    public int attackRange;
    public int moveRange;
    public int strIncrese;
    public int vitIncrese;
    public int hp;
    public int atk;
    public int ap;
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
