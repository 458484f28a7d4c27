/*
 * Checks that a finished tower run's score reaches an HTTP listener on a loopback port, and what
 * happens when nothing is listening. LoopbackServer empties GameServer's shared score list, keeps
 * its log lines and sets GAME_SERVER_URL. TowerEnded then opens the submit panel with a score of
 * 120 and a typed name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The server stand-in on a free loopback port, empty, its lines kept; GAME_SERVER_URL names it.</summary>
public sealed class LoopbackServer : IDisposable
{
    readonly HttpListener listener;
    readonly List<string> lines = new List<string>();
    public readonly string url;

    public LoopbackServer()
    {
        // Binding port 0 lets the system pick a free port. The probe is stopped at once so the
        // listener can take that number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        // GameServer.scores is static, so it is emptied here. Otherwise Single() and Assert.Empty
        // would also see scores left by earlier tests.
        GameServer.Clear();
        // Both this delegate and Lines take the same lock, so a read never sees the list while it
        // is being changed.
        GameServer.log = l => { lock (lines) lines.Add(l); };
        listener = GameServer.Start(url);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
    }

    public string Lines { get { lock (lines) return string.Join("\n", lines); } }

    public void Dispose() => listener.Close();
}

public class ServerTests
{
    // The end of a tower run: the result screen with its submit button, as Piece shows it.
    static TestGame TowerEnded(string serverUrl)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
        // -10 is the value that clicking levelList/1 stores, as
        // PickingALevelStoresItAndLoadsTheBattle checks. The preference is set before the game
        // starts.
        var game = new TestGame("grid", beforeStart: _ => PlayerPrefs.SetInt("level", -10));
        GameManager.instance.totalScore = 120;
        UIManager.instance.winDetailWindow.Show();
        UIManager.instance.winDetailWindow.showWinItem();
        UIManager.instance.winDetailWindow.showSubmitBtn.visible = true;
        game.Run("click winDetailPanel/submitBtn", "type submitPanel/nameInput 小明");
        return game;
    }

    [Fact]
    public void ScoreReachesTheServerAndMainLoads()
    {
        using var server = new LoopbackServer();
        var game = TowerEnded(server.url);
        game.Run("click submitPanel/submitBtn");
        var score = GameServer.scores.Single();
        Assert.Equal(("小明", 120, 1, 1), (score.name, score.score, score.weapon_id, score.level));
        // Only the signature's length is checked, not its content.
        Assert.Equal(32, score.sign.Length);
        var screen = game.Show();
        Assert.Contains("== mainPanel ==", screen);
        Assert.DoesNotContain("submitPanel", screen);
        Assert.DoesNotContain("winDetailPanel", screen);
        Assert.Contains("addchess: #1 name=小明 score=120", server.Lines);
    }

    [Fact]
    public void WithTheServerDownTheWindowsStay()
    {
        string url;
        // Disposing closes the listener, so the URL names a port with nothing behind it and the
        // submit cannot get through.
        using (var server = new LoopbackServer()) url = server.url;
        var game = TowerEnded(url);
        game.Run("click submitPanel/submitBtn");
        var screen = game.Show();
        Assert.Contains("== submitPanel ==", screen);
        Assert.Contains("== winDetailPanel ==", screen);
        Assert.DoesNotContain("mainPanel", screen);
        Assert.Empty(GameServer.scores);
    }
}
