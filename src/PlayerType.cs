/// <summary>
/// Which side a piece is on: the player's or the enemy's.
/// </summary>
public enum PlayerType
{
    Player,
    Enemy
}
