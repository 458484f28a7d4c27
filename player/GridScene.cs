/*
 * Builds the battle scene by hand and prints its state as text. Build creates the camera, the
 * tiles and walkability data, and a Grid with Ground, Cover, Danger and Environment tilemaps. It
 * also makes the bullet, obstacle and enemy prefabs, the managers, the door, the hero and the buff
 * UI, and wires them into GameManager and TilemapClick fields. PrintBoard reads those same fields
 * back through GameManager.instance, so it prints nothing until that manager and its tilemap
 * exist. Cells and pieces share one space of one unit per cell, from (0,0) to (15,11).
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>The battle scene `grid`.</summary>
public static class GridScene
{
    /// <summary>
    /// The board size in cells; PrintBoard's column ruler is written for exactly these 16 columns.
    /// </summary>
    public const int Width = 16, Height = 12;

    public static void Build()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        // Centres the camera on the board: cells 0 to 15 and 0 to 11 put the middle at 7.5, 5.5.
        camera.transform.position = new Vector3(7.5f, 5.5f, -10);

        // Tiles and the TileData assets saying which of them can be walked on (a green cover cell).
        Tile ground = NewTile("ground"), green = NewTile("greenCell"), red = NewTile("redCell"), yellow = NewTile("yellowCell");
        var obstacles = new List<TileBase> { NewTile("rock"), NewTile("tree"), NewTile("box") };
        // Only the green cover tile counts as walkable; ground, the red and yellow marks and the
        // three obstacles are all listed as blocked.
        var walkable = ScriptableObject.CreateInstance<TileData>();
        walkable.name = "walkable";
        walkable.tiles = new List<TileBase> { green };
        walkable.walkable = true;
        var blocked = ScriptableObject.CreateInstance<TileData>();
        blocked.name = "blocked";
        blocked.tiles = new List<TileBase> { ground, red, yellow };
        blocked.tiles.AddRange(obstacles);

        // The board: a Grid with its tilemaps.
        var gridObj = new GameObject("Grid");
        gridObj.AddComponent<Grid>();
        Tilemap groundMap = NewTilemap("Ground", gridObj), coverMap = NewTilemap("Cover", gridObj),
            dangerMap = NewTilemap("Danger", gridObj), envMap = NewTilemap("Environment", gridObj);
        // Every Ground cell gets the same tile, so PrintBoard shows '.' across the board wherever
        // no other layer wins.
        for (int x = 0; x < Width; x++)
            for (int y = 0; y < Height; y++)
                groundMap.SetTile(new Vector3Int(x, y, 0), ground);

        var colliderObjs = new GameObject("colliderObjs");

        // Prefabs: the bullets, the obstacle cell and the enemy.
        GameObject bullet = BulletPrefab("Bullet", typeof(Bullet));
        GameObject enemyBullet = BulletPrefab("EnemyBullet", typeof(EnemyBullet));
        // The obstacle cell is a trigger tagged Obstacle, with the same box as a piece.
        var collideCell = Engine.CreatePrefab("collideCell");
        collideCell.tag = "Obstacle";
        collideCell.AddComponent<ColliderCell>();
        var cellBox = collideCell.AddComponent<BoxCollider2D>();
        cellBox.isTrigger = true;
        cellBox.size = PieceBox;
        var enemy = Engine.CreatePrefab("piece");
        enemy.tag = "Piece";
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<BoxCollider2D>().size = PieceBox;
        // The body is kinematic, so the piece moves only through its scripts and is not pushed by
        // physics.
        enemy.AddComponent<Rigidbody2D>().isKinematic = true;
        var enemyPiece = enemy.AddComponent<Piece>();
        enemyPiece.playerType = PlayerType.Enemy;
        enemyPiece.playerNumber = 2;
        enemyPiece.enemyFireBall = enemyBullet;
        enemyPiece.fireBall = bullet;   // a hero's shot at this piece is made from the tapped piece's fireBall

        // The GameManager object: DataManager first, so the save is loaded before GameManager.Start.
        var gmObj = new GameObject("GameManager");
        gmObj.AddComponent<DataManager>();
        var gm = gmObj.AddComponent<GameManager>();

        var uiObj = new GameObject("UIManager");
        var ui = uiObj.AddComponent<UIManager>();

        var clickObj = new GameObject("TilemapClick");
        var click = clickObj.AddComponent<TilemapClick>();
        click.redCell = red;
        click.greenCell = green;
        click.yellowCell = yellow;
        click.obstacleCells = obstacles;
        click.coverTilemap = coverMap;
        click.dangerTilemap = dangerMap;
        click.groundTileMap = groundMap;
        click.environtmentTileMap = envMap;
        click.eviromentTilemaps = new List<Tilemap> { envMap };
        // tileDatas is a non-public instance field of TilemapClick, so it is set through
        // reflection; if the field is renamed, GetField returns null and this line throws.
        typeof(TilemapClick).GetField("tileDatas", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(click, new List<TileData> { walkable, blocked });

        var astar = new GameObject("AStar");
        // AStarGrid gets the Environment tilemap, the same one GameManager gets as colliderTilemap
        // and PrintBoard shows as '#'.
        astar.AddComponent<AStarGrid>().collidableMap = envMap;
        astar.AddComponent<AStarPathfinding>();

        var sound = Scenes.AddSoundManager();

        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("RequestUtility").AddComponent<RequestUtility>().baseUrl = Scenes.ServerUrl();

        // The stage door, opened when a stage of a multi-stage level is cleared.
        var door = new GameObject("door");
        door.AddComponent<SpriteRenderer>();
        // The top-right cell (15,11); PrintBoard shows it as 'D' only while it is active.
        door.transform.position = new Vector3(15, 11, 0);
        door.SetActive(false);

        // The hero.
        var hero = new GameObject("hero") { tag = "Player" };
        hero.transform.position = new Vector3(13, 6, 0);
        hero.AddComponent<SpriteRenderer>();
        hero.AddComponent<BoxCollider2D>().size = PieceBox;
        hero.AddComponent<Rigidbody2D>().isKinematic = true;
        var heroPiece = hero.AddComponent<Piece>();
        heroPiece.id = 1;
        heroPiece.playerType = PlayerType.Player;
        heroPiece.playerNumber = 1;
        heroPiece.fireBall = bullet;
        heroPiece.enemyFireBall = enemyBullet;
        heroPiece.hpBar = Child(hero, "hpBar").AddComponent<Slider>();
        heroPiece.shieldHpbar = Child(hero, "shieldHpbar").AddComponent<Slider>();
        heroPiece.choosePanel = Child(hero, "choosePanel");
        heroPiece.choosePanel.SetActive(false);
        heroPiece.shootSound = sound.shootSound;
        heroPiece.hitSound = sound.hitSound;

        // The buff button and panel (Unity UI on a canvas).
        var canvas = new GameObject("Canvas");
        Child(canvas, "BuffBtn").AddComponent<BuffBtn>();
        var buffPanelObj = Child(canvas, "BuffPanel");
        var buffPanel = buffPanelObj.AddComponent<BuffPanel>();
        buffPanel.buffContent = Child(buffPanelObj, "buffContent");
        // Six text slots, buff0 to buff5, under buffContent; PrintBoard lists the ones that are
        // active.
        buffPanel.contentTexts = Enumerable.Range(0, 6).Select(i => Child(buffPanel.buffContent, "buff" + i).AddComponent<Text>()).ToArray();
        buffPanelObj.SetActive(false);
        ui.buffPanel = buffPanel;

        gm.piecePrefab = enemy;
        gm.collideCell = collideCell;
        gm.tilemap = groundMap;
        gm.coverTilemap = coverMap;
        gm.colliderTilemap = envMap;
        gm.tileMapClick = click;
        gm.whiteCell = green;
        gm.doors = new List<GameObject> { door };
        gm.pieces = new[] { hero };
        gm.selected = hero;   // TilemapClick reads it on the first tap, before any piece is tapped
    }

    static Tile NewTile(string name)
    {
        var t = ScriptableObject.CreateInstance<Tile>();
        t.name = name;
        return t;
    }

    static Tilemap NewTilemap(string name, GameObject grid) => Child(grid, name).AddComponent<Tilemap>();

    /// <summary>
    /// With worldPositionStays false, the child keeps its default local transform under the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // Pieces and obstacle cells are smaller than a boss's 0.8, so a 0.3 shake does not reach a
    // neighbour's box; the 0.2 bullet spawned 0.3 above the shooter touches only what it flies into.
    static readonly Vector2 PieceBox = new Vector2(0.6f, 0.6f);

    /// <summary>
    /// Bullets get a 0.2 trigger box and a dynamic Rigidbody2D; Unity's 2D trigger events need a
    /// body on at least one of the two colliders.
    /// </summary>
    static GameObject BulletPrefab(string name, System.Type script)
    {
        var go = Engine.CreatePrefab(name);
        go.AddComponent(script);
        go.AddComponent<Rigidbody2D>();
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.2f, 0.2f);
        return go;
    }

    /// <summary>Prints the battle board for `show`.</summary>
    public static void PrintBoard(StringBuilder sb)
    {
        GameManager gm = GameManager.instance;
        if (gm == null || gm.tilemap == null) return;
        // The grid is filled cell by cell first, then doors, enemies and heroes are stamped over
        // it and hide the cell mark beneath them.
        var rows = new char[Height, Width];
        for (int y = 0; y < Height; y++)
            for (int x = 0; x < Width; x++)
            {
                var cell = new Vector3Int(x, y, 0);
                TileBase cover = gm.coverTilemap.GetTile(cell);
                // One character per cell, by priority: an Environment tile gives '#', the green
                // cover tile '+', any other cover 'x', a danger tile '!', a ground tile '.', and
                // otherwise a space. A cell that has both an obstacle and cover shows '#'.
                rows[y, x] = gm.colliderTilemap.GetTile(cell) != null ? '#'
                    : cover != null && cover == gm.tileMapClick.greenCell ? '+'
                    : cover != null ? 'x'
                    : gm.tileMapClick.dangerTilemap.GetTile(cell) != null ? '!'
                    : gm.tilemap.GetTile(cell) != null ? '.' : ' ';
            }
        // Rounds a world position to the nearest cell and drops it when it is off the board:
        // (13.4, 6.6) lands on column 13, row 7. Math.Round rounds halves to even, so 12.5 gives
        // 12.
        void Put(Vector3 p, char c)
        {
            int x = (int)System.Math.Round(p.x), y = (int)System.Math.Round(p.y);
            if (x >= 0 && y >= 0 && x < Width && y < Height) rows[y, x] = c;
        }
        // A null list counts as empty, and null or destroyed entries are skipped.
        foreach (GameObject door in gm.doors ?? new List<GameObject>())
            if (door != null && door.activeInHierarchy) Put(door.transform.position, 'D');
        var enemies = (gm.enemyPieces ?? new List<Piece>()).Where(e => e != null).ToList();
        // Enemies are numbered from 1 in list order; the tenth wraps back to '1' through i % 9,
        // and the summary lines below reuse the same numbers.
        for (int i = 0; i < enemies.Count; i++) Put(enemies[i].transform.position, (char)('1' + i % 9));
        var heroes = (gm.playerPiecs ?? new List<Piece>()).Where(h => h != null).ToList();
        // Heroes are stamped last, so a hero sharing a cell with an enemy shows as H.
        foreach (Piece h in heroes) Put(h.transform.position, 'H');

        sb.AppendLine("board (legend: H hero, 1-9 enemies, # obstacle, + move range, x attack range, ! danger, D open door, . ground):");
        // Rows print from y = 11 down to 0, so up on screen is up on the board, and each row
        // starts with its y padded to two places.
        for (int y = Height - 1; y >= 0; y--)
        {
            sb.Append(y.ToString().PadLeft(2)).Append(' ');
            for (int x = 0; x < Width; x++) sb.Append(rows[y, x]);
            sb.AppendLine();
        }
        // The ruler shows each column's last digit: 0 to 9, then 0 to 5.
        sb.AppendLine("   0123456789012345");
        foreach (Piece h in heroes)
            sb.AppendLine($"H ({Pos(h)}) hp {h.hp}/{h.maxHp} ap {h.apPoint}/{h.maxApPoint}");
        for (int i = 0; i < enemies.Count; i++)
        {
            Piece e = enemies[i];
            sb.AppendLine($"{i % 9 + 1} ({Pos(e)}) monster_{e.id}{(e.isBoss ? " boss" : "")} hp {e.hp}/{e.maxHp} atk {e.atk} range {e.attackRange}{(e.attackable ? " attackable" : "")}");
        }
        var buffPanel = UIManager.instance != null ? UIManager.instance.buffPanel : null;
        // The buff line appears only while the panel is active in the hierarchy, and it lists the
        // texts of the slots that are themselves active.
        if (buffPanel != null && buffPanel.gameObject.activeInHierarchy)
        {
            var shown = buffPanel.contentTexts.Where(t => t.gameObject.activeSelf).Select(t => t.text).ToList();
            sb.AppendLine("buff panel" + (gm.viewPiece != null ? " of " + gm.viewPiece.name : "") + ": " + (shown.Count > 0 ? string.Join(", ", shown) : "(none)"));
        }
    }

    /// <summary>
    /// Rounds the same way as Put, so a piece's printed coordinates match the cell where it is
    /// drawn.
    /// </summary>
    static string Pos(Piece p) => (int)System.Math.Round(p.transform.position.x) + "," + (int)System.Math.Round(p.transform.position.y);
}
