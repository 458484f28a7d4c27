/*
 * Modal, centered end-of-game panel with a result text field. Its return button hides the window
 * and loads the "main" scene, and its close button only hides it.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndWindow : Window
{
    public int exp, expToGet;
    int targetExp, maxExp;
    public int origiLevel;
    int allfinalExp;
    GProgressBar expbar;
    public GTextField gameEndText;
    public GComponent windetailPanel;
    public GList winItemList, expbarList;

    public EndWindow() { }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "gameEndPanel").asCom;
        modal = true;
        Center();
        contentPane.GetChild("returnBtn").onClick.Add(delegate ()
        {
            this.returnToMain();
        });
        contentPane.GetChild("closeBtn").onClick.Add(delegate ()
        {
            this.Hide();
        });
        Debug.Log("bind");
        gameEndText = contentPane.GetChild("resultText").asTextField;
    }

    /// <summary>
    /// Hides first so the modal window is closed before the scene switch starts.
    /// </summary>
    void returnToMain()
    {
        this.Hide();
        SceneManager.LoadScene("main");
    }

    void expTweenFunc()
    {
        origiLevel = origiLevel + 1;
        maxExp = (int)(40 * Mathf.Pow(1.2f, origiLevel - 1));
        Debug.Log(":max2:" + maxExp.ToString());
        Debug.Log("tar3:" + (allfinalExp - maxExp).ToString());
        if (allfinalExp - maxExp > maxExp)
        {
            allfinalExp -= maxExp;
            this.expbar.value = 0;
            expbar.TweenValue(maxExp, 1.5f).OnComplete(
                delegate ()
            {
                this.expTweenFunc();
            }
            );
        }
        else
        {
            this.expbar.value = 0;
            expbar.TweenValue(allfinalExp - maxExp, 1.5f);
        }
    }

}
