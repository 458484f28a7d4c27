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

    static TileBase Tile(string name)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name;
        return tile;
    }
}
