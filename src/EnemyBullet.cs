/*
 * Drives an enemy projectile's trigger hits. On an obstacle it removes the obstacle from
 * GameManager's list, the collider tilemap and the scene, then rebuilds the A* grid. On a player
 * piece it deals damage and may knock the piece back from sender. lookAt rotates the bullet about
 * z toward a target.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    public Piece sender;
    public int damage = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Obstacle"))
        {
            // The obstacle's position is truncated to whole numbers to get its tile cell, and list
            // entries are matched against those same whole x and y values.
            Vector3Int gridPosition = new Vector3Int((int)col.transform.position.x,
                    (int)col.transform.position.y, 0);
            SingletonMono<GameManager>.GetInstance().obstacleList.RemoveAll(e => e.transform.position.x == gridPosition.x && e.transform.position.y == gridPosition.y);
            Destroy(this.gameObject);
            Destroy(col.gameObject);
            GameManager.instance.colliderTilemap.SetTile(gridPosition, null);
            SingletonMono<AStarGrid>.GetInstance().BuildGrid();
        }
        if (col.CompareTag("Player"))
        {
            Piece p =  col.gameObject.GetComponent<Piece>();
            Destroy(this.gameObject);
            p.takenDamage(damage);
            // Random.Range(1,100) with ints returns 1 to 99, so beatBackRate acts as a percentage.
            // For example, 30 triggers on rolls 1–29.
            if(Random.Range(1,100) < p.beatBackRate){
                p.farDistanceAttack(p.gameObject,sender.gameObject,0.6f);
            }
        }
    }
    public void lookAt(Transform target)
    {
        Vector3 aim = target.position;
        aim.x -= transform.position.x;
        aim.y -= transform.position.y;

        float angleOffset = 0;
        float rotateZ = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg;      // 转换为角度
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotateZ + angleOffset));
    }
}
