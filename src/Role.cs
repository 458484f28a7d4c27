/*
 * Serializable role record with name, description and gift quantities; ToString prints it as JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
[Serializable]
public class Role
{
    public int id;
    public string name;
    public string desc;
    public  List<GiftQuantity> giftQuantitys;
    public override string ToString()
    {

        return JsonUtility.ToJson(this);
    }

}
