/*
 * Keeps one persistent object that starts the ad SDK on first load and runs a repeating countdown
 * shown in MainUI.timerText. The static origional flag makes the first instance the kept Instance
 * and destroys any copy created when a scene loads again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimerManager : MonoBehaviour
{
    public int timer;
    public int maxTimer = 60;
    public string adType = "money";
    private static TimerManager _instance;
    public static bool origional = true;
    private List<string> runingTimer;

    public static TimerManager Instance;
    public UnionExample adManager;

    /// <summary>
    /// CancelInvoke stops any earlier countdown so only one runs. The first tick fires at once, so
    /// a maxTimer of 60 first shows "0:59".
    /// </summary>
    public void startConntDown()
    {
        timer = maxTimer;
        CancelInvoke();
        InvokeRepeating("doCountDown", 0, 1.0f);
    }

    void Start()
    {
        if (origional == true)
        {
            Instance = this;
            origional = false;
            DontDestroyOnLoad(gameObject);
            Debug.Log ("load ad");
            adManager = SingletonMono<UnionExample>.GetInstance();
            adManager.InitSDK();
            adManager.LoadRewardVideoAd();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void doCountDown()
    {
        timer--;
        // The tick that takes the timer from 0 to -1 resets it to maxTimer, showing "1:0" for 60.
        if (timer < 0)
        {
            timer = maxTimer;
        }
        SingletonMono<MainUI>.GetInstance().timerText.text = TimeUtil.formatTime(timer);
    }
}
