/*
 * Shows equipment in UI grids. initGrid collects the InventoryGrid components under the two
 * content objects and must run before showPlayerEquipInfo. That method empties every current-equip
 * grid, then fills them in order with the catalog items for the player's equipIds.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

public class EquipPanel : MonoBehaviour
{
    [SerializeField]

    private GameObject currentEquipContent;
    [SerializeField]
    private GameObject allEquipContent;
    [SerializeField]
    private InventoryGrid[] currentEquipGrids;
    [SerializeField]
    private InventoryGrid[] allEquipGrids;
    public Text descText;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void initGrid()
    {
        currentEquipGrids = currentEquipContent.GetComponentsInChildren<InventoryGrid>();
        allEquipGrids = allEquipContent.GetComponentsInChildren<InventoryGrid>();
    }

    public void showPlayerEquipInfo(int id)
    {
        var playerInfo = GameManager.instance.dataManager.playerInfos.Find(x=>x.id == id);
        foreach (var ce in currentEquipGrids)
        {
            ce.setItem(null, 1);
        }
        if (playerInfo != null)
        {
            int cIndex = 0;
            foreach (var eid in playerInfo.equipIds)
            {
                var item = GameManager.instance.dataManager.inventoryInfos.Find(x => x.id == eid);
                if (item != null)
                {
                    // Found items are packed from grid 0; ids missing from the catalog are skipped
                    // without leaving a gap.
                    currentEquipGrids[cIndex].setItem(item, 1);
                    cIndex++;
                }
            }
            return;
        }
    }
}
