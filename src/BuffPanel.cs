/*
 * Lists the viewed piece's buffs as name and count rows. initText collects the Text rows under
 * buffContent once, and updateUI hides them all and then fills one row per entry in
 * viewPiece.buffQuantities.
 */
using UnityEngine;
using UnityEngine.UI;
public class BuffPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject currentEquipContent;
    [SerializeField]
    private GameObject allEquipContent;
    [SerializeField]
    private InventoryGrid[] currentEquipGrids;
    [SerializeField]
    private InventoryGrid[] allEquipGrids;
    public GameObject buffContent;
    public Text[] contentTexts;
    // Start is called before the first frame update
    void Start()
    {
    }
    public void initText()
    {
        // GetComponentsInChildren skips inactive objects by default, so this must run while the
        // rows are active, before updateUI first hides them.
        contentTexts = buffContent.GetComponentsInChildren<Text>();
    }
    public void updateUI()
    {
        if (GameManager.instance.viewPiece == null)
        {
            return;
        }
        foreach (Text c in contentTexts)
        {
            c.gameObject.SetActive(false);
        }
        int index = 0;
        // Each entry needs an id that exists in the buffs list, or Find returns null, and a free
        // row: more entries than rows index past contentTexts.
        foreach (var item in GameManager.instance.viewPiece.buffQuantities)
        {
            var buff = SingletonMono<DataManager>.GetInstance().buffs.Find(x => x.id == item.id);
            contentTexts[index].gameObject.SetActive(true);
            contentTexts[index].text = buff.name + "  " + item.num;
            index++;
        }
    }

}
