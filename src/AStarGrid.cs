using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The board as A* nodes: one Node per cell of the gridSizeX by gridSizeY board from (0,0), solid
/// where collidableMap has a tile. BuildGrid runs again whenever an obstacle tile is cleared.
/// </summary>
public class AStarGrid : SingletonMono<AStarGrid>
{
    public Tilemap collidableMap;
    public int gridSizeX = 16;
    public int gridSizeY = 12;
    public Node[,] grid;

    public void BuildGrid()
    {
        grid = new Node[gridSizeX, gridSizeY];
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                bool solid = collidableMap != null && collidableMap.GetTile(new Vector3Int(x, y, 0)) != null;
                grid[x, y] = new Node(solid, x, y);
            }
        }
    }

    /// <summary>The node of a cell, or null outside the board.</summary>
    public Node GetNode(int x, int y)
    {
        if (grid == null) BuildGrid();
        return x >= 0 && y >= 0 && x < gridSizeX && y < gridSizeY ? grid[x, y] : null;
    }

    /// <summary>The node of the cell holding a world position (cells are 1x1 from the origin).</summary>
    public Node NodeFromWorldPoint(Vector2 pos)
    {
        return GetNode((int)System.Math.Round(pos.x), (int)System.Math.Round(pos.y));
    }
}
