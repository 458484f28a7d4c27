/*
 * Fires a bullet at whatever the player clicks: Start loads the prefab from Resources once, and
 * each left click that hits a collider spawns a bullet here.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ShootGame : MonoBehaviour
{
    private GameObject bullet;

    // Start is called before the first frame update
    void Start()
    {
        bullet = Resources.Load<GameObject>("bullet");
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfo))
            {
                GameObject newBullet = Object.Instantiate(bullet, transform.position, Quaternion.identity);
                var target = hitInfo.collider.gameObject;
                // Normalizing gives an impulse of 50 whatever the distance to the target; the
                // prefab must carry a Rigidbody.
                newBullet.GetComponent<Rigidbody>().AddForce((target.transform.position - transform.position).normalized*50f,ForceMode.Impulse);
                if (target.tag == "box1")
                {
                    Debug.Log("点到了，蓝方块");
                }

                
            }

        }
        
        
    }
}
