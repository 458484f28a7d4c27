using UnityEngine;

public class ColliderCell : MonoBehaviour
{
    // Start is called before the first frame update

    void Start()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Piece"))
        {
            // The tile cleared is this cell's own truncated position, the one the list removal matches.
            Vector3Int pos = new Vector3Int((int)transform.position.x, (int)transform.position.y, 0);
            GameManager.instance.obstacleList.RemoveAll(e => {
                return e.transform.position == transform.position;
            });
            Destroy(gameObject);
            UIManager.instance.showTip("二次伤害",2);
            // Deals a flat 10 hp, then clears the tile before rebuilding the A* grid.
            col.GetComponent<Piece>().changeHp(-10);
            GameManager.instance.colliderTilemap.SetTile(pos, null);
            SingletonMono<AStarGrid>.GetInstance().BuildGrid();
            return;
        }
    }
}
