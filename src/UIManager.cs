using FairyGUI;
using UnityEngine;

public class UIManager : MonoBehaviour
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

    public void showTip(string text, float time = 2) { }

    public void blinkDamage(string text) { }

    public void ShowInfo(Piece piece) { }

    public void refreshBuff() { }

    public void setMoveStateText() { }

    public void switthMoveOrAtk() { }
}
