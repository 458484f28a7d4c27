/*
 * Builds the main menu scene from plain GameObjects: save data, sound, the menu UI, timers sharing
 * one object, the ad manager and the server client.
 */
using UnityEngine;

/// <summary>The main menu's scene `main` (also loaded as `menu`).</summary>
public static class MainScene
{
    public static void Build()
    {
        new GameObject("DataManager").AddComponent<DataManager>();
        Scenes.AddSoundManager();
        new GameObject("MainUI").AddComponent<MainUI>();
        var timer = new GameObject("TimerManager");
        timer.AddComponent<UnionExample>();
        timer.AddComponent<TimerManager>();
        new GameObject("TopOnManager").AddComponent<TopOnManager>();
        new GameObject("RequestUtility").AddComponent<RequestUtility>().baseUrl = Scenes.ServerUrl();
    }
}
