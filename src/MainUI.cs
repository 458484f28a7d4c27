using FairyGUI;

public class MainUI : SingletonMono<MainUI>
{
    public GButton adBtn;
    public GTextField timerText;

    public void showTip(string text, float time) { }

    public void setStatus() { }

    public void refreshUI() { }
}
