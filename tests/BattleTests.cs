/*
 * Plays the battle scene through a TestGame harness. Battle writes the level into PlayerPrefs.json
 * and fixes the random seed before the scene starts. Each test then sends text commands (click,
 * tap, wait, press, release) and checks the GameManager singleton, the HUD texts and the board
 * that Show prints. The set-up helpers move pieces, kill enemies and add walls, and Wall must
 * rebuild the A* grid after changing the collider tilemap, or pathfinding keeps the old layout.
 * Several tests reload the save from the data directory with a second TestGame, so they check what
 * reached disk and not only memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle scene `grid` played through the player: the scene, the HUD, A*, the stage door and a
/// new user's tries; then the rules they rest on.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Writes the PlayerPrefs file into the data directory before the scene starts, so the scene
    /// reads its level from it; level 6 gives {"ints":{"level":6},"strings":{}}, and -10 opens the
    /// tower, as its level text shows. InitState puts UnityEngine.Random on the same sequence for a
    /// given seed on every run.
    /// </summary>
    static TestGame Battle(int level = 1, int seed = 1) => new TestGame("grid", beforeStart: dir =>
    {
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\":{\"level\":" + level + "},\"strings\":{}}");
        UnityEngine.Random.InitState(seed);
    });

    static GameManager Gm => GameManager.instance;
    /// <summary>
    /// The hero is the first entry of playerPiecs; a dead hero leaves that list, as the defeat test
    /// asserts.
    /// </summary>
    static Piece Hero => Gm.playerPiecs[0];
    static Piece Enemy(int i = 0) => Gm.enemyPieces[i];
    /// <summary>
    /// Text gives null and Shown gives false when no widget sits at the path, so an absent panel
    /// and a hidden one both read as not shown.
    /// </summary>
    static string Text(string path) => GamePlayer.Find(path)?.text;
    static bool Shown(string path) => GamePlayer.Find(path)?.visible == true;
    /// <summary>
    /// Cell (x, y) as a world position on z 0, the form in which piece positions are compared.
    /// </summary>
    static Vector3 At(int x, int y) => new Vector3(x, y, 0);

    // Set-ups, as a level could have laid the board out.
    static Piece Place(Piece p, int x, int y) { p.transform.position = At(x, y); return p; }
    /// <summary>
    /// Copies the list first because a kill takes the piece out of enemyPieces, as later tests
    /// assert; enumerating the live list while it shrinks would throw.
    /// </summary>
    static void KillAllButFirst() { foreach (var e in Gm.enemyPieces.Skip(1).ToList()) e.changeHp(-9999); }
    static void Wall(params (int x, int y)[] cells)
    {
        // Each cell gets the first of tileMapClick's obstacle tiles on the collider tilemap.
        // BuildGrid then makes the A* grid read the new solid cells, and a call with no cells only
        // rebuilds the grid.
        foreach (var (x, y) in cells) Gm.colliderTilemap.SetTile(new Vector3Int(x, y, 0), Gm.tileMapClick.obstacleCells[0]);
        SingletonMono<AStarGrid>.GetInstance().BuildGrid();
    }

    // The board cell as `show` prints it.
    static char Cell(TestGame g, int x, int y) =>
        g.Show().Split('\n').First(l => l.StartsWith(y.ToString().PadLeft(2) + " ") && l.TrimEnd().Length == 19)[3 + x];

    [Fact]
    public void SceneHoldsTheBattleAndItsHud()
    {
        var g = Battle();
        Assert.Equal(1, Hero.weapon.id);
        // With level 1 and seed 1 the board holds 20 obstacles and three or four enemies, and the
        // stage door starts hidden.
        Assert.Equal(20, Gm.obstacleList.Count);
        Assert.InRange(Gm.enemyPieces.Count, 3, 4);
        Assert.False(Gm.doors[0].activeSelf);
        // The HUD texts in the order of the names below: level, stage 1 of 1, enemy count, score
        // 0, full AP of 7 and the player-turn text.
        Assert.Equal(new[] { "第1关", "1/1", "敌人数：" + Gm.enemyPieces.Count, "0", "7", "玩家回合" },
            new[] { "levelText", "stageText", "infoText", "scoreText", "apText", "turnText" }.Select(n => Text("battlePanel/" + n)));
        var show = g.Show();
        Assert.Contains("== dialogPanel ==", show);   // the battle tutorial of a new save
        Assert.Contains("legend:", show);
        // Board rows are the lines that are 19 characters long: a two-wide row number, a space and
        // 16 cells, which is why Cell reads index 3 + x. Their '#' count matches the 20 obstacles.
        Assert.Equal(20, show.Split('\n').Where(l => l.TrimEnd().Length == 19).Sum(l => l.Count(c => c == '#')));
        Assert.Contains("H (13,6) hp 32/37 ap 7/7", show);
    }

    [Fact]
    public void HudDrivesTheHerosTurn()
    {
        var g = Battle();
        // Skip closes the tutorial dialog of a new save; tapping the hero's cell then opens his
        // action panel.
        g.Run("click dialogPanel/skipBtn", "tap 13 6");
        Assert.True(Shown("battlePanel/interactPanel"));
        g.Run("click battlePanel/interactPanel/moveBtn");
        // (13,10) is four cells above the hero, inside the move range.
        Assert.Equal('+', Cell(g, 13, 10));
        Assert.Equal("移动", Text("battlePanel/moveStateText"));
        g.Run("tap 2 11");   // outside the range
        Assert.Equal(At(13, 6), Hero.transform.position);
        g.Run("tap 13 10");
        Assert.Equal(At(13, 10), Hero.transform.position);
        Assert.Equal(new[] { (13, 10) }, Gm.containPlayerPos.Where(p => p.piece == Hero.gameObject).Select(p => (p.x, p.y)));
        // AP falls from 7 to 3 because the move of 4 cells is charged 4.
        Assert.Equal("3", Text("battlePanel/apText"));
        Assert.Equal('x', Cell(g, 13, 8));   // the attack range follows a move
        Assert.Equal("攻击", Text("battlePanel/moveStateText"));
        // Tapping the hero again reopens the panel. The reload costs 2 AP, fills weaponBulletCount
        // for weapon 1 to 6 and leaves 9 of inventory id 12.
        g.Run("tap 13 10", "click battlePanel/interactPanel/reloadBtn");
        Assert.Equal("1", Text("battlePanel/apText"));
        Assert.Equal(6, g.data.weaponBulletCount[1]);
        Assert.Equal(9, g.data.getInventoryQuantity(12));
        // Ending the turn lets the enemies act; wait 20 runs the engine far enough for their turn
        // to finish and for a full 7 AP to come back.
        g.Run("click battlePanel/endBtn", "wait 20");
        Assert.Equal("玩家回合", Text("battlePanel/turnText"));
        Assert.Equal("7", Text("battlePanel/apText"));
        Assert.Equal('+', Cell(g, 13, 9));   // a new turn starts on the move range
    }

    [Fact]
    public void HeroWalksTheAStarPathAroundAWall()
    {
        var g = Battle();
        // A wall on column 11 from row 4 to row 7 cuts the straight row between the hero at (13,6)
        // and (10,6).
        Wall((11, 4), (11, 5), (11, 6), (11, 7));
        // The shortest walk is (12,6), (12,7), (12,8), (11,8), (10,8), (10,7), (10,6), which is
        // seven steps, so (10,6) is in reach.
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/moveBtn");
        Assert.Equal('+', Cell(g, 10, 6));   // 7 steps over the wall's top
        Assert.Equal('.', Cell(g, 9, 6));    // 8 steps: out of range though 4 units away
        // Tap, then step the engine by hand so that each frame's position is recorded; 40 frames
        // are enough for the walk to end on the target, which the next assert checks.
        Engine.Tap(new Vector2(10, 6));
        var walked = new List<Vector3>();
        for (int i = 0; i < 40; i++) { Engine.Step(); walked.Add(Hero.transform.position); }
        Assert.Equal(At(10, 6), walked.Last());
        Assert.DoesNotContain(walked, p => p.x == 11 && p.y >= 5 && p.y <= 7);
        Assert.Contains(At(11, 8), walked);
        Assert.Equal(4, Hero.apPoint);   // charged by the straight line, 3
    }

    [Fact]
    public void OpenDoorLeadsToTheNextStage()
    {
        // Level 6 has a door that appears once the first stage is cleared, as the 'D' and the
        // stage text 2/2 below show.
        var g = Battle(level: 6);
        KillAllButFirst();
        // The one enemy left stands three cells below the hero with 1 hp, so the first shot kills
        // it.
        Place(Enemy(), 13, 9).hp = 1;
        // There is no attackBtn click: after the reload, the next tap on the enemy is taken as the
        // shot.
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9");
        Assert.Empty(Gm.enemyPieces);
        Assert.Equal('D', Cell(g, 15, 11));
        // Moving onto the door cell (15,11) starts stage 2: the hero goes back to (13,6) with full
        // AP, three or four new enemies come in and the door hides again.
        g.Run("tap 13 6", "click battlePanel/interactPanel/moveBtn", "tap 15 11");
        Assert.Equal(2, Gm.levelStage);
        Assert.Equal("2/2", Text("battlePanel/stageText"));
        Assert.Equal(At(13, 6), Hero.transform.position);
        Assert.Equal(7, Hero.apPoint);
        Assert.InRange(Gm.enemyPieces.Count, 3, 4);
        Assert.False(Gm.doors[0].activeSelf);
    }

    [Fact]
    public void ShotNeedsAmmoAndApAndHits()
    {
        var g = Battle();
        var e = Place(Enemy(), 13, 9);
        e.hp = e.maxHp = 100;
        // A new save starts with no bullets in the magazine, so the first shot is refused with the
        // reload tip.
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/attackBtn", "tap 13 9");
        Assert.Equal("请装弹", Text("battlePanel/tipText"));
        // AP goes 7, minus 2 for the reload and 4 for the shot, which leaves 1; the magazine goes
        // from 6 to 5.
        g.Run("tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9");
        int damage = int.Parse(Text("battlePanel/damageText"));
        Assert.InRange(damage, 5, 14);   // atk 10, rolled from atk - 5 to atk + 4
        Assert.Equal(100 - damage, e.hp);
        // Score grows by twice the damage dealt.
        Assert.Equal(2 * damage, Gm.totalScore);
        Assert.Equal(5, g.data.weaponBulletCount[1]);
        Assert.Equal(1, Hero.apPoint);
        // A second shot needs 4 AP and the hero has 1, so it is refused and the enemy's hp stays
        // the same.
        g.Run("tap 13 9");
        Assert.Equal("ap点不足", Text("battlePanel/tipText"));
        Assert.Equal(100 - damage, e.hp);
    }

    [Fact]
    public void MeleeWeaponStrikesWithoutAmmo()
    {
        var g = Battle();
        // Weapon 4 strikes only a neighbouring cell, uses no ammunition and costs 2 AP a blow.
        Hero.setWeapon(4);
        var e = Place(Enemy(), 13, 7);
        e.hp = e.maxHp = 100;
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/attackBtn");
        Assert.Equal('x', Cell(g, 14, 6));
        Assert.Equal('.', Cell(g, 14, 7));   // reach 1
        g.Run("tap 13 7");
        // A blow deals exactly the hero's atk, with no roll, and takes AP from 7 to 5.
        Assert.Equal(100 - Hero.atk, e.hp);
        Assert.Equal(5, Hero.apPoint);
        for (int i = 0; i < 3; i++) Engine.Tap(At(13, 7));   // three clicks within a blow's half second
        g.Run("wait 1");
        // Counting the first blow, two of the three quick taps land (AP 5 to 3 to 1). The third
        // meets 1 AP, below the cost of 2, so it shows the tip and the enemy has taken three blows
        // in all.
        Assert.Equal((100 - 3 * Hero.atk, 1, "ap不足"), (e.hp, Hero.apPoint, Text("battlePanel/tipText")));
    }

    [Fact]
    public void ShotBreaksAnObstacleInItsWay()
    {
        var g = Battle();
        Place(Enemy(), 13, 9);
        // Obstacle 0 moves to (13,8), between the hero and the enemy. Its old collider tile is
        // cleared first so the old cell does not stay solid, then Wall sets the new tile and
        // rebuilds A*.
        var rock = Gm.obstacleList[0];
        Gm.colliderTilemap.SetTile(new Vector3Int((int)rock.transform.position.x, (int)rock.transform.position.y, 0), null);
        rock.transform.position = At(13, 8);
        Wall((13, 8));
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9");
        // The rock in the line of fire takes the shot: the enemy keeps full hp, the rock leaves
        // obstacleList (20 to 19) and its cell shows as attack range.
        Assert.Equal(Enemy().maxHp, Enemy().hp);
        Assert.Equal(19, Gm.obstacleList.Count);
        Assert.Equal('x', Cell(g, 13, 8));
        // The path from (13,7) to (13,9) is the two nodes (13,8) and (13,9), through the freed
        // cell; paths leave out the start and end on the target.
        Assert.Equal(2, SingletonMono<AStarPathfinding>.GetInstance().FindPath(At(13, 7), At(13, 9)).Count);
        // The only score is 10, for the broken rock, since no enemy was hurt.
        Assert.Equal(10, Gm.totalScore);
    }

    [Fact]
    public void ShotHitsOnlyThePieceBesideAndAPushIntoARockClearsItsTile()
    {
        var g = Battle();
        var beside = Place(Enemy(0), 12, 6);
        var above = Place(Enemy(1), 13, 7);
        // One enemy stands left of the hero with a wall behind it and another stands above him;
        // both get 100 hp so the damage can be read off.
        beside.hp = beside.maxHp = above.hp = above.maxHp = 100;
        Wall((11, 6));
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 12 6", "wait 1");
        Assert.Equal(100 - int.Parse(Text("battlePanel/damageText")), beside.hp);   // no 二次伤害 from the shake
        // The enemy above, also next to the hero, is not touched by the shot.
        Assert.Equal(100, above.hp);

        var rock = Gm.obstacleList[0];
        Gm.colliderTilemap.SetTile(new Vector3Int((int)rock.transform.position.x, (int)rock.transform.position.y, 0), null);
        // In the second part the rock moves to (12,9) and the hit enemy stands between it and the
        // hero at (12,7). The other enemy goes out of the way, and a push of 1 drives the struck
        // enemy into the rock.
        rock.transform.position = At(12, 9);
        Wall((12, 9));
        Place(beside, 12, 8);
        Place(above, 5, 5);
        Place(Hero, 12, 7).apPoint = 7;
        Hero.pushDistance = 1;
        g.Run("tap 12 7", "click battlePanel/interactPanel/attackBtn", "tap 12 8", "wait 1");
        // The push into the rock shows the 二次伤害 tip, clears the rock's collider tile and drops it
        // from obstacleList. The straight path from (12,7) to (12,10) is then three nodes through
        // the freed cell.
        Assert.Equal("二次伤害", Text("battlePanel/tipText"));
        Assert.Null(Gm.colliderTilemap.GetTile(new Vector3Int(12, 9, 0)));
        Assert.DoesNotContain(rock, Gm.obstacleList);
        Assert.Equal(3, SingletonMono<AStarPathfinding>.GetInstance().FindPath(At(12, 7), At(12, 10)).Count);
    }

    [Fact]
    public void MeleeBlowLandsOnItsTargetWhenTheNextEnemyLooksElsewhere()
    {
        var g = Battle();
        // Leaves enemies 0 and 1: a harmless one far away at (0,0) and a melee one beside the
        // hero.
        foreach (var e in Gm.enemyPieces.Skip(2).ToList()) e.changeHp(-9999);
        var far = Place(Enemy(0), 0, 0);
        (far.atk, far.hp) = (0, 100);
        var melee = Place(Enemy(1), 13, 7);   // acts first, swinging each second while AP is over 3
        (melee.atk, melee.attackRange, melee.maxApPoint) = (2, 1, 10);
        // Two blows of atk 2 come to the 4 hp checked below.
        int hp = Hero.hp;
        g.Run("click dialogPanel/skipBtn", "click battlePanel/endBtn", "wait 20");
        // The far enemy's turn comes while the second blow is still under way, and from (0,0) it
        // finds no target. The blow must still land on the hero, and the log must hold no
        // exception.
        Assert.DoesNotContain("Exception", g.log.ToString());
        Assert.Equal(hp - 4, Hero.hp);   // the second blow lands after the far enemy has cleared the target
    }

    [Fact]
    public void EnemiesMoveAndAttackThenTheTurnReturns()
    {
        var g = Battle();
        // The shooter stands three cells below the hero, inside its range of 3, and hits for 4.
        var shooter = Place(Enemy(0), 13, 9);
        shooter.attackRange = 3;
        shooter.atk = 4;
        var walker = Place(Enemy(1), 6, 6);   // 7 away: chases, but its 5 AP cannot reach striking range
        (walker.atk, walker.attackRange, walker.maxApPoint) = (0, 1, 5);
        var victim = Place(Enemy(2), 12, 6);
        (victim.hp, victim.defeatExp, g.data.playerInfos[0].exp) = (1, 5, 38);
        int hp = Hero.hp;
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 12 6", "wait 1");
        // The bar's value and max are read along with the level texts; 43 exp passes the 40
        // needed, which leaves 3 of the 48 for the next level.
        var bar = GamePlayer.Find("battlePanel/playerExpBar").asProgress;
        (string stage, string level, double exp, double max) Hud() => (Text("battlePanel/levelText"), Text("battlePanel/playerLevelText"), bar.value, bar.max);
        Assert.Equal(("第1关", "2", 3d, 48d), Hud());   // 38 + 5 over the 40 needed levels up
        g.Run("click battlePanel/endBtn");
        // During the enemies' turn the turn text changes and the end button is grayed.
        Assert.Equal("电脑行动中...", Text("battlePanel/turnText"));
        Assert.True(GamePlayer.Find("battlePanel/endBtn").grayed);
        // With maxApPoint 10, for instance, the formula below gives 1 + 6 / 3 = 3 shots, 12 hp.
        g.Run("wait 20");
        Assert.Equal(hp - 4 * (1 + (shooter.maxApPoint - 4) / 3), Hero.hp);   // a shot for each 3 AP over 3
        // (6,6) to (11,6) is 5 cells, all of its 5 AP; (12,6), next to the hero, is beyond that.
        Assert.Equal(At(11, 6), walker.transform.position);   // the reachable cell nearest the hero
        Assert.Equal("玩家回合", Text("battlePanel/turnText"));
        Assert.Equal(7, Hero.apPoint);
        // Exp and level are unchanged by the enemy turn.
        Assert.Equal(("第1关", "2", 3d, 48d), Hud());
    }

    [Fact]
    public void KillingTheLastEnemyWinsAndReturnsToMain()
    {
        var g = Battle();
        // Summed before any kill, since kills take pieces out of the list. The saved exp ends up
        // equal to it, so the direct changeHp kills give exp just as the shot does.
        int exp = Gm.enemyPieces.Sum(x => x.defeatExp);
        KillAllButFirst();
        var e = Place(Enemy(), 13, 9);
        e.hp = 1;
        (int money, int score) = (g.data.money + e.defeatMoney, Gm.totalScore);
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9");
        Assert.Equal(money, g.data.money);
        Assert.Equal(exp, g.data.playerInfos[0].exp);
        Assert.Equal(score + 2 * int.Parse(Text("battlePanel/damageText")), Gm.totalScore);
        Assert.Equal("成功", Text("winDetailPanel/resultText"));
        Assert.Equal(Gm.totalMoney.ToString(), Text("winDetailPanel/moneyText"));
        // The win panel's list has one row for each entry of Gm.winItems, and there is no submit
        // button outside the tower.
        Assert.Equal(Gm.winItems.Count, GamePlayer.Find("winDetailPanel/list").asList.numItems);
        Assert.False(Shown("winDetailPanel/submitBtn"));
        // Winning level 1 unlocks level 2, and the save on disk holds it too.
        Assert.Equal(2, g.data.unlockLevel);
        g.Run("click winDetailPanel/returnBtn");
        Assert.Null(GamePlayer.Find("winDetailPanel"));
        // == goes through UnityEngine.Object's equality, under which a destroyed object also
        // counts as null; Assert.Null would check only the reference.
        Assert.True(GameManager.instance == null);
        // With no board legend printed, the battle scene is gone.
        Assert.DoesNotContain("legend:", g.Show());
        Assert.Contains("\"unlockLevel\":2", File.ReadAllText(Path.Combine(g.dataDir, "Save.json")));
    }

    [Fact]
    public void WinAndKillsRaiseAchievementsAndAFinishedOnePaysOnce()
    {
        var g = Battle();
        int kills = Gm.enemyPieces.Count;
        KillAllButFirst();
        Place(Enemy(), 13, 9).hp = 1;
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9", "click winDetailPanel/returnBtn");
        int money = g.data.money;
        g.Run("click mainPanel/achievementBtn");
        // Rows 0, 1 and 3 of the achievement list read 1 of 1, 1 of 5, and one kill for each enemy
        // of the battle out of 10.
        Assert.Equal(new[] { "1/1", "1/5", kills + "/10" }, new[] { 0, 1, 3 }.Select(i => Text("achievementPanel/list/" + i + "/stepText")));
        // Row 3 is not complete, so clicking it pays nothing; row 0 is complete, and only the
        // first of its two clicks pays the 500.
        g.Run("click achievementPanel/list/3", "click achievementPanel/list/0", "click achievementPanel/list/0");
        Assert.Equal(money + 500, g.data.money);
        // A fresh TestGame reads the save from disk, where achievement id 1 is marked as rewarded.
        Assert.Equal(1, new TestGame(dataDir: g.dataDir).data.gameData.achieveQt.Find(q => q.id == 1).getReward);
    }

    [Fact]
    public void HeroDyingShowsDefeatThatClosesOrReturns()
    {
        var g = Battle();
        // The first monster to act (the list runs backwards) kills the 32 hp hero with its third
        // swing while the next one's first swing is still in the air.
        int last = Gm.enemyPieces.Count - 1;
        foreach (var (e, x, y) in new[] { (Enemy(last), 13, 7), (Enemy(last - 1), 12, 6) })
            (Place(e, x, y).atk, e.attackRange, e.maxApPoint) = (11, 1, 10);
        // Three turns of double exp are set before the battle, and the hp is read from the save so
        // it can be compared after the loss.
        g.data.extraExpTurn = 3;
        int hp = g.data.playerInfos[0].hp;
        g.Run("click dialogPanel/skipBtn", "click battlePanel/endBtn", "wait 20");
        // The dead hero leaves playerPiecs and the defeat panel shows.
        Assert.Empty(Gm.playerPiecs);
        Assert.Equal("失败", Text("gameEndPanel/resultText"));
        Assert.DoesNotContain("Exception", g.log.ToString());
        g.Run("click gameEndPanel/closeBtn");
        Assert.Null(GamePlayer.Find("gameEndPanel"));
        var saved = new TestGame(dataDir: g.dataDir).data;   // the double-exp scroll counts the lost battle
        // extraExpTurn falls from 3 to 2, and the saved hp is the same as before the battle.
        Assert.Equal((2, hp), (saved.extraExpTurn, saved.playerInfos[0].hp));

        // A second battle: the hero dies at once, and returnBtn leaves the scene and destroys the
        // GameManager.
        g = Battle();
        Hero.changeHp(-9999);
        g.Run("click gameEndPanel/returnBtn");
        Assert.True(GameManager.instance == null);
        Assert.Null(GamePlayer.Find("gameEndPanel"));
    }

    [Fact]
    public void TowerGoesStageAfterStageAndEndsWithTheSubmitButton()
    {
        var g = Battle(level: -10);
        Assert.Equal("宝物之塔", Text("battlePanel/levelText"));
        // Killing the whole stage moves the tower to stage 2 of 90 within a second, with no door
        // to walk to.
        foreach (var e in Gm.enemyPieces.ToList()) e.changeHp(-9999);
        g.Run("wait 1");
        Assert.Equal("2/90", Text("battlePanel/stageText"));
        Assert.InRange(Gm.enemyPieces.Count, 3, 4);
        Assert.All(Gm.enemyPieces, e => Assert.Equal((e.maxApPoint, true), (e.apPoint, e.defeatExp > 0)));   // full AP, exp below stage 10
        Hero.changeHp(-9999);
        g.Run("wait 1");
        // The hero's death ends the tower run with the ending result and the submit button, which
        // a won level does not show.
        Assert.Equal("结束", Text("winDetailPanel/resultText"));
        Assert.True(Shown("winDetailPanel/submitBtn"));
        Assert.Equal("40", Text("winDetailPanel/moneyText"));   // 20 a stage
    }

    [Fact]
    public void BagUsesItem49AndTheBuffButtonShowsBuffs()
    {
        var g = Battle();
        // Two of item 49 in the inventory make it the first row of the battle bag.
        g.data.addInventoryQuantity(49, 2);
        g.Run("click dialogPanel/skipBtn", "click battlePanel/bagBtn");
        Assert.Equal("双倍经验卷轴", Text("battleInvenPanel/list/0/nameText"));
        Assert.Equal("2", Text("battleInvenPanel/list/0/numText"));
        // Using one sets extraExpTurn to 3 and leaves one item; closing removes the bag panel.
        g.Run("click battleInvenPanel/list/0", "click battleInvenPanel/closeBtn");
        Assert.Equal((3, 1), (g.data.extraExpTurn, g.data.getInventoryQuantity(49)));
        Assert.Null(GamePlayer.Find("battleInvenPanel"));

        var e = Enemy();
        e.addBuff(1, 2);
        // Taps the enemy's cell and holds BuffBtn. While the button is held, the panel lists the
        // buff added above with its count of 2, and it goes away on release.
        g.Run($"tap {e.transform.position.x} {e.transform.position.y}", "press BuffBtn");
        Assert.Contains("buff panel of piece(Clone): 流血  2", g.Show());
        g.Run("release BuffBtn");
        Assert.DoesNotContain("buff panel", g.Show());
        // Killing every enemy ends the battle, which uses up one of the three turns.
        foreach (var left in Gm.enemyPieces.ToList()) left.changeHp(-9999);
        Assert.Equal(2, new TestGame(dataDir: g.dataDir).data.extraExpTurn);   // a battle fought
    }

    // ---- the rules ----

    [Fact]
    public void AStarFindsFourNeighbourPathsAndNoneToWalledCells()
    {
        var g = Battle();
        // An empty collider map and a rebuild leave a board with no solid cell.
        Gm.colliderTilemap.ClearAllTiles();
        Wall();
        var astar = SingletonMono<AStarPathfinding>.GetInstance();
        var path = astar.FindPath(At(0, 0), At(3, 4));
        // (0,0) to (3,4) is 3 + 4 = 7 steps, and the path holds 7 nodes: the start is left out and
        // the target comes last.
        Assert.Equal(7, path.Count);
        Assert.Equal(At(3, 4), astar.WorldPointFromNode(path.Last()));
        var prev = At(0, 0);
        foreach (var n in path)
        {
            var p = astar.WorldPointFromNode(n);
            // Each node is one step up, down, left or right of the one before it, so there are no
            // diagonals.
            Assert.Equal(1, System.Math.Abs(p.x - prev.x) + System.Math.Abs(p.y - prev.y));
            prev = p;
        }
        // A wall on column 1, rows 0 to 2: the way to (2,0) goes (0,1), (0,2), (0,3), (1,3),
        // (2,3), (2,2), (2,1), (2,0), which is eight nodes.
        Wall((1, 0), (1, 1), (1, 2));
        Assert.Equal(8, astar.FindPath(At(0, 0), At(2, 0)).Count);   // round the wall's top
        Assert.DoesNotContain(astar.FindPath(At(0, 0), At(2, 0)), n => n.isSolid);
        // (0,2) closes the gap above, so (0,0) and (0,1) are walled in on every open side.
        Wall((0, 2));
        Assert.Empty(astar.FindPath(At(0, 0), At(3, 4)));   // boxed in
        Assert.Empty(astar.FindPath(At(5, 5), At(1, 1)));   // solid
        Assert.Empty(astar.FindPath(At(5, 5), At(16, 5)));  // off the board
        Assert.Empty(astar.FindPath(At(5, 5), At(5, 5)));   // already there
    }

    [Fact]
    public void MoveRangeIsACircleTrimmedByPathLength()
    {
        var g = Battle();
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/moveBtn");
        Assert.Equal('+', Cell(g, 6, 6));     // 7 units, 7 steps
        Assert.Equal('+', Cell(g, 15, 11));   // 5.4 units, 7 steps
        Assert.Equal('.', Cell(g, 8, 3));     // 5.8 units but 8 steps
        Assert.Equal('.', Cell(g, 7, 8));     // 6.3 units but 8 steps
        // All four neighbours of (13,9) become walls, and the move button is pressed again so the
        // range is drawn with them.
        Wall((12, 9), (14, 9), (13, 10), (13, 8));
        g.Run("tap 13 6", "click battlePanel/interactPanel/moveBtn");
        Assert.Equal('.', Cell(g, 13, 9));    // 3 units but closed in
    }

    [Fact]
    public void AttackRangeIsARingAndPushKeepsToRowAndColumn()
    {
        var g = Battle();
        Hero.setWeapon(2);   // sniper: 3..6 wide of its min range 2
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/attackBtn");
        // Straight distances from the hero at (13,6) are 2 to (13,8), 3 to (13,9), 6 to (7,6) and
        // 7 to (6,6), so only 3 to 6 is marked.
        Assert.Equal(new[] { '.', 'x', 'x', '.' }, new[] { Cell(g, 13, 8), Cell(g, 13, 9), Cell(g, 7, 6), Cell(g, 6, 6) });
        // (11,9) is off the hero's row and column, sqrt(13), about 3.6, away, and inside the ring.
        Assert.Equal('x', Cell(g, 11, 9));
        Hero.pushDistance = 1;
        g.Run("tap 13 6", "click battlePanel/interactPanel/attackBtn");
        // With a push, (13,9) in the hero's column stays and (11,9) drops out.
        Assert.Equal(new[] { 'x', '.' }, new[] { Cell(g, 13, 9), Cell(g, 11, 9) });
        var e = Place(Enemy(), 13, 9);
        g.Run("tap 13 6", "click battlePanel/interactPanel/attackBtn");
        // Showing the range marks an enemy standing in it as attackable.
        Assert.True(e.attackable);
        Place(Hero, 13, 1);
        g.Run("tap 13 1", "click battlePanel/interactPanel/attackBtn");
        Assert.False(e.attackable);   // 8 away after the move
    }

    [Fact]
    public void WeaponGiftsCountOnlyForTheEquippedTypeAndOnce()
    {
        var g = Battle();
        g.data.addGiftQuantity(7, 2);    // rifle: AP back on a kill
        g.data.addGiftQuantity(11, 1);   // sniper: magazine
        g.data.addGiftQuantity(24, 2);   // melee: strike back
        Hero.initPlayer();
        Hero.setWeapon(2);
        // With weapon 2 only the sniper's gift counts: the rifle's kill AP stays 0, and the
        // magazine bonus is 1 from the one gift 11.
        Assert.Equal((0, 1), (Hero.killRecoverAp, Hero.bulletLoadIncrese));
        // initPlayer resets the stats before the next weapon is set; with weapon 4, the two of
        // gift 24 give a beatBackRate of 20.
        Hero.initPlayer();
        Hero.setWeapon(4);
        Assert.Equal(20, Hero.beatBackRate);
    }

    [Fact]
    public void StatsAppliedAgainDoNotStack()
    {
        var g = Battle();
        var info = g.data.playerInfos[0];
        info.dex = 7;   // adds 1 to the base move range of 3
        // Applying the same stats twice still gives 3 + 1 = 4, not 5.
        Hero.applyStat(false, info);
        Hero.applyStat(false, info);
        Assert.Equal(4, Hero.moveRange);
    }

    [Fact]
    public void EnemiesTargetTheHeroInRangeAndChaseWithinSeven()
    {
        var g = Battle();
        var e = Enemy();
        e.attackRange = 2;
        // With range 2, the hero is 2 away from (13,8) and becomes the target; from (13,9) he is 3
        // away and the target is set to null.
        Gm.chooseAttackTarget(Place(e, 13, 8).gameObject);
        Assert.Equal(Hero.gameObject, Gm.attackTarget);
        Gm.chooseAttackTarget(Place(e, 13, 9).gameObject);
        Assert.Null(Gm.attackTarget);
        // Chasing reaches 7: from (6,6) the hero is 7 away and is chosen, from (5,6) he is 8 away
        // and is not.
        Gm.chooseMoveTarget(Place(e, 6, 6).gameObject);
        Assert.Equal(Hero.gameObject, e.moveTarget);
        // Reset so that the next check cannot pass on the old target.
        e.moveTarget = null;
        Gm.chooseMoveTarget(Place(e, 5, 6).gameObject);
        Assert.Null(e.moveTarget);
        // A locked enemy keeps chasing the hero even from 8 away.
        e.lockTarget = true;
        Gm.chooseMoveTarget(e.gameObject);
        Assert.Equal(Hero.gameObject, e.moveTarget);
    }

    [Fact]
    public void BlowsLandingInTheFrameTheHeroDiesRunHisDeathOnce()
    {
        var g = Battle();
        g.Run("click dialogPanel/skipBtn");
        (Hero.hp, g.data.extraExpTurn, Gm.attackTarget) = (5, 3, Hero.gameObject);
        foreach (var (e, x, y) in new[] { (Enemy(0), 13, 7), (Enemy(1), 12, 6) })
        {
            (Place(e, x, y).atk, e.attackRange, e.apPoint) = (11, 1, 10);
            Gm.StartCoroutine(e.doAttack(1, e.gameObject));   // as enemyAttack starts them
        }
        g.Run("wait 5");
        Assert.DoesNotContain("Exception", g.log.ToString());
        // extraExpTurn falls from 3 to 2 in the save, so one loss is counted: the death is handled
        // once even though two killing blows land.
        Assert.Equal(2, new TestGame(dataDir: g.dataDir).data.extraExpTurn);
    }

    [Fact]
    public void CritDoublesAndPushMovesOrThrowsOffTheBoard()
    {
        var g = Battle();
        // criticalRate 100 makes every hit critical, and a push of 1 shoves the enemy one cell
        // further along the column of the shot.
        Hero.criticalRate = 100;
        Hero.pushDistance = 1;
        var e = Place(Enemy(), 13, 9);
        e.hp = e.maxHp = 100;
        g.Run("click dialogPanel/skipBtn", "tap 13 6", "click battlePanel/interactPanel/reloadBtn", "tap 13 9");
        string text = Text("battlePanel/damageText");
        Assert.StartsWith("暴击！！", text);
        // Substring(4) skips the four-character critical prefix to read the number; doubled damage
        // is even and runs from 2 × 5 to 2 × 14.
        int damage = int.Parse(text.Substring(4));
        Assert.Equal(0, damage % 2);
        Assert.InRange(damage, 10, 28);
        Assert.Equal(100 - damage, e.hp);
        // Pushed from (13,9) to (13,10), one cell further from the hero.
        Assert.Equal(At(13, 10), e.transform.position);
        Place(e, 13, 11);
        Place(Hero, 13, 8).apPoint = 7;
        // From (13,11) the push throws the enemy off the board. It loses exactly 10000 hp more,
        // with no rolled damage, and leaves enemyPieces.
        g.Run("tap 13 8", "click battlePanel/interactPanel/attackBtn", "tap 13 11");
        Assert.Equal(-10000 + 100 - damage, e.hp);
        Assert.DoesNotContain(e, Gm.enemyPieces);
    }

    [Fact]
    public void TowerEnemiesAreCappedBelowStage90AndItsBossesHave9999()
    {
        var g = Battle(level: -10);
        // A very high hero level and stage 85 push the generated stats up to their caps.
        Hero.level = 10000;
        Gm.levelStage = 85;
        int before = Gm.enemyPieces.Count;
        Gm.generateNewEnemy();
        foreach (var e in Gm.enemyPieces.Skip(before))
        {
            var info = g.data.enemyInfos.Find(i => i.id == e.id);
            // Below stage 90, every new enemy is held to atk 80, maxHp 3500, maxApPoint 16 and one
            // more than its base attack range.
            Assert.Equal((80, 3500, 16, info.attackRange + 1), (e.atk, e.maxHp, e.maxApPoint, e.attackRange));
        }
        Gm.levelStage = 90;
        before = Gm.enemyPieces.Count;
        Gm.generateNewEnemy();
        // At stage 90 the last generated enemy is a boss with 9999 hp, and each of the other new
        // enemies goes past at least one of the caps.
        var boss = Gm.enemyPieces.Last();
        Assert.True(boss.isBoss);
        Assert.Equal(9999, boss.maxHp);
        Assert.All(Gm.enemyPieces.Skip(before).Where(e => !e.isBoss), e => Assert.True(e.atk > 80 || e.maxHp > 3500));
    }
}
