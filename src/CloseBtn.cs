using UnityEngine;

public class CloseBtn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

   /// <summary>
   /// Hides the direct parent, so the button must sit right under its panel.
   /// </summary>
   public void closePanel()
    {
        this.transform.parent.gameObject.SetActive(false);
    }
}
