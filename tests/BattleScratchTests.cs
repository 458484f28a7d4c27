using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleScratchTests
{
    static TestGame Battle(int level = 1, int seed = 1) => new TestGame("grid", beforeStart: dir =>
    {
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\":{\"level\":" + level + "},\"strings\":{}}");
        UnityEngine.Random.InitState(seed);
    });
    static GameManager Gm => GameManager.instance;
    static Piece Hero => Gm.playerPiecs[0];
    static void P(Piece p, int x, int y) => p.transform.position = new Vector3(x, y, 0);
    static void Log(string s) => File.AppendAllText("/tmp/bscratch.log", s + "\n");

    [Fact]
    public void Attack()
    {
        var g = Battle();
        var e = Gm.enemyPieces[0]; P(e, 13, 9); e.maxHp = e.hp = 100;
        Log(g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/attackBtn", "show", "tap 13 9", "show"));
        Log(g.Run("tap 13 6", "click battlePanel/interactPanel/reloadBtn", "show", "tap 13 9", "show", "tap 13 9", "show"));
        Log(g.Run("click battlePanel/endBtn", "wait 6", "show"));
    }
}
