/*
 * A FairyGUI window for building a level out of maps: a paged list shows either the locally stored
 * maps or other players' maps fetched from a server, and a second list holds the ids of the maps
 * picked for the level. OnInit must run first to bind the child objects and item renderers.
 * OnShown, page changes and mode changes then call requestData, which fills mapItems and sets
 * numItems so the renderers redraw the rows. The picked ids and the current level and map pass
 * through PlayerPrefs keys such as mapIds, localLevelId and localId, and stored data lives in the
 * CreateGameManager singleton's levelData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapListWindow : Window
{
    GList itemList;
    public GList chooseMapList;
    /// <summary>
    /// Holds only the rows of the current page; in local mode requestData replaces it with a new
    /// sorted, sliced list on each call.
    /// </summary>
    List<LevelDetailItem> mapItems;

    /// <summary>
    /// Picked map ids in list order; refreshMapIds overwrites this from the mapIds pref whenever a
    /// chosen-map row renders, so the constructor's list is replaced once that list draws.
    /// </summary>
    public List<int> mapIds = new List<int>();
    int levelId = 0;
    GButton switchMapBtn;
    GTextField switchText;
    GTextField addBtnText;
    GTextInput nameText;

    /// <summary>
    /// Page numbers start at 1; totalPage stays 0 until the first requestData, so the pager first
    /// reads 1/0.
    /// </summary>
    int page = 1;
    int totalPage = 0;
    int PageSize = 5;

    GComponent paginator;
    GButton nextPageBtn;
    GButton prevPageBtn;
    GTextField pageText;

    /// <summary>
    /// True shows locally stored maps, false shows maps from the server.
    /// </summary>
    bool isMine = true;
    GButton newMapBtn;

    public MapListWindow(List<int> mapIdsVal)
    {
        mapIds = mapIdsVal;
    }
    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "mapListPanel").asCom;
        this.Center();

        switchMapBtn = this.contentPane.GetChild("switchMapBtn").asButton;
        switchMapBtn.onClick.Add(switchMap);
        switchText = switchMapBtn.GetChild("title").asTextField;
        
        page = 1;

        mapItems = new List<LevelDetailItem>();

        itemList = this.contentPane.GetChild("list").asList;
        // Renderers are set before any numItems assignment, since setting numItems is what calls
        // them for each row.
        itemList.itemRenderer = RenderInventoryItem;

        chooseMapList = this.contentPane.GetChild("levelList").asList;
        chooseMapList.itemRenderer = RenderChooseMapItem;

        this.contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            Hide();
            CreateGameManager.GetInstance().levelListWindow.Show();
        });

        refreshText();
        nameText = this.contentPane.GetChild("nameText").asTextInput;
        this.contentPane.GetChild("uploadMapBtn").onClick.Add(uploadMap);
        this.contentPane.GetChild("saveLvelBtn").onClick.Add(saveLevel);

        paginator = this.contentPane.GetChild("paginator").asCom;
        nextPageBtn = paginator.GetChild("nextPageBtn").asButton;
        prevPageBtn = paginator.GetChild("prevPageBtn").asButton;
        pageText = paginator.GetChild("pageText").asTextField;
        pageText.text = page.ToString() + "/" + totalPage.ToString();
        nextPageBtn.onClick.Add(showNextPage);
        prevPageBtn.onClick.Add(showPrevPage);

        newMapBtn = this.contentPane.GetChild("newMapBtn").asButton;
        newMapBtn.onClick.Add(newMap);
    }
    public void refreshList()
    {
        // Assigning the count to itself makes the list call RenderInventoryItem again for the rows
        // it already has, refreshing labels without new data.
        itemList.numItems = itemList.numItems;
    }
    void uploadMap()
    {   
        if (nameText.text.Trim() == "")
        {
            CreateGameManager.GetInstance().showTip("左上角给地图取个名字吧");
            return;
        } 
        // GetInt gives 0 for a missing key, so a level that saveLevel never stored blocks the
        // upload.
        if (PlayerPrefs.GetInt("localLevelId") <= 0)
        {
            CreateGameManager.GetInstance().showTip("先保存地图，再上传吧");
            return;
        }
        // This local list, not the field, is filled from the rows' server ids and written to the
        // mapIds pref before submitLevelMap runs.
        List<int> mapIds = new List<int>();
        for (int i = 0; i < chooseMapList._children.Count; i++)
        {
            LevelDetailItem mapItem = (LevelDetailItem)chooseMapList._children[i].data;
            if(mapItem == null) {
                CreateGameManager.GetInstance().levelData.maps.Remove(mapItem);
            } else {
                mapIds.Add(mapItem.id);
            }
        }
        PlayerPrefs.SetString("mapIds", ListUtility.ToStr(mapIds));
        PlayerPrefs.SetString("leveName", nameText.text);


        CreateGameManager.GetInstance().submitLevelMap();
        CreateGameManager.GetInstance().showTip("上传成功，去玩家关卡查看吧");
    }
    void switchMap()
    {
        // Page resets to 1 so a page number from the other source is not reused.
        isMine = !isMine;
        page = 1;

        requestData();

        refreshText();
    }
    void showNextPage()
    {
        // In server mode totalPage is one past the current page whenever that page came back full,
        // so this allows asking for the next one.
        if (page < totalPage)
        {
            page++;
            requestData();
        }
    }
    void showPrevPage()
    {
        if (page > 1)
        {
            page--;
            requestData();
        }
    }
    void refreshText()
    {
        // The label names the mode the button switches to, and the chosen-map list shows only in
        // local mode.
        switchText.text = isMine ? "玩家地图" : "我的地图";

        chooseMapList.visible = isMine;
    }

    void loadLevel()
    {
        this.Hide();
        string mapIdStr = ListUtility.ToStr(mapIds);
        Debug.Log("str:" + mapIdStr);
        PlayerPrefs.SetString("mapIds", mapIdStr);
        SceneManager.LoadScene("grid");
    }
    void RenderChooseMapItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;

        // Ids are reread from the pref on each row render with zeros dropped: if the parsed list
        // is [3, 0, 5], RemoveAll leaves [3, 5] and index 1 maps to 5.
        refreshMapIds();
        item.GetChild("nameText").text = "";
        if (index < mapIds.Count)
        {
            Debug.Log("mapId:" + mapIds[index]);
            // Matched by server id; a map with no local copy in levelData leaves the row blank
            // with null data, and uploadMap and saveLevel collect no id for such a row.
            LevelDetailItem levelDetail = CreateGameManager.GetInstance().levelData.maps.Find(x => x.id == mapIds[index]);

            item.data = levelDetail;
            if (levelDetail != null)
            {
                item.GetChild("nameText").text = levelDetail.name;
            }
            else
            {
                Debug.Log("empty" + mapIds[index]);
            }
        }

        // The renderer runs again on the same row object every time numItems is set, so old
        // handlers are removed first to keep one per button.
        item.GetChild("closeBtn").RemoveEventListeners();
        item.GetChild("closeBtn").onClick.Add(() =>
        {
            // index is the value from when the row rendered; setting numItems right after
            // re-renders every row, so later clicks use fresh indices.
            ListUtility.removeByIndex(mapIds, index);
            PlayerPrefs.SetString("mapIds", ListUtility.ToStr(mapIds));
            chooseMapList.numItems = mapIds.Count;

            // The level stored under localLevelId, if any, is given this same list before
            // levelData is written out.
            TotalLevelDetailItem level = CreateGameManager.GetInstance().levelData.levels.Find(x => x.localId == PlayerPrefs.GetInt("localLevelId"));
            if (level != null) level.mapIds = mapIds;
            CreateGameManager.GetInstance().levelData.saveToLocal();
        });
    }

    void RenderInventoryItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;

        // Rows are reused, so text is cleared first; rows past mapItems or whose map has no local
        // copy stay blank.
        item.GetChild("nameText").text = "";
        item.GetChild("authorText").text = "";
        if (index < mapItems.Count)
        {
            LevelDetailItem itemShow = mapItems[index];
            LevelDetailItem storedMap = CreateGameManager.GetInstance().levelData.maps.Find(x => x.localId == itemShow.localId);
            if (storedMap != null)
            {
                GButton viewBtn = item.GetChild("viewBtn").asButton;
                viewBtn.data = storedMap;
                viewBtn.onClick.Add(LoadMap);
                
                item.data = storedMap;
                item.GetChild("nameText").text = storedMap.name;
                item.GetChild("authorText").text = storedMap.author;

                GButton addBtn = item.GetChild("addBtn").asButton;
                addBtn.RemoveEventListeners();
                addBtn.data = storedMap;
                addBtn.onClick.Add(addMap);

                if (isMine)
                {
                    // Server id 0 marks a map never uploaded, so the button reads as upload rather
                    // than add.
                    addBtn.GetChild("title").text = storedMap.id == 0 ? "上传" : "添加";
                }
                else
                {
                    addBtn.GetChild("title").text = "添加";
                }
            }
        }
    }

    // 教程内容
    void showTutorial()
    {
        var dialog = new DialogWindow();
        dialog.type = "";
        dialog.Show();
        dialog.focusObj = newMapBtn;
        dialog.setTextIndex(43);
        dialog.showNextText();
    }

    void newMap()
    {
        Hide();

        // Both keys are set to 0 before refreshPlaceTile, the same keys LoadMap sets to a chosen
        // map's ids.
        PlayerPrefs.SetInt("mapId", 0);
        PlayerPrefs.SetInt("localId", 0);

        CreateGameManager.GetInstance().refreshPlaceTile();
        CreateGameManager.GetInstance().levelListWindow.Hide();

        if(CreateGameManager.GetInstance()._guideLayer!= null) {
            CreateGameManager.GetInstance()._guideLayer.RemoveFromParent();
        }

        if(PlayerPrefs.GetInt("isShowingTutorial") == 1) {
            var dialog = new DialogWindow();
            dialog.type = "";
            dialog.Show();

            dialog.setTextIndex(44);
            dialog.showNextText();
        }
    }

    void addMap(EventContext context)
    {
        var map = (LevelDetailItem)(context.sender as GObject).data;
        // In local mode a map with id 0 is submitted with its stored tiles instead of being added;
        // one with a server id is appended to the picked list, saved to the pref and redrawn.
        if(isMine) {
            
            int localId = map.localId;
            PlayerPrefs.SetInt("localId", localId);
            
            LevelDetailItem storedMap = CreateGameManager.GetInstance().levelData.maps.Find(x => x.localId == localId);
            if(map.id == 0) {
                CreateGameManager.GetInstance().setTileItems(storedMap.tile_items);
                CreateGameManager.GetInstance().submitMap();
            } else {
                mapIds.Add(map.id);
                PlayerPrefs.SetString("mapIds", ListUtility.ToStr(mapIds));
                chooseMapList.numItems = mapIds.Count;
            }

        }else
        {
            PlayerPrefs.SetString("mapIds", ListUtility.ToStr(mapIds));
            chooseMapList.numItems = mapIds.Count;
        }
        Debug.Log(ListUtility.ToStr(mapIds));
    }

    void LoadMap(EventContext context)
    {
        Hide();

        // The map comes from the data RenderInventoryItem stored on the view button.
        var map = (LevelDetailItem)(context.sender as GObject).data;
        PlayerPrefs.SetInt("mapId", map.id);
        PlayerPrefs.SetInt("localId", map.localId);

        CreateGameManager.GetInstance().refreshPlaceTile();
    }

    public void saveLevel()
    {
        int localId = PlayerPrefs.GetInt("localLevelId");
        TotalLevelDetailItem levelDetail = CreateGameManager.GetInstance().levelData.levels.Find(x => x.localId == localId);

        List<int> mapIds = new List<int>();
        for (int i = 0; i < chooseMapList._children.Count; i++)
        {
            LevelDetailItem mapItem = (LevelDetailItem)chooseMapList._children[i].data;
            if(mapItem != null) {
                mapIds.Add(mapItem.localId);
                Debug.Log("locaId:" + mapItem.localId);
            }
        }

        // Without a stored level a new one is made, and its fresh id goes into localLevelId so
        // uploadMap's saved-level check then passes.
        if (levelDetail != null)
        {
            levelDetail.name = nameText.text;
            levelDetail.mapIds = this.mapIds;
        }
        else
        {
            levelDetail = new TotalLevelDetailItem();
            levelDetail.name = nameText.text;
            
            levelDetail.mapIds = this.mapIds;
            
            levelDetail.localId = CreateGameManager.GetInstance().levelData.createLocalId();
            PlayerPrefs.SetInt("localLevelId", levelDetail.localId);

            CreateGameManager.GetInstance().levelData.levels.Add(levelDetail);
        }

        CreateGameManager.GetInstance().levelData.saveToLocal();
    }
    void requestData()
    {
        // Keys are reread on every call, so values written by newMap, LoadMap or saveLevel since
        // the last call are used.
        levelId = PlayerPrefs.GetInt("createlevelId");
        int localId = PlayerPrefs.GetInt("localId");
        int localLevelId = PlayerPrefs.GetInt("localLevelId");
        Debug.Log("leveId:" + levelId);
        Debug.Log("localLevelId:" + localLevelId);

        if (localLevelId == 0)
        {
            nameText.text = "";
        }

        
        if (isMine)
        {
            mapItems.Clear();
            foreach (var item in CreateGameManager.GetInstance().levelData.maps)
            {
                mapItems.Add(item);
            }
            // 7 maps give ceil(1.4) = 2 pages, 5 maps give 1.
            totalPage = Mathf.CeilToInt(mapItems.Count / (float) PageSize);
            // Maps are ordered by localId, largest first, then cut to the page: page 2 of 7 skips
            // 5 and keeps the last 2.
            mapItems = mapItems.OrderByDescending(x => x.localId).Skip((page - 1) * PageSize).Take(PageSize).ToList();
            itemList.numItems = mapItems.Count;

            TotalLevelDetailItem levelDetail = CreateGameManager.GetInstance().levelData.levels.Find(x => x.localId == localLevelId);
            if (levelDetail != null)
            {
                nameText.text = levelDetail.name;
            }
            else
            {
                nameText.text = "";
            }

            pageText.text = page.ToString() + "/" + totalPage.ToString();
        }
        else
        {
            // The reply arrives later, so the rest of this method, including the chosen-map count,
            // runs before the callback fills the rows.
            RequestUtility.GetInstance().sendGetReqeust("maplist?id=" + levelId.ToString() + "&page=" + page.ToString(), (value) =>
            {

                MapListResult result = JsonUtility.FromJson<MapListResult>(value);

                mapItems.Clear();
                foreach (var item in result.data)
                {
                    mapItems.Add(item);
                }

                TotalLevelDetailItem levelDetail = CreateGameManager.GetInstance().levelData.levels.Find(x => x.localId == localLevelId);
                if (levelDetail != null)
                {
                    nameText.text = levelDetail.name;
                }

                itemList.numItems = mapItems.Count;
                // The reply has no page count: a full page lets the next one be asked for.
                totalPage = mapItems.Count < PageSize ? page : page + 1;
                pageText.text = page.ToString() + "/" + totalPage.ToString();
            });
        }

        // Runs in both modes; setting the count makes RenderChooseMapItem reread the ids from the
        // pref.
        chooseMapList.numItems = mapIds.Count;
    }
    void refreshMapIds()
    {
        string mapIdsStr = PlayerPrefs.GetString("mapIds");
        
        mapIds = ListUtility.ConvertStrToList(mapIdsStr, ',');
        mapIds.RemoveAll(x => x == 0);
    }
    protected override void OnShown()
    {
        base.OnShown();

        if(PlayerPrefs.GetInt("isShowingTutorial") == 1) {
            showTutorial();
        }
        requestData();
    }
}
