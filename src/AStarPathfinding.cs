using System.Collections.Generic;
using UnityEngine;

public class AStarPathfinding : SingletonMono<AStarPathfinding>
{
    public List<Node> FindPath(Vector2 startPos, Vector2 targetPos)
    {
        return new List<Node>();
    }

    public Vector3 WorldPointFromNode1(Node node)
    {
        return Vector3.zero;
    }
}
