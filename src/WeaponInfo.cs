using System;

/// <summary>
/// The weapon a Piece holds, copied from its InventoryItem by Piece.setWeapon.
/// </summary>
[Serializable]
public class WeaponInfo
{
    public int id;
    public int atk;
    public int apCost;
    public float hitRate;
    public int bulletCount;
    public int typeId;
}
