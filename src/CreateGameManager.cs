using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The level editor: the player's own maps and levels (levelData), the level and map lists, and
/// the tilemap of the map being edited. A map's tile_items is "x,y,t;x,y,t..." with t an index
/// into tiles.
/// </summary>
public class CreateGameManager : SingletonMono<CreateGameManager>
{
    public LevelData levelData;
    public LevelListWindow levelListWindow;
    public MapListWindow mapListWindow;
    public GComponent _guideLayer;
    public Tilemap tilemap;
    public TileBase[] tiles;
    public string tileItems = "";

    protected override void Awake()
    {
        base.Awake();
        levelData = LevelData.Load();
    }

    void Start()
    {
        levelListWindow = new LevelListWindow();
        levelListWindow.isInGame = false;
        levelListWindow.Show();
    }

    /// <summary>Opens the map list of a level; the ids are also under PlayerPrefs "mapIds".</summary>
    public void showList(List<int> mapIds)
    {
        levelListWindow.Hide();
        if (mapListWindow != null) mapListWindow.Hide();
        mapListWindow = new MapListWindow(mapIds);
        mapListWindow.Show();
    }

    public void showTip(string text)
    {
        Debug.Log("提示: " + text);
        var tip = UIPackage.CreateObject("Package1", "createTipPanel").asCom;
        tip.GetChild("tipText").text = text;
        GRoot.inst.AddChild(tip);
        // On FairyGUI's timers, so the tip goes after 2 seconds even when the scene changes meanwhile.
        Timers.inst.StartCoroutine(HideTip(tip));
    }

    IEnumerator HideTip(GObject tip)
    {
        yield return 2f;
        tip.RemoveFromParent();
    }

    /// <summary>
    /// Loads the map named by PlayerPrefs localId (or, without one, mapId) into the tilemap; both
    /// 0 clears it for a new map.
    /// </summary>
    public void refreshPlaceTile()
    {
        int mapId = PlayerPrefs.GetInt("mapId");
        int localId = PlayerPrefs.GetInt("localId");
        LevelDetailItem map = null;
        if (localId != 0) map = levelData.maps.Find(x => x.localId == localId);
        if (map == null && mapId != 0) map = levelData.maps.Find(x => x.id == mapId);
        if (map == null && (mapId != 0 || localId != 0))
        {
            Debug.Log("找不到地图: " + mapId + "/" + localId);
        }
        setTileItems(map != null ? map.tile_items : "");
        Debug.Log((map != null ? "编辑地图: " + map.name : "新地图") + " (" + this.tileItems.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Length + " 格)");
    }

    public void setTileItems(string tileItems)
    {
        this.tileItems = tileItems ?? "";
        tilemap.ClearAllTiles();
        foreach (var part in this.tileItems.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            var p = part.Split(',');
            int t;
            if (p.Length == 3 && int.TryParse(p[2], out t) && t >= 0 && t < tiles.Length)
            {
                tilemap.SetTile(new Vector3Int(int.Parse(p[0]), int.Parse(p[1]), 0), tiles[t]);
            }
        }
    }

    /// <summary>Uploads the tiles being edited as the map PlayerPrefs localId names and records the server's id on it.</summary>
    public void submitMap()
    {
        int localId = PlayerPrefs.GetInt("localId");
        LevelDetailItem map = levelData.maps.Find(x => x.localId == localId);
        WWWForm form = new WWWForm();
        form.AddField("name", map != null ? map.name : "");
        form.AddField("author", map != null ? map.author : "");
        form.AddField("tile_items", tileItems);
        form.AddField("localId", localId.ToString());
        SingletonMono<RequestUtility>.GetInstance().sendPostRequest("addmap", form, (value) =>
        {
            AddMapResult result = JsonUtility.FromJson<AddMapResult>(value);
            PlayerPrefs.SetInt("mapId", result.id);
            if (map != null)
            {
                map.id = result.id;
                levelData.saveToLocal();
            }
            showTip("地图上传成功");
            if (mapListWindow != null && mapListWindow.isShowing) mapListWindow.refreshList();
        });
    }

    /// <summary>
    /// Uploads the level named by PlayerPrefs leveName with the server map ids in mapIds, and
    /// records the level ids the server gives back.
    /// </summary>
    public void submitLevelMap()
    {
        int localLevelId = PlayerPrefs.GetInt("localLevelId");
        TotalLevelDetailItem level = levelData.levels.Find(x => x.localId == localLevelId);
        WWWForm form = new WWWForm();
        form.AddField("name", PlayerPrefs.GetString("leveName"));
        form.AddField("author", level != null ? level.author : "");
        form.AddField("mapIds", PlayerPrefs.GetString("mapIds"));
        form.AddField("localId", localLevelId.ToString());
        SingletonMono<RequestUtility>.GetInstance().sendPostRequest("addlevel", form, (value) =>
        {
            AddLevelResult result = JsonUtility.FromJson<AddLevelResult>(value);
            foreach (var idMap in result.idMaps)
            {
                var local = levelData.levels.Find(x => x.localId == idMap.localId);
                if (local != null) local.id = idMap.id;
            }
            PlayerPrefs.SetInt("createlevelId", result.id);
            levelData.saveToLocal();
        });
    }
}
