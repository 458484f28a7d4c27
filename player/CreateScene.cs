/*
 * Builds the level editor's scene objects and prints the editor's tilemap as text. Build must run
 * first: it creates the Tilemap and gives CreateGameManager a three-tile palette. PrintMap later
 * turns each cell's tile back into its palette index and then into a character, and prints nothing
 * while there is no manager or tilemap.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>The level editor's scene `create`.</summary>
public static class CreateScene
{
    public static void Build()
    {
        new GameObject("DataManager").AddComponent<DataManager>();
        new GameObject("RequestUtility").AddComponent<RequestUtility>().baseUrl = Scenes.ServerUrl();
        var grid = new GameObject("Grid");
        grid.AddComponent<Grid>();
        var map = new GameObject("Tilemap");
        map.transform.SetParent(grid.transform);
        var manager = new GameObject("CreateGameManager").AddComponent<CreateGameManager>();
        manager.tilemap = map.AddComponent<Tilemap>();
        // The palette: ground, obstacle, enemy (art is blank).
        manager.tiles = new TileBase[] { Tile("ground"), Tile("obstacle"), Tile("enemy") };
    }

    /// <summary>Prints the map loaded into the editor's tilemap for `show`.</summary>
    public static void PrintMap(StringBuilder sb)
    {
        var manager = SingletonMono<CreateGameManager>.GetInstance();
        if (manager == null || manager.tilemap == null) return;
        sb.AppendLine("map (legend: # obstacle, e monster, . ground):");
        for (int y = GridScene.Height - 1; y >= 0; y--)
        {
            sb.Append(y.ToString().PadLeft(2)).Append(' ');
            for (int x = 0; x < GridScene.Width; x++)
            {
                // IndexOf compares references, so only the palette tiles made in Build match. An
                // empty cell or any other tile gives -1 and prints a space, while indexes 0, 1 and
                // 2 pick '.', '#' and 'e'.
                int t = System.Array.IndexOf(manager.tiles, manager.tilemap.GetTile(new Vector3Int(x, y, 0)));
                sb.Append(t < 0 ? ' ' : ".#e"[t]);
            }
            sb.AppendLine();
        }
        sb.AppendLine("   0123456789012345");
    }

    static TileBase Tile(string name)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name;
        return tile;
    }
}
