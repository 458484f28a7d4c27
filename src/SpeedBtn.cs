using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpeedBtn : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// While the button is held, game time runs four times faster. Releasing it puts the speed back
    /// to normal.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Time.timeScale = 4.0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Time.timeScale = 1.0f;
    }
    

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
