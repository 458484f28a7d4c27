/*
 * Projectile that is aimed with lookAt and resolves its hit in OnTriggerEnter2D. An obstacle hit
 * removes the obstacle from GameManager's list, the tilemap and the A* grid, refunds AP to the
 * first player piece and adds 10 score. A piece hit shows damageText and may push the piece away
 * from the attacking piece. After a 0.2 s tween, the piece is either killed off-board or damaged.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Tilemaps;
public class Bullet : MonoBehaviour
{
    public string damageText;
    public int pushDistance;
    public int damage = 1;
    void Start()
    {
    }
    /// <summary>
    /// Rotates about z so the local x axis faces the target; a target offset of (1, 1) gives atan2
    /// 45 degrees.
    /// </summary>
    public void lookAt(Transform target)
    {
        Vector3 aim = target.position;
        aim.x = aim.x - gameObject.transform.position.x;
        aim.y = aim.y - gameObject.transform.position.y;
        float angleOffset = 0;
        float rotateZ = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg;
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotateZ + angleOffset));
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Obstacle"))
        {
            // Cell coordinates come from truncating the obstacle's position, so (3.0, 5.0) becomes
            // (3, 5); list entries with exactly that x and y are removed.
            Vector3Int pos = new Vector3Int((int)col.transform.position.x, (int)col.transform.position.y, 0);
            SingletonMono<GameManager>.GetInstance().obstacleList.RemoveAll(e => {
                return e.transform.position.x == pos.x && e.transform.position.y == pos.y;
            });
            // Destroy takes effect at the end of the frame, so the rest of this block still runs.
            Destroy(gameObject);
            Destroy(col.gameObject);
            var cp = GameManager.instance.playerPiecs[0];
            if (cp.breakRecoverAp >= 0)
            {
                GameManager.instance.playerPiecs[0].apPoint += cp.breakRecoverAp;
                cp.updateUI();
            }
            GameManager.instance.colliderTilemap.SetTile(pos, null);
            SingletonMono<AStarGrid>.GetInstance().BuildGrid();
            GameManager.instance.ShowAttackRange();
            GameManager.instance.addScore(10);
        }
        if (col.CompareTag("Piece"))
        {
            var posInCanvas = FGuiUtility.WorldPositionToFGuiScreenPosition(col.transform.position);
            UIManager.instance.damageText.SetXY(posInCanvas.x, posInCanvas.y - 60);
            UIManager.instance.blinkDamage(damageText);
            Destroy(gameObject);
                // The push direction is the unit vector from the attacker to the hit piece: an
                // attacker at (2, 2) and a target at (2, 5) give (0, 1), so the target tweens to
                // (2, 6).
                var vec = col.transform.position - GameManager.instance.attackingPiece.transform.position;
                vec = vec.normalized;
            //进行推击
        
            var oldPos = col.transform.position;
            // A push needs a positive pushDistance and at most 2000 hp; it moves by the normalized
            // vector whatever pushDistance's size.
            var newPos = pushDistance > 0 && col.GetComponent<Piece>().hp <= 2000 ? col.transform.position + vec : col.transform.position;

            col.transform.DOMove(newPos, 0.2f).OnComplete(() => {
                
                var p = col.transform.position;
                // The check uses the position after the tween, even with no push; landing outside
                // 0..maxX by 0..maxY removes 10000 hp instead of dealing damage.
                if (p.x < 0 || p.y < 0 || p.y > GameManager.instance.maxY || p.x > GameManager.instance.maxX)
                {
                    col.GetComponent<Piece>().changeHp(-10000);
                }
                else
                {
                    col.gameObject.GetComponent<Piece>().takenDamage(damage);
                   
                }
                GameManager.instance.ShowAttackRange();
            });

            col.gameObject.GetComponent<Piece>().moveTarget = GameManager.instance.selected;
        }
    }
   
}
