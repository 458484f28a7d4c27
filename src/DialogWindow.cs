/*
 * Plays scripted tutorial conversations. OnInit loads every Content entry from the "conversation"
 * JSON into conver. Each click on the panel shows the entry whose id equals textIndex and then
 * moves textIndex to that entry's nextId. A textIndex of 0 ends the dialog through addSkip, which
 * hides the window and records and saves the skip flag for the current type. An id with no entry
 * only hides the window.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class DialogWindow : Window
{
    TypingEffect _te1;
    public string type = "";
    GTextField contentText;
    public int textIndex;
    List<Content> conver = new List<Content>();
    GComponent upgradePanel;
    GTextField nameText;
    public GObject focusObj;

    public DialogWindow() { }

    protected override void OnInit()
    {
        this.contentPane = UIPackage.CreateObject("Package1", "dialogPanel").asCom;
        contentPane.GetChild("skipBtn").onClick.Add(this.addSkip);
        contentText = contentPane.GetChild("contentText").asTextField;
        nameText = contentPane.GetChild("nameText").asTextField;
        contentPane.onClick.Add(this.showNextText);
        foreach (Content item in LoadJson.LoadJsonFromFile<Conversation>("conversation").content)
        {
            conver.Add(item);
        }
        modal = true;

    }

    /// <summary>
    /// Shared by the skip button and the end of a conversation. A type other than the five listed
    /// only hides the window and sets no flag.
    /// </summary>
    void addSkip()
    {
        this.Hide();

        if (type == "gift")
        {

            SingletonMono<DataManager>.GetInstance().gameData.skipGiftTutorial = 1;
            SingletonMono<DataManager>.GetInstance().saveGame();
        }
        else if (type == "battle")
        {
            SingletonMono<DataManager>.GetInstance().gameData.skipBattleTutorial = 1;
            SingletonMono<DataManager>.GetInstance().saveGame();
        }
        else if (type == "reload")
        {
            SingletonMono<DataManager>.GetInstance().gameData.skipReloadTutorial = 1;
            SingletonMono<DataManager>.GetInstance().saveGame();
        }
        else if (type == "inven")
        {
            SingletonMono<DataManager>.GetInstance().gameData.skipInventoryTutorial = 1;
            SingletonMono<DataManager>.GetInstance().saveGame();
        }
        else if (type == "main")
        {
            SingletonMono<DataManager>.GetInstance().gameData.skipMainTutorial = 1;
            SingletonMono<DataManager>.GetInstance().saveGame();
        }
    }

    public void setContent(string content)
    {
        this.contentText.text = content;
    }

    /// <summary>
    /// Ids with no matching entry are ignored, so textIndex keeps its previous value.
    /// </summary>
    public void setTextIndex(int index)
    {
        Content c = conver.Find(x => x.id == index);
        if (c != null)
        {
            this.textIndex = index;
            Debug.Log("id:" + c.nextId.ToString());
        }

    }

    public void showNextText()
    {
        Content c = conver.Find(x => x.id == textIndex);
        // Checked before the null test, so 0 ends the conversation even though the lookup above
        // returned nothing for it.
        if (textIndex == 0)
        {
            addSkip();
            return;
        }
        if (c != null)
        {
            // A "right" entry puts the panel's left edge at the screen's horizontal centre; any
            // other value places it 50 px from the left. In both cases it is vertically centred,
            // at screen height / 2 - panel height / 2.
            if (c.pos == "right")
            {
                this.contentPane.SetXY(GRoot.inst.width / 2, GRoot.inst.height / 2 - contentPane.height / 2, true);
            }
            else
            {
                this.contentPane.SetXY(50, GRoot.inst.height / 2 - contentPane.height / 2, true);
            }

            nameText.text = c.peopleName;
            // A fresh TypingEffect for each line, whose Print coroutine on Timers reveals the text
            // at a 0.03 interval.
            this._te1 = new TypingEffect(this.contentText);
            this.contentText.text = c.text;
            _te1.Start();
            Timers.inst.StartCoroutine(_te1.Print(0.03f));
            // Advances now, so the next click shows the following entry, or ends the dialog if
            // nextId is 0.
            this.textIndex = c.nextId;
        }
        else
        {
            this.Hide();
        }

    }
    protected override void OnShown() { }

}
