using System.Collections;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The battle HUD (view battlePanel): level, stage, enemies, turn, score, the hero's and the viewed
/// enemy's bars, the interact panel (move, attack, reload), end turn, the bag, tips and damage, and
/// the battle's end windows.
/// </summary>
public class UIManager : SingletonMono<UIManager>
{
    public static UIManager instance;
    public GTextField apText;
    public GTextField enemyApText;
    public GTextField levelText;
    public GTextField stageText;
    public GTextField scoreText;
    public GTextField damageText;
    public GTextField playerAtkText;
    public GTextField playerCriticalText;
    public GTextField playerLevelText;
    public GProgressBar playerhpbar;
    public GProgressBar playerExpBar;
    public GProgressBar playerBulletBar;
    public GProgressBar enemyhpbar;
    public GButton endButton;
    public GComponent interactPanel;
    public BuffPanel buffPanel;
    public EndWindow gameEndPanel;
    public WinDetailWindow winDetailWindow;

    GComponent battlePanel;
    GTextField tipText;
    GTextField moveStateText;
    int tipShown, damageShown;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        battlePanel = UIPackage.CreateObject("Package1", "battlePanel").asCom;
        GRoot.inst.AddChild(battlePanel);
        apText = battlePanel.GetChild("apText").asTextField;
        enemyApText = battlePanel.GetChild("enemyApText").asTextField;
        levelText = battlePanel.GetChild("levelText").asTextField;
        stageText = battlePanel.GetChild("stageText").asTextField;
        scoreText = battlePanel.GetChild("scoreText").asTextField;
        damageText = battlePanel.GetChild("damageText").asTextField;
        playerAtkText = battlePanel.GetChild("playerAtkText").asTextField;
        playerCriticalText = battlePanel.GetChild("playerCriticalText").asTextField;
        playerLevelText = battlePanel.GetChild("playerLevelText").asTextField;
        playerhpbar = battlePanel.GetChild("playerhpbar").asProgress;
        playerExpBar = battlePanel.GetChild("playerExpBar").asProgress;
        playerBulletBar = battlePanel.GetChild("playerBulletBar").asProgress;
        enemyhpbar = battlePanel.GetChild("enemyhpbar").asProgress;
        tipText = battlePanel.GetChild("tipText").asTextField;
        moveStateText = battlePanel.GetChild("moveStateText").asTextField;
        endButton = battlePanel.GetChild("endBtn").asButton;
        endButton.onClick.Add(() =>
        {
            // Grayed while the enemies act or a hero's attack is under way.
            if (!endButton.grayed) GameManager.instance.TurnEnd();
        });
        battlePanel.GetChild("bagBtn").onClick.Add(() => new BattleInvenWindow().Show());
        interactPanel = battlePanel.GetChild("interactPanel").asCom;
        interactPanel.GetChild("moveBtn").onClick.Add(() => { GameManager.instance.ShowMoveRange(); setMoveStateText(); });
        interactPanel.GetChild("attackBtn").onClick.Add(() => { GameManager.instance.ShowAttackRange(); setMoveStateText(); });
        interactPanel.GetChild("reloadBtn").onClick.Add(() => { GameManager.instance.reloadBullet(); setMoveStateText(); });
        interactPanel.visible = false;
        enemyhpbar.visible = false;
        tipText.visible = false;
        damageText.visible = false;

        GameManager gm = SingletonMono<GameManager>.GetInstance();
        gm.turnText = battlePanel.GetChild("turnText").asTextField;
        gm.infoText = battlePanel.GetChild("infoText").asTextField;
        gm.turnText.text = "玩家回合";
        gameEndPanel = new EndWindow();
        winDetailWindow = new WinDetailWindow();
    }

    void OnDestroy()
    {
        battlePanel.RemoveFromParent();
        gameEndPanel.Hide();
        winDetailWindow.Hide();
    }

    public void showTip(string text, float time = 2)
    {
        tipText.text = text;
        tipText.visible = true;
        StartCoroutine(HideLater(tipText, time, ++tipShown, () => tipShown));
    }

    public void blinkDamage(string text)
    {
        damageText.text = text;
        damageText.visible = true;
        StartCoroutine(HideLater(damageText, 1, ++damageShown, () => damageShown));
    }

    // Counts real seconds: the battle runs at timeScale 4, and a tip should stay readable.
    IEnumerator HideLater(GObject obj, float time, int shown, System.Func<int> latest)
    {
        while ((time -= Time.unscaledDeltaTime) > 0)
        {
            yield return null;
        }
        if (latest() == shown) obj.visible = false;
    }

    /// <summary>
    /// Shows the tapped piece: an enemy's hp bar and AP, or for a hero on its turn the interact
    /// panel.
    /// </summary>
    public void ShowInfo(Piece piece)
    {
        if (piece == null) return;
        if (piece.playerType == PlayerType.Enemy)
        {
            interactPanel.visible = false;
            enemyhpbar.visible = true;
            enemyhpbar.max = piece.maxHp;
            enemyhpbar.value = piece.hp;
            enemyApText.text = piece.apPoint.ToString();
        }
        else
        {
            interactPanel.visible = GameManager.instance.mainPlayer == piece.playerNumber && piece.hp > 0;
            apText.text = piece.apPoint.ToString();
        }
    }

    public void refreshBuff()
    {
        if (buffPanel != null && buffPanel.gameObject.activeInHierarchy) buffPanel.updateUI();
    }

    /// <summary>Names the range on the board: move, attack or none.</summary>
    public void setMoveStateText()
    {
        GameManager gm = GameManager.instance;
        moveStateText.text = gm.isShowingMoveRange ? "移动" : gm.isShowAttackRange ? "攻击" : "";
    }

    /// <summary>
    /// After a move or a reload (isShowingMoveRange set) the attack range shows; at the start of a
    /// turn (ranges closed) the move range.
    /// </summary>
    public void switthMoveOrAtk()
    {
        GameManager gm = GameManager.instance;
        if (gm.isShowingMoveRange) gm.ShowAttackRange(); else gm.ShowMoveRange();
        setMoveStateText();
    }
}
