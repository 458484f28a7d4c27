/*
 * Serializable pair of a buff id and how many of that buff are held.
 */
using UnityEngine;

[System.Serializable]
public class BuffQuantity
{
    public int id;
    public int num;
}
