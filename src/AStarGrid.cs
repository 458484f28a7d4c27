using UnityEngine;
using UnityEngine.Tilemaps;

public class AStarGrid : SingletonMono<AStarGrid>
{
    public Tilemap collidableMap;

    public void BuildGrid() { }
}
