using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Serializable data container for character tile data
/// </summary>
[CreateAssetMenu(menuName = "Data/Character Tile Data")]
public class CharacterTileData : ScriptableObject
{
    public List<TileBase> tiles;
    public int healthMax;

    public int attackRange;
    /// <summary>
    /// Defaults below apply only to assets newly created from the Data/Character Tile Data menu.
    /// </summary>
    public int playerNumber; //1 or 2, matching characterPrefab_1 and characterPrefab_2 
    // Generic data 
    public string type = "mage";
    public int damage = 5;
    public int armor = 5;
    public int health = 10;
    public int moveRange = 3;
}
