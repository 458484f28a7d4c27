/*
 * Serializable character record: base stats, hp, experience, level, AP, weapon, gift points,
 * equipped ids, and bonus rates that default to 0 except luckIncreseRate. The string indexer reads
 * or writes any public field by name through reflection, and PaseJson returns a freshly parsed
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerInfo
{
    public int id;
    public int str;
    public int vit;
    public int dex;
    public int luk;
    public int statPoint;
    public int baseAtk;
    public int hp;
    public int maxHp;
    public int maxExp;
    public int exp;
    public int level;
    public int baseAp;
    public int weaponId; // 武器Id
    public int weaponType;
    public int giftPoint; //赠言点数
    public List<int> equipIds = new List<int>();
    public int atk;
    /*象征意义的属性*/
    public int luckIncreseRate = 1; //幸运增加几率的比率

    public int strIncreseRate ; //力量增加几率的比率
    public int vitIncreseExtra ;
    public int backDamageRate ;
    public int killRecoverAp ;
    public int breakRecoverAp ;
    public int notUseBulletRate ;
    public int moneyGetRate ;
    public int instantKillRate ;
    public int apCostReduce ;
    public int criticalRate ;
    public int pushDistance ;
    public int distanCriticalRate ;
    public int criticalDamageRate ;
    public PlayerInfo PaseJson(string jsonString)
    {
        return JsonUtility.FromJson<PlayerInfo>(jsonString);


    }





    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// An unknown name makes GetField return null and the access throw; assigned values must match
    /// the field's type.
    /// </summary>
    public object this[string propertyName]
    {
        get { return this.GetType().GetField(propertyName).GetValue(this); }
        set { this.GetType().GetField(propertyName).SetValue(this, value); }
    }


}
