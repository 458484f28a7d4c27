// Stand-in for the Unity engine (UnityEngine.Tilemaps): Tilemap with 1x1 cells at integer coordinates, TileBase, Tile and Grid.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Tilemap.WorldToCell, which also applies the grid's rotation, scale and cell
    /// size, this stub subtracts only the transform's position, keeps cells at 1x1 and always gives
    /// z 0.
    /// </summary>
    public class GridLayout : Behaviour { }
    public class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase { }

    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        Vector3Int boundsMin, boundsSize;

        public BoundsInt cellBounds => new BoundsInt(boundsMin, boundsSize);

        public void SetTile(Vector3Int pos, TileBase tile)
        {
            if (tile == null) { tiles.Remove(pos); return; }
            tiles[pos] = tile;
            if (boundsSize.x == 0) { boundsMin = pos; boundsSize = new Vector3Int(1, 1, 1); return; }
            var max = boundsMin + boundsSize;
            boundsMin = new Vector3Int(Math.Min(boundsMin.x, pos.x), Math.Min(boundsMin.y, pos.y), Math.Min(boundsMin.z, pos.z));
            max = new Vector3Int(Math.Max(max.x, pos.x + 1), Math.Max(max.y, pos.y + 1), Math.Max(max.z, pos.z + 1));
            boundsSize = max - boundsMin;
        }
        public TileBase GetTile(Vector3Int pos) => tiles.TryGetValue(pos, out var t) && t != null ? t : null;

        // Ordered x fastest, then y, then z, from the block's min.
        public TileBase[] GetTilesBlock(BoundsInt b)
        {
            var r = new TileBase[Math.Max(0, b.size.x * b.size.y * b.size.z)];
            for (int z = 0; z < b.size.z; z++)
                for (int y = 0; y < b.size.y; y++)
                    for (int x = 0; x < b.size.x; x++)
                        r[x + y * b.size.x + z * b.size.x * b.size.y] = GetTile(b.position + new Vector3Int(x, y, z));
            return r;
        }

        public void ClearAllTiles() { tiles.Clear(); boundsMin = boundsSize = default; }

        public Vector3Int WorldToCell(Vector3 world)
        {
            var p = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), 0);
        }
    }
}
