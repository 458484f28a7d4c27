/*
 * Lists levels five per page in one of two modes: the player's own levels from
 * CreateGameManager.levelData, sorted and paged here, or shared levels fetched page by page from
 * the server. requestData refills levelItems and totalPage, then sets numItems so RenderLevelItem
 * draws each row and binds its buttons. Row buttons carry their TotalLevelDetailItem in data.
 * Their handlers write the level's ids, map ids and mode flags to PlayerPrefs, then either load
 * the grid scene or open the editor list. isMine and isInGame choose the titles, the button texts
 * and what the buttons do.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Storage;

public class LevelListWindow : Window
{
    private GList itemList;
    private GList levelList;
    private List<TotalLevelDetailItem> levelItems;
    private GButton nextPageBtn;
    private GButton prevPageBtn;
    private GTextField pageText;
    /// <summary>
    /// When true, closing does not load the menu scene, the mode switch and view buttons are
    /// hidden, and playing a level stores isInGame as 1.
    /// </summary>
    public bool isInGame = false;
    private GButton enterBtn;
    private GTextField titleText;
    private GTextField btnText;
    private int page = 1;
    private int totalPage = 1;
    private List<int> mapIds = new List<int>();
    private int levelId;
    public bool isMine = true;
    private GButton detailBtn;
    int PageSize = 5;
    private GButton newLevelBtn;

    /// <summary>
    /// Reads isMine and isInGame for the title, the button text and the enter button, so callers
    /// set them before this runs. OnShown reapplies only the isInGame controller on later shows.
    /// </summary>
    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "levelListPanel").asCom;
        this.Center();

        this.page = 1;
        this.levelItems = new List<TotalLevelDetailItem>();
        itemList = this.contentPane.GetChild("list").asList;
        itemList.itemRenderer = RenderLevelItem;
        nextPageBtn = this.contentPane.GetChild("nextPageBtn").asButton;
        prevPageBtn = this.contentPane.GetChild("prevPageBtn").asButton;
        pageText = this.contentPane.GetChild("pageText").asTextField;
        pageText.text = this.page + "/" + this.totalPage;
        nextPageBtn.onClick.Add(this.showNextPage);
        prevPageBtn.onClick.Add(this.showPrevPage);
        titleText = this.contentPane.GetChild("titleText").asTextField;
        enterBtn = this.contentPane.GetChild("enterBtn").asButton;
        btnText = enterBtn.GetChild("title").asTextField;
        detailBtn = this.contentPane.GetChild("detailBtn").asButton;
        enterBtn.onClick.Add(this.showMyLevel);
        contentPane.GetChild("closeBtn").onClick.Add(() =>
        {
            Hide();
            if (!isInGame)
            {
                SceneManager.LoadScene("menu");
            }
        });
        titleText.text = isMine ? "我的关卡列表" : "玩家关卡列表";
        btnText.text = isMine ? "玩家关卡" : "我的关卡";
        enterBtn.visible = !isInGame;
        newLevelBtn = this.contentPane.GetChild("newLevelBtn").asButton;
        newLevelBtn.onClick.Add(showNewLevel);
        detailBtn.onClick.Add(showTutorial);
    }

    /// <summary>
    /// Sets the isShowingTutorial flag and opens a dialog whose focus object is the new-level
    /// button.
    /// </summary>
    private void showTutorial()
    {
        PlayerPrefs.SetInt("isShowingTutorial", 1);
        var dialogWindow = new DialogWindow();
        dialogWindow.type = "";
        dialogWindow.Show();
        dialogWindow.setTextIndex(41);
        dialogWindow.focusObj = newLevelBtn;
        dialogWindow.showNextText();
    }

    /// <summary>
    /// Resets the stored level ids and map list so the editor starts a new level, then opens the
    /// editor list with a list built from an empty string.
    /// </summary>
    private void showNewLevel()
    {
        PlayerPrefs.SetString("mapIds", "");
        PlayerPrefs.SetInt("createlevelId", 0);
        PlayerPrefs.SetInt("localLevelId", 0);
        PlayerPrefs.SetInt("localId", 0);
        SingletonMono<CreateGameManager>.GetInstance().showList(ListUtility.ConvertStrToList("", ','));
    }

    /// <summary>
    /// Switches between own and shared levels and reloads from the first page. The title and button
    /// text follow the new mode.
    /// </summary>
    private void showMyLevel()
    {
        isMine = !isMine;
        page = 1;
        requestData();
        titleText.text = isMine ? "我的关卡列表" : "玩家关卡列表";
        btnText.text = isMine ? "玩家关卡" : "我的关卡";
    }

    private void showNextPage()
    {
        // The bounds keep page between 1 and totalPage, and each change fetches that page again.
        if (page < totalPage)
        {
            page++;
            requestData();
        }
    }

    private void showPrevPage()
    {
        if (page > 1)
        {
            page--;
            requestData();
        }
    }

    private void loadLevel()
    {
        Hide();
        var str = ListUtility.ToStr(mapIds);
        Debug.Log("str:" + str);
        PlayerPrefs.SetString("mapIds", str);
        SceneManager.LoadScene("grid");
    }


    /// <summary>
    /// Rows are reset first and filled only when index lies inside levelItems. Calling Remove
    /// before Add leaves exactly one LoadMap and one downLevel handler on each button across
    /// redraws.
    /// </summary>
    void RenderLevelItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;
        item.GetChild("nameText").text = "";
        item.GetChild("authorText").text = "";
        item.GetChild("likeText").text = "0";
        item.GetChild("finishIcon").visible = false;
        var viewBtn = item.GetChild("viewBtn").asButton;
        viewBtn.visible = true;
        if (index < levelItems.Count)
        {
            var data = levelItems[index];
            if (data != null)
            {
                viewBtn.data = data;

                viewBtn.onClick.Remove(LoadMap);
                viewBtn.onClick.Add(LoadMap);
                if (isInGame)
                {
                    viewBtn.visible = false;
                }


                item.data = data.id;
                item.GetChild("nameText").text = data.name;
                item.GetChild("authorText").text = data.author;
                var downBtn = item.GetChild("downBtn").asButton;
                downBtn.visible = true;
                downBtn.data = data;
                // Records the row's position within the current page. downLevel uses it to find
                // the entry in levelItems, so it is valid only while that page is loaded.
                data.index = index;
                // Shared levels outside a game show download. Own levels and in-game rows show
                // challenge, and only those rows can show the finish icon when finishCreateIds
                // holds the id.
                downBtn.GetChild("title").text = !isMine && !isInGame ? "下载" : "挑战";

                downBtn.onClick.Remove(downLevel);
                downBtn.onClick.Add(downLevel);
                if (downBtn.GetChild("title").text == "挑战" && SingletonMono<DataManager>.GetInstance() != null)
                {
                    if (SingletonMono<DataManager>.GetInstance().gameData.finishCreateIds.Contains(data.id))
                    {
                        item.GetChild("finishIcon").visible = true;
                    }
                }

                item.GetChild("likeText").text = data.like_count.ToString();
            }
        }

        // Runs for every row; hides the next button on the last page and the previous button on
        // the first.
        if (page == totalPage)
        {
            nextPageBtn.visible = false;
        }
        else
        {
            nextPageBtn.visible = true;
        }

        if (page == 1)
        {
            prevPageBtn.visible = false;
        }
        else
        {
            prevPageBtn.visible = true;
        }
    }

    /// <summary>
    /// Own or in-game levels are played: the window closes, the level's id and map ids are stored,
    /// and the grid scene loads, marked as a test map only outside a game. Shared levels are copied
    /// into the local level list instead.
    /// </summary>
    void downLevel(EventContext context)
    {
        GObject sender = context.sender as GObject;
        var mapIds = ((TotalLevelDetailItem) sender.data).mapIds;
        PlayerPrefs.SetInt("isInGame", 0);

        if (isMine || isInGame)
        {
            ///download and can't edit
            Hide();
            var str = ListUtility.ToStr(mapIds);
            PlayerPrefs.SetInt("level", -40);
            int createLevelId = ((TotalLevelDetailItem) sender.data).id;
            Debug.Log("载入关卡:" + createLevelId);

            PlayerPrefs.SetInt("createLevelId", createLevelId);
            PlayerPrefs.SetString("mapIds", str);
            PlayerPrefs.SetInt("isCreating", 0);
            if (isInGame)
            {
                PlayerPrefs.SetInt("isInGame", 1);
            }

            PlayerPrefs.SetInt("isTestMap", isInGame ? 0 : 1);
            SceneManager.LoadScene("grid");
        }
        else
        {
            //设置为本地关卡
            var data = (TotalLevelDetailItem) sender.data;
            int index = data.index;
            // id 0 and a fresh localId make the copy a new local level. This changes the levelItems
            // entry in place.
            levelItems[index].id = 0;
            levelItems[index].localId = SingletonMono<CreateGameManager>.GetInstance().levelData.createLocalId();
            SingletonMono<CreateGameManager>.GetInstance().levelData.addLevel(levelItems[index]);
        }
    }

    /// <summary>
    /// The view button. Own levels open in the editor list with their id and localId stored; shared
    /// levels are played in the grid scene as a test map.
    /// </summary>
    void LoadMap(EventContext context)
    {
        GObject sender = context.sender as GObject;
        var mapIds = ((TotalLevelDetailItem) sender.data).mapIds;
        var str = ListUtility.ToStr(mapIds);
        Hide();
        PlayerPrefs.SetString("mapIds", str);
        if (isMine)
        {
            TotalLevelDetailItem data = (TotalLevelDetailItem) sender.data;
            Debug.Log(data.ToJson());
            PlayerPrefs.SetInt("createlevelId", data.id);

            PlayerPrefs.SetInt("localLevelId", data.localId);

            SingletonMono<CreateGameManager>.GetInstance().showList(ListUtility.ConvertStrToList(str, ','));
        }
        else
        {
            PlayerPrefs.SetInt("isTestMap", 1);
            PlayerPrefs.SetInt("level", -40);
            PlayerPrefs.SetInt("isCreating", 0);
            SceneManager.LoadScene("grid");
        }
    }


    private void requestData()
    {
        if (isMine)
        {
            levelItems.Clear();
            foreach (var level in SingletonMono<CreateGameManager>.GetInstance().levelData.levels)
            {
                levelItems.Add(level);
            }

            // totalPage is counted from all levels before paging. Example: 12 levels give
            // ceil(12/5) = 3 pages, and page 3 skips 10 and takes the last 2 by descending
            // localId.
            totalPage = Mathf.CeilToInt(levelItems.Count / (float) PageSize);
            // levelItems becomes a new list holding only this page, the list that downLevel later
            // indexes.
            levelItems = levelItems.OrderByDescending(x => x.localId).Skip((page - 1) * PageSize)
                .Take(PageSize).ToList();
            pageText.text = page + "/" + totalPage;
            itemList.numItems = levelItems.Count;
        }
        else
        {
            // The server pages this list and the reply sets totalPage. levelItems is replaced only
            // when the callback runs.
            SingletonMono<RequestUtility>.GetInstance().sendGetReqeust("levellist?page=" + page, (value) =>
            {
                TotalLevelListResult result =
                    JsonUtility.FromJson<TotalLevelListResult>(value);
                levelItems.Clear();
                foreach (var res in result.data)
                {
                    levelItems.Add(res);
                }

                totalPage = result.total_page;
                pageText.text = page + "/" + totalPage;
                itemList.numItems = levelItems.Count;
            });
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        if (isInGame)
        {
            // The controller is set on every show before the reload, so a change to isInGame
            // between shows takes effect.
            contentPane.GetController("isInGame").selectedIndex = 1;
        }
        else
        {
            contentPane.GetController("isInGame").selectedIndex = 0;
        }

        requestData();
    }
}
