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
    public void Defeat()
    {
        var g = Battle(1);
        var e = Gm.enemyPieces[0]; P(e, 13, 7); e.atk = 999;
        Log("DEFEAT" + g.Run("click dialogPanel/skipBtn", "click battlePanel/endBtn", "wait 6", "show", "click gameEndPanel/closeBtn", "show"));
    }
    [Fact]
    public void Tower()
    {
        var g = Battle(-10);
        foreach (var x in Gm.enemyPieces.ToList()) x.changeHp(-9999);
        Log("TOWER" + g.Run("show"));
        Hero.changeHp(-9999);
        Log(g.Run("show"));
    }
    [Fact]
    public void Melee()
    {
        var g = Battle(1);
        Hero.setWeapon(4);
        var e = Gm.enemyPieces[0]; P(e, 13, 7); e.hp = e.maxHp = 100;
        Log("MELEE" + g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/attackBtn", "show", "tap 13 7", "show"));
    }
    [Fact]
    public void Obstacle()
    {
        var g = Battle(1);
        var e = Gm.enemyPieces[0]; P(e, 13, 9);
        var ob = Gm.obstacleList[0];
        Gm.colliderTilemap.SetTile(new Vector3Int((int)ob.transform.position.x, (int)ob.transform.position.y, 0), null);
        ob.transform.position = new Vector3(13, 8, 0);
        Gm.colliderTilemap.SetTile(new Vector3Int(13, 8, 0), Gm.tileMapClick.obstacleCells[0]);
        Log("OBST" + g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "show", "tap 13 9", "show"));
        Log(Gm.obstacleList.Count + " ");
    }
    [Fact]
    public void BagBuff()
    {
        var g = Battle(1);
        g.data.addInventoryQuantity(49, 2);
        Log("BAG" + g.Run("click dialogPanel/skipBtn", "click battlePanel/bagBtn", "show", "click battleInvenPanel/list/0", "click battleInvenPanel/closeBtn"));
        Log("extra " + g.data.extraExpTurn);
        var e = Gm.enemyPieces[0]; e.addBuff(1, 2);
        Log(g.Run("tap " + (int)e.transform.position.x + " " + (int)e.transform.position.y, "press BuffBtn", "show", "release BuffBtn", "show"));
    }
}
