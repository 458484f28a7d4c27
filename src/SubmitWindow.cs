using FairyGUI;
using UnityEngine;

/// <summary>
/// Asks the player's name for the tower score; GameManager sends it and, on the server's answer,
/// closes this window and the result screen.
/// </summary>
public class SubmitWindow : Window
{
    GTextInput nameInput;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject("Package1", "submitPanel").asCom;
        Center();
        modal = true;
        nameInput = contentPane.GetChild("nameInput").asTextInput;
        contentPane.GetChild("submitBtn").onClick.Add(submit);
        contentPane.GetChild("closeBtn").onClick.Add(() => Hide());
    }

    void submit()
    {
        string name = nameInput.text.Trim();
        if (name == "")
        {
            Debug.Log("请输入名字");
            return;
        }
        GameManager.instance.userName = name;
        GameManager.instance.submitDigDeepScore();
    }
}
