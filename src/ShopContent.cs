using UnityEngine;

public class ShopContent : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void refreshItems()
    {
        
    }
   
    
}
