/*
 * Turns a left click on the map into a move order for the selected player piece. Start maps each
 * tile to its TileData. Update reads the clicked tile and, if it is walkable, gets a path from
 * AStarPathfinding and passes it to Piece.Move.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class Node
{
    public bool isSolid;
    public int posX;
    public int posY;
    public int gCost;
    public int hCost;

    public Node parent;
    /// <summary>
    /// Total estimated cost; for gCost 3 and hCost 5 it is 8.
    /// </summary>
    public int fCost
    {
        get
        {
            return (this.gCost + this.hCost);
        }
    }

    public Node(bool solid, int x, int y)
    {
        isSolid = solid;
        posX = x;
        posY = y;
    }

    public string toString()
    {
        return "x：" + posX.ToString() + "-y:" + posY.ToString();
    }
}
[CreateAssetMenu(menuName = "Data/Tile Data")]
public class TileData : ScriptableObject
{
    public List<TileBase> tiles;
    public bool plowable;
    public bool walkable;
}

public class TilemapClick : SingletonMono<TilemapClick>
{
    [SerializeField]
    private List<TileData> tileDatas;
    public TileBase redCell;
    public TileBase greenCell;
    public TileBase yellowCell;
    public List<TileBase> obstacleCells;
    public Dictionary<TileBase, TileData> dataFromTiles;
    public Tilemap coverTilemap;
    public Tilemap dangerTilemap;
    public Tilemap groundTileMap;
    public Tilemap environtmentTileMap;
    public List<Tilemap> eviromentTilemaps;
    void Start()
    {
        dataFromTiles = new Dictionary<TileBase, TileData>();
        foreach(var tileData in tileDatas)
        {
            foreach(var tile in tileData.tiles)
            {
                // Add throws on a repeated tile, so each tile may be listed only once across all
                // TileData entries.
                dataFromTiles.Add(tile, tileData);
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Clicks on FairyGUI interface elements are ignored, so UI taps do not also move a
            // piece.
            if (FairyGUI.Stage.isTouchOnUI)
            {
                return;
            }

            Vector3Int gridPos = GetGridPosition(Input.mousePosition);
            if (GameManager.instance.selected.gameObject)
            {
                Vector2 currentGridPos = new Vector2(gridPos.x, gridPos.y);
                var target = GetTileBase(Input.mousePosition);
                //移动逻辑
                var piece = GameManager.instance.selected.GetComponent<Piece>();
                // Only pieces of the player type take move orders.
                if (piece.playerType != PlayerType.Player)
                {
                    return;
                }
                // An empty cell gives a null tile and nothing happens; any other tile must be
                // registered in dataFromTiles or the indexer throws.
                if (target != null && dataFromTiles[target].walkable)
                {
                    var pathList=SingletonMono<AStarPathfinding>.GetInstance().FindPath(GameManager.instance.selected.transform.position, currentGridPos);
                    // With no path steps the piece stays put.
                    if (pathList.Count <= 0 )
                    {
                        return;
                    }
                    
                    piece.Move(pathList);
                }
            }
        }
    }
    public Vector3Int GetGridPosition(Vector2 pos, bool mousePos = false)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Finds the ray distance that reaches the z = 0 plane: with the camera at z = -10 looking
        // along +z, the distance is 10.
        Vector3 mouseWorldPos = ray.GetPoint(-ray.origin.z / ray.direction.z);
        return GameManager.instance.tilemap.WorldToCell(mouseWorldPos);
    }
    public TileBase GetTileBase(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 mouseWorldPos = ray.GetPoint(-ray.origin.z / ray.direction.z);
        Vector3Int grid = GameManager.instance.coverTilemap.WorldToCell(mouseWorldPos);
        var coverTile = GameManager.instance.coverTilemap.GetTile(grid);
        // A tile on the cover tilemap takes precedence over the ground tile beneath it.
        if (coverTile)
        {

            var walkable = dataFromTiles[coverTile].walkable;
            Debug.Log("walkable:"+walkable.ToString());
            return coverTile;
            
        }
        
        Vector3Int groundCell = GameManager.instance.tilemap.WorldToCell(mouseWorldPos);
        var tile = GameManager.instance.tilemap.GetTile(groundCell);
        if (tile)
        {
       
            var walkable = dataFromTiles[tile].walkable;
            Debug.Log("walkable:" + walkable.ToString());
        }
        return tile;
    }
}
