/*
 * Represents one unit on a grid battle board: its stats, how it attacks, moves and takes damage,
 * and what happens when it dies. Stats come from DataManager, either through initPlayer and
 * applyStat or through the string indexer, which lets gifts and buffs name the field they raise. A
 * click in OnMouseDown either selects this piece or, if it is attackable, makes the piece in
 * GameManager.selected attack it. A ranged attack spawns a bullet in farDistanceAttack; a punch
 * attack is a tween whose callback calls changeHp. changeHp moves hp and score, reflects damage
 * onto enemies and, when hp reaches zero, calls PieceDestroy, which settles rewards and stage
 * progress. Shared state lives in the GameManager and DataManager singletons, and weapon must be
 * set (by initPlayer or setWeapon) before applyStat or updateUI read weapon.typeId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Piece : MonoBehaviour
{
    public int level = 1;
    /// <summary>
    /// Experience handed to the first player piece by PieceDestroy when this piece dies as an
    /// enemy.
    /// </summary>
    public int defeatExp = 5;
    public int maxExp = 40;
    /// <summary>
    /// Spent by attacks (weapon.apCost), by movement (one per whole unit of straight-line distance)
    /// and by doAttack (three per swing); ReSet refills it to maxApPoint.
    /// </summary>
    public int apPoint = 10;
    public string type = "mage";
    public int roleId = 1;
    public int weaponId = 1;
    public int maxApPoint = 10;
    int baseDamage = 1;
    /// <summary>
    /// Spread around atk in farDistanceAttack. Random.Range on ints excludes its top, so atk 10
    /// with float 5 rolls 5 to 14.
    /// </summary>
    public int atkFloat = 5;
    public int atk = 5;
    public int armor = 5;
    public int hp = 10;
    public int moveRange = 3;
    public int apRate = 100;
    /// <summary>
    /// Percent chance, compared against a random roll in each attack path.
    /// </summary>
    public int criticalRate;
    public int id;
    public int exp;
    public WeaponInfo weapon;
    public int notUseBulletRate;
    public int moneyGetRate;
    public int instantKillRate;
    public int maxHp;
    public int attackRange;
    public int attackMinRange;
    public int apCostReduce;
    public string groundType = "";
    public int lukIncreseRate = 1;
    /// <summary>
    /// farDistanceAttack only allows a critical hit while this is 1 or less.
    /// </summary>
    public int strIncreseRate = 1;
    public int playerNumber;
    /// <summary>
    /// Percent multiplier for critical damage: 200 doubles, 150 gives one and a half times,
    /// truncated.
    /// </summary>
    public int criticalDamageRate;
    public int bulletLoadIncrese;
    /// <summary>
    /// Filled by initBullet. The firing, reload and UI code in this class read DataManager's
    /// weaponBulletCount, keyed by weapon id, instead.
    /// </summary>
    public Dictionary<int, int> weaponBulletCount = new Dictionary<int, int>();
    public List<GiftQuantity> giftQuantities = new List<GiftQuantity>();
    /// <summary>
    /// Id and stack count pairs, merged by addBuff and folded into stats by initBuff.
    /// </summary>
    public List<BuffQuantity> buffQuantities = new List<BuffQuantity>();
    public int maxShieldHp = 50;
    /// <summary>
    /// OnMouseDown treats a click on a piece that is not the main player's as an attack only while
    /// this is true; ReSet clears it.
    /// </summary>
    public bool attackable;
    public bool hasMove;
    public bool hasAttacked;
    /// <summary>
    /// These three turn flags are set by endTurn and endMyTurn and cleared by ReSet.
    /// </summary>
    public bool hasEndTurn;
    public int hpToAtk;
    public int vitIncreseExtra;
    /// <summary>
    /// Percent of the damage a Player piece takes that changeHp deals back to every enemy.
    /// </summary>
    public int backDamageRate;
    public int beatBackRate;
    /// <summary>
    /// Extra critical percent per whole unit of distance beyond the first, used in
    /// farDistanceAttack.
    /// </summary>
    public int distanCriticalRate;
    public bool isNew = true;
    public GameObject cell;
    public GameObject choosePanel;
    /// <summary>
    /// Set only in Start, so members that use it need Start to have run. Because it shares its
    /// type's name, the code writes global::GameManager where it means the type's static members.
    /// </summary>
    private GameManager GameManager;

    /// <summary>
    /// Reads or writes a public instance field by name through reflection. Type.GetField returns
    /// null for an unknown or non-public name, so a bad name throws; private baseDamage cannot be
    /// reached. Callers cast the value to int, so the named field must be an int.
    /// </summary>
    public object this[string propertyName]
    {
        get { return GetType().GetField(propertyName).GetValue(this); }
        set { GetType().GetField(propertyName).SetValue(this, value); }
    }

    /// <summary>
    /// ReSet restores the sprite to this colour after endTurn tinted it.
    /// </summary>
    public Color originalColor;
    public Slider shieldHpbar;
    public Slider hpBar;
    public Text hpText;
    public GameObject fireBall;
    public GameObject enemyFireBall;
    public Piece viewObj;
    public PlayerType playerType;
    public int str;
    public int vit;
    public int dex;
    public int luk;
    public int killRecoverAp;
    public int breakRecoverAp;
    public int atkRecoverApRate;
    public int criticalRecoverAp;
    public int dexIncreseRate;
    public int stealRate;
    public int bleedNum;
    public int defeatMoney;
    public int shieldHP;
    public SpriteRenderer sp;
    /// <summary>
    /// Position captured at initPlayer.
    /// </summary>
    public Vector3 oriPos;
    public int deadResistNum;
    public bool isSpawner;
    public float doubleHitRate;
    public float dodgeRate;
    /// <summary>
    /// Multiplier applied by ApplyDamage. farDistanceAttack has a parameter of the same name, which
    /// hides this field inside that method.
    /// </summary>
    public float damageRate = 1;
    public AudioSource shootSound;
    public AudioSource hitSound;
    public int expToGet;
    [HideInInspector] private bool isPressing;
    /// <summary>
    /// Copied onto each bullet, and in the punch attack any value above zero turns on the
    /// knock-back.
    /// </summary>
    public int pushDistance;
    public bool isBoss;
    [HideInInspector] public bool lockTarget;
    [HideInInspector] public GameObject moveTarget;

    private void Awake()
    {
        // Cached in Awake so setSprite works even before Start has run.
        sp = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Finds the scene object named "GameManager"; every use of the GameManager field depends
        // on this lookup.
        GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        originalColor = Color.white;
    }

    public void initPlayer()
    {
        // Starts with an empty WeaponInfo, so reads of weapon.typeId and weapon.apCost work before
        // setWeapon is called.
        weapon = new WeaponInfo();
        criticalDamageRate = 200;
        moneyGetRate = 1;
        if (playerType == PlayerType.Player)
        {
            maxExp = (int) (40 * Mathf.Pow(1.3f, level - 1));
        }

        // Fills hp from maxHp, so maxHp must already be set when this runs.
        hp = maxHp;
        hpBar.maxValue = maxHp;
        shieldHpbar.maxValue = maxShieldHp;
        beatBackRate = DataManager.GetInstance().caculateGiftValue("beatBackRate");
        // maxExp keeps the value DataManager computes for the current level.
        maxExp = DataManager.GetInstance().calculateMaxExp(level);
        oriPos = transform.position;
        if (playerType == PlayerType.Player)
        {
            // For a player piece, the weapon's inventory entry supplies attackRange when one
            // matches weaponId.
            var inventoryItem = DataManager.GetInstance().inventoryInfos.Find(x => x.id == weaponId);
            if (inventoryItem != null)
            {
                attackRange = inventoryItem.range;
            }
        }
    }

    public void setSprite(string name)
    {
        // The shared sprites table is looked up by name and cast to Sprite, so the key must exist
        // and hold a Sprite.
        sp.sprite = (Sprite) GameManager.GetInstance().sprites[name];
    }


    void initBullet()
    {
        // Fixed starting counts for keys 1 to 4 in this piece's own dictionary; existing entries
        // are overwritten.
        weaponBulletCount[1] = 4;
        weaponBulletCount[2] = 2;
        weaponBulletCount[3] = 6;
        weaponBulletCount[4] = 9999;
    }

    public void setWeapon(int weaponId)
    {
        // An id with no inventory entry leaves the current weapon and every stat unchanged.
        var inventoryItem = DataManager.GetInstance().inventoryInfos.Find(x => x.id == weaponId);
        if (inventoryItem == null)
        {
            return;
        }

        var result = new WeaponInfo();
        result.id = weaponId;
        result.atk = inventoryItem.value;
        result.apCost = DataManager.GetInstance().getWeaponApCost(inventoryItem.typeId);
        result.hitRate = inventoryItem.hitRate;
        result.bulletCount = inventoryItem.bulletCount;
        result.typeId = inventoryItem.typeId;
        // weapon must be assigned before applyWeaponStat runs, because that method matches gifts
        // against weapon.typeId.
        weapon = result;
        // The choice is also written to the first PlayerInfo, so it is stored with the player
        // data.
        DataManager.GetInstance().playerInfos[0].weaponId = weaponId;
        DataManager.GetInstance().playerInfos[0].weaponType = inventoryItem.typeId;
        attackRange = DataManager.GetInstance().getWeaponMaxRange(weapon.typeId);
        attackMinRange = DataManager.GetInstance().getWeaponMinRange(weapon.typeId);
        applyWeaponStat();
        initBullet();
        // Type 4 fires no bullets, so the bar is filled with a fixed 999.
        if (weapon.typeId == 4)
        {
            UIManager.instance.playerBulletBar.value = 999;
        }
        else
        {
            // The first time a weapon id is equipped, it gets a zero entry, so the dictionary
            // reads in farDistanceAttack, updateUI and reloadBullet do not throw. A new weapon
            // starts empty until reloadBullet fills it.
            if (!DataManager.GetInstance().weaponBulletCount.ContainsKey(weapon.id))
            {
                DataManager.GetInstance().weaponBulletCount[weapon.id] = 0;
            }

            UIManager.instance.playerBulletBar.value = DataManager.GetInstance().weaponBulletCount[weapon.id];
        }

        updateUI();
    }

    void applyWeaponStat()
    {
        // Resets the gift-driven fields to their base values before summing, so equipping again
        // does not stack the same gifts twice.
        criticalDamageRate = 200;
        beatBackRate = 0;
        apCostReduce = 0;
        bulletLoadIncrese = 0;
        lukIncreseRate = 1;
        foreach (var qt in DataManager.GetInstance().giftQuantities)
        {
            // Only the first gift whose id matches counts for each owned quantity.
            var gift = DataManager.GetInstance().gifts.Find(x => x.id == qt.id && x.type != "global");
            if (gift != null && gift.gunType == weapon.typeId)
            {
                // A gift adds value times owned count. Value 3 held twice adds 6. Only non-global
                // gifts whose gunType equals the equipped weapon's type count.
                this[gift.statName] = (int) this[gift.statName] + gift.value * qt.num;
            }
        }
    }

    public void addBuff(int id, int num)
    {
        // Buffs are merged by id: adding id 1 with 2 and then with 3 leaves a single entry holding
        // 5.
        var buffQt = buffQuantities.Find(x => x.id == id);
        if (buffQt != null)
        {
            buffQt.num += num;
        }
        else
        {
            var newBuff = new BuffQuantity();
            newBuff.id = id;
            newBuff.num = num;
            buffQuantities.Add(newBuff);
        }

        UIManager.instance.refreshBuff();
    }

    public void applyStat(bool isFirstTime = false, PlayerInfo info = null)
    {
        // Without info, the core stats keep their current values.
        if (info != null)
        {
            str = info.str;
            vit = info.vit;
            dex = info.dex;
            luk = info.luk;
            level = info.level;
            exp = info.exp;
        }

        // From here on info is read directly, so callers must pass a PlayerInfo.
        backDamageRate = info.backDamageRate;
        maxApPoint = DataManager.GetInstance().calculateMaxAp(info);
        // AP is refilled before the +4 below. With a type 2 weapon, current AP sits 4 under the
        // raised maximum until ReSet.
        apPoint = maxApPoint;
        Debug.Log("ap:" + apPoint);
        if (weapon.typeId == 2)
        {
            maxApPoint += 4;
        }

        distanCriticalRate = DataManager.GetInstance().caculateFarDisCritical(info);
        criticalRate = DataManager.GetInstance().caculateCritical(info);
        maxHp = DataManager.GetInstance().calculateMaxHp(info);
        // The computed maxHp is written back into the PlayerInfo that was passed in.
        info.maxHp = maxHp;
        atk = DataManager.GetInstance().calculateAtk(info);
        criticalDamageRate = DataManager.GetInstance().caculateCriticalDamage(info);
        pushDistance = DataManager.GetInstance().caculatePushDistance(info);
        // hp is only lowered to fit a smaller maxHp, never raised.
        hp = hp > maxHp ? maxHp : hp;
        maxExp = DataManager.GetInstance().calculateMaxExp(info.level);
        isNew = false;
        // This sets moveRange from the base of 3, so a second call gives the same. With dex 7,
        // ceil(1.4) - 1 adds 1. With dex 0 it subtracts 1. With dex 5 there is no change.
        moveRange = 3 + (int) Mathf.Ceil(dex * 0.2f) - 1;
        updateUI();
    }

    void OnMouseDown()
    {
        // Every click first clears the range overlays and records which side was clicked.
        GameManager.CloseAllRanges();
        GameManager.selectPlayerNum = playerNumber;
        if (playerNumber == 1)
        {
            GameManager.player = gameObject;
        }

        GameManager.viewPiece = gameObject.GetComponent<Piece>();
        if (playerType == PlayerType.Enemy)
        {
            // A click on an enemy only marks it as pressed; attacking goes through the attackable
            // branch below.
            isPressing = true;
        }
        else
        {
            global::GameManager.instance.selected = gameObject;
        }

        // A click on the main player's own piece selects it and places the action panel next to
        // it.
        if (playerNumber == GameManager.mainPlayer)
        {
            if (playerType == PlayerType.Player)
            {
                GameManager.selected = gameObject;
                global::GameManager.instance.selected = gameObject;
                setInteracterPos();
            }

            SingletonMono<SoundManager>.GetInstance().btnSound.Play();
        }
        // 攻击
        else if (attackable)
        {
            GameManager.beingAttacked = gameObject;
            // The end button stays grayed while the attack is set up and is un-grayed at the end
            // of this branch.
            foreach (var item in GameManager.pieces)
            {
                if (item)
                {
                    UIManager.instance.endButton.grayed = true;
                    Debug.Log(item.GetComponent<Piece>().playerNumber + "-" + GameManager.mainPlayer);
                }
            }

            // The attacker is whatever is in GameManager.selected, so an attack click needs a
            // prior selection.
            var attacker = GameManager.selected.GetComponent<Piece>();

            //远程攻击
            if (attacker.weapon.typeId != 4)
            {
                // The ranged path checks AP and ammo itself inside farDistanceAttack.
                farDistanceAttack(GameManager.selected, GameManager.beingAttacked);
            }
            //近战攻击
            else
            {
                // The punch path needs AP at least equal to apCost; with 3 AP and cost 4 it shows
                // a tip and stops.
                if (attacker.apPoint - attacker.weapon.apCost < 0)
                {
                    UIManager.instance.showTip("ap不足");
                    return;
                }

                // AP is taken at the click, so a second click before the blow lands is checked
                // against what is left.
                attacker.apPoint -= attacker.weapon.apCost;
                var attackerTransform = GameManager.selected.transform;
                // The attacker's position is punched toward the target over 0.5 seconds, and the
                // damage is applied only in OnComplete, after the tween ends.
                attackerTransform
                    .DOPunchPosition(GameManager.beingAttacked.transform.position -
                                     GameManager.selected.transform.position, 0.5f, 1, 1)
                    .OnComplete(() =>
                    {
                        SingletonMono<SoundManager>.GetInstance().playSound("hit");
                        var atk = Random.Range(attacker.atk - atkFloat,
                            attacker.atk + atkFloat);
                        // The damage dealt is attacker.atk, with no spread.
                        atk = attacker.atk;
                        string damageText = atk.ToString();
                        // Random.Range(1, 101) on ints yields 1 to 100, so a criticalRate of 25
                        // succeeds on 25 of 100 rolls.
                        if (Random.Range(1, 101) <= attacker.criticalRate)
                        {
                            // The division is on ints and truncates. With atk 7, rate
                            // 150 gives 1050 / 100 = 10. At the default 200 the damage doubles.
                            atk = atk * attacker.criticalDamageRate / 100;
                            damageText = "暴击！！" + atk;
                        }

                        GameManager.beingAttacked.GetComponent<Piece>().changeHp(-atk);
                        var screenPos =
                            Camera.main.WorldToScreenPoint(GameManager.beingAttacked.transform.position);
                        var Xoffset = 0;
                        var Yoffset = 60;
                        // Screen y counts up from the bottom; subtracting it from Screen.height
                        // gives the top-down y the damage label uses.
                        var uiLocalPos = new Vector2(screenPos.x, Screen.height - screenPos.y);
                        UIManager.instance.damageText.SetXY(uiLocalPos.x + Xoffset, uiLocalPos.y - Yoffset);
                        UIManager.instance.blinkDamage(damageText);
                        if (attacker.pushDistance > 0)
                        {
                            // The push offset is the full vector from attacker to target, so a
                            // target one unit away slides one more unit away; pushDistance only
                            // decides whether the push happens.
                            var pushOffset = (Vector2) (GameManager.beingAttacked.transform.position -
                                                       attackerTransform.position);
                            GameManager.beingAttacked.transform.DOBlendableLocalMoveBy(pushOffset, 0.3f).OnComplete(
                                () =>
                                {
                                    var pos = (Vector2) GameManager.beingAttacked.transform.position;

                                    // Landing outside 0 to maxX or 0 to maxY deals 10000 damage,
                                    // which removes the piece through changeHp.
                                    if (pos.x < 0 || pos.y < 0 || pos.y > global::GameManager.instance.maxY ||
                                        pos.x > global::GameManager.instance.maxX)
                                    {
                                        GameManager.beingAttacked.GetComponent<Piece>().changeHp(-10000);
                                    }

                                    global::GameManager.instance.ShowAttackRange();
                                });
                        }

                        UIManager.instance.apText.text = attacker.apPoint.ToString();
                    });
            }

            UIManager.instance.endButton.grayed = false;
        }

        // Every click ends by showing this piece's info panel.
        UIManager.instance.ShowInfo(this);
    }

    private void setInteracterPos()
    {
        var screenPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector2 uiLocalPos;
        // Within 100 pixels of the top edge, the panel sits 110 instead of 220 below the flipped
        // y. With height 1080 and the piece at y 500, the panel y is 1080 - 500 - 220 = 360.
        if (screenPos.y + 100 > Screen.height)
        {
            uiLocalPos = new Vector2(screenPos.x + 60, Screen.height - screenPos.y - 110);
        }
        else
        {
            uiLocalPos = new Vector2(screenPos.x + 60, Screen.height - screenPos.y - 220);
        }

        UIManager.instance.interactPanel.SetXY(uiLocalPos.x, uiLocalPos.y);
    }

    private void getCloseCharacter(GameObject go)
    {
        // The four orthogonal neighbours, one unit away. They are compared with exact float
        // equality, so pieces must sit on whole-number positions.
        var leftPos = new Vector3(go.transform.position.x - 1, go.transform.position.y);
        var rightPos = new Vector3(go.transform.position.x + 1, go.transform.position.y);
        var topPos = new Vector3(go.transform.position.x, go.transform.position.y + 1);
        var bottomPos = new Vector3(go.transform.position.x, go.transform.position.y - 1);
        foreach (var cell in GameManager.cells)
        {
            // Each neighbour cell owned by player 1 fires an assist shot and also applies the
            // selected piece's atk to the target.
            if (cell.transform.position.x == leftPos.x && cell.transform.position.y == leftPos.y &&
                cell.GetComponent<Cell>().playerNumber == 1)
            {
                Debug.Log("协助");
                farDistanceAttack(cell.GetComponent<Cell>().piece, GameManager.beingAttacked);
                ApplyDamage(GameManager.selected.GetComponent<Piece>().atk, GameManager.beingAttacked);
            }

            if (cell.transform.position.x == topPos.x && cell.transform.position.y == topPos.y &&
                cell.GetComponent<Cell>().playerNumber == 1)
            {
                farDistanceAttack(cell.GetComponent<Cell>().piece, GameManager.beingAttacked);
                ApplyDamage(GameManager.selected.GetComponent<Piece>().atk, GameManager.beingAttacked);
            }

            if (cell.transform.position.x == bottomPos.x && cell.transform.position.y == bottomPos.y &&
                cell.GetComponent<Cell>().playerNumber == 1)
            {
                farDistanceAttack(cell.GetComponent<Cell>().piece.gameObject, GameManager.beingAttacked);
                ApplyDamage(GameManager.selected.GetComponent<Piece>().atk, GameManager.beingAttacked);
            }

            if (cell.transform.position.x == rightPos.x && cell.transform.position.y == rightPos.y &&
                cell.GetComponent<Cell>().playerNumber == 1)
            {
                farDistanceAttack(cell.GetComponent<Cell>().piece.gameObject, GameManager.beingAttacked);
                ApplyDamage(GameManager.selected.GetComponent<Piece>().atk, GameManager.beingAttacked);
            }
        }
    }

    /// <summary>
    /// A damageRate under 1 marks a reduced shot: it skips the AP and ammo checks, cannot crit and
    /// uses no bullet, but still spends AP.
    /// </summary>
    public void farDistanceAttack(GameObject attacker, GameObject beingAttacked = null, float damageRate = 1)
    {
        var attackObj = attacker.GetComponent<Piece>();
        global::GameManager.instance.attackingPiece = attackObj;
        if (damageRate >= 1)
        {
            if (attackObj.apPoint - attackObj.weapon.apCost < 0)
            {
                UIManager.instance.showTip("ap点不足");
                return;
            }

            // Reads DataManager's count by weapon id; setWeapon creates the entry, so the weapon
            // must have been set first.
            if (DataManager.GetInstance().weaponBulletCount[attackObj.weapon.id] <= 0)
            {
                UIManager.instance.showTip("请装弹");
                return;
            }
        }

        SingletonMono<SoundManager>.GetInstance().playSound("shoot");
        var bulletWeaponId = attackObj.weapon.id;
        var bulletObj =
            Instantiate(fireBall, attacker.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity);
        var direction = (Vector2) beingAttacked.transform.position - (Vector2) attackObj.transform.position;
        bulletObj.GetComponent<Rigidbody2D>().AddForce(direction * 3, ForceMode2D.Impulse);
        var atk = attacker.GetComponent<Piece>().atk;
        atk = Random.Range(atk - attackObj.atkFloat, atk + attackObj.atkFloat);
        // The rolled value is scaled and rounded up: a roll of 9 at rate 0.5 gives ceil(4.5) = 5.
        atk = (int) Mathf.Ceil(atk * damageRate);
        var atkText = atk.ToString();
        // Distance is truncated to whole units before the distance bonus is applied.
        var disNum = (int) Vector2.Distance(attackObj.transform.position, beingAttacked.transform.position);
        var tmpCritcal = attackObj.criticalRate;
        if (attackObj.distanCriticalRate > 0)
        {
            // With criticalRate 10, distanCriticalRate 5 and a distance of 4.2, disNum is 4 and
            // the chance becomes 10 + 5 * 3 = 25.
            tmpCritcal += attackObj.distanCriticalRate * (disNum - 1);
        }

        // Random.Range(1, 100) yields 1 to 99 here.
        if (damageRate >= 1 && Random.Range(1, 100) <= tmpCritcal && attackObj.strIncreseRate <= 1)
        {
            // Critical damage is floored: 14 at rate 150 gives 21.
            atk = Mathf.FloorToInt(atk * attackObj.criticalDamageRate * 0.01F);
            atkText = "暴击！！" + atk;
        }

        // The bullet carries the damage, text and push value, so the hit itself is applied when
        // the bullet reaches its target.
        var bullet = bulletObj.GetComponent<Bullet>();
        bullet.pushDistance = attackObj.pushDistance;
        bullet.damageText = atkText;
        bullet.lookAt(beingAttacked.transform);
        bullet.damage = atk;
        UIManager.instance.endButton.grayed = false;
        // AP is taken when the shot is fired. On reduced shots, which skip the check, it can go
        // below zero.
        attackObj.apPoint -= attackObj.weapon.apCost;
        UIManager.instance.apText.text = attackObj.apPoint.ToString();
        if (damageRate >= 1)
        {
            DataManager.GetInstance().weaponBulletCount[bulletWeaponId]--;
            UIManager.instance.playerBulletBar.value = DataManager.GetInstance().weaponBulletCount[bulletWeaponId];
        }
    }

    public void takenDamage(int damage)
    {
        // Shakes for 0.3 seconds and applies the damage at once, without waiting for the shake.
        transform.DOShakePosition(0.3f, 0.3f, 1, 90, false);
        changeHp(-damage);
    }

    public void chooseAttack()
    {
        // Switches from the choice panel to the attack range overlay.
        GameManager.ShowAttackRange();
        choosePanel.SetActive(false);
    }

    public void updateUI()
    {
        // Player pieces write to the shared player HUD; any other piece only updates the enemy AP
        // text and flashes the enemy hp bar.
        if (playerType == PlayerType.Player)
        {
            UIManager.instance.playerAtkText.text = atk.ToString();
            UIManager.instance.playerCriticalText.text = criticalRate.ToString();
            UIManager.instance.playerhpbar.max = maxHp;
            UIManager.instance.playerhpbar.TweenValue(hp, 0.3f);
            UIManager.instance.playerExpBar.max = maxExp;
            UIManager.instance.playerExpBar.value = exp;
            UIManager.instance.playerLevelText.text = level.ToString();
            UIManager.instance.apText.text = apPoint.ToString();
            if (weapon.typeId == 4)
            {
                UIManager.instance.playerBulletBar.visible = false;
            }
            else
            {
                UIManager.instance.playerBulletBar.visible = true;

                // Reads the DataManager count for weapon.id, which must already exist, as
                // setWeapon ensures.
                UIManager.instance.playerBulletBar.value =
                    DataManager.GetInstance().weaponBulletCount[weapon.id];
                UIManager.instance.playerBulletBar.max =
                    DataManager.GetInstance().getMaxBullet(weapon.typeId);
            }
        }
        else
        {
            UIManager.instance.enemyApText.text = apPoint.ToString();
            StartCoroutine("blinkHpbar");
        }
    }

    /// <summary>
    /// Shows the enemy bar for two seconds. When flashes overlap, an earlier coroutine hides the
    /// bar while a later one is still running.
    /// </summary>
    IEnumerator blinkHpbar()
    {
        UIManager.instance.enemyhpbar.visible = true;
        UIManager.instance.enemyhpbar.max = maxHp;
        UIManager.instance.enemyhpbar.TweenValue(hp, 0.3f);
        yield return new WaitForSeconds(2);
        UIManager.instance.enemyhpbar.visible = false;
    }

    /// <summary>
    /// With a target, the damage goes to the target, scaled by this piece's damageRate, and only
    /// this piece's UI is refreshed. Without one, this piece takes the damage and gets bleed stacks
    /// from the selected piece.
    /// </summary>
    public void ApplyDamage(int damage, GameObject target = null, Piece p = null)
    {
        if (target)
        {
            // Convert.ToInt32 rounds half to even: damage 5 at rate 0.5 gives -2.5, which becomes
            // -2.
            target.GetComponent<Piece>().changeHp(Convert.ToInt32(-damage * damageRate));
            Debug.Log("剩余HP:" + hp);
            updateUI();
            return;
        }

        var player = GameManager.selected.GetComponent<Piece>();
        if (player.bleedNum > 0)
        {
            GetComponent<Piece>().addBuff(1, player.bleedNum);
        }

        GetComponent<Piece>().changeHp(Convert.ToInt32(-damage * damageRate));
        updateUI();
    }

    public void initBuff()
    {
        // Each stored buff adds its count to the stat its definition names. A second call adds the
        // same amounts again, so run it once per buff state.
        foreach (var buffQt in buffQuantities)
        {
            var originBuff = DataManager.GetInstance().buffs.Find(x => x.id == buffQt.id);
            if (originBuff != null)
            {
                this[originBuff.statName] = (int) this[originBuff.statName] + buffQt.num;
            }
        }
    }

    // 结束回合
    public void endMyTurn()
    {
        // Acts on the selected piece, not this one, and also hides that piece's choice panel.
        var go = GameManager.selected.GetComponent<Piece>();
        go.hasAttacked = true;
        go.hasMove = true;
        ColorUtility.TryParseHtmlString("#674646", out var color);
        go.GetComponent<SpriteRenderer>().color = color;
        go.hasEndTurn = true;
        GameManager.CloseAllRanges();
        go.choosePanel.SetActive(false);
    }

    public void endTurn()
    {
        // Marks this piece as done for the turn and tints it, so ReSet must restore it.
        hasAttacked = true;
        hasMove = true;
        ColorUtility.TryParseHtmlString("#674646", out var color);
        GetComponent<SpriteRenderer>().color = color;
        hasEndTurn = true;
        GameManager.CloseAllRanges();
    }

    public void Move(List<Node> nodes)
    {
        global::GameManager.instance.CloseAllRanges();
        // Ranges are closed before the walk so no overlay shows during the move.
        StartCoroutine(doMove(nodes));
    }

    IEnumerator doMove(List<Node> nodes)
    {
        // The piece is taken out of the occupancy list for the walk. With an empty path it leaves
        // the list and is not put back.
        SetStandCell(false);
        if (nodes.Count > 0)
        {
            var lastPath = SingletonMono<AStarPathfinding>.GetInstance()
                .WorldPointFromNode(nodes[nodes.Count - 1]);
            // AP cost is the truncated straight-line distance from the start to the last node, not
            // the path length: ending 2 right and 2 up costs (int)2.83 = 2.
            var distanceIn = (int) ((Vector2) transform.position - new Vector2(lastPath.x, lastPath.y))
                .magnitude;

            apPoint -= distanceIn;
            if (DataManager.GetInstance().save.enableSound == 1)
            {
                SingletonMono<SoundManager>.GetInstance().walkSound.Play();
            }
            foreach (var item in nodes)
            {
                var path = SingletonMono<AStarPathfinding>.GetInstance().WorldPointFromNode(item);
                // Each step snaps to the node's truncated coordinates, 0.2 seconds apart.
                transform.position = new Vector2((int) path.x, (int) path.y);
                yield return new WaitForSeconds(0.2f);
            }


            UIManager.instance.apText.text = apPoint.ToString();
            SetStandCell(true);
            global::GameManager.instance.CloseAllRanges();
            global::GameManager.instance.isShowingMoveRange = true;
            UIManager.instance.switthMoveOrAtk();
            // A hero stepping onto the open door goes on to the next stage, as the tower advances.
            var door = global::GameManager.instance.doors[0];
            if (playerType == PlayerType.Player && door.activeSelf && (Vector2) transform.position == (Vector2) door.transform.position)
            {
                door.SetActive(false);
                global::GameManager.instance.levelStage++;
                // Entering the door also refills AP for the next stage.
                apPoint = maxApPoint;
                global::GameManager.instance.setTowerCharacter();
            }
        }
    }

    public void SetStandCell(bool stand)
    {
        // The piece's old entry is removed first, and a true argument records its current cell.
        SingletonMono<GameManager>.GetInstance().containPlayerPos.RemoveAll(x => x.piece == gameObject);
        if (stand)
        {
            Pos pos = new Pos();
            // Coordinates are truncated to ints, matching the snapped positions doMove uses.
            pos.x = (int) transform.position.x;
            pos.y = (int) transform.position.y;
            pos.piece = this.gameObject;
            SingletonMono<GameManager>.GetInstance().containPlayerPos.Add(pos);
        }
    }

    public string getGroundTypeText()
    {
        // Only the mountain ground type gets its own label; any other value gets the default text.
        if (groundType == GroundType.MOUNTAIN)
        {
            return "地形：山";
        }

        return "地形：无";
    }

    public void ReSet()
    {
        hasMove = false;
        // Start-of-turn reset: refills AP, clears the turn flags and removes the end-turn tint.
        apPoint = maxApPoint;
        UIManager.instance.ShowInfo(this);
        hasAttacked = false;
        attackable = false;
        hasEndTurn = false;
        GetComponent<SpriteRenderer>().color = originalColor;
    }

    public void cancelAction()
    {
        // ReSet refills AP, so the AP spent on the cancelled move is returned.
        ReSet();
        GameManager.CloseAllRanges();
        SetStandCell(false);
        // Both the piece and GameManager's own transform go back to posBeforeMove, with the
        // occupancy entry moved along with it.
        transform.position = GameManager.transform.position = GameManager.posBeforeMove;
        SetStandCell(true);
    }

    public void addStat(string statName)
    {
        // Raises the named int field by one, for example this["str"].
        this[statName] = (int) this[statName] + 1;
    }

    public void changeHp(int value)
    {
        // A negative value is damage and a positive one is healing; hp is not clamped either way.
        hp = hp + value;
        if (value < 0 && backDamageRate > 0 && playerType == PlayerType.Player)
        {
            // The loop runs backwards because an enemy's changeHp can reach PieceDestroy, which
            // removes it from enemyPieces during the loop.
            for (int i = GameManager.instance.enemyPieces.Count - 1; i >= 0; i--)
            {
                var originDamage = -value;
                // Each enemy takes ceil(damage * rate / 100): 7 damage at 30 percent deals 3.
                GameManager.instance.enemyPieces[i].changeHp(-Mathf.CeilToInt(originDamage * backDamageRate * 0.01f));
                GameManager.instance.enemyPieces[i].updateUI();
            }
        }
        
        // Damage to an enemy adds twice its amount to the score, while damage to a player
        // subtracts ten times: 5 damage gives +10 or -50.
        if (playerType == PlayerType.Enemy)
        {
            GameManager.instance.addScore(-value * 2);
        }
        else
        {
            GameManager.instance.addScore(-value * 10);
        }

        updateUI();
        if (hp <= 0)
        {
            if (playerType == PlayerType.Player)
            {
                // With levelId -10, a player death ends the run with the win window and its
                // rewards instead of the failure panel.
                if (GameManager.instance.levelId == -10)
                {
                    UIManager.instance.winDetailWindow.Show();
                    GameManager.instance.playerPiecs[0].setWinItem();
                    SingletonMono<SoundManager>.GetInstance().successSound.Play();
                    UIManager.instance.winDetailWindow.showWinItem();
                    UIManager.instance.winDetailWindow.showSubmitBtn.visible = true;
                    UIManager.instance.winDetailWindow.resultText.text = "结束";
                }
                else
                {
                    UIManager.instance.gameEndPanel.Show();
                    SingletonMono<SoundManager>.GetInstance().failSound.Play();
                    // Each battle fought uses up one battle of the double-exp scroll. It is saved
                    // before the hero's hp at death is set, so the save keeps the hp from before.
                    if (DataManager.GetInstance().extraExpTurn > 0)
                    {
                        DataManager.GetInstance().extraExpTurn--;
                        DataManager.GetInstance().saveGame();
                    }
                    // The hp at death is copied into the first PlayerInfo.
                    DataManager.GetInstance().playerInfos[0].hp = hp;
                    UIManager.instance.gameEndPanel.gameEndText.text = "失败";
                }
            }

            // Reached for any side once hp is zero or less.
            PieceDestroy();
        }
    }

    public void levelUp()
    {
        // Grants two stat points and one gift point. maxExp grows by 1.2 per level: level 3 gives
        // 40 * 1.44 = 57.6, stored as 57.
        level++;
        Debug.Log("new level:" + level);
        DataManager.GetInstance().playerInfos[0].statPoint += 2;
        DataManager.GetInstance().playerInfos[0].giftPoint += 1;
        DataManager.GetInstance().playerInfos[0].level = level;
        maxExp = (int) (40 * Mathf.Pow(1.2f, level - 1));
        updateExpbar();
        DataManager.GetInstance().saveGame();
    }

    public void updateExpbar()
    {
        UIManager.instance.playerExpBar.max = maxExp;
        UIManager.instance.playerExpBar.TweenValue(exp, 0.3f);
    }

    public void PieceDestroy()
    {
        // pieceCount is indexed by the owner's playerNumber, so every owner number needs a slot.
        var owner = gameObject.GetComponent<Piece>().playerNumber;
        gameObject.GetComponent<Piece>().SetStandCell(false);
        global::GameManager.instance.pieceCount[owner]--;
        // 敌人死亡
        if (playerType == PlayerType.Enemy)
        {
            var playerPiece = global::GameManager.instance.playerPiecs[0];
            // A moneyGetRate of zero is raised to 1.
            if (playerPiece.moneyGetRate == 0)
            {
                global::GameManager.instance.playerPiecs[0].moneyGetRate = 1;
            }

            // Any non-negative killRecoverAp is added to the first player's AP; zero adds nothing.
            if (playerPiece.killRecoverAp >= 0)
            {
                global::GameManager.instance.playerPiecs[0].apPoint += playerPiece.killRecoverAp;
                playerPiece.updateUI();
            }
            
            DataManager.GetInstance().addAchieveStep(4);
            if (isBoss)
            {
                DataManager.GetInstance().addAchieveStep(5);
            }
            // Experience and money go to the first player piece, so one must still exist when an
            // enemy dies.
            global::GameManager.instance.playerPiecs[0].addExp(defeatExp);

            global::GameManager.instance.totalMoney += defeatMoney;
            // Money is added both to the battle total and to the stored amount.
            DataManager.GetInstance().money += defeatMoney;
            UIManager.instance.showTip("获得金钱" + defeatMoney);
            global::GameManager.instance.enemyPieces.Remove(this);
            global::GameManager.instance.infoText.text =
                "敌人数：" + global::GameManager.instance.enemyPieces.Count;

            // The rest of this block runs only when the last enemy falls.
            if (global::GameManager.instance.enemyPieces.Count <= 0)
            {
                if (global::GameManager.instance.levelId == -10)
                {
                    // In the levelId -10 mode, stage 90 or above wins; any lower stage advances by
                    // one and refills the player's AP.
                    if (global::GameManager.instance.levelStage >= 90)
                    {
                        UIManager.instance.winDetailWindow.Show();
                        global::GameManager.instance.playerPiecs[0].setWinItem();
                        UIManager.instance.winDetailWindow.showWinItem();
                        UIManager.instance.winDetailWindow.showSubmitBtn.visible = true;
                    }
                    else
                    {
                        global::GameManager.instance.levelStage++;
                        DataManager.GetInstance().addAchieveStep(6);
                        global::GameManager.instance.playerPiecs[0].apPoint =
                            global::GameManager.instance.playerPiecs[0].maxApPoint;
                        global::GameManager.instance.setTowerCharacter();
                    }
                }
                else if (global::GameManager.instance.levelStage ==
                         global::GameManager.instance.maxLevelStage)
                {
                    
                    UIManager.instance.winDetailWindow.Show();
                    UIManager.instance.winDetailWindow.showSubmitBtn.visible = false;
                    global::GameManager.instance.playerPiecs[0].setWinItem();
                    UIManager.instance.winDetailWindow.showWinItem();
                   
                    var lv = PlayerPrefs.GetInt("level");
                    if (global::GameManager.instance.levelId >= 30)
                    {
                        if (DataManager.GetInstance().gameData.hasFinishGame == 0 && DataManager.GetInstance().save.showTutorial == 1)
                        {
                            DialogWindow info = new DialogWindow();
                            info.type = "";
                            info.Show();
                            info.setTextIndex(17);
                            info.showNextText();
                            DataManager.GetInstance().gameData.hasFinishGame = 1;
                            DataManager.GetInstance().gameData.weaponMoney += 1;
                        }
                    }
                    else
                    {
                        Debug.Log((lv + 1) + "-" + DataManager.GetInstance().unlockLevel);
                        // The unlock moves forward only on a first clear: with PlayerPrefs level 4
                        // and unlockLevel 4 it becomes 5, and replaying level 4 later changes
                        // nothing.
                        if (lv + 1 > DataManager.GetInstance().unlockLevel)
                        {
                            // Each level cleared for the first time is one more step of the
                            // level achievements.
                            DataManager.GetInstance().addAchieveStep(1);
                            DataManager.GetInstance().addAchieveStep(2);
                            DataManager.GetInstance().addAchieveStep(3);
                            DataManager.GetInstance().unlockLevel = lv + 1;
                        }
                    }
                }
                else
                {
                    global::GameManager.instance.doors[0].SetActive(true);
                }

                // Progress from any of these branches is saved once, after the last enemy dies.
                DataManager.GetInstance().saveGame();
            }
        }
        else
        {
            // A dying player piece is only removed from the list; no loss handling happens here.
            global::GameManager.instance.playerPiecs.Remove(this);
        }

        Destroy(gameObject);
    }

    public void addExp(int value)
    {
        // DataManager owns experience and levelling; the piece copies level, exp and maxExp back
        // from the first PlayerInfo.
        var levelUp = DataManager.GetInstance().addExp(value, true);
        var info = DataManager.GetInstance().playerInfos[0];
        level = info.level;
        exp = info.exp;
        maxExp = info.maxExp;
        updateExpbar();
        if (levelUp)
        {
            UIManager.instance.playerLevelText.text = level.ToString();
        }
    }

    public void setWinItem()
    {
        // Each battle fought uses up one battle of the double-exp scroll.
        if (DataManager.GetInstance().extraExpTurn > 0)
        {
            DataManager.GetInstance().extraExpTurn--;
            DataManager.GetInstance().saveGame();
        }
        global::GameManager.instance.winItems.Clear();
        global::GameManager.instance.sellMoney = 0;
        if (global::GameManager.instance.levelId == -10)
        {
            // In levelId -10 mode, money is 20 per stage.
            global::GameManager.instance.totalMoney = global::GameManager.instance.levelStage * 20;
            // Integer division makes the chances step every five stages: stage 12 gives r1 = 40
            // and r2 = 10. Because rolls run from 1 to 99, r1 40 succeeds on 39 of them.
            var r1 = global::GameManager.instance.levelStage / 5 * 20;
            var r2 = global::GameManager.instance.levelStage / 5 * 5;
            if (Random.Range(1, 100) < r1)
            {
                global::GameManager.instance.getLevelEquip(3);
                DataManager.GetInstance().addInventoryQuantity(46);
                global::GameManager.instance.addWinItem(46);

                DataManager.GetInstance().addInventoryQuantity(47);
                global::GameManager.instance.addWinItem(47);
            }

            if (Random.Range(1, 100) < r2)
            {
                global::GameManager.instance.getLevelEquip(4);
            }
        }
        else
        {
            // Adds one to three kinds of ammo, taken in order from bulletIds, so that list needs
            // at least three entries. Each kind gets 1 to 3 units.
            var bulletCount = Random.Range(1, 4);
            for (int i = 0; i < bulletCount; i++)
            {
                var qt = new InventoryQuantity();
                qt.num = Random.Range(1, 4);
                qt.id = global::GameManager.instance.bulletIds[i];
                global::GameManager.instance.winItems.Add(qt);
                DataManager.GetInstance().addInventoryQuantity(qt.id, qt.num);
            }

            var addEquipRate = 0;
            if (global::GameManager.instance.isBossFloor)
            {
                // On a boss floor the equipment chance is raised by bossId.
                addEquipRate += global::GameManager.instance.bossId;
            }

            // Five percent per stage: four stages give 20, which passes on 19 of the 99 possible
            // rolls.
            var giftRate =  5 * global::GameManager.instance.maxLevelStage;
            if (Random.Range(1, 100) < 50)
            {
                global::GameManager.instance.getTicket();
            }

            if (Random.Range(1, 100) < giftRate)
            {
                DataManager.GetInstance().addInventoryQuantity(46);
                global::GameManager.instance.addWinItem(46);
                DataManager.GetInstance().addInventoryQuantity(47);
                global::GameManager.instance.addWinItem(47);
            }

            if (Random.Range(1, 100) < DataManager.GetInstance().gameData.dropEquipRate + addEquipRate)
            {
                global::GameManager.instance.getLevelEquip(3);
            }

            var nowPos = DataManager.GetInstance().gameData.nowPlayerpos;
            var removePiece =
                DataManager.GetInstance().gameData.enemyPoses.Find(e => e.x == nowPos.x && e.y == nowPos.y);
            if (removePiece != null)
            {
                removePiece.x = -1;
                removePiece.y = -1;
                DataManager.GetInstance().saveGame();
            }
        }
    }

    public void reloadBullet()
    {
        // Reloading needs an inventory item whose gunTypeId matches the weapon type, and types 4
        // and above return before reloading.
        var ammoItem = DataManager.GetInstance().inventoryInfos.Find(x => x.gunTypeId == weapon.typeId);
        if (ammoItem != null)
        {
            if (weapon.typeId >= 4)
            {
                return;
            }
            DataManager.GetInstance().reloadBullet(weapon.id, true);
        }

        // The player's bullet bar is refreshed even when no reload took place.
        if (playerType == PlayerType.Player)
        {
            UIManager.instance.playerBulletBar.value = DataManager.GetInstance().weaponBulletCount[weapon.id];
        }
    }

    public IEnumerator doAttack(float timer, GameObject piece)
    {
        var pieceInstance = piece.GetComponent<Piece>();
        // Each swing costs 3 AP, paid before the wait, and the loop runs while AP is above 3.
        // Starting at 10, it swings at 7, 4 and 1, three attacks in all.
        while (pieceInstance != null && pieceInstance.apPoint > 3 &&
               global::GameManager.instance.playerPiecs.Count > 0 && global::GameManager.instance.playerPiecs.Count > 0)
        {
            pieceInstance.apPoint -= 3;
            yield return new WaitForSeconds(timer);
            // The piece or the last player can be destroyed during the wait, so the check is
            // repeated; Unity's null comparison is true for destroyed objects.
            if (pieceInstance == null || global::GameManager.instance.playerPiecs.Count <= 0)
            {
                break;
            }

            if (global::GameManager.instance.attackTarget != null)
            {
                // An attack range above 1 fires a bullet; otherwise the piece punches.
                if (pieceInstance.attackRange > 1)
                {
                    var bulletObj = Instantiate(pieceInstance.enemyFireBall, piece.transform.position,
                        Quaternion.identity);
                    var direction = (Vector2) global::GameManager.instance.attackTarget.transform.position -
                                    (Vector2) pieceInstance.transform.position;
                    bulletObj.GetComponent<Rigidbody2D>().AddForce(direction * 3, ForceMode2D.Impulse);
                    var atk = pieceInstance.atk;
                    var bullet = bulletObj.GetComponent<EnemyBullet>();
                    // The bullet is aimed at the first player piece, while its force points toward
                    // attackTarget.
                    bullet.lookAt(global::GameManager.instance.playerPiecs[0].transform);
                    bullet.damage = atk;
                    SingletonMono<SoundManager>.GetInstance().playSound("shoot");
                    bullet.sender = pieceInstance;
                }
                else
                {
                    var target = global::GameManager.instance.attackTarget.GetComponent<Piece>();
                    // The melee damage lands only when the 0.5 second punch tween completes.
                    pieceInstance.transform.DOPunchPosition(target.transform.position
                        - pieceInstance.transform.position, 0.5f, 1, 1).OnComplete(() =>
                    {
                        if (target == null || target.hp <= 0) return;   // the target died before this blow landed
                        SingletonMono<SoundManager>.GetInstance().playSound("hit");
                        target.changeHp(-pieceInstance.atk);
                    });
                }
            }
        }
    }
}
