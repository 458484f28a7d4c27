using UnityEngine;

/// <summary>
/// A board cell: who stands on it, and the cell a move path came from.
/// </summary>
public class Cell : MonoBehaviour
{
    public int playerNumber;
    public GameObject piece;
    public GameObject parentNode;
}
