/*
 * Runs the level editor scene against a loopback game server that is created for each test and
 * disposed by xUnit afterwards. GameServer's static lists supply the server's levels and maps, and
 * server.Lines records the requests it received. Before the scene starts, WriteLevelData puts a
 * known LevelData.json in the data directory, and Saved rereads that file so tests check what was
 * written to disk. Tests click through the level list, map list and editor panels and read the
 * screen that Show prints, using Row to cut out one list row.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>The level editor's scene `create` with its own levelData file and the server stand-in on loopback.</summary>
public class EditorTests : IDisposable
{
    readonly LoopbackServer server = new LoopbackServer();

    public void Dispose() => server.Dispose();

    // Maps 地图1..7 (local ids 1..7; the even ones uploaded as 102, 104, 106), levels 关卡1..6
    // (local ids 8..13); 关卡6 holds 102 and 104.
    static void WriteLevelData(string dir)
    {
        var data = new LevelData();
        // Odd maps have id 0 and are not uploaded; even ones carry 100 + i. tile_items holds
        // x,y,tile entries split by ';', so map 5 is "5,0,0;0,5,1", which puts tile 0 at (5,0) and
        // tile 1 at (0,5), as the editor view test reads back.
        for (int i = 1; i <= 7; i++)
            data.maps.Add(new LevelDetailItem { id = i % 2 == 0 ? 100 + i : 0, localId = i, name = "地图" + i, author = "我", tile_items = i + ",0,0;0," + i + ",1" });
        for (int i = 1; i <= 6; i++)
            data.levels.Add(new TotalLevelDetailItem { localId = 7 + i, name = "关卡" + i, author = "我" });
        // Level 6 is index 5, the last one added and so the newest.
        data.levels[5].mapIds.AddRange(new[] { 102, 104 });
        File.WriteAllText(Path.Combine(dir, "LevelData.json"), JsonUtility.ToJson(data));
    }

    static TestGame Editor() => new TestGame("create", beforeStart: WriteLevelData);

    static LevelData Saved(TestGame game) => JsonUtility.FromJson<LevelData>(File.ReadAllText(Path.Combine(game.dataDir, "LevelData.json")));

    /// <summary>
    /// Finds the line naming the list, then the line that holds only the row number, and takes the
    /// lines after it until the next number-only line or the next list or button. A blank line also
    /// stops it, and a missing row gives an empty string.
    /// </summary>
    static string Row(string screen, string list, int row) =>
        string.Join("\n", screen.Split('\n').SkipWhile(l => !l.Contains("list " + list + " ")).SkipWhile(l => l.Trim() != row.ToString()).Skip(1).TakeWhile(l => !l.Trim().All(char.IsDigit) && !l.StartsWith("  list") && !l.StartsWith("  button")));

    [Fact]
    public void OpensOnOwnLevelsNewestFirstFiveAPageAndClosesToTheMenu()
    {
        var game = Editor();
        var screen = game.Show();
        Assert.Contains("titleText: 我的关卡列表", screen);
        Assert.Contains("pageText: 1/2", screen);
        Assert.Contains("prevPageBtn (hidden)", screen);
        // Newest first, five to a page: six levels put 关卡6 down to 关卡2 on page 1 and 关卡1 alone on
        // page 2.
        Assert.Contains("nameText: 关卡6", Row(screen, "list", 0));
        Assert.Contains("nameText: 关卡2", Row(screen, "list", 4));
        // There is no previous button on the first page and no next button on the last.
        game.Run("click levelListPanel/nextPageBtn");
        screen = game.Show();
        Assert.Contains("pageText: 2/2", screen);
        Assert.Contains("nameText: 关卡1", Row(screen, "list", 0));
        Assert.Contains("nextPageBtn (hidden)", screen);

        game.Run("click levelListPanel/closeBtn");
        // Closing the list goes back to the main menu.
        Assert.Contains("== mainPanel ==", game.Show());
        Assert.DoesNotContain("levelListPanel", game.Show());
    }

    [Fact]
    public void EnterSwitchesToSharedLevelsAndDownloadCopiesOne()
    {
        GameServer.levels.Add(new Level { id = 1, localId = 3, name = "共享关卡", author = "别人", mapIds = { 5 } });
        var game = Editor();
        game.Run("click levelListPanel/enterBtn");
        var screen = game.Show();
        Assert.Contains("titleText: 玩家关卡列表", screen);
        Assert.Contains("pageText: 1/1", screen);
        Assert.Contains("downBtn [下载]", Row(screen, "list", 0));
        // Entering asks the server for the first page of shared levels.
        Assert.Contains("levellist: page 1", server.Lines);

        game.Run("click levelListPanel/list/0/downBtn", "click levelListPanel/enterBtn");
        screen = game.Show();
        Assert.Contains("titleText: 我的关卡列表", screen);
        Assert.Contains("nameText: 共享关卡", Row(screen, "list", 0));
        var copy = Saved(game).levels.Last();
        // The copy is a new local level: id 0 because it is not uploaded, localId 14, one past the
        // largest 13, and the shared map ids kept. Being the newest, it tops the own list.
        Assert.Equal((0, 14, "5"), (copy.id, copy.localId, string.Join(",", copy.mapIds)));

        // Switching from own page 2 opens the shared levels on page 1.
        game.Run("click levelListPanel/nextPageBtn", "click levelListPanel/enterBtn");
        screen = game.Show();
        Assert.Contains("pageText: 1/1", screen);
        Assert.Contains("nameText: 共享关卡", Row(screen, "list", 0));
    }

    [Fact]
    public void DownOnAnOwnLevelPlaysItAndViewOnASharedOneTestsIt()
    {
        var game = Editor();
        game.Run("click levelListPanel/list/0/downBtn");
        // Down on row 0, 关卡6, starts it at once: PlayerPrefs get level -40, its map ids in order
        // and the test-map flag, and a GameManager exists.
        Assert.Equal(-40, PlayerPrefs.GetInt("level"));
        Assert.Equal("102,104", PlayerPrefs.GetString("mapIds"));
        Assert.Equal(1, PlayerPrefs.GetInt("isTestMap"));
        Assert.NotNull(GameObject.Find("GameManager"));

        GameServer.levels.Add(new Level { id = 1, name = "共享关卡", mapIds = { 5, 6 } });
        game = Editor();
        // View on a shared level writes the same values with that level's maps and also starts the
        // battle.
        game.Run("click levelListPanel/enterBtn", "click levelListPanel/list/0/viewBtn");
        Assert.Equal((-40, 1, "5,6"), (PlayerPrefs.GetInt("level"), PlayerPrefs.GetInt("isTestMap"), PlayerPrefs.GetString("mapIds")));
        Assert.NotNull(GameObject.Find("GameManager"));
    }

    [Fact]
    public void ViewOpensALevelsMapsAndCloseReturnsToTheList()
    {
        var game = Editor();
        game.Run("click levelListPanel/list/0/viewBtn");
        var screen = game.Show();
        Assert.DoesNotContain("levelListPanel", screen);
        Assert.Contains("nameText: 关卡6", screen);
        // The level's maps are found by server id, so 102 is 地图2 and 104 is 地图4; the full list
        // below starts with the newest map, 地图7.
        Assert.Contains("nameText: 地图2", Row(screen, "levelList", 0));
        Assert.Contains("nameText: 地图4", Row(screen, "levelList", 1));
        Assert.Contains("nameText: 地图7", Row(screen, "list", 0));
        game.Run("click mapListPanel/closeBtn");
        Assert.Contains("== levelListPanel ==", game.Show());
        Assert.DoesNotContain("mapListPanel", game.Show());
    }

    [Fact]
    public void NewLevelOpensAnEmptyMapListAndDetailShowsTheTutorial()
    {
        var game = Editor();
        game.Run("click levelListPanel/detailBtn");
        Assert.Contains("这里可以制作属于自己的关卡", game.Show());
        // The tutorial dialog is skipped, then a new level opens with an empty name, no maps in
        // the level and a hint to add some.
        game.Run("click dialogPanel/skipBtn", "click levelListPanel/newLevelBtn");
        var screen = game.Show();
        Assert.Contains("input nameText: \n", screen);
        Assert.Equal("", Row(screen, "levelList", 0));
        Assert.Contains("在地图列表里点击添加", screen);
    }

    [Fact]
    public void SwitchShowsTheServersMaps()
    {
        GameServer.maps.Add(new Map { id = 1, localId = 3, name = "共享地图", author = "别人" });
        var game = Editor();
        game.Run("click levelListPanel/newLevelBtn", "click mapListPanel/switchMapBtn");
        var screen = game.Show();
        // Once switched to the server's maps, the button offers the way back and the level's own
        // list is hidden.
        Assert.Contains("switchMapBtn [我的地图]", screen);
        Assert.Contains("levelList (hidden)", screen);
        Assert.Contains("maplist: id 0 page 1, 1 maps", server.Lines);
        // A row shows the local map of the same local id.
        Assert.Contains("nameText: 地图3", Row(screen, "list", 0));
        game.Run("click mapListPanel/switchMapBtn");
        Assert.Contains("nameText: 地图7", Row(game.Show(), "list", 0));

        // Switching from own page 2 starts on page 1; a full page of the server's maps lets the next one be asked for.
        for (int i = 2; i <= 11; i++) GameServer.maps.Add(new Map { id = i, localId = i, name = "共享地图" });
        game.Run("click mapListPanel/paginator/nextPageBtn", "click mapListPanel/switchMapBtn");
        // The page count reads one more than the current page while that page is full, so it shows
        // 1/2 at first; page 3 comes back with one map and the count stops at 3/3.
        Assert.Contains("pageText: 1/2", game.Show());
        game.Run("click mapListPanel/paginator/nextPageBtn", "click mapListPanel/paginator/nextPageBtn");
        Assert.Contains("pageText: 3/3", game.Show());
        Assert.Contains("maplist: id 0 page 3, 1 maps", server.Lines);
    }

    [Fact]
    public void AddJoinsAnUploadedMapAndUploadsOneWithoutAServerId()
    {
        var game = Editor();
        game.Run("click levelListPanel/newLevelBtn");
        // The newest own map, 地图7, has id 0, so its button uploads instead of adding.
        Assert.Contains("addBtn [上传]", Row(game.Show(), "list", 0));
        game.Run("click mapListPanel/list/0/addBtn");
        // The upload sends the name, tile_items and localId, and the server's id 1 is written back
        // into LevelData.json.
        Assert.Equal(("地图7", "7,0,0;0,7,1", 7), (GameServer.maps[0].name, GameServer.maps[0].tile_items, GameServer.maps[0].localId));
        Assert.Equal(1, Saved(game).maps.Find(m => m.localId == 7).id);
        var screen = game.Show();
        Assert.Contains("addBtn [添加]", Row(screen, "list", 0));
        // Uploading does not add the map to the level.
        Assert.Equal("", Row(screen, "levelList", 0));

        game.Run("click mapListPanel/list/0/addBtn", "click mapListPanel/list/1/addBtn");
        // A second click adds map 1, and row 1, 地图6 with id 106, is added at once; mapIds keeps
        // the order of adding.
        Assert.Equal("1,106", PlayerPrefs.GetString("mapIds"));
        screen = game.Show();
        Assert.Contains("nameText: 地图7", Row(screen, "levelList", 0));
        Assert.Contains("nameText: 地图6", Row(screen, "levelList", 1));
    }

    [Fact]
    public void RemovingAMapTakesItOffTheLevel()
    {
        var game = Editor();
        // Closing row 0 of 关卡6 takes 102 off it, both on screen and on disk; the other levels
        // still hold no maps.
        game.Run("click levelListPanel/list/0/viewBtn", "click mapListPanel/levelList/0/closeBtn");
        Assert.Contains("nameText: 地图4", Row(game.Show(), "levelList", 0));
        Assert.Equal("", Row(game.Show(), "levelList", 1));
        Assert.Equal(new[] { 104 }, Saved(game).levels.Find(l => l.name == "关卡6").mapIds);
        Assert.Equal(new[] { 0 }, Saved(game).levels.Where(l => l.name != "关卡6").Select(l => l.mapIds.Count).Distinct());
    }

    [Fact]
    public void SaveKeepsTheLevelLocallyAndUploadSendsIt()
    {
        var game = Editor();
        game.Run("click levelListPanel/newLevelBtn", "click mapListPanel/uploadMapBtn");
        Assert.Contains("左上角给地图取个名字吧", game.Show());
        game.Run("type mapListPanel/nameText 新关卡", "click mapListPanel/uploadMapBtn");
        // Without a name the upload asks for one; with a name but no save it asks to save first,
        // and nothing reaches the server.
        Assert.Contains("先保存地图，再上传吧", game.Show());
        Assert.Empty(GameServer.levels);

        game.Run("click mapListPanel/list/1/addBtn", "click mapListPanel/saveLvelBtn");
        var level = Saved(game).levels.Last();
        // Saving gives the new level localId 14, id 0 and the added map 106, and stores the local
        // id in PlayerPrefs.
        Assert.Equal(("新关卡", 14, 0, "106"), (level.name, level.localId, level.id, string.Join(",", level.mapIds)));
        Assert.Equal(14, PlayerPrefs.GetInt("localLevelId"));

        game.Run("click mapListPanel/uploadMapBtn");
        Assert.Contains("上传成功，去玩家关卡查看吧", game.Show());
        game.Run("wait 2");
        Assert.DoesNotContain("createTipPanel", game.Show());
        // After the tip closes by itself, the server holds the level, and its id 1 is written to
        // the file and to PlayerPrefs.
        Assert.Equal(("新关卡", 14, "106"), (GameServer.levels[0].name, GameServer.levels[0].localId, string.Join(",", GameServer.levels[0].mapIds)));
        Assert.Equal(1, Saved(game).levels.Find(l => l.localId == 14).id);
        Assert.Equal(1, PlayerPrefs.GetInt("createlevelId"));
    }

    [Fact]
    public void ViewLoadsAMapIntoTheEditorAndNewMapClearsIt()
    {
        var game = Editor();
        game.Run("click levelListPanel/newLevelBtn", "click mapListPanel/list/2/viewBtn");
        Assert.DoesNotContain("mapListPanel", game.Show());
        var tilemap = CreateGameManager.GetInstance().tilemap;
        var tiles = CreateGameManager.GetInstance().tiles;
        // Row 2 of page 1 is 地图5, whose tile_items put tile 0 at (5,0) and tile 1 at (0,5) and
        // nothing else.
        Assert.Same(tiles[0], tilemap.GetTile(new Vector3Int(5, 0, 0)));
        Assert.Same(tiles[1], tilemap.GetTile(new Vector3Int(0, 5, 0)));
        Assert.Equal(2, tilemap.GetTilesBlock(tilemap.cellBounds).Count(t => t != null));

        // The editor's own panel (art) is not here: the map list is opened again as a level's view would.
        CreateGameManager.GetInstance().showList(new System.Collections.Generic.List<int>());
        game.Run("click mapListPanel/newMapBtn");
        // New map empties the tilemap and tileItems and closes the list panels.
        Assert.DoesNotContain(tilemap.GetTilesBlock(tilemap.cellBounds), t => t != null);
        Assert.Equal("", CreateGameManager.GetInstance().tileItems);
        Assert.DoesNotContain("ListPanel", game.Show());
    }

    [Fact]
    public void MapsPageByFiveAndLocalIdsFollowTheLargest()
    {
        var game = Editor();
        // The next local id is one past the largest one held, 13.
        Assert.Equal(14, CreateGameManager.GetInstance().levelData.createLocalId());
        game.Run("click levelListPanel/newLevelBtn");
        Assert.Contains("pageText: 1/2", game.Show());
        game.Run("click mapListPanel/paginator/nextPageBtn");
        var screen = game.Show();
        Assert.Contains("pageText: 2/2", screen);
        // Seven maps give two pages, the second holding 地图2 and 地图1; pressing next on the last
        // page stays there.
        Assert.Contains("nameText: 地图2", Row(screen, "list", 0));
        Assert.Contains("nameText: 地图1", Row(screen, "list", 1));
        game.Run("click mapListPanel/paginator/nextPageBtn");
        Assert.Contains("pageText: 2/2", game.Show());

        // Five maps make one page.
        CreateGameManager.GetInstance().levelData.maps.RemoveAll(m => m.localId <= 2);
        // With only five maps left, reopening the list counts one page.
        game.Run("click mapListPanel/closeBtn", "click levelListPanel/newLevelBtn");
        Assert.Contains("pageText: 1/1", game.Show());
    }
}
