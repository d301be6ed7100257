/*
 * Finds the cheapest route between two cells over a weighted edge map, using A* with a linear-scan
 * frontier and hex distance as the heuristic. The result runs from the destination back to the
 * cell after the origin, and it is empty when the ends are null, equal or unconnected.
 */
using System.Collections.Generic;

/// <summary>
/// A* search over the grid's edges, with the hex distance as the heuristic.
/// </summary>
public class AStarPathfinding : IPathfinding
{
    public List<Cell> FindPath(Dictionary<Cell, Dictionary<Cell, int>> edges, Cell originNode, Cell destinationNode)
    {
        List<Cell> path = new List<Cell>();
        // Null or identical ends give an empty path, not a single-cell one.
        if (originNode == null || destinationNode == null || originNode == destinationNode)
        {
            return path;
        }

        Dictionary<Cell, Cell> cameFrom = new Dictionary<Cell, Cell>();
        Dictionary<Cell, int> costSoFar = new Dictionary<Cell, int>();
        List<KeyValuePair<Cell, int>> frontier = new List<KeyValuePair<Cell, int>>();
        int order = 0;
        // Insertion numbers break priority ties, so equal-priority cells come out first in, first
        // out.
        Dictionary<Cell, int> insertOrder = new Dictionary<Cell, int>();

        costSoFar[originNode] = 0;
        frontier.Add(new KeyValuePair<Cell, int>(originNode, 0));
        insertOrder[originNode] = order++;

        while (frontier.Count > 0)
        {
            // take the node with the lowest priority (ties: first inserted)
            int best = 0;
            for (int i = 1; i < frontier.Count; i++)
            {
                if (frontier[i].Value < frontier[best].Value ||
                    (frontier[i].Value == frontier[best].Value && insertOrder[frontier[i].Key] < insertOrder[frontier[best].Key]))
                {
                    best = i;
                }
            }
            Cell current = frontier[best].Key;
            frontier.RemoveAt(best);

            if (current == destinationNode)
            {
                break;
            }

            Dictionary<Cell, int> neighbours;
            if (!edges.TryGetValue(current, out neighbours))
            {
                // A cell with no entry in the edge map is a dead end.
                continue;
            }

            foreach (KeyValuePair<Cell, int> neighbour in neighbours)
            {
                int newCost = costSoFar[current] + neighbour.Value;
                int oldCost;
                if (!costSoFar.TryGetValue(neighbour.Key, out oldCost) || newCost < oldCost)
                {
                    costSoFar[neighbour.Key] = newCost;
                    cameFrom[neighbour.Key] = current;
                    insertOrder[neighbour.Key] = order++;
                    // Priority is cost so far plus hex distance to the goal; for example, cost 3
                    // two cells away queues at 5.
                    frontier.Add(new KeyValuePair<Cell, int>(neighbour.Key, newCost + neighbour.Key.GetDistance(destinationNode)));
                }
            }
        }

        if (!cameFrom.ContainsKey(destinationNode))
        {
            return path;
        }

        // Walks cameFrom back from the destination, so a route A, B, C yields [C, B]: destination
        // first, origin left out.
        Cell step = destinationNode;
        while (step != originNode)
        {
            path.Add(step);
            step = cameFrom[step];
        }
        return path;
    }
}
