/*
 * Shows the modal end-of-battle panel. showWinItem or showFailItem fills the result text, sets
 * isSuccess and sets each list's item count; FairyGUI then calls RenderWinItem and RenderExpItem,
 * which read lists from GameManager.instance. returnToMain saves the game and loads the main
 * scene. expTweenFunc animates experience across level-ups, using the level and total experience
 * that RenderExpItem left in fields.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class WinDetailWindow :Window
{
    public int exp;
    public int expToGet;
    private int targetExp;
    private int maxExp;
    public int origiLevel;
    private int copyfinalExp;
    private GProgressBar expbar;
    public GTextField resultText;
    public GTextField gameEndText;
    public GComponent windetailPanel;
    public GList winItemList;
    public GList expbarList;
    private GTextField moneyText;
    private GTextField sellPriceText;
    private GTextField scoreText;
    public GButton showSubmitBtn;
    /// <summary>
    /// RenderExpItem reads this flag, so each show method assigns it before setting
    /// expbarList.numItems.
    /// </summary>
    private bool isSuccess = true;

    public WinDetailWindow()
    {
    }

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject("Package1", "winDetailPanel").asCom;
        Center();
        // A modal window blocks input to the UI behind it until it is hidden.
        modal = true;
        contentPane.GetChild("returnBtn").onClick.Add(()=>returnToMain());
        resultText=contentPane.GetChild("resultText").asTextField;
        scoreText = contentPane.GetChild("scoreText").asTextField;
        winItemList = contentPane.GetChild("list").asList;
        winItemList.itemRenderer = RenderWinItem;
        expbarList = contentPane.GetChild("expbarList").asList;
        expbarList.itemRenderer = RenderExpItem;
        moneyText=contentPane.GetChild("moneyText").asTextField;
        sellPriceText=contentPane.GetChild("sellPriceText").asTextField;
        showSubmitBtn = contentPane.GetChild("submitBtn").asButton;
        showSubmitBtn.onClick.Add(() => {
            GameManager.instance.submitWindow.Show();
        });
    }
    public void showWinItem()
    {
        
        //胜利奖励
        moneyText.text = GameManager.instance.totalMoney+"";
        resultText.text ="成功";
        // This is set before expbarList.numItems, so the experience rows render in the success
        // branch.
        isSuccess = true;
        scoreText.text =GameManager.instance.totalScore+"";
        winItemList.numItems = GameManager.instance.winItems.Count;
        expbarList.numItems = GameManager.instance.playerPiecs.Count;
        // Clearing the text first keeps an earlier sale notice from staying when sellMoney is 0 or
        // less.
        sellPriceText.text = "";
        if(GameManager.instance.sellMoney>0)
        {
            sellPriceText.text = "已经拥有的装备已被出售，获得金钱:"+GameManager.instance.sellMoney;
        }
        
    }
    public void showFailItem()
    {
        resultText.text = "失败";
        isSuccess = false;
        winItemList.numItems = 0;
        // On failure one experience row is rendered and no reward items; the row is filled only if
        // at least one player piece exists.
        expbarList.numItems = 1;
    }
    private void returnToMain()
    {
        Hide();
        // Saving happens before the scene switch, so progress is written before the main scene
        // loads.
        DataManager.GetInstance().saveGame();
        
        SceneManager.LoadScene("main");
    }
    void RenderWinItem(int index, GObject obj)
    {
        GButton item = obj.asButton;
        item.title = index + "";
        // data and numText are reset because rows are reused; the icon url comes from IconId, not
        // from id.
        item.data = 0;
        item.GetChild("numText").text = "";
        if (index < GameManager.instance.winItems.Count)
        {
            InventoryQuantity qt= GameManager.instance.winItems[index];
            int id = qt.id;
            InventoryItem itm = DataManager.GetInstance().inventoryInfos.Find(x => (x.id ==id));
            if (itm != null)
            {
                item.data = itm.id;
                item.GetChild("loader").asLoader.url = "ui://Package1/item_" + itm.IconId;
                item.GetChild("numText").text = qt.num + "";
            }
        }
    }
    /// <summary>
    /// 经验条渲染func
    /// </summary>
    /// <param name="index"></param>
    /// <param name="obj"></param>
    void RenderExpItem(int index, GObject obj)
    {
        // Every row overwrites copyfinalExp and origiLevel, so after rendering they hold the last
        // piece's values, which expTweenFunc then reads.
        GComponent item = obj.asCom;
        item.GetChild("levelText").text = "";
        
        GProgressBar expBar = item.GetChild("expbar").asProgress;
        if (index < GameManager.instance.playerPiecs.Count)
        {
            Piece pc = GameManager.instance.playerPiecs[index];
            expBar.max = pc.maxExp;
            item.GetChild("nameText").text = "主角" + (index+1);
            // Total experience after the reward, e.g. exp 30 with expToGet 50 gives 80.
            int finalExp = pc.exp + pc.expToGet;
            copyfinalExp = finalExp;
            origiLevel = pc.level;
            expBar.value = pc.exp;
            expBar.max = pc.maxExp;
            // The success branch uses the fixed 160; a failure forces 0, which shows the current
            // level and experience unchanged.
            int fexp = 160;
            if(!isSuccess)
            {
                fexp = 0;
            }
            Debug.Log("fexp:" + fexp);
            if (fexp<= 0)
            {
                item.GetChild("levelText").text = "Lv"+pc.level;
                expBar.max = pc.maxExp;
                expBar.value = pc.exp;
            }
            else
            {
                Debug.Log(DataManager.GetInstance().playerInfos[0].ToJson());
                // On success each rendered row logs the first player's data and saves the game.
                DataManager.GetInstance().saveGame();
            }
            
        }
        
    }
    //经验条动效
    private void expTweenFunc()
    {
        // Each call advances one level and computes that level's cap as (int)(40 × 1.2^(level−1));
        // from level 1 that is 48, then 57.
        origiLevel++;
        maxExp = (int)(40 * Mathf.Pow(1.2f, origiLevel - 1));
        Debug.Log(":max2:" + maxExp);
        Debug.Log("tar3:" + (copyfinalExp - maxExp));
        if (copyfinalExp - maxExp > 0)
        {
            // With copyfinalExp 130, 130−48=82 exceeds 48, so the bar fills to 48 and the method
            // runs again; then 82−57=25 is below 57, so the bar tweens to 25 and stops.
            if(copyfinalExp - maxExp>maxExp)
            {
                copyfinalExp = copyfinalExp - maxExp;
                expbar.value = 0;
                expbar.TweenValue(maxExp, 1.5f).OnComplete(expTweenFunc);
            }
            else
            {
                expbar.value = 0;
                expbar.TweenValue(copyfinalExp - maxExp, 1.5f);
            }
        }
        else
        {
            // If the total does not pass the cap, the bar jumps straight to the total without a
            // tween.
            expbar.value = copyfinalExp;
        }
    }
    
}
