using AnyThinkAds.Api;
using FairyGUI;

/// <summary>
/// The TopOn rewarded video behind the main menu's ad button: ATCallbackListener un-grays the
/// button once a video is loaded, and showAdConfirm asks before playing it.
/// </summary>
public class TopOnManager : SingletonMono<TopOnManager>
{
    public string placementId;

    void Start()
    {
        ATRewardedVideo.Instance.setListener(new ATCallbackListener());
        ATRewardedVideo.Instance.loadVideoAd(placementId);
    }

    public void showAdConfirm()
    {
        Window confirmWindow = new Window();
        confirmWindow.contentPane = UIPackage.CreateObject("Package1", "adConfirmPanel").asCom;
        confirmWindow.modal = true;
        confirmWindow.contentPane.GetChild("yesBtn").onClick.Add(() =>
        {
            confirmWindow.Hide();
            ATRewardedVideo.Instance.showAd(placementId);
        });
        confirmWindow.contentPane.GetChild("noBtn").onClick.Add(() => { confirmWindow.Hide(); });
        confirmWindow.Show();
        confirmWindow.Center();
    }
}
