/*
 * Serializable buff definition holding id, display text, type, affected stat name and amount.
 */
using System;
using UnityEngine;


[Serializable]
public class Buff
{
    public int id;
    public string name;
    public string desc;
    public string type;
    public string statName;
    public int value;
}
