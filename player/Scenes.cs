using UnityEngine;

/// <summary>
/// What the Unity scene files hold, built in code: one builder per scene name the game loads.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("main", MainScene.Build);
        Engine.RegisterScene("menu", MainScene.Build);
        Engine.RegisterScene("grid", GridScene.Build);
        Engine.RegisterScene("create", CreateScene.Build);
    }

    /// <summary>SoundManager with its audio sources; the bgm loops.</summary>
    public static SoundManager AddSoundManager()
    {
        var go = new GameObject("SoundManager");
        var sound = go.AddComponent<SoundManager>();
        sound.btnSound = go.AddComponent<AudioSource>();
        sound.walkSound = go.AddComponent<AudioSource>();
        sound.bgm = go.AddComponent<AudioSource>();
        sound.bgm.loop = true;
        sound.successSound = go.AddComponent<AudioSource>();
        sound.failSound = go.AddComponent<AudioSource>();
        sound.shootSound = go.AddComponent<AudioSource>();
        sound.hitSound = go.AddComponent<AudioSource>();
        return sound;
    }

    /// <summary>The server's address from GAME_SERVER_URL, for RequestUtility.baseUrl.</summary>
    public static string ServerUrl()
    {
        var url = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
        return url.EndsWith("/") ? url : url + "/";
    }
}
