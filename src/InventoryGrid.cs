using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipment slot of EquipPanel and BuffPanel; its child Text shows the item's name and count.
/// </summary>
public class InventoryGrid : MonoBehaviour
{
    /// <summary>
    /// A null item empties the slot.
    /// </summary>
    public void setItem(InventoryItem item, int num)
    {
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            text.text = item == null ? "" : item.name + " x" + num;
        }
    }
}
