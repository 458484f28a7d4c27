/*
 * Pooled explosion whose trigger clears obstacles and kills pieces. Each enable schedules recycle,
 * which turns the BoxCollider2D back on and hands the object to ObjectPool. An obstacle hit
 * removes the obstacle from the list, tilemap and scene, refunds breakRecoverAp to the first
 * player piece, rebuilds the A* grid, redraws attack range and adds 10 score. A piece hit shows
 * 999 and subtracts 999 hp.
 */
using UnityEngine;

public class ExplodeObj : MonoBehaviour
{
    void OnEnable()
    {
        // Returns the object to the pool one second after each time it is enabled, so a reused
        // explosion goes back again.
        Invoke("recycle", 1f);
    }

    private void recycle()
    {
        GetComponent<BoxCollider2D>().enabled = true;
        SingletonMono<ObjectPool>.GetInstance().CollectObject(this.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Obstacle"))
        {
            Vector3Int gridPosition = new Vector3Int((int)col.transform.position.x,
                (int)col.transform.position.y, 0);
            SingletonMono<GameManager>.GetInstance().obstacleList.RemoveAll(e => e.transform.position.x == gridPosition.x && e.transform.position.y == gridPosition.y);
            Destroy(this.gameObject);
            Destroy(col.gameObject);
            var piece = GameManager.instance.playerPiecs[0];
            // A breakRecoverAp of 0 passes the check and adds nothing.
            if(piece.breakRecoverAp >=0)
            {
                GameManager.instance.playerPiecs[0].apPoint += piece.breakRecoverAp;
                piece.updateUI();
            }
            GameManager.instance.colliderTilemap.SetTile(gridPosition, null);
            SingletonMono<AStarGrid>.GetInstance().BuildGrid();
            GameManager.instance.ShowAttackRange();
            GameManager.instance.addScore(10);
        }
        if (col.CompareTag("Piece"))
        {
            // The world position is converted to FairyGUI screen coordinates, and the damage text
            // is placed 60 units above it.
            var hitPos = FGuiUtility.WorldPositionToFGuiScreenPosition(col.transform.position);
            UIManager.instance.damageText.SetXY(hitPos.x,hitPos.y - 60);
            UIManager.instance.blinkDamage("999");
            col.GetComponent<Piece>().changeHp(-999);
        }
    }
}
