/*
 * While a pointer is held down, shows the buff panel after refreshing its rows, and hides it again
 * on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BuffBtn : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        UIManager.instance.buffPanel.gameObject.SetActive(true);
        UIManager.instance.buffPanel.updateUI();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        UIManager.instance.buffPanel.gameObject.SetActive(false);
    }
    void Start()
    {
        
    }
}
