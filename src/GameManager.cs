/*
 * Runs a turn-based tactics battle on Unity tilemaps. Start reads the level from PlayerPrefs,
 * scatters random obstacles, builds the A* grid, places the player pieces and spawns 3 or 4
 * enemies through generateNewEnemy. ShowMoveRange and ShowAttackRange paint reachable or
 * attackable cells on coverTilemap, and ShowMoveRange also fills moveList, the shared cell list
 * that enemy movement later reads. TurnEnd swaps mainPlayer and nextPlayer and, on the enemy side,
 * starts the enemyAttack coroutine, which moves and attacks each enemy in turn and calls TurnEnd
 * again at the end. Pieces, obstacles and cells are matched by exact float equality of
 * coordinates, so lookups only find objects standing exactly on whole-number positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Tilemaps;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using FairyGUI;
using UnityEngine.Networking;

/// <summary>
/// Besides the SingletonMono base, it keeps its own static instance field set in Awake, and several
/// methods here (ShowAttackRange, getLevelEquip, addWinItem) go through that field instead of this.
/// </summary>
public class GameManager : SingletonMono<GameManager>
{
    public GameObject[] cells;
    /// <summary>
    /// Scanned by getPlayerCount, closeAllChoosePanel and checkPosContainsObj; the last two skip
    /// entries Unity has destroyed through the implicit bool check.
    /// </summary>
    public GameObject[] pieces;

    public GameObject piecePrefab;
    public GameObject magePrefab;
    public GameObject cellPrefab;
    /// <summary>
    /// Filled only by createCollide and emptied by genEnvirontment; getRanPoses, ShowMoveRange and
    /// checkPosContainsObj test cells against it by position.
    /// </summary>
    public List<GameObject> obstacleList = new List<GameObject> ();  // 碰撞对象

    /// <summary>
    /// Written by ShowMoveRange and read by getMoveTargetPos, so in enemyAttack an enemy can only
    /// move to a cell ShowMoveRange stored for that enemy just before; CloseAllRanges and
    /// CloseMoveRange empty it.
    /// </summary>
    private List<Vector2> moveList;				//记录可移动范围的cell的坐标
    public Piece seletedPiece;                  //当前的棋子
    public GameObject selected;                //当前的棋子

    public GameObject beingAttacked;
    public Piece attackingPiece;
    /// <summary>
    /// Three counters, zeroed in Start.
    /// </summary>
    public int[] pieceCount;

    public GameObject player;
    private PathManager PathManager;
    public GTextField turnText;					//显示当前回合方
    public GTextField infoText;					//显示敌人数
    public UnityEngine.UI.Text debugText;		//调试用，显示变量
    public UnityEngine.UI.Button endButton;     //结束回合按钮
    public int selectPlayerNum;					//每回合可选择的玩家数量
    public int mainPlayer = 1;					//当前回合的玩家
    public int nextPlayer = 2;					//下一个回合的玩家
    public int levelId = 1;
    /// <summary>
    /// Only updated in Update when the pointer is not over UI.
    /// </summary>
    private bool isMouseDown;					//判断鼠标是否按下

    /// <summary>
    /// Keyed by sprite name, filled by LoadSourceSprite in Awake.
    /// </summary>
    public Hashtable sprites;

    public float speed = 0.01f;					//触摸棋子时，棋子放大时的速度

    public GameObject inventoryPanel;       //库存面板
    public GameObject inventoryItem;        //库存条
    public GameObject inventoryContainer;   // 库存容器  

    public GameObject confirmPanel;         //确认是否移动的Panel
    public static GameManager instance;     //实例化自己
    /// <summary>
    /// After playerMove it is left at the first cell of the path, where the walk back through
    /// parent nodes stops.
    /// </summary>
    public GameObject currentNode;          //记录棋子放下后，移动时，当前的位置节点
    public Vector3 posBeforeMove;           //记录棋子移动前的位置

    public int userId = 1;

    public Tilemap tilemap;                     //随机生成的地图
    public Tilemap coverTilemap;                //可移动的笼罩
    public Tilemap colliderTilemap;             //碰撞用的TileMap
    public TilemapClick tileMapClick;           //TilemapClick
    public TileBase whiteCell;                  //白点
    public GameObject collideCell;                  // 碰撞方块对象
    Grid gd;                                    //Tilemap的Grid
    /// <summary>
    /// One buffer reused by every getRanPoses call, and the list it returns is this same object, so
    /// a later call clears and reshuffles an earlier caller's result.
    /// </summary>
    private List<Pos> poses = new List<Pos>();  //记录 玩家 坐标
    public List<Pos> containPlayerPos = new List<Pos>();  //记录 玩家 坐标


    public GameObject attackTarget;             //记录攻击目标
    public List<Piece> enemyPieces;             //敌方所有棋子
    public List<Piece> playerPiecs;             //玩家所有棋子

    public int statPoint;                       //可分配的属性点
    public DataManager dataManager;             //数据管理
    public int sellMoney;
    public int money = 100;                     //总钱数
    public int chooseItemId;
    public Piece viewPiece;                     //记录当前查看的Piece景象
    public LayerMask enemyLayerMask;            //敌方图层
    public List<GameObject> doors;              //记录生成的门
    public int maxDoorCount=3;                  //最多门的数量
    public int levelStage = 1;                  //当前关卡阶段
    public int maxLevelStage = 3;               //最大关卡阶段
    /// <summary>
    /// Start cells for the player pieces, set in Awake; getRanPoses keeps spawns off playerPos[0]
    /// only.
    /// </summary>
    public Vector3[] playerPos = new Vector3[3];
    public int enemyCount = 3;
    public int playerStr = 0, playerVit = 0, playerDex = 0, playerLuk = 0;
    public int totalMoney = 0;
    private Transform colliderObjs;
    /// <summary>
    /// Every tenth level, or every tenth stage in the tower mode (levelId -10), is a boss floor.
    /// </summary>
    private int bossPerFloor = 10;
    public int bossId;
    public bool isBossFloor = false;
    /// <summary>
    /// Filled by createDangerBlock and emptied by CloseDanger.
    /// </summary>
    public List<Vector3Int> dangerPos = new List<Vector3Int>();

    public int[] bulletIds = new int[]{ 12,13,14};    
    public List<InventoryQuantity> winItems = new List<InventoryQuantity>();

    public bool isShowingMoveRange = false;
    public bool isShowAttackRange = false;
    public int totalScore = 0;
    public bool isDebug = false;


    /// <summary>
    /// Inclusive limits: ShowMoveRange rejects x above maxX or y above maxY, so the defaults give a
    /// board of 16 by 12 cells.
    /// </summary>
    public int maxX = 15; //最大的x坐标
    public int maxY = 11;  //最大的Y坐标
    /// <summary>
    /// Reads or writes a public field by name through reflection, e.g. this["money"]. Type.GetField
    /// only finds public fields, so a private field such as moveList or an unknown name gives null
    /// and the access throws NullReferenceException; a value of the wrong type makes SetValue throw
    /// ArgumentException.
    /// </summary>
    public object this[string propertyName]{
        get{
            return GetType().GetField(propertyName).GetValue(this);
        }
        set{
            GetType().GetField(propertyName).SetValue(this, value);
        }
    }
    /// For Debug Output
    private void OnMouseDown() {
        // Logs the cell under the mouse when this object's collider is clicked.
        Debug.Log(GetGridPosition(Input.mousePosition));
    }
    /// <summary>
    /// 获取屏幕位置对应的Tilemap格子坐标
    /// </summary>
    /// <param name="pos"></param>
    /// <returns>格子坐标</returns>
    public Vector3Int GetGridPosition(Vector2 pos,bool mousePos=false)
    {
        // Intersects the camera ray with the plane z = 0: a point origin + t·direction lies on it
        // when origin.z + t·direction.z = 0, so t = -origin.z / direction.z. This holds for any
        // camera tilt as long as the ray is not parallel to that plane.
        Ray r = Camera.main.ScreenPointToRay(pos);
        Vector3 p = r.GetPoint(-r.origin.z / r.direction.z);
        return tilemap.WorldToCell(p);
    }
    public void SaveJsonString(string JsonString){
       System.IO.StreamWriter sw;
       // CreateText replaces any existing JsonData.Json in persistentDataPath.
       System.IO.FileInfo   t = new System.IO.FileInfo(Application.persistentDataPath+ "/JsonData.Json");
        sw = t.CreateText();
        sw.Write(JsonString);
        sw.Close();
        sw.Dispose();
    }

    public string GetJsonString(){
        System.IO.StreamReader sr;
        System.IO.FileInfo   t = new System.IO.FileInfo(Application.persistentDataPath+"/JsonData.Json");
        // OpenText throws FileNotFoundException when the file does not exist yet.
        sr=t.OpenText();
        string jsonString=sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        return jsonString;
    }

    protected override void Awake(){
        base.Awake();
        // Keeps the first instance; a later copy has its GameObject destroyed, but Destroy is
        // deferred to the end of the frame, so the rest of Awake still runs for it.
        if(instance == null){
            instance = this;
        }else if(instance != this){
            Destroy(this.gameObject);
        }

        // DataManager must sit on the same GameObject; otherwise GetComponent gives null and
        // readItems throws.
        dataManager = GetComponent<DataManager>();
        dataManager.readItems();
        // Must exist before the two loads, which add into it; Hashtable.Add throws
        // ArgumentException if sprites in the two folders share a name.
        sprites = new Hashtable();
        LoadSourceSprite("colored");
        LoadSourceSprite("myIcon");
        playerPos[0] = new Vector3(13, 6, 0);
        playerPos[1] = new Vector3(7, 7, 0);
        playerPos[2] = new Vector3(7, 8, 0);
        // Scaled time runs four times faster, so WaitForSeconds(1) in enemyAttack lasts a quarter
        // second of real time.
        Time.timeScale = 4;
    }

    public static string md5(string str)
    {
        // Renders the 16-byte MD5 digest of the UTF-8 text as 32 lowercase hex characters; PadLeft
        // turns a byte printed as "A" by the "X" format into "0A" before lowercasing.
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(str);
        byte[] sqlByte = md5.ComputeHash(utf8bytes);
        md5.Clear();

        string siganString = "";
        for (int c = 0; c < sqlByte.Length; c++)
        {
            siganString += sqlByte[c].ToString("X").PadLeft(2, '0');
        }
        str = siganString.ToLower();
        return str;
    }
    public void confirmMove(){
        // Remembers the start position, then walks the piece along the path held by PathManager in
        // a coroutine.
        posBeforeMove = selected.transform.position;
        StartCoroutine("playerMove");
    }
    IEnumerator playerMove(){
        confirmPanel.SetActive(false);
        // Without a node from an earlier step, the walk starts from the path's end node.
        if(currentNode == null){
             currentNode = PathManager.EndNode;
        }
        // The list starts at the end cell and grows backward through each Cell.parentNode until a
        // cell without a parent, the start; Reverse then gives walking order. E.g. end C with
        // parent B whose parent is A: collected C, B, A, walked A, B, C.
        List<Vector3> moveNodes = new List<Vector3>();
        moveNodes.Add(PathManager.EndNode.transform.position);
        if(currentNode){
            while(currentNode.GetComponent<Cell>().parentNode !=null){
                currentNode = currentNode.GetComponent<Cell>().parentNode;
                moveNodes.Add(currentNode.transform.position);
            }
            moveNodes.Reverse();
            foreach(Vector3 pos in moveNodes){
                selected.transform.position = pos;
                // 0.1 seconds of scaled time per step, 0.025 real seconds at the timeScale of 4
                // set in Awake.
                yield return new WaitForSeconds(0.1f);
            }
            // After the last step the piece is marked as moved and its choose panel reopens for
            // the next action.
            selected.GetComponent<Piece>().SetStandCell(true);
            selected.GetComponent<Piece>().hasMove = true;
            selected.GetComponent<Piece>().choosePanel.SetActive(true);
            CloseAllRanges();
        }
    }
    /// <summary>
    /// Spawns one collideCell object per occupied cell of colliderTilemap inside x and y from -10
    /// to 29, a 40 by 40 window; tiles outside it get no object.
    /// </summary>
    private void createCollide(){
        for(int i=-10; i<30 ;i++){
            for (int j = -10; j < 30; j++) {
            if (colliderTilemap.GetTile(new Vector3Int(i, j, 0)) != null){
                    GameObject collide = Instantiate(
                        collideCell,
                        new Vector3(i, j, 0),
                        Quaternion.identity);
                    // Parenting under colliderObjs lets genEnvirontment find and destroy them on
                    // the next rebuild.
                    collide.transform.SetParent(this.colliderObjs);
                    obstacleList.Add(collide);
                }
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        UIConfig.buttonSound = (NAudioClip)UIPackage.GetItemAssetByURL("ui://Package1/button");
        // The tutorial dialog opens only when the battle tutorial is not skipped and the save has
        // tutorials enabled.
        if (SingletonMono<DataManager>.GetInstance().gameData.skipBattleTutorial == 0 && SingletonMono<DataManager>.GetInstance().save.showTutorial == 1)
        {
            DialogWindow tutorialWindow = new DialogWindow();
            tutorialWindow.type = "battle";
            tutorialWindow.Show();
            tutorialWindow.setTextIndex(2);
            tutorialWindow.showNextText();
        }
        if (!SingletonMono<SoundManager>.GetInstance().bgm.isPlaying && SingletonMono<DataManager>.GetInstance().save.enableSound == 1)
        {
            SingletonMono<SoundManager>.GetInstance().bgm.Play();
        }

        totalScore = 0;
        UIManager.instance.scoreText.text = "0";       
        // Must be found before genEnvirontment, which destroys its children and has createCollide
        // add new ones under it.
        this.colliderObjs = GameObject.Find("colliderObjs").transform;
        gd = GameObject.FindObjectOfType<Grid>();       
        levelId = PlayerPrefs.GetInt("level");
 
        // Levels up to 5 have one stage, 6 to 25 two, later ones three; the tower id -10 takes the
        // first branch and is raised to 90 below.
        if(levelId <= 5) {
            maxLevelStage = 1;
        }else if(levelId <= 25) {
            maxLevelStage = 2;
        }else{
            maxLevelStage = 3;
        }
        // The environment is rebuilt before BuildGrid so the A* grid reads the new obstacle map.
        genEnvirontment();
        SingletonMono<AStarGrid>.GetInstance().collidableMap = tileMapClick.environtmentTileMap;
        SingletonMono<AStarGrid>.GetInstance().BuildGrid();
        if(levelId == -10){
            maxLevelStage = 90;
        }else{
            UIManager.instance.levelText.text = "第" + levelId.ToString() + "关";
        }
        
        SingletonMono<DataManager>.GetInstance().applyGiftStat(SingletonMono<DataManager>.GetInstance().playerInfos[0],"");     
        levelStage = 1;
        totalMoney = 0;
        // Created before setLevelCharater, whose Resetgame and generateNewEnemy clear it through
        // CloseMoveRange and CloseAllRanges.
        moveList = new List<Vector2>();                       //初始化记录移动范围的变量        
        cells = GameObject.FindGameObjectsWithTag("Cell");
        playerPiecs = new List<Piece>();
        enemyPieces = new List<Piece>();
        pieceCount = new int[3];
        for (int i = 0; i < 3; i++){
            pieceCount[i] = 0;
        }

        // The scene's objects tagged "Player" form playerPiecs; their order decides which
        // playerPos and playerInfos entry each piece gets.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player")){
            playerPiecs.Add(go.GetComponent<Piece>());
        }
        containPlayerPos = new List<Pos>();
        setLevelCharater();
        submitWindow = new SubmitWindow();
    }
    /// <summary>
    /// Rebuilds the random board: wipes environtmentTileMap over the tilemap bounds, destroys the
    /// old collider objects, places 20 random obstacle tiles and spawns collider objects for
    /// colliderTilemap.
    /// </summary>
    public void genEnvirontment(){
        obstacleList.Clear();
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
        for (int x = 0; x < bounds.size.x; x++){
            for (int y = 0; y < bounds.size.y; y++){
                Vector2 pos = new Vector2(x, y);
                // x and y are treated as world positions and converted through WorldToCell before
                // clearing.
                tileMapClick.environtmentTileMap.SetTile(tileMapClick.environtmentTileMap.WorldToCell(pos), null);
            }
        }
        // Destroy is deferred until the end of the frame, so childCount stays constant during the
        // loop and indexing by i reaches every child.
        for (int i = 0; i < colliderObjs.childCount; i++){
            Destroy(colliderObjs.GetChild(i).gameObject);
        }
        generateObstacle();
        createCollide();
    }
    private void generateObstacle(){
        // Takes cells with x below half the bounds width and y below half the height, e.g. 8 by 6
        // = 48 for 16 by 12 bounds; at least 20 must remain after exclusions or allPoses[i] throws
        // ArgumentOutOfRangeException.
        List<Pos> allPoses = getRanPoses(2);
        for (int i = 0; i < 20; i++){
           Pos pos = allPoses[i];
           // The int overload excludes its maximum, so any entry of obstacleCells can be picked.
           int toIndex = Random.Range(0, tileMapClick.obstacleCells.Count);
           tileMapClick.environtmentTileMap.SetTile(tileMapClick.environtmentTileMap.WorldToCell(new Vector2(pos.x,pos.y)), tileMapClick.obstacleCells[toIndex]);
        }
        
    }
    public int getPlayerCount(){
        int count = 0;
        foreach(GameObject go in pieces){
            if(go.GetComponent<Piece>().playerType == PlayerType.Player){
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Tower setup: updates the stage label, gives the player pieces the "mage" sprite and moves
    /// them to their start cells, spawns enemies, then resets the players.
    /// </summary>
    public void setTowerCharacter(){
        attackTarget = null;
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
        UIManager.instance.stageText.text = levelStage.ToString() + "/" + maxLevelStage.ToString();
        if(levelId == -10){
            UIManager.instance.levelText.text = "宝物之塔";
        }
        int i = 0;
        foreach (Piece go in playerPiecs){
            Piece player = go.GetComponent<Piece>();
            player.setSprite("mage");
            if(i + 1 < playerPos.Length){
                player.transform.position = playerPos[i];
                i++;
            }
        }
        generateNewEnemy();
        Resetgame();
    }
    /// <summary>
    /// Stage setup: updates the stage and level labels, equips and places each player piece from
    /// DataManager.playerInfos, resets the players, then spawns enemies.
    /// </summary>
    public void setLevelCharater(){
        attackTarget = null;
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
        UIManager.instance.stageText.text = levelStage.ToString() + "/" + maxLevelStage.ToString();
        if (levelId == -10)
        {
            maxLevelStage = 90;
            UIManager.instance.levelText.text = "宝物之塔";
        }else{
            UIManager.instance.levelText.text = "第" + levelId.ToString() + "关";
        }

        int i = 0;
        foreach (Piece go in playerPiecs){
            Piece player = go.GetComponent<Piece>();
            player.setSprite("hero");
            if (i + 1 < playerPos.Length){
                player.transform.position = playerPos[i];
                player.initPlayer();
                player.SetStandCell(true);
                // Weapon and stats come from the info at the piece's own index, while hp is copied
                // from playerInfos[0] for every piece and clamped to the maxHp that applyStat
                // produced.
                PlayerInfo info = SingletonMono<DataManager>.GetInstance().playerInfos[i];
                player.setWeapon(info.weaponId);
                player.applyStat(false, info);
                player.hp = SingletonMono<DataManager>.GetInstance().playerInfos[0].hp;
                player.hp = player.hp > player.maxHp ? player.maxHp : player.hp;

                player.updateUI();
                player.updateExpbar();
                i++;
            }
        }

        // Resetgame runs before spawning, so it only touches player pieces and enemies start
        // untouched.
        Resetgame();
        generateNewEnemy();
    }
    /// <summary>
    /// 获取随机的坐标
    /// </summary>
    /// <param name="divideNum"></param>
    /// <param name="noObstacle"></param>
    /// <returns></returns>
    public List<Pos> getRanPoses(int divideNum=4,bool noObstacle = false)
    {
        poses.Clear();
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);        
        // doors must hold at least one entry; the door position is truncated to whole numbers
        // before comparing.
        Vector3 doorPos = new Vector3((int)doors[0].transform.position.x,(int) doors[0].transform.position.y, 0);
        for (int x = 0; x < bounds.size.x / divideNum; x++){
            for (int y = 0; y < bounds.size.y / divideNum; y++){
                if(noObstacle && obstacleList.Find(e=>e.transform.position == (new Vector3 ( x, y,0))) != null)
                {
                    continue;
                }
                if (x == playerPos[0].x && y == playerPos[0].y)
                {
                    continue;
                }
                if(doorPos == new Vector3(x, y, 0))
                {
                    continue;
                }
                Pos pos = new Pos();
                pos.x = x;
                pos.y = y;
                poses.Add(pos);
            }
        }
        // Shuffles the shared poses buffer in place and returns it.
        return shuffleList(poses);
    }
    /// <summary>
    /// Spawns this stage's enemies on shuffled free cells, picks the boss, and scales enemy stats
    /// in the tower mode.
    /// </summary>
    public void generateNewEnemy(){
        CloseAllRanges();
        UIManager.instance.setMoveStateText();
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
        // ranList must have at least enemyCount entries, up to four.
        List<Pos> ranList = getRanPoses(3,true);
        
        // The int overload excludes its maximum, so 3 or 4 enemies.
        enemyCount = Random.Range(3, 5);
        infoText.text = "敌人数："+enemyCount.ToString();
        if(levelId == -10)
        {
                isBossFloor = (levelStage % bossPerFloor == 0 && levelStage != 0);
        }
        else
        {
                isBossFloor = (levelId % bossPerFloor == 0 && levelId != 0);
        }
        int id;
        int bossMinId = 1;
        
        if(levelId != -10)
        {
            // Rounds levelId up to the next multiple of ten and halves it: level 12 gives
            // ceil(1.2)·5 = 10, level 25 gives ceil(2.5)·5 = 15.
            bossId = (int)Mathf.Ceil((levelId * 0.01f / bossPerFloor) * 100) * 5;            
        }
        else
        {
            // The tower boss pool widens with the stage: up to 30 only 5, 31 to 50 either 5 or 10,
            // above 50 any of the three.
            List<int> bossIds = new List<int>() { 5, 10, 15 };
            if (levelStage > 50)
            {
                bossMinId = 3;
            }else if(levelStage > 30)
            {
                bossMinId = 2;
            }
            bossId = bossIds[Random.Range(0,bossMinId)];
        }
        for (int i=0; i< enemyCount; i++) { 
            if(levelId != -10)
            {
                id = getRandIds(levelId);
            }
            else
            {
                id = getRandIds(levelStage);
            }
            GameObject go = Instantiate(
                piecePrefab,
                 new Vector3(ranList[i].x, ranList[i].y, 0),
                 Quaternion.identity);
            Piece enemyPiece = go.GetComponent<Piece>();
            enemyPiece.isBoss = false;
            enemyPiece.playerType = PlayerType.Enemy;
            // From 5 + bossId to 19 + bossId, since the int overload excludes its maximum.
            enemyPiece.defeatMoney = Random.Range(5 + bossId, 20 + bossId);

            enemyPiece.id = id;
            // Only the last enemy of a boss floor can be the boss, and in normal levels only on
            // the final stage; other enemies get defeatExp equal to bossId.
            if ((i == (enemyCount - 1) && isBossFloor)){
                if ((levelId != -10 && levelStage == maxLevelStage) || (levelId == -10 && levelStage % bossPerFloor == 0 && levelStage != 0))
                {                
                enemyPiece.id = bossId;
                enemyPiece.defeatExp *= 4;
                enemyPiece.defeatMoney *= 4;
                enemyPiece.isBoss = true;
                enemyPiece.transform.localScale = new Vector3(1.2f, 1.2f, 0);
                enemyPiece.GetComponent<SpriteRenderer>().color = Color.red;
                enemyPiece.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                }
                else{
                    enemyPiece.defeatExp = bossId;
                }
            }
            else
            {
                
                enemyPiece.defeatExp = bossId;
            }
            // Applied after the boss multiplier, so a boss gives 8 times its base exp while
            // extraExpTurn is positive.
            if (SingletonMono<DataManager>.GetInstance().extraExpTurn > 0)
            {
                enemyPiece.defeatExp *= 2;
            }
            // Find gives null for an id missing from enemyInfos and the next line then throws, so
            // every id from getRandIds and bossId needs an entry.
            EnemyInfo enemyInfo = SingletonMono<DataManager>.GetInstance().enemyInfos.Find(x=>x.id == enemyPiece.id);
            enemyPiece.attackRange = enemyInfo.attackRange;
            enemyPiece.moveRange = enemyInfo.moveRange;
            // Layer 3 and playerNumber 2 mark the piece as an enemy; PieceDestroy uses
            // playerNumber 2 to choose the enemy list.
            enemyPiece.gameObject.layer = 3;
            enemyPiece.playerNumber = 2;
            enemyPiece.maxApPoint = enemyInfo.ap;
            enemyPiece.level = Random.Range(levelId,levelId + 1);
            enemyPiece.atk = enemyInfo.atk;
            enemyPiece.maxHp = enemyInfo.hp;
            if(levelId == -10)
            {
                // upPercent is 5% per player level plus a stage bonus, e.g. level 10 at stage 45
                // gives 0.5 + 2 = 2.5, so hp 100 becomes ceil(100 · 3.5) = 350.
                float upPercent = playerPiecs[0].level * 0.1f * 0.5f;
                if(levelStage > 90)
                {
                    upPercent += 30f;
                }else if(levelStage > 80)
                {
                    upPercent += 16f;
                }else if (levelStage > 70)
                {
                    upPercent += 12f;
                }else if(levelStage > 60)
                {
                    upPercent += 8f;
                }else if(levelStage > 50)
                {
                    upPercent += 6f;
                }
                else if(levelStage > 40)
                {
                    upPercent += 2f;
                }
                else if(levelStage > 30)
                {
                    upPercent += 1.1f;
                }
                // Multiplies by the stage's tens rounded up: stage 25 gives 3.
                enemyPiece.defeatExp *= Mathf.CeilToInt(levelStage / 10f);
                if(enemyPiece.id == bossId)
                {
                    // Bosses get half the increase.
                    upPercent = upPercent / 2;
                }
                enemyPiece.maxHp = Mathf.CeilToInt(enemyPiece.maxHp * (1 + upPercent));
                // Adds maxLevelStage / 10, which is 9 in the tower, then caps at 14; the +2 for
                // stages above 60 is added after the cap, so AP can reach 16.
                enemyPiece.maxApPoint = Mathf.CeilToInt(enemyPiece.maxApPoint + Mathf.FloorToInt(maxLevelStage / 10));
                enemyPiece.maxApPoint = enemyPiece.maxApPoint >= 14 ? 14 : enemyPiece.maxApPoint;
                enemyPiece.atk = Mathf.CeilToInt(enemyPiece.atk * (1 + upPercent));
                // Below stage 90 atk is capped at 80 and hp at 3500; from stage 90 a boss has hp
                // 9999.
                if (levelStage < 90)
                {
                    enemyPiece.atk = enemyPiece.atk > 80 ? 80 : enemyPiece.atk;
                    enemyPiece.maxHp = enemyPiece.maxHp > 3500 ? 3500 : enemyPiece.maxHp;
                }
                else if (enemyPiece.isBoss)
                {
                    enemyPiece.maxHp = 9999;
                }
                // Above stage 60 enemies gain range and AP and turn green, from 31 to 60 they gain
                // range and turn red; this tint replaces the boss's red.
                if(levelStage > 60)
                {
                    enemyPiece.attackRange = enemyInfo.attackRange + 1;
                    enemyPiece.maxApPoint = enemyPiece.maxApPoint + 2;
                    enemyPiece.GetComponent<SpriteRenderer>().color = Color.green;
                }
                else if (levelStage > 30)
                {
                    enemyPiece.attackRange = enemyInfo.attackRange + 1;                    
                    enemyPiece.GetComponent<SpriteRenderer>().color = Color.red;
                }
                
            }
            // Hp and AP start full after all scaling.
            enemyPiece.hp = enemyPiece.maxHp;
            enemyPiece.apPoint = enemyPiece.maxApPoint;
            enemyPiece.SetStandCell(true);
            enemyPiece.setSprite("monster_" + enemyPiece.id);
            enemyPiece.updateUI();
            enemyPieces.Add(enemyPiece);
        }
    }
    /// <summary>
    /// Picks an enemy type by level band; the int overload excludes its maximum, so levels up to 10
    /// give ids 1 to 4, 11 to 20 give 6 to 9, 21 to 30 give 11 to 14, and higher levels give 1.
    /// </summary>
    private int getRandIds(int level)
    {
        if (level <= 10)
        {
            return Random.Range(1, 5);
        }
        else if (level <= 20)
        { 
            return Random.Range(6, 10);
        }
        else if (level <= 30)
        {
            return Random.Range(11, 15);
        }else 
        {
            return 1;
        }       
    }
    /// <summary>
    /// True when the EventSystem raycast at the mouse hits anything; EventSystem.current must
    /// exist.
    /// </summary>
    public static bool IsPointerOverGameObject()
    {
        PointerEventData eventData
                = new PointerEventData(EventSystem.current);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);
        return list.Count > 0;
    }
    /// <summary>
    /// Stores every sprite under the Resources path in the sprites table by name; callers use the
    /// table, as the return value is always null.
    /// </summary>
    public Sprite LoadSourceSprite(string relativePath)
    {
          Object[] sprites = Resources.LoadAll(relativePath, typeof(Sprite));
          foreach (Object sprite in sprites){
              this.sprites.Add(sprite.name,sprite);
           }
          return null;
    }
    private void Update()
    {
        // Stage.isTouchOnUI covers FairyGUI elements, the raycast covers EventSystem ones.
        if (IsPointerOverGameObject() || Stage.isTouchOnUI)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;
        }
    }
    private void CloseDanger()
    {
        SingletonMono<TilemapClick>.GetInstance().dangerTilemap.ClearAllTiles();
        dangerPos.Clear();
    }
    /// <summary>
    /// 关闭所有范围显示
    /// </summary>
    public void CloseAllRanges()
    {
        moveList.Clear();
        coverTilemap.ClearAllTiles();
        BoundsInt bounds = tilemap.cellBounds;
        isShowingMoveRange = false;
        isShowAttackRange = false;
        tilemap.GetTilesBlock(bounds);
    }
    /// <summary>
    /// 打乱列表顺序
    /// </summary>
    public List<T> shuffleList<T>(List<T> alpha)
    {
        for (int i = 0; i < alpha.Count; i++)
        {
            T temp = alpha[i];
            int randomIndex = Random.Range(i, alpha.Count);
            alpha[i] = alpha[randomIndex];
            alpha[randomIndex] = temp;
        }
        return alpha;
    }
    /// <summary>
    /// Spawns a piece prefab on each (x, y) with x below a quarter of the bounds width and y below
    /// a quarter of its height.
    /// </summary>
    private void getRanPos(){
        BoundsInt bounds = tilemap.cellBounds;
        for (int x = 0; x < bounds.size.x / 4; x++){
            for (int y = 0; y < bounds.size.y / 4; y++){
                Instantiate(
                     piecePrefab,
                     new Vector3(x, y, 0),
                     Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Spawns a piece on every cell of the bounds and paints redCell where tilemap has a tile.
    /// GetTilesBlock lists x fastest, then y, so index x + y · size.x matches cell (x, y) counted
    /// from the bounds minimum.
    /// </summary>
    public void getAllTile(){
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
        for (int x = 0; x < bounds.size.x; x++){
            for (int y = 0; y < bounds.size.y; y++){
                Instantiate(
                    piecePrefab,
                    new Vector3(x, y, 0),
                    Quaternion.identity);
                if (allTiles[x + y * bounds.size.x] != null){
                    Debug.Log("x-y" + x.ToString() + "-" + y.ToString());
                    coverTilemap.SetTile(tileMapClick.groundTileMap.WorldToCell(new Vector2(x, y)), tileMapClick.redCell);
                }
            }
        }
    }
    /// <summary>
    /// 显示所有可移动从范围
    /// </summary>
    public void ShowMoveRange(){
        UIManager.instance.interactPanel.visible = false;
        CloseAllRanges();
        isShowingMoveRange = true;
        List<GameObject> BranchList;
        List<GameObject> MonsterList;
        List<GameObject> PlayerList;
        BranchList = new List<GameObject>();
        MonsterList = new List<GameObject>();
        PlayerList = new List<GameObject>();
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);

        // With nothing selected the first player piece is used.
        if (selected == null)
        {
            if (playerPiecs.Count > 0)
            {
                selected = playerPiecs[0].gameObject;
            }
        }
        if ((selected))
        {
            Piece piece = selected.GetComponent<Piece>();
            int apPoint;
            // With no enemies left the reach is a fixed 20 instead of the piece's AP.
            if (enemyPieces.Count <= 0)
            {
                apPoint = 20;
            }else
            {
                apPoint = piece.apPoint;
            }
            Vector2 centerPos = selected.transform.position;
            int startX = (int)centerPos.x - apPoint;
            int startY = (int)centerPos.y - apPoint;
            int endX = (int)centerPos.x + apPoint;
            int endY = (int)centerPos.y + apPoint;
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    // A disc by straight-line distance: with apPoint 3 at (5,5), (7,7) at 2.83 is
                    // a candidate, (8,6) at 3.16 is not.
                    if (Vector2.Distance(new Vector2(x, y), new Vector2(centerPos.x, centerPos.y)) <= apPoint)
                    {
                        if (enemyPieces.Find(p => p.transform.position.x == x && p.transform.position.y == y) != null)
                        {
                            continue;
                        }
                        if (playerPiecs.Find(p => p.transform.position.x == x && p.transform.position.y == y) != null)
                        {
                            continue;
                        }
                        if (x < 0 || y < 0 || x > maxX || y > maxY)
                        {
                            continue;
                        }
                        Vector2 currentPos = piece.transform.position;
                        Vector2 targetPos = new Vector2(x, y);
                        // Runs one A* search per candidate cell, up to (2·apPoint+1)² searches,
                        // which is 1681 when apPoint is 20. A cell is kept only when a path of
                        // at most apPoint nodes reaches it and it holds no obstacle.
                        int pathCount = SingletonMono<AStarPathfinding>.GetInstance().FindPath(currentPos, targetPos).Count;
                        if (pathCount > 0 && pathCount <= apPoint && obstacleList.Find(e => e.transform.position.x == x && e.transform.position.y == y)==null)
                        {
                            coverTilemap.SetTile(new Vector3Int(x, y, 0), tileMapClick.greenCell);
                            moveList.Add(new Vector2(x, y));
                        }                        
                        
                    }
                }
            }
        }
    }
    /// <summary>
    /// 显示攻击范围
    /// </summary>
    public void ShowAttackRange(){
        UIManager.instance.interactPanel.visible = false;
        CloseAllRanges();
        if (selected == null)
        {
            selected = instance.playerPiecs[0].gameObject;
        }
        Piece piece = selected.GetComponent<Piece>();
        isShowAttackRange = true;
        foreach (Piece go in enemyPieces)
        {
            // Flags from an earlier call are cleared first so only enemies in the current ring
            // stay attackable.
            go.attackable = false;
        }
        int attackrange = piece.attackRange;
        int attackMinRange = piece.attackMinRange;
        Vector2 centerPos = selected.transform.position;
        int startX = (int)centerPos.x - attackrange;
        int startY = (int)centerPos.y - attackrange;
        int endX = (int)centerPos.x + attackrange;
        int endY = (int)centerPos.y + attackrange;
        for (int x = startX; x <= endX; x++)
        {
            for (int y = startY; y <= endY; y++)
            {
                if (x >= 0 && y >= 0 && x <= 15 && y <= 11)
                {
                    // Pieces with pushDistance above zero only target their own row or column.
                    if ((piece.pushDistance > 0)&&!(x == centerPos.x || y == centerPos.y))
                    {
                        continue;
                    }
                    float distance = Vector2.Distance(new Vector2(x, y), new Vector2(centerPos.x, centerPos.y));
                    // Ring test: with range 3 and minimum 1 at (5,5), (5,6) at distance 1 is
                    // excluded, (6,6) at 1.41 and (5,8) at 3 are included.
                    if (distance > attackMinRange && distance <= attackrange)
                    {
                        Piece foundMon = enemyPieces.Find(e => e.transform.position.x == x && e.transform.position.y == y);
                        if (foundMon != null)
                        {
                            if (foundMon.playerType != piece.playerType)
                            {
                                foundMon.attackable = true;
                            }                            
                        }
                        // Cells in the ring are painted whether or not an enemy stands there.
                        coverTilemap.SetTile(new Vector3Int(x, y, 0), tileMapClick.redCell);
                    }

                }
            }
        }
    }
    /// <summary>
    /// 结束游戏并重置棋子的状态
    /// </summary>
    public void Resetgame(){
        closeAllChoosePanel();
        CloseMoveRange();
        foreach (Piece go in playerPiecs){
            go.ReSet();
        }
    }
    /// <summary>
    /// 结束回合
    /// </summary>
    public void TurnEnd() {
        closeAllChoosePanel();
        CloseMoveRange();
        int player = mainPlayer;
        mainPlayer = nextPlayer;
        nextPlayer = player;
        if (nextPlayer == 1){
            turnText.text = "电脑行动中...";
            // StartCoroutine runs enemyAttack up to its first yield before returning, so
            // ShowMoveRange below runs after that first part.
            StartCoroutine("enemyAttack");
            ShowMoveRange();
        }else{
            int i = 0;
            foreach (Piece go in enemyPieces){
                go.attackable = false;
            }
            foreach (Piece go in playerPiecs){
                go.ReSet();
                if (i == 0){
                    selected = go.gameObject;
                    ShowMoveRange();
                }
                i++;
            }
            CloseAllRanges();
            UIManager.instance.switthMoveOrAtk();
        }
    }

    private void explodeDangerBlock(){
    }
    /// <summary>
    /// 选中攻击目标
    /// </summary>
    /// <param name="go"></param>
    public void chooseAttackTarget(GameObject go){
        attackTarget = null;
        foreach(Piece player in playerPiecs){
            if (player)
            {
                if (Vector2.Distance(go.transform.position, player.transform.position) <= go.GetComponent<Piece>().attackRange)
                {
                    attackTarget = player.gameObject;
                }
            }            
        }
    }
    /// <summary>
    /// 检查buff
    /// </summary>
    private void checkBuff(){

    }

    /// <summary>
    /// Runs one enemy turn: each living enemy refills its AP, looks for a player in range,
    /// otherwise walks toward its move target and checks again, then attacks if it has the AP.
    /// </summary>
    IEnumerator enemyAttack(){
        UIManager.instance.endButton.grayed = true;
        // Iterates backward so PieceDestroy removing the current entry does not shift enemies
        // still to visit.
        for (int i = enemyPieces.Count-1; i >= 0; i--){
            Piece enemy = enemyPieces[i];
            if(enemy == null){
                continue;
            }
            enemy.apPoint = enemy.maxApPoint;
            GameObject piece = enemy.gameObject;
            if(enemy.playerType == PlayerType.Enemy){                
                if(enemy.hp <= 0){
                    PieceDestroy(piece);
                    continue;
                }else{
                    yield return new WaitForSeconds(0.3f);
                    enemy.updateUI();
                }
                chooseAttackTarget(piece);
                //指定敌方的移动目标
                if (attackTarget == null){
                    chooseMoveTarget(piece);
                }
                if (attackTarget == null){
                    if (enemy.moveTarget != null){
                        selected = piece;
                        // Running ShowMoveRange for the enemy refills moveList with its reachable
                        // cells, which getMoveTargetPos chooses from.
                        ShowMoveRange();
                        yield return new WaitForSeconds(1);
                        Vector2 currentPos = piece.transform.position;
                        Vector2 targetPos = getMoveTargetPos(piece);
                        List<Node> paths = SingletonMono<AStarPathfinding>.GetInstance().FindPath(enemy.transform.position, targetPos);
                        if (SingletonMono<DataManager>.GetInstance().save.enableSound == 1)
                        {
                            SingletonMono<SoundManager>.GetInstance().walkSound.Play();
                        }
                        enemy.Move(paths);
                        // AP cost is the straight-line distance truncated: from (2,2) to (5,6)
                        // costs 5, to (4,3) at 2.24 costs 2.
                        int apCost = (int)Vector2.Distance(targetPos, currentPos);
                        enemy.apPoint -= apCost;
                        enemy.updateUI();
                        yield return new WaitForSeconds(0.3f);
                        CloseAllRanges();
                        // SetStandCell(false) runs before the position is set to targetPos and
                        // SetStandCell(true) after it, so the two calls see the old and new cell;
                        // the attack target is then checked again from the new cell.
                        enemy.SetStandCell(false);
                        piece.transform.position = targetPos;
                        chooseAttackTarget(piece);
                        enemy.SetStandCell(true);
                    }

                }
                if (attackTarget != null){                    
                    // lockTarget makes chooseMoveTarget accept this enemy's targets beyond 7 units
                    // from now on.
                    enemy.lockTarget = true;
                    // An attack needs more than 3 AP; doAttack runs as its own coroutine and is
                    // not awaited, while the 2-second wait below spaces the enemies.
                    if (enemy.apPoint > 3)
                    {
                        StartCoroutine(enemy.doAttack(1,piece));
                    }
                }else{
                    Debug.Log("无目标");
                }
                yield return new WaitForSeconds(2);
            }
        }
        // Re-enables the end button and hands the turn back through TurnEnd.
        UIManager.instance.endButton.grayed = false;
        turnText.text = "玩家回合";
        TurnEnd();
    }

    /// <summary>
    /// Chooses the enemy's destination from moveList: first the free cell within attackRange of the
    /// target that is closest to the enemy; failing that, the free cell closest to the target; with
    /// an empty moveList, the enemy's own position.
    /// </summary>
    private Vector3 getMoveTargetPos(GameObject piece)
    {
        float minDistance = 1000;
        Vector2 pos = piece.transform.position;
        GameObject choosedTarget = piece.GetComponent<Piece>().moveTarget;
        bool foundpos = false;
        if(choosedTarget == null)
        {
            return pos;
        }

        foreach (Vector2 cell in moveList)
        {
            float pd = Vector2.Distance(cell, piece.transform.position);
            // E.g. range 2, target at (8,5): (6,5) qualifies, and among qualifying cells the one
            // nearest the enemy wins.
            if (Vector2.Distance(cell, choosedTarget.transform.position) <= piece.GetComponent<Piece>().attackRange 
                && !checkPosContainsObj(cell) && 
                pd < minDistance)
            {
                minDistance = pd;
                pos = new Vector2(cell.x, cell.y);
                foundpos = true;
            }
        }
        if (!foundpos)
        {            
            float minTargetDistance = 1000;
            foreach (Vector2 cell in moveList)
            {
                float pd = Vector2.Distance(cell, choosedTarget.transform.position);
                if (!checkPosContainsObj(cell) && pd < minTargetDistance)
                {
                    minTargetDistance = pd;
                    pos = new Vector2(cell.x, cell.y);
                    foundpos = true;
                }
            }
        }
        return pos;
    }
    /// <summary>
    /// 通过敌方的位置来计算 玩家目标
    /// </summary>
    /// <param name="go"></param>
    public void chooseMoveTarget(GameObject go){
        Piece piece = go.GetComponent<Piece>();
        if(piece.moveTarget != null)
        {
            // 已经选中过目标了就没必要选了
            return;
        }
        piece.moveTarget = null;
        float chooseDistance = 1000;
        //找攻击范围类距离最近的玩家，保存为MoveTarget，
        //然后在moveList中（即可移动范围内记录的坐标），找到到玩家坐标距离最近并且不是目前所有棋子存放的坐标来设置为移动目标
        foreach (Piece player in playerPiecs){
           float distance = Vector2.Distance(go.transform.position, player.transform.position);
            if (distance <= 7 || piece.lockTarget)
            {
                if (distance < chooseDistance){
                    chooseDistance = distance;
                    Debug.Log("选择目标:" + player.name);
                    piece.moveTarget = player.gameObject;
                }
            }
        }
    }
    /// <summary>
    /// 销毁棋子
    /// </summary>
    /// <param name="go"></param>
    public void PieceDestroy(GameObject go){
        Piece gop = go.GetComponent<Piece>();
        int playerNum = gop.playerNumber;
        go.GetComponent<Piece>().SetStandCell(false);
        if (playerNum == 2){
            enemyPieces.Remove(gop);
            infoText.text = "敌人数：" + enemyPieces.Count.ToString();
            //随机生成金币
            int randMoney = UnityEngine.Random.Range(5,15);
            money += randMoney;
            UIManager.instance.showTip("获得金钱" + randMoney.ToString(), 2);
        }
        else{
            // Player pieces are matched by id, so two players sharing an id would remove the first
            // match.
            gop = playerPiecs.Find(x=>x.id == go.GetComponent<Piece>().id);
            playerPiecs.Remove(gop);
            foreach (Piece remaining in playerPiecs){
                Debug.Log(remaining.name);
            }
        }
        Debug.Log("c"+enemyPieces.Count.ToString());
        // Destroy is deferred to the end of the frame; the piece is already out of its list by
        // then.
        Destroy(go);
    }
    /// <summary>
    /// True when the same object reference appears in the list.
    /// </summary>
    public bool FindIn(GameObject gb, List<GameObject> cells){
        foreach(GameObject cellObj in cells){
            if(gb == cellObj){
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// 关闭所有选择操作面板
    /// </summary>
    public void closeAllChoosePanel()
    {
        foreach (GameObject go in pieces)
        {
            if (go)
            {
                go.GetComponent<Piece>().choosePanel.SetActive(false);
            }
        }
    }
    public void CloseMoveRange()
    {
        coverTilemap.ClearAllTiles();
        moveList.Clear();
    }
    /// <summary>
    /// 检查某个坐标是否包含玩家或者敌方
    /// </summary>
    /// <param name="pos">某个位置</param>
    /// <returns>True个False</returns>
    public bool checkPosContainsObj(Vector2 pos)
    {
        foreach (GameObject go in pieces)
        {
            if (go)
            {
                if (go.transform.position.x == pos.x && go.transform.position.y == pos.y)
                {
                    return true;
                }
            }            
        }
        foreach (GameObject go in obstacleList)
        {
            if (go.transform.position.x == pos.x && go.transform.position.y == pos.y)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 结束当前玩家的操作
    /// </summary>
    public void endCurrentTurn()
    {
        // selected must be set; the piece is marked as having moved, attacked and ended, and
        // tinted to a fixed color.
        Piece curPlayer = selected.GetComponent<Piece>();
        curPlayer.hasAttacked = true;
        curPlayer.hasMove = true;
        Color mycol;
        ColorUtility.TryParseHtmlString("#674646", out mycol);
        curPlayer.GetComponent<SpriteRenderer>().color = mycol;
        curPlayer.hasEndTurn = true;
        CloseAllRanges();
    }


    /// <summary>
    /// 检查所有的玩家是否已经执行过一次攻击
    /// </summary>
    /// <returns>True个False</returns>
    private bool checkAllAttack(){
        foreach (Piece go in playerPiecs){
            if(!go.attackable){
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 增加金钱
    /// </summary>
    public void addMoney(){
        money += 1000;
    }

    /// <summary>
    /// 重新装填子弹
    /// </summary>
    public void reloadBullet(){
        // Only the first player piece reloads; isShowingMoveRange is set after CloseAllRanges
        // because that call resets it.
        UIManager.instance.interactPanel.visible = false;
        playerPiecs[0].reloadBullet();
        //转为可走范围
        CloseAllRanges();
        isShowingMoveRange = true;
        UIManager.instance.switthMoveOrAtk();
    }

    public void doexpAnim(int count,GProgressBar expbar,Piece player,int targetExp,int origiLevel)
    {
    }
    /// <summary>
    /// Animates the exp bar through level-ups. The threshold for a level is 40 + (int)(40 ·
    /// 1.2^(level - 1)): 80 at level 1, 88 at level 2, 97 at level 3.
    /// </summary>
    IEnumerator expBarAni(int count, GProgressBar expbar,Piece player,int targetExp,int origiLevel)
    {
        int maxExp = 40 + (int)(40 * Mathf.Pow(1.2f, origiLevel - 1));
        expbar.max = maxExp;

                        for (int i = 0; i < 3; i++)
                        {
                        Debug.Log(i.ToString() + ":max:" + maxExp.ToString());
                        
                            expbar.TweenValue(maxExp, 1.5f).
                                        
                                        OnComplete(() =>
                                    {
                                        // The completion callback changes the captured targetExp,
                                        // maxExp and origiLevel, so the loop and later callbacks
                                        // see the updated values.
                                        targetExp -= maxExp;
                                        maxExp = 40 + (int)(40 * Mathf.Pow(1.2f, ++origiLevel - 1));
                                        
                                        expbar.value = 0;
                                        expbar.max = maxExp;
                                        if(targetExp > expbar.max)
                                        {
                                            expbar.TweenValue(expbar.max, 0.5f);
                                        }
                                        else
                                        {
                                            expbar.TweenValue(targetExp, 0.5f);
                                        }
                                    });
                             yield return new WaitForSeconds(1);

                        }
    }
    /// <summary>
    /// 获得专属装备
    /// </summary>
    public void getTicket()
    {
        // Adds one item 37 to the inventory and to this run's win list.
        SingletonMono<DataManager>.GetInstance().addInventoryQuantity(37, 1);
        addWinItem(37, 1);
    }
    /// <summary>
    /// 获取指定level的装备
    /// </summary>
    public void getLevelEquip(int level)
    {
        List<int> eIdType = SingletonMono<DataManager>.GetInstance().getEquipTypeIds();
        List<InventoryItem> filterItems = SingletonMono<DataManager>.GetInstance().inventoryInfos.FindAll(x => x.level == level && eIdType.Contains(x.typeId));
        
        InventoryItem ranItem = filterItems[Random.Range(0, filterItems.Count)];
        InventoryQuantity foundQuantity = new InventoryQuantity();        
        if (SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find(x=> x.id == ranItem.id) != null)
        {
            if(ranItem.type == "ticket")
            {
                foundQuantity.num = 1;
                foundQuantity.id = ranItem.id;
                SingletonMono<DataManager>.GetInstance().addInventoryQuantity(foundQuantity.id, foundQuantity.num);
            }
            else
            {
                SingletonMono<DataManager>.GetInstance().money += Mathf.CeilToInt(ranItem.price * 0.5f);
                instance.sellMoney += Mathf.CeilToInt(ranItem.price * 0.5f);                             
            }
            InventoryQuantity moneyGift = new InventoryQuantity();
            moneyGift.id = 46;
            moneyGift.num = 1;
            winItems.Add(moneyGift);
        }
        else
        {
            foundQuantity.num = 1;
            foundQuantity.id = ranItem.id;
            Debug.Log("获得装备" + ranItem.name + "-" + foundQuantity.num);
            SingletonMono<DataManager>.GetInstance().addInventoryQuantity(foundQuantity.id, foundQuantity.num);
        }
        // Owned gear that is not a ticket gave money only, so it adds no entry of its own.
        if (foundQuantity.id != 0)
        {
            winItems.Add(foundQuantity);
        }
    }
    public void addWinItem(int id,int num = 1)
    {
        InventoryQuantity item = new InventoryQuantity();
        item.num = num;
        item.id = id;
        // Written through the static instance, which Awake sets to this object.
        instance.winItems.Add(item);
    }
    public void addScore(int value)
    {
        // Keeps the score label in step with the running total.
        totalScore += value;
        UIManager.instance.scoreText.text = totalScore.ToString();
    }
    /// <summary>
    /// Marks a band six columns wide as danger: detaX runs from 0 to maxX - 5 (0 to 10 with the
    /// default 15) and rows from 0 to maxY - 1, so 66 cells.
    /// </summary>
    private void createDangerBlock()
    {
        dangerPos.Clear();
        int detaX = Random.Range(0, maxX - 4);
        for(int x = detaX; x < detaX+6; x++)
        {
            for (int y = 0; y < maxY; y++)
            {
                Vector3Int detPos= new Vector3Int(x, y, 0);
                dangerPos.Add(detPos);
                SingletonMono<TilemapClick>.GetInstance().dangerTilemap.SetTile(detPos, tileMapClick.yellowCell);
            }
        }
    }
    public SubmitWindow submitWindow;
    public string userName;
    public string[] keys = new string[]
    {
        "cube"
    };
    public GameObject[] pre;
    /// <summary>
    /// Posts the run's score, name, weapon and level with an MD5 signature, and on success returns
    /// to the "main" scene.
    /// </summary>
    public void submitDigDeepScore()
    {
        StartCoroutine(SubmitDigDeep());
    }
    IEnumerator SubmitDigDeep()
    {
        WWWForm form = new WWWForm();
        form.AddField("score",totalScore.ToString());
        form.AddField("name",userName);
        string weaponId = SingletonMono<DataManager>.GetInstance().playerInfos[0].weaponType.ToString();
        form.AddField("weapon_id",weaponId);
        form.AddField("level",SingletonMono<DataManager>.GetInstance().playerInfos[0].level.ToString());
        // The signature covers the same four values in form order, each preceded by its field
        // name, with a fixed suffix appended, hashed by md5 above.
        string shouldMd5 = "score" + totalScore.ToString() + "name" + userName + "weapon_id" + weaponId + "level" + SingletonMono<DataManager>.GetInstance().playerInfos[0].level.ToString() + "SIGN_SALT_PLACEHOLDER";
        form.AddField("sign",md5(shouldMd5));
        string addChessUrl = SingletonMono<RequestUtility>.GetInstance().baseUrl + "addchess";
        UnityWebRequest www = UnityWebRequest.Post(addChessUrl, form);
        yield return www.SendWebRequest(); 
        // On failure only the response body is logged and the windows stay open.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.downloadHandler.text);
        }   
        else
        {                        
                                UIManager.instance.winDetailWindow.Hide();
                                submitWindow.Hide();
                                //加载游戏主场景
                                SceneManager.LoadScene("main");             
                                // LoadScene completes on the next frame, so this log still runs.
                                Debug.Log(www.downloadHandler.text);
        }
    }
}    
