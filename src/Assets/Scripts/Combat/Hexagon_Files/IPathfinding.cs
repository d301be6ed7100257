using System.Collections.Generic;

public interface IPathfinding
{
    /// <summary>
    /// Finds the cheapest path from originNode to destinationNode over the given edges (cell -> neighbour -> cost).
    /// The path is returned from the destination back to the first step; the origin is not part of it.
    /// An empty list means there is no path.
    /// </summary>
    List<Cell> FindPath(Dictionary<Cell, Dictionary<Cell, int>> edges, Cell originNode, Cell destinationNode);
}
