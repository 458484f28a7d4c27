/*
 * Finds grid paths with A*. FindPath maps both world points to AStarGrid nodes and repeatedly
 * expands the open node with the lowest total cost, breaking ties by the lower heuristic, through
 * its four orthogonal neighbours. Once the target is closed, it walks parent links back from the
 * target. Costs and parents are written onto the grid's shared Node objects, so each call
 * overwrites what the previous call left there.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over AStarGrid, four neighbours, each step costing 10.
/// </summary>
public class AStarPathfinding : SingletonMono<AStarPathfinding>
{
    /// <summary>
    /// The nodes to walk from startPos to the cell targetPos, the start left out and the target
    /// last, so (0,0) to (3,4) gives 7 nodes. Empty when the target is the start, solid, off the
    /// board or unreachable.
    /// </summary>
    public List<Node> FindPath(Vector2 startPos, Vector2 targetPos)
    {
        var path = new List<Node>();
        AStarGrid grid = SingletonMono<AStarGrid>.GetInstance();
        if (grid == null) return path;
        Node start = grid.NodeFromWorldPoint(startPos);
        Node target = grid.NodeFromWorldPoint(targetPos);
        // A solid start is allowed; only the target has to be open.
        if (start == null || target == null || target.isSolid || start == target) return path;

        var open = new List<Node> { start };
        var closed = new HashSet<Node>();
        var inOpen = new HashSet<Node> { start };
        start.gCost = 0;
        start.hCost = Heuristic(start, target);
        start.parent = null;
        while (open.Count > 0)
        {
            Node current = open[0];
            // Each pick scans the whole open list, so every step costs time linear in the number
            // of open nodes.
            for (int i = 1; i < open.Count; i++)
            {
                if (open[i].fCost < current.fCost || (open[i].fCost == current.fCost && open[i].hCost < current.hCost))
                {
                    current = open[i];
                }
            }
            open.Remove(current);
            inOpen.Remove(current);
            closed.Add(current);
            if (current == target)
            {
                // The start's parent is cleared and every other reached node has a parent, so this
                // walk stops at start.
                for (Node n = target; n != start; n = n.parent)
                {
                    path.Add(n);
                }
                path.Reverse();
                return path;
            }
            foreach (Node next in Neighbours(grid, current))
            {
                if (next.isSolid || closed.Contains(next)) continue;
                // Each orthogonal step costs 10, on the same scale as Heuristic, so the Manhattan
                // estimate never exceeds the true cost: (0,0) to (3,4) gives h = 70, and the
                // 7-step path costs 70.
                int cost = current.gCost + 10;
                if (!inOpen.Contains(next) || cost < next.gCost)
                {
                    next.gCost = cost;
                    next.hCost = Heuristic(next, target);
                    next.parent = current;
                    // inOpen.Add is false for a node that is already open, so a cheaper route
                    // updates it in place without adding a duplicate entry.
                    if (inOpen.Add(next)) open.Add(next);
                }
            }
        }
        return path;
    }

    static int Heuristic(Node a, Node b)
    {
        return 10 * (System.Math.Abs(a.posX - b.posX) + System.Math.Abs(a.posY - b.posY));
    }

    static IEnumerable<Node> Neighbours(AStarGrid grid, Node n)
    {
        Node[] around =
        {
            grid.GetNode(n.posX + 1, n.posY), grid.GetNode(n.posX - 1, n.posY),
            grid.GetNode(n.posX, n.posY + 1), grid.GetNode(n.posX, n.posY - 1),
        };
        foreach (Node a in around)
        {
            if (a != null) yield return a;
        }
    }

    /// <summary>The world position of a node's cell.</summary>
    public Vector3 WorldPointFromNode(Node node)
    {
        return new Vector3(node.posX, node.posY, 0);
    }
}
