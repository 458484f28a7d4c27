using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;

/// <summary>
/// A fresh game for a test: an empty data folder, an empty scene and UI, the player started on a scene.
/// </summary>
public class TestGame
{
    public readonly StringWriter log = new StringWriter();
    public readonly GamePlayer player;
    public readonly string dataDir;

    public TestGame(string scene = "main", string dataDir = null, Action<string> beforeStart = null)
    {
        this.dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(this.dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.dataDir);
        Engine.Reset();
        foreach (var c in GRoot.inst._children.ToList()) GRoot.inst.RemoveChild(c);
        Stage.isTouchOnUI = false;
        TimerManager.origional = true;
        player = new GamePlayer(log);
        beforeStart?.Invoke(this.dataDir);
        player.Start(scene);
    }

    /// <summary>Runs the commands, one a line, and gives what was printed meanwhile.</summary>
    public string Run(params string[] commands)
    {
        int from = log.GetStringBuilder().Length;
        foreach (var c in commands) player.Execute(c);
        return log.ToString().Substring(from);
    }

    public string Show() => player.Show();

    public DataManager data => SingletonMono<DataManager>.GetInstance();
}
